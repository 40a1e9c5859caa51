/*
 * Drives one cell of the exchange list. UpdateData fills the cell's texts and icon from an
 * exchange entry, and the click handler set up once by Init broadcasts that entry as
 * ExchangeItemClicked.
 */
using Newtonsoft.Json.Linq;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using static UIHelper;

using static UIUtils;

public class ExchangeItem : MonoBehaviour
{
    private JObject m_data;
    public bool mIsInited = false;

    public void Init()
    {
        mIsInited = true;
        ClickEventListener.Get(gameObject).SetClickEventHandler((GameObject obj) =>
        {
            // Reads m_data at click time, so a cell refilled by UpdateData reports its latest
            // entry.
            EventKit.Broadcast("ExchangeItemClicked", this.m_data);
        });
    }

    public void UpdateData(JObject data)
    {
        m_data = data;
        var exchangeData = UIHelper.GetExchangeCfg((int) m_data["id"]);
        UIUtils.UpdateText(gameObject, "Text_name", (string) m_data["name"]);
        UIUtils.UpdateText(gameObject, "Text_ori_price", "市场价：RMB" + (int) m_data["prix"] + string.Empty);
        UIUtils.UpdateText(gameObject, "Text_coin_price", "RMB " + (int) m_data["dispay"] + "+ ");
        UIUtils.UpdateText(gameObject, "Text_price", (string) m_data["price"]);
        UIUtils.UpdateImage(gameObject, "Image_Icon", (string) exchangeData["icon"]);
    }
}
