/*
 * Extension wrappers that forward their arguments unchanged to the matching UIUtils helpers, so
 * go.UpdateText(name, text) does exactly what UIUtils.UpdateText(go, name, text) does.
 */
using UnityEngine;

/// <summary>
/// UIUtils helpers as GameObject extension methods.
/// </summary>
public static class GameObjectExtensions
{
    public static GameObject GetChildByName(this GameObject go, string childName)
    {
        return UIUtils.GetChildByName(go, childName);
    }

    public static T GetUI<T>(this GameObject go, string childName)
    {
        return UIUtils.GetUI<T>(go, childName);
    }

    public static void UpdateText(this GameObject go, string childName, string str)
    {
        UIUtils.UpdateText(go, childName, str);
    }

    public static void UpdateBtnSprite(this GameObject go, string childName, string path)
    {
        UIUtils.UpdateBtnSprite(go, childName, path);
    }
}
