/*
 * Shows a short text alert by parenting itself under the active scene's root object named UIRoot,
 * then detaches itself after 1.5 seconds. showErrorCode turns a code into a message from a table
 * that is loaded from Resources once and shared statically by every instance.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AlertPop : MonoBehaviour
{
    private int time;

    [SerializeField]
    private Text lb_desc;

    /// <summary>
    /// Built on the first showErrorCode call; the first element of the JSON array is an object
    /// whose property names are integer codes and whose values are messages.
    /// </summary>
    static Dictionary<int, string> mErrorTips = null;

    public void initAlert(string desc)
    {
        this.lb_desc.text = desc;
        addToScene();
    }

    public void showErrorCode(int code)
    {
        if (null == mErrorTips)
        {
            mErrorTips = new Dictionary<int, string>();
            var jsonAsset = Resources.Load("config/define/errorcode") as TextAsset;
            var errorJson = JArray.Parse(jsonAsset.ToString())[0];
            foreach (JToken item in errorJson)
            {
                var property = item as JProperty;
                mErrorTips.Add(int.Parse(property.Name), (string)property.Value);
            }
        }
        if (mErrorTips.ContainsKey(code))
        {
            this.lb_desc.text = mErrorTips[code];
        }
        else
        {
            // A code that is not in the table shows a prefix followed by the raw number.
            this.lb_desc.text = "错误码:" + code;
        }
        addToScene();
    }

    private void addToScene()
    {
        Scene activeScene = SceneManager.GetActiveScene();
        GameObject[] rootObjects = activeScene.GetRootGameObjects();
        // Only a root named UIRoot adopts the alert; the close timer starts whether or not one is
        // found.
        foreach (GameObject item in rootObjects)
        {
            if (item.name == "UIRoot")
            {
                this.GetComponent<RectTransform>().SetParent(item.GetComponent<RectTransform>());
                this.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
                this.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            }
        }
        StartCoroutine(closeSelf());
    }

    private IEnumerator closeSelf()
    {
        yield return new WaitForSeconds(1.5f);
        // Clears the parent after the delay, removing the alert from under UIRoot.
        this.GetComponent<RectTransform>().parent = null;
    }
}
