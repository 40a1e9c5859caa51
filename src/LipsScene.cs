/*
 * When the scene starts, opens the LoginView pop-up and, on Android only, asks the Java activity
 * to remove its launch image.
 */
using System.Collections;
using UnityEngine;

public class LipsScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (Application.platform.Equals(RuntimePlatform.Android))
        {
            StartCoroutine(RemoveLaunchImage());
        }
       
        Global.mUIMgr.OpenPopUI("LoginView");
    }

  

    IEnumerator RemoveLaunchImage()
    {
        // The short wait comes before the static Java call, so the pop-up is opened first.
        yield return new WaitForSeconds(0.2f);
        using (AndroidJavaClass cls = new AndroidJavaClass("com.ralderex.lipstikChallenge.UnityPlayerActivity"))
        {
            cls.CallStatic("removeLaunchImage");
        }
    }
}
