/*
 * Sub-category button. When clicked, it broadcasts its "btnType" on "onSubTypeEvent"; each
 * subscribed SubTypeBtn then shows the yellow sprite if the type matches its own, or the default
 * sprite otherwise. InitData must run before Start, because Start reads m_data.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
public class SubTypeBtn : MonoBehaviour
{
    public JObject m_data = null;
    int mSubItemType = 0;
    public void InitData(JObject data)
    {
        m_data = data;
        if (m_data == null)
        {
            Debug.LogError("un init data");
            return;
        }
        // Subscribes only when data is present; OnDestroy removes the subscription.
        mSubItemType = (int)m_data["btnType"];
        EventKit.Subscribe<int>("onSubTypeEvent", OnClickEvent);
    }
	// Use this for initialization
	void Start () {
        UIUtils.UpdateImage(gameObject, "Image_Sub", (string)m_data["imgPath"]);
        UIUtils.AddBtnCallback(gameObject, "SubType_Btn", () =>
        {
            EventKit.Broadcast("onSubTypeEvent", (int)m_data["btnType"]);
        });
	}
    /// <summary>
    /// Runs on every instance, including the one that was clicked, so exactly the matching button
    /// is highlighted.
    /// </summary>
    void OnClickEvent(int itemtype)
    {
        if(itemtype != mSubItemType)
        {
            UIUtils.UpdateBtnSprite(gameObject, "SubType_Btn", "Textures/common/bg_all_btn");
        }else
        {
            UIUtils.UpdateBtnSprite(gameObject, "SubType_Btn", "Textures/common/lips_item_bg_yellow");
        }
    }

    void OnDestroy()
    {
        EventKit.Unsubscribe<int>("onSubTypeEvent", OnClickEvent);
    }

    public void RemoveEvent()
    {
    }
}
