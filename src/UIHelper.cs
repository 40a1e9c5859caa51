using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using PribeZa.UI;

/// <summary>
/// Config look-ups, ticket codes, time text and picture sharing used by many pages.
/// </summary>
public static class UIHelper
{
    // Prize entry of propCfg by id, or null.
    public static JObject GetExchangeCfg(int id)
    {
        foreach (JObject item in Global.mGameData.GetData("propCfg"))
        {
            if ((int)item["id"] == id)
            {
                return item;
            }
        }
        return null;
    }

    // Lottery goods entry of lotteryGoodsCfg by id, or null.
    public static JObject GetOneWinData(string id)
    {
        foreach (JObject item in Global.mGameData.GetData("lotteryGoodsCfg"))
        {
            if ((string)item["id"] == id)
            {
                return item;
            }
        }
        return null;
    }

    public static JObject GetShopCfg()
    {
        return (JObject)Global.mGameData.GetData("shopCfg")[0];
    }

    /// <summary>
    /// The server sends ticket codes as runs [first, count]: [[10000001, 3]] gives "10000001",
    /// "10000002", "10000003".
    /// </summary>
    public static JArray GetCodeFromStruct(JArray runs)
    {
        JArray codes = new JArray();
        foreach (JToken run in runs)
        {
            long first = (long)run[0];
            int count = (int)run[1];
            for (int i = 0; i < count; i++)
            {
                codes.Add((first + i).ToString());
            }
        }
        return codes;
    }

    // time is seconds since the epoch, shown in UTC as UIUtils.FormatTime does.
    public static string GetTimeFmt(long time, string format)
    {
        return UIUtils.FormatTime((int)time, format);
    }

    public static void DoQQShareImg(GameObject node)
    {
        CaptureNode(node, path => NativeHelper.GetInstance().ShareImageToQQ(path));
    }

    public static void DoWXShareImg(GameObject node)
    {
        CaptureNode(node, path => NativeHelper.GetInstance().ShareImageToWX(path));
    }

    // Saves the node's picture as a PNG, then hands its path on.
    private static void CaptureNode(GameObject node, Action<string> share)
    {
        CaptureScreen capture = node.GetComponent<CaptureScreen>();
        if (capture == null)
        {
            capture = node.AddComponent<CaptureScreen>();
        }
        capture.CaptureTexture(node.GetComponent<RectTransform>(), () => share(capture.getSavedPath()));
    }

    public static string GetPlatformStr()
    {
        return Application.platform == RuntimePlatform.Android ? "android" : "ios";
    }
}
