using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// One game card of the hall grid; a click broadcasts the card's current data.
/// </summary>
public class Game_Item : MonoBehaviour
{
    private JObject m_data;
    public bool mIsInited = false;

    public void Init()
    {
        mIsInited = true;
        UIUtils.AddBtnCallback(gameObject, () =>
        {
            EventKit.Broadcast("onGameItemEvent", m_data);
        });
    }

    public void UpdateData(JObject data)
    {
        m_data = data;
        JObject cfg = UIHelper.GetExchangeCfg((int)m_data["id"]);
        UIUtils.UpdateText(gameObject, "Text_name", cfg == null ? string.Empty : (string)cfg["name2"]);
        UIUtils.UpdateText(gameObject, "Text_cost", (string)m_data["cost"] + "币/局");
        UIUtils.UpdateImage(gameObject, "Image_icon", (string)m_data["img"]);
    }
}
