/*
 * Lazily creates one persistent SoundMgr object with two AudioSources, one for music and one for
 * effects. Clips are played by name from a table filled by AddSounds. The music and sound switches
 * are read from PlayerPrefs on every call, so a toggle takes effect at once and is kept across
 * restarts.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music and sound effects by clip name. The switches are kept in PlayerPrefs ("music_enabled",
/// "sound_enabled", on by default).
/// </summary>
public class SoundMgr : MonoBehaviour
{
    private static SoundMgr mInstance;
    private Dictionary<string, AudioClip> mClips = new Dictionary<string, AudioClip>();
    private AudioSource mMusic;
    private AudioSource mSound;

    public static SoundMgr Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject("SoundMgr");
                DontDestroyOnLoad(go);
                mInstance = go.AddComponent<SoundMgr>();
                mInstance.mMusic = go.AddComponent<AudioSource>();
                mInstance.mSound = go.AddComponent<AudioSource>();
            }
            return mInstance;
        }
    }

    public void AddSounds(List<AudioClip> clips)
    {
        if (clips == null)
        {
            return;
        }
        foreach (AudioClip clip in clips)
        {
            // Assigning by key means a later clip with the same name replaces the earlier one
            // instead of throwing.
            mClips[clip.name] = clip;
        }
    }

    public bool GetMusicEnabled()
    {
        return PlayerPrefs.GetInt("music_enabled", 1) == 1;
    }

    private bool GetSoundEnabled()
    {
        return PlayerPrefs.GetInt("sound_enabled", 1) == 1;
    }

    public void ToggleMusic()
    {
        // Flips the stored value: 1 or unset becomes 0, and 0 becomes 1. Switching music back on
        // restarts the current clip from its start.
        PlayerPrefs.SetInt("music_enabled", GetMusicEnabled() ? 0 : 1);
        PlayerPrefs.Save();
        if (GetMusicEnabled() && mMusic.clip != null)
        {
            mMusic.Play();
        }
        else
        {
            mMusic.Stop();
        }
    }

    public void ToggleSound()
    {
        PlayerPrefs.SetInt("sound_enabled", GetSoundEnabled() ? 0 : 1);
        PlayerPrefs.Save();
    }

    public void PlayBgMusic(string clipName, bool loop)
    {
        AudioClip clip;
        mClips.TryGetValue(clipName, out clip);
        // The clip is stored even when music is off, or as null for an unknown name, so
        // ToggleMusic later plays what was last asked for.
        mMusic.clip = clip;
        mMusic.loop = loop;
        if (clip != null && GetMusicEnabled())
        {
            mMusic.Play();
        }
    }

    public void StopMusic()
    {
        mMusic.Stop();
    }

    public void PlaySound(string clipName, bool loop = false)
    {
        AudioClip clip;
        if (mClips.TryGetValue(clipName, out clip) && GetSoundEnabled())
        {
            mSound.clip = clip;
            mSound.loop = loop;
            mSound.Play();
        }
    }
}
