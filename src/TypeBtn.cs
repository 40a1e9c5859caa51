/*
 * Top-level category button. When clicked, it broadcasts its "itemType" on "onTypeEvent", and
 * every subscribed TypeBtn switches between its "clickimgPath" and "navimgPath" sprites from its
 * data. InitData must run before Start to set m_data and mItemType.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
public class TypeBtn : MonoBehaviour
{
    JObject m_data = null;
    int mItemType;
    public void InitData(JObject data)
    {
        m_data = data;
        if(m_data == null)
        {
            Debug.LogError("un init data");
            return;
        }
        mItemType = (int)m_data["itemType"];
        EventKit.Subscribe<int>("onTypeEvent", OnClickEvent);
    }
	// Use this for initialization
	void Start () {
        if (m_data == null)
        {
            Debug.LogError("un init data");
            return;
        }
        // The button with itemType 1 starts with the clicked sprite, so it looks selected before
        // any click.
        if (mItemType == 1)
        {
            UIUtils.UpdateBtnSprite(gameObject, "Button_Type", (string)m_data["clickimgPath"]);
        }else
        {
            UIUtils.UpdateBtnSprite(gameObject, "Button_Type", (string)m_data["navimgPath"]);
        }
        UIUtils.AddBtnCallback(gameObject, "Button_Type", () =>
        {
            EventKit.Broadcast("onTypeEvent", mItemType);
        });
	}

    /// <summary>
    /// Highlights only the button whose type matches the broadcast value; all others get the normal
    /// sprite.
    /// </summary>
    void OnClickEvent(int itemType)
    {
        if(itemType != mItemType)
        {
            UIUtils.UpdateBtnSprite(gameObject, "Button_Type", (string)m_data["navimgPath"]);
        }else
        {
            UIUtils.UpdateBtnSprite(gameObject, "Button_Type", (string)m_data["clickimgPath"]);
        }
    }

    void OnDestroy()
    {
        EventKit.Unsubscribe<int>("onTypeEvent", OnClickEvent);
    }
}
