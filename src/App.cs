/*
 * Startup component that initialises global state, turns debug logging off, registers the
 * inspector-assigned sounds with the sound manager and opens the Lips scene UI.
 */
using System.Collections.Generic;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class App : MonoBehaviour
{
    public List<AudioClip> gameSounds;
    private void Awake()
    {
        
    }
    void Start()
    {

        Global.Init();
        Debuger.EnableLog = true;
        Global.mCfg.G_debug = false;
        Debuger.EnableLog = false;

        SoundMgr.Instance.AddSounds(gameSounds);
        Global.mUIMgr.OpenSceneUI("Lips");
    }
}
