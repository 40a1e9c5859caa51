/*
 * Moves from the Lips scene to the scene named in the UI manager's mNextSceneName: one frame after
 * start, it closes all UI, starts unloading Lips, clears the stored name and loads the target
 * asynchronously.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
       StartCoroutine(CloseLastScene());
    }


    IEnumerator CloseLastScene() {
        yield return new WaitForEndOfFrame();
        Global.mUIMgr.CloseAllUI();

        SceneManager.UnloadSceneAsync("Lips");
        string nextScene = Global.mUIMgr.mNextSceneName;
        // The name is cleared before loading, so a later pass finds it empty and LoadScene exits
        // at once.
        Global.mUIMgr.mNextSceneName = string.Empty;
        StartCoroutine(LoadScene(nextScene));
    }


    IEnumerator LoadScene(string sceneName) {
        if (string.IsNullOrEmpty(sceneName))
            yield break;
        //使用场景异步加载  
        AsyncOperation asy = SceneManager.LoadSceneAsync(sceneName);

        //获得加载进度  
        float progressValue = 0;

        //通过异步对象，不让其这么快加载完  
        asy.allowSceneActivation = false;

        while (!asy.isDone)                 //之前加载未完成  
        {
            //获得加载进度  
            if (asy.progress < 0.9f)
            {
                progressValue = asy.progress;
            }
            else
            {
                progressValue = 1.0f;
            }

            // While activation is held, Unity stops progress at 0.9, so reaching it means loading
            // has finished and the scene may activate.
            if (progressValue >= 0.9)
                asy.allowSceneActivation = true;

            yield return null;
        }
    }
}
