using System.Collections.Generic;
using UnityEngine;
using PribeZa.UI;

/// <summary>
/// Shows short fading messages under UIRoot; older ones still showing move up one place each.
/// </summary>
public class ToastMgr
{
    private List<ToastHandler> mToasts = new List<ToastHandler>();

    public void CreatToast(string str)
    {
        GameObject go = Object.Instantiate(Resources.Load("Prefabs/Common/ToastHandler")) as GameObject;
        go.transform.SetParent(TTUIRoot.Instance.transform, false);
        ToastHandler toast = go.GetComponent<ToastHandler>();
        toast.InitToast(str, () => { mToasts.Remove(toast); });
        // Toasts gone with an unloaded scene are dropped.
        mToasts.RemoveAll(t => t == null);
        for (int i = 0; i < mToasts.Count; i++)
        {
            mToasts[i].Move(0.2f, mToasts.Count - i);
        }
        mToasts.Add(toast);
    }
}
