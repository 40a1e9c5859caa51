/*
 * Fills one hall row from up to two rounds and hides a card whose data is null. Each card shows
 * the prize name and icon from propCfg, the period and a state label chosen by status. A click
 * alerts for a paused round (1) or a sold-out round (2). Otherwise it fetches the round's detail
 * and opens GameDetailPop on errorCode 0, or shows the error.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// One row of the happyGame hall: two round cards. Only a playing round opens its detail.
/// </summary>
public class hall_happygame_Item : MonoBehaviour
{
    /// <summary>
    /// Indexed by status: 0 playing, 1 paused, 2 sold out today. Any other value throws.
    /// </summary>
    static readonly string[] mStateText = { "进行中", "已暂停", "今日已售罄" };

    public void initItemWithDatas(int index, JObject dataL, JObject dataR)
    {
        initCard(UIUtils.GetChildByName(gameObject, "item_left"), dataL);
        initCard(UIUtils.GetChildByName(gameObject, "item_right"), dataR);
    }

    void initCard(GameObject card, JObject data)
    {
        card.SetActive(data != null);
        if (data == null)
        {
            return;
        }
        JObject cfg = UIHelper.GetExchangeCfg((int)data["awardId"]);
        if (cfg != null)
        {
            UIUtils.UpdateText(card, "Text_name", (string)cfg["name2"]);
            UIUtils.UpdateImage(card, "Image_icon", (string)cfg["icon"]);
        }
        // Captured by the click handler, so the card acts on the status from this fill.
        int status = (int)data["status"];
        UIUtils.UpdateText(card, "Text_period", "期号:" + (string)data["periodName"]);
        UIUtils.UpdateText(card, "Text_state", mStateText[status]);
        UIUtils.AddBtnCallback(card, () =>
        {
            if (status == 1)
            {
                UIUtils.showAlert("本期游戏已暂停");
                return;
            }
            if (status == 2)
            {
                UIUtils.showAlert("今日已售罄,请明天再来");
                return;
            }
            Global.mNetHelper.getGameDetailData((int)data["periodId"], (JObject resp) =>
            {
                int err_code = (int)resp["errorCode"];
                if (err_code == 0)
                {
                    Global.mUIMgr.OpenPopUI("GameDetailPop", resp);
                }
                else
                {
                    UIUtils.showError(err_code);
                }
            });
        });
    }
}
