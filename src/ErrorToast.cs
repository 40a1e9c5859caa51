/*
 * Shows a toast for a nonzero error code, taking the text from a code-to-message table. The table
 * is built on first use from the first object of the "errorcode" config, so game data must be
 * loaded before the first call.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class  ErrorToast
{
    static ToastMgr mMgrToast;
    static Dictionary<int, string> mErrorTips;
    /// <summary>
    /// Returns true for any nonzero code, even one with no table entry, which then shows no toast.
    /// Zero returns false. Each property name in the config must parse as an int, or building the
    /// table throws.
    /// </summary>
    public static bool ShowErrorToast(int errorCode)
    {      
        if (null == mMgrToast)
        {
            mMgrToast = Global.mToastMgr;
        }

        if (null == mErrorTips)
        {
            mErrorTips = new System.Collections.Generic.Dictionary<int, string>();
            JObject errorTips = (JObject)Global.mGameData.GetData("errorcode")[0];
            foreach (JProperty property in errorTips.Properties())
            {
                mErrorTips.Add(int.Parse(property.Name), (string)property.Value);
            }
        }

        if (errorCode!=0)
        {
            if (mErrorTips.ContainsKey(errorCode))
            {
                mMgrToast.CreatToast(mErrorTips[errorCode]);
            }
            return true;
        }

        return false;
    }
}
