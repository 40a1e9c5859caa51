/*
 * Static helpers for Unity UI work: finding descendants by name, wiring button clicks, swapping
 * sprites and text, JSON lookups, time formatting and timestamps, MD5 hex digests, and alert
 * popups. Most lookups go through GetChildByName, so the button, image and text helpers take a
 * root object plus the name of a descendant. Each button helper clears the listeners that were
 * added from code before it adds its own, so repeated calls do not stack handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;
using Newtonsoft.Json.Linq;

public enum TileScoreType
{
    NormalCandy,
    SpecialCandy,
    SpecialBlock,
    Collectable,
};

public class UIUtils : MonoBehaviour {
    public delegate void BtnCallBack(GameObject obj);

    /// <summary>
    /// Searches depth-first in pre-order. The root is checked first, then each child in sibling
    /// order, and each child's whole subtree is searched before its next sibling, so with duplicate
    /// names the first match in that order wins. Returns null for a null root or when nothing
    /// matches.
    /// </summary>
    public static GameObject GetChildByName(GameObject parentObj, string childName)
    {
        if (parentObj == null)
        {
            return null;
        }
        if (parentObj.name == childName)
        {
            return parentObj;
        }
        Transform parent = parentObj.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == childName)
            {
                return child.gameObject;
            }
            GameObject grandChild = GetChildByName(child.gameObject, childName);
            if (grandChild)
            {
                return grandChild;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null when the named descendant is absent; otherwise the result is whatever
    /// GetComponent returns.
    /// </summary>
    public static T GetChildComponent<T>(GameObject parentObj, string childName) where T : MonoBehaviour
    {
        GameObject child = GetChildByName(parentObj, childName);
        if (child)
        {
            return child.GetComponent<T>();
        }
        return null;
    }

    /// <summary>
    /// Adds a Button component when there is none, so any object can be made clickable. The
    /// callback receives the button's own GameObject.
    /// </summary>
    public static void SetBtnCallback(GameObject btnGameObject, BtnCallBack btnCallBack)
    {
        Button btn = btnGameObject.GetComponent<Button>();
        if (null == btn)
        {
            btn = btnGameObject.AddComponent<Button>();
        }
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            btnCallBack(btnGameObject);
        });
    }

    /// <summary>
    /// This overload does nothing when the object has no Button.
    /// </summary>
    public static void AddBtnCallback(GameObject btnGameObject, Action callback = null)
    {
        Button btn = btnGameObject.GetComponent<Button>();
        if (null == btn)
        {
            return;
        }
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// The data object is captured once at registration and passed to the callback on every click.
    /// </summary>
    public static void AddBtnCallback(GameObject btnGameObject, Action<object> callback = null, object data = null)
    {
        Button btn = btnGameObject.GetComponent<Button>();
        if (null == btn)
        {
            btn = btnGameObject.AddComponent<Button>();
        }
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            if (callback != null)
            {
                callback(data);
            }
        });
    }

    /// <summary>
    /// Returns silently when no descendant has the given name.
    /// </summary>
    public static void AddBtnCallback(GameObject pObj, string childName, Action callback = null)
    {
        GameObject btnObj = GetChildByName(pObj, childName);
        if (null == btnObj)
        {
            return;
        }
        AddBtnCallback(btnObj, callback);
    }

    public static void AddBtnCallback(GameObject pObj, string childName, Action<object> callback = null, object data = null)
    {
        GameObject btnObj = GetChildByName(pObj, childName);
        if (null == btnObj)
        {
            return;
        }
        AddBtnCallback(btnObj, callback, data);
    }

    /// <summary>
    /// The paths are normal, then highlighted/pressed, then disabled. Short arrays are padded: one
    /// path fills all three slots, and with two paths the disabled slot reuses the first, so {a,b}
    /// becomes {a,b,a}. An empty array changes nothing, and entries after the third are ignored.
    /// </summary>
    public static void UpdateBtnSprite(GameObject pObj, string childName, string[] newPath)
    {
        if (pObj == null) { return; }
        Button btn = GetChildByName(pObj, childName).GetComponent<Button>();
        List<string> paths = new List<string>(newPath);

        if (paths.Count < 1) return;
        if (paths.Count == 1) { paths.Add(paths[0]); paths.Add(paths[0]); };
        if (paths.Count == 2) { paths.Add(paths[0]); };

        // Paths are relative to a Resources folder; a path that does not load leaves a null
        // sprite.
        btn.image.sprite = Resources.Load (paths[0], typeof(Sprite)) as Sprite;
        SpriteState ss = new SpriteState();
        ss.disabledSprite = Resources.Load (paths[2], typeof(Sprite)) as Sprite;
        ss.highlightedSprite =  Resources.Load (paths[1], typeof(Sprite)) as Sprite;
        ss.pressedSprite = Resources.Load (paths[1], typeof(Sprite)) as Sprite;
        btn.spriteState = ss;
    }

    public static void UpdateBtnSprite(GameObject pObj, string childName, string newPath)
    {
        string[] paths = { newPath, newPath, newPath };
        UpdateBtnSprite(pObj, childName, paths);
    }

    public static void UpdateImage(GameObject pObj, string childName, string path)
    {
        // An empty child name or path is logged as an error and changes nothing.
        if (string.IsNullOrEmpty(childName) || string.IsNullOrEmpty(path))
        {
            Debug.LogError("UpdateImage Error With Empty ChildName is " + childName + "   Path is :" + path);
            return;
        }
        GameObject l_obj = UIUtils.GetChildByName(pObj, childName);
        if (null == l_obj)
        {
            Debug.LogError("UpdateImage Error With Null GameObject ChildName is " + childName);
            return;
        }
        Image img = l_obj.GetComponent<Image>();
        img.sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
    }

    public static void UpdateText(GameObject pObj, string childName, string str)
    {
        if (string.IsNullOrEmpty(childName))
        {
            Debug.LogError("UpdateText Error With Empty ChildName is " + childName);
            return;
        }
        GameObject l_obj = UIUtils.GetChildByName(pObj, childName);
        if (null == l_obj)
        {
            Debug.LogError("UpdateText Error With Null GameObject ChildName is " + childName);
            return;
        }
        Text txt = l_obj.GetComponent<Text>();
        txt.text = str;
    }

    /// <summary>
    /// Must be run through StartCoroutine. The action runs once, after delaySeconds of scaled game
    /// time.
    /// </summary>
    public static IEnumerator DelayFunc(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action();
    }

    //获取界面组件
    public static T GetUI<T>(GameObject o, string name)
    {
        GameObject child = UIUtils.GetChildByName(o, name);
        return child.GetComponent<T>();
    }

    //获得时间戳
    public static long GetTimestamp()
    {
        // Milliseconds since the Unix epoch, in UTC.
        TimeSpan ts = System.DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return Convert.ToInt64(ts.TotalMilliseconds);
    }

    // Destory GameObject's children;
    public static void RemoveAllChildren(GameObject obj)
    {
        // Destroy is deferred until the end of the frame, so the children still exist and still
        // count until then.
        foreach(Transform tf in obj.transform)
        {
            Destroy(tf.gameObject);
        }
    }

    /// <summary>
    /// Returns default(T) for a null object or a missing key. A key that is present is converted
    /// with Value&lt;T&gt;.
    /// </summary>
    public static T TryGetValue<T>(JObject jo, string key)
    {
        if (jo == null)
        {
            return default(T);
        }
        JToken jt;
        jo.TryGetValue(key, out jt);
        if (jt  == null) {
            return default(T);
        }
        return jt.Value<T>();
    }

    //转换为时间
    public static string FormatTwoTime(int totalSeconds)
    {
        // For example, 125 becomes 02:05. Minutes are not capped at 59, so 3700 gives 61:40.
        int m = totalSeconds / 60;
        string minute = (m < 10) ? "0" + m : m.ToString();
        int s = totalSeconds - m * 60;
        string second = (s < 10) ? "0" + s : s.ToString();
        return string.Format("{0}:{1}", minute, second);
    }

    //md5摘要
    public static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);
        // hash bytes  
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)  
        string hashString = "";
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits. PadLeft restores the leading zero that
            // Convert drops, so 0x0a gives "0a" instead of "a".
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
        return hashString.PadLeft(32, '0');
    }

    public static void showAlert(string desc = "")
    {
        // Each call loads the prefab from Resources and instantiates a new popup.
        GameObject go = Instantiate(Resources.Load("Prefabs/Common/AlertPop")) as GameObject;
        AlertPop alert = go.GetComponent<AlertPop>();
        alert.initAlert(desc);
    }

    public static void showError(int code)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Common/AlertPop")) as GameObject;
        AlertPop alert = go.GetComponent<AlertPop>();
        alert.showErrorCode(code);
    }

    public static string FormatTime(int time, string format = null)
    {
        // The default format shows the date, hours and minutes.
        format = (format == null) ? "yyyy/MM/dd HH:mm" : format;
        // The base DateTime is not converted to local time, so the result reads as UTC clock time;
        // for example, time 3600 shows 01:00 in its HH:mm part.
        DateTime dt = new DateTime(1970, 1, 1);
        return dt.AddSeconds(time).ToString(format);
    }
    
    /// <summary>
    /// Convert.ToInt64 rounds to the nearest whole number, with halves going to even, rather than
    /// truncating. With inSeconds false this returns the same value as GetTimestamp.
    /// </summary>
    public static long GetTimeStamp(bool inSeconds = true)
    {
        TimeSpan ts = System.DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        long time;
        if (inSeconds)
        {
            time = Convert.ToInt64(ts.TotalSeconds);
        }
        else
        {
            time = Convert.ToInt64(ts.TotalMilliseconds);
        }
        return time;
    }

}
