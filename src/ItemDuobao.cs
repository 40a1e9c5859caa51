/*
 * Shows one prize-draw product card from a record. The record is deep-copied and the product
 * config is looked up by its id. Progress is computed from "st" over "tt" with the same floor rule
 * that shows at least 1% once any code is sold. Tapping the card either shows a sold-out toast or
 * broadcasts "DuoBaoItemData" with the copy. Null data hides the card.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PribeZa.UI;

/// <summary>
/// 夺宝商品进度item
/// </summary>
public class ItemDuobao : MonoBehaviour {

    JObject mData;

    public void UpdateData(JObject data)
    {
        mData = data == null ? null : (JObject)data.DeepClone();
        if (mData == null)
        {
            gameObject.SetActive(false);
            return;
        }
        JObject oneWinData = UIHelper.GetOneWinData(mData["id"].ToString());
        if (oneWinData == null)
        {
            // When the id has no config, the card is left as it was: visible, but not refreshed.
            Debuger.Log("---------数据不存在 :" + mData);
            return;
        }
        UIUtils.UpdateImage(gameObject, "Image_item", (string)oneWinData["img"]);
        UIUtils.UpdateText(gameObject, "Text_name", (string)oneWinData["name_title"]);
        UIUtils.UpdateText(gameObject, "Text_cost", "去夺宝");
        float percent = 0;
        if ((int)mData["tt"] != 0)
        {
            percent = ((int)mData["st"]) * 1.0f / (int)mData["tt"];
        }
        int p = (int)Mathf.Floor(percent * 100);
        if ((int)mData["st"] > 0 && p == 0)
        {
            p = 1;
        }
        UIUtils.UpdateText(gameObject, "Text_subname", "开奖进度" + p + "%");
        UIUtils.GetUI<ProgressBar>(gameObject, "Image_progress").SetProgressValue(percent);
        // The card counts as sold out only when sold equals total; the click handler captures this
        // value at update time.
        bool isSoldout = (int)mData["tt"] - (int)mData["st"] == 0;
        UIUtils.AddBtnCallback(gameObject, "Button_Item", ()=>{
            if (isSoldout)
            {
                Global.mToastMgr.CreatToast("今天已售罄，请明日再来！");
            }
            else
            {
                EventKit.Broadcast("DuoBaoItemData", mData);
            }
        });
        UIUtils.GetChildByName(gameObject, "Image_sellout").SetActive(isSoldout);
    }

}
