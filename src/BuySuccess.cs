/*
 * Summarises a finished code purchase. OnEnter takes the purchase response built by BuyCode and
 * fills in the item name, period, time, count and remaining score. It then requests every code the
 * player holds in that period and updates the total when the reply arrives. The check-codes
 * buttons pass the fetched codes to AllCodes. Closing first fetches the item's current detail, so
 * ItemDetail reopens with fresh data before this popup goes back.
 */
using UnityEngine;
using Text = UnityEngine.UI.Text;
using PribeZa.UI;
using PribeZa.Tool;
using PribeZa.DesignPattern;
using Newtonsoft.Json.Linq;

/**
 * 兑换成功 购买夺宝码成功
 */
public class BuySuccess : PribeZa.UI.TTUIPage
{
    /// <summary>
    /// Holds the player's codes for the period; the lotteryPeriodIdUserCodes reply replaces it, and
    /// until then whatever it held before is shown and passed on.
    /// </summary>
    private JArray mAllCodes = JArray.Parse("[]");

    public BuySuccess()
        : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Duobao/Panel_BuySuccess";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        
        UIUtils.AddBtnCallback(gameObject, "Button_Close", OnCLoseClicked);
        UIUtils.AddBtnCallback(gameObject, "check_all_code_btn", obj =>
        {
            // The lambda reads the field at click time, so a click after the reply passes the
            // fetched codes.
            Global.mUIMgr.OpenPopUI("AllCodes", mAllCodes);
        });
        // 查看全部夺宝码
        UIUtils.AddBtnCallback(gameObject, "Button_check", obj =>
        {
            Global.mUIMgr.OpenPopUI("AllCodes", mAllCodes);
        });

        // 炫耀夺宝
        UIUtils.AddBtnCallback(gameObject, "Button_xuanyao", obj =>
        {
            Global.mUIMgr.OpenPopUI("ShareDuobao");
        });
    }

    void OnCLoseClicked()
    {
        var buyResp = (JObject) m_data;
        var itemLocalData = (JObject) buyResp["itemLocalData"];
        JObject msgData = JObject.Parse("{}");
        msgData.Add("treasureId", itemLocalData["id"]);
        // GoBack is called only inside the reply handler, so the popup stays open until the detail
        // request answers.
        Global.mNetHelper.DoCommonRes("lotteryCurTreasureDetail", msgData, resp =>
         {
             var errCode = (int) resp["errorCode"];
               if (errCode == 0)
               {
                   // Missing record arrays become empty JArrays, and ticketCodes goes through
                   // GetCodeFromStruct, matching the preparation in Duobao.OnDuoBaoItemData before
                   // ItemDetail opens.
                   resp["participationRecord"] = resp["participationRecord"] == null
                       ? JArray.Parse("[]")
                       : resp["participationRecord"];
                   resp["curPeriodPurchaseRecord"] = resp["curPeriodPurchaseRecord"] == null
                       ? JArray.Parse("[]")
                       : resp["curPeriodPurchaseRecord"];
                   resp["endPeriodWinRecord"] = resp["endPeriodWinRecord"] == null
                       ? JArray.Parse("[]")
                       : resp["endPeriodWinRecord"];
                   resp["ticketCodes"] = resp["ticketCodes"] == null
                       ? JArray.Parse("[]")
                       : UIHelper.GetCodeFromStruct((JArray)resp["ticketCodes"]);

                   resp["id"] = itemLocalData["id"];
                   Global.mUIMgr.OpenPopUI("ItemDetail", resp);
               }
               else
               {
                   // On failure no detail page opens; the broadcast still makes the lottery list
                   // refetch its current periods.
                   EventKit.Broadcast("OnUpdateCode", JArray.Parse("[]"));
               }
               GoBack();
         });
    }

    public override void OnEnter()
    {
        base.OnEnter();
        var buyResp = (JObject) m_data;
        Debuger.Log($"itemData   {buyResp}");
        var itemLocalData = (JObject) buyResp["itemLocalData"];

        string nameStr = $"    <color=#979797>夺宝商品：</color><color=#262626>{(string) itemLocalData["name_title"]}</color>";
        string qihaoStr = $"    <color=#979797>夺宝期号：</color><color=#262626>{buyResp["periodId"]}</color>";
        string timeStr =
            $"    <color=#979797>购买时间：</color><color=#262626>{UIHelper.GetTimeFmt((long)buyResp["time"], "yyyy-MM-dd HH:mm:ss")}</color>";
        string codesStr = $"    <color=#979797>夺宝数   ：</color><color=#262626>{buyResp["changeNum"]}</color>";
        string remainStr = $"    <color=#979797>剩余积分：</color><color=#262626>{Global.mPlayer["score"]}</color>";
        // Shown before the codes request finishes; the reply handler rewrites this text with the
        // new count and a size tag.
        string hejiStr = $"    <color=#979797>合计：</color><color=#FF7F00>{mAllCodes.Count}</color>";
        UIUtils.UpdateText(gameObject, "Text_name", nameStr);
        UIUtils.UpdateText(gameObject, "Text_qihao", qihaoStr);
        UIUtils.UpdateText(gameObject, "Text_time", timeStr);
        UIUtils.UpdateText(gameObject, "Text_code_details", codesStr);
        UIUtils.UpdateText(gameObject, "Text_remain_value", remainStr);
        UIUtils.UpdateText(gameObject, "Text_heji_value", hejiStr);

        var msgData = JObject.Parse("{}");
        msgData.Add("periodId", buyResp["periodId"]);
        Global.mNetHelper.DoCommonRes("lotteryPeriodIdUserCodes", msgData, resp =>
        {
            var errCode = (int) resp["errorCode"];
            if (errCode != 0)
            {
                Global.mToastMgr.CreatToast("未能获取成功！");
                return;
            }

            mAllCodes = UIHelper.GetCodeFromStruct((JArray)resp["ticketCodes"]);
            hejiStr =
                $"    <size=32><color=#979797>合计：</color><color=#FF7F00>{mAllCodes.Count}</color></size>";
            UIUtils.UpdateText(gameObject, "Text_heji_value", hejiStr);
        });
        // BuyNum is the count the player asked for and changeNum the count in the server reply; a
        // difference shows the refund toast, otherwise the plain success toast appears.
        if ((int) buyResp["BuyNum"] != (int) buyResp["changeNum"])
        {
            Global.mToastMgr.CreatToast("已购买剩余夺宝码，多余积分已退回账户！");
        }
        else
        {
            Global.mToastMgr.CreatToast("购买成功");
        }
    }
}
