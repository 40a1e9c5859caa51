/*
 * Builds a pop-up shop with three tabbed panels for coins, time cards and a week card, and turns a
 * clicked item into a payment order request. Awake fills the panels from the shop config once and
 * wires every button. OnEnter selects the first tab and broadcasts "UpdateUserInfo" so UpdateData
 * refreshes the balances. Payment result events are subscribed only between OnEnter and OnHide,
 * while the user-info and "IapBuyResult" subscriptions last from Awake until OnDestroy. OnBuyItem
 * hands the server's order string to the native pay call, and OnIapComplete posts an in-app
 * receipt to the notify URL held in mIapData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using PribeZa.UI;
using Newtonsoft.Json.Linq;

public class ShopView : TTUIPage
{
    /// <summary>
    /// Shop config read once in Awake; its "recharge" and "timeCard" arrays feed the coin and
    /// time-card panels.
    /// </summary>
    JObject mShopCfg;
    /// <summary>
    /// Tab panels in button order: 0 coins, 1 time card, 2 week card. SelectView and InitUIData
    /// index into this list by position.
    /// </summary>
    List<GameObject> mSubviews = new List<GameObject>();
    /// <summary>
    /// Supplies "order_id" and "notify_url" when OnIapComplete builds the verification request.
    /// </summary>
    JObject mIapData = null;
    public ShopView() : base(UIType.PopUp)
    {
        uiPath = "Prefabs/Main/Panel_Shop";
    }

    public override void Awake(GameObject go)
    {
        mShopCfg = UIHelper.GetShopCfg();
        UIUtils.AddBtnCallback(go, "Button_Close", GoBack);
        // Each tab button passes its zero-based index, which SelectView unboxes as an int.
        UIUtils.AddBtnCallback(go, "Button1", SelectView, 0);
        UIUtils.AddBtnCallback(go, "Button2", SelectView, 1);
        UIUtils.AddBtnCallback(go, "Button3", SelectView, 2);

        // The Add order must match Button1 to Button3, because SelectView pairs panel i with
        // button i + 1.
        mSubviews.Add(UIUtils.GetChildByName(gameObject, "Coins"));
        mSubviews.Add(UIUtils.GetChildByName(gameObject, "TimeCard"));
        mSubviews.Add(UIUtils.GetChildByName(gameObject, "WeekCard"));
        // Runs after the three Adds because it reads mSubviews[0] to mSubviews[2].
        InitUIData();
        // Unlike the pay events, these stay subscribed while the page is hidden.
        EventKit.Subscribe("UpdateUserInfo", UpdateData);
        EventKit.Subscribe<JObject>("IapBuyResult", OnIapComplete);
        UIUtils.GetChildByName(gameObject, "Button2").SetActive(true);
        UIUtils.GetChildByName(gameObject, "Button3").SetActive(true);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        EventKit.Unsubscribe("UpdateUserInfo", UpdateData);
        EventKit.Unsubscribe<JObject>("IapBuyResult", OnIapComplete);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Pay result handlers are live only while the page is shown; OnHide removes them.
        RegisterEvent();
        SelectView(0);
        // This page's own subscription picks up the broadcast, so UpdateData shows fresh counts on
        // every entry.
        EventKit.Broadcast("UpdateUserInfo");
    }

    public override void OnHide()
    {
        base.OnHide();
        UnRegisterEvent();
    }

    void RegisterEvent()
    {
        EventKit.Subscribe<JObject>("aliPayEvt", OnPaySucess);
        EventKit.Subscribe<JObject>("aliPayFailed", OnPayFailed);
    }

    void UnRegisterEvent()
    {
        EventKit.Unsubscribe<JObject>("aliPayEvt", OnPaySucess);
        EventKit.Unsubscribe<JObject>("aliPayFailed", OnPayFailed);
    }

    void UpdateData()
    {
        UIUtils.UpdateText(gameObject, "Text_coins", (string)Global.mPlayer["coins"]);
        UIUtils.UpdateText(gameObject, "Text_TimecardNum", "已拥有" + (string)Global.mPlayer["minuteCard"] + "张");
    }

    void SelectView(object index)
    {
        // The argument must be a boxed int; any other type makes the cast throw.
        int idx = (int)index;
        // Exactly one panel is active and its button gets the line sprite; the other two get the
        // white background.
        for (int i = 0; i <= 2; i++)
        {
            if (idx == i)
            {
                mSubviews[i].SetActive(true);
                UIUtils.UpdateBtnSprite(gameObject, "Button" + (i + 1), "Textures/common/btn_lineBtn");
            }
            else
            {
                mSubviews[i].SetActive(false);
                UIUtils.UpdateBtnSprite(gameObject, "Button" + (i + 1), "Textures/common/white_bg");
            }
        }
    }

    void InitUIData()
    {
        InitCoinsUI(mSubviews[0], (JArray)mShopCfg["recharge"]);
        InitTimeCard(mSubviews[1], (JArray)mShopCfg["timeCard"]);
        // The week card's product id is fixed as "zk_80" instead of coming from the config.
        UIUtils.AddBtnCallback(mSubviews[2], "ShopWeekCardItem", OnBuyItem, "zk_" + 80);
    }

    void InitCoinsUI(GameObject coinsObj, JArray coinsData)
    {
        // Entry i binds to the child "ShopButtonItem" + i, so the panel needs one such child for
        // each config entry.
        for (int i = 0; i < coinsData.Count; i++)
        {
            JObject goods = (JObject)coinsData[i];
            GameObject itemObj = UIUtils.GetChildByName(coinsObj, "ShopButtonItem" + i);
            int extra = (int)goods["addGold"];
            int goldnum = (int)goods["gold"];
            string gold = string.Format("{0}", goldnum);
            // Example: gold 600 and addGold 60 display "600+60"; with addGold 0 only "600" is
            // shown.
            if (extra > 0) gold = gold + "+" + extra;
            string price = (string)goods["price"];
            // The product id is the price text without the currency sign, for example "￥6" becomes
            // "6", and it is bound as the button argument.
            string pidnum = price.Replace("￥", string.Empty);
            UIUtils.UpdateText(itemObj, "Text_coins", gold);
            UIUtils.UpdateText(itemObj, "Text_Rmb", price);
            
            UIUtils.AddBtnCallback(itemObj, "ShopButtonItem" + i, OnBuyItem, pidnum);
        }
    }

    void InitTimeCard(GameObject timeCardObj, JArray timeCardData)
    {
        for (int i = 0; i < timeCardData.Count; i++)
        {
            JObject goods = (JObject)timeCardData[i];
            GameObject itemObj = UIUtils.GetChildByName(timeCardObj, string.Format("ShopTimeCardItem{0}", i));
            string pidstr = (string)goods["pid"];
            // Example: pid "bs_30" gives price "30", displayed as "￥30", and the button sends
            // "bs_" + price, which rebuilds the original pid.
            string price = pidstr.Replace("bs_", string.Empty);
            UIUtils.UpdateText(itemObj, "Text_desc", (string)goods["desc2"]);
            UIUtils.UpdateText(itemObj, "Text_Score", "送" + (string)goods["point"] + "积分");
            UIUtils.UpdateText(itemObj, "Text_Count", (string)goods["desc"]);
            UIUtils.UpdateText(itemObj, "Text_Rmb", "￥" + price);
            UIUtils.AddBtnCallback(itemObj, "ShopTimeCardItem" + i, OnBuyItem, "bs_" + price);
        }
    }

    void OnBuyItem(object serialNumObj)
    {
        // Receives whichever id string InitCoinsUI, InitTimeCard or InitUIData bound to the
        // clicked button.
        string pid = (string)serialNumObj;

        Global.mNetHelper.ReqPayOrder(pid, (JObject resp) =>
        {
            string payinfo = (string)resp["data"];
            // If "alipay_sdk" appears anywhere in the data, it is treated as an order string for
            // the native pay call. Otherwise it must parse as JSON whose "response" is shown as a
            // toast; text that is not JSON makes JObject.Parse throw.
            int payindex = payinfo.LastIndexOf("alipay_sdk", System.StringComparison.Ordinal);
            if (payindex != -1)
            {
                NativeHelper.GetInstance().Alipay((string)resp["data"]);
            }
            else
            {
                JObject payobj = JObject.Parse(payinfo);
                Global.mToastMgr.CreatToast((string)payobj["response"]);
            }
        });
    }

    void OnIapComplete(JObject data)
    {
        // Code 0 with a receipt means paid, 1 means cancelled and 2 means failed; any other code
        // shows nothing.
        int code = UIUtils.TryGetValue<int>(data, "code");
        if (code == 0 && data["receipt"] != null)
        {
            // payinfo is serialized to a string and nested under "PayInfo", with the raw receipt
            // beside it.
            JObject payinfo = JObject.Parse("{}");
            payinfo.Add("openId", Global.mPlayer["unionid"]);
            payinfo.Add("orderId", mIapData["order_id"]);
            payinfo.Add("transactionIdentifier", data["transactionIdentifier"]);
            JObject iapinfo = JObject.Parse("{}");
            iapinfo.Add("PayInfo", payinfo.ToString());
            iapinfo.Add("receipt", data["receipt"]);
            string url = (string)mIapData["notify_url"];

            Global.mHttpUtil.Post_Backend(url, iapinfo, (int ret, JObject resp) =>
            {
                // A nonzero ret shows a verification-failed toast and returns before resp is read.
                if (ret != 0)
                {
                    Global.mToastMgr.CreatToast("验证失败！");
                    return;
                }

                int pcode = UIUtils.TryGetValue<int>(resp, "code");
                if (pcode == 0)
                {
                    Global.mToastMgr.CreatToast("充值成功");
                    // After a successful credit, the player data is reloaded so the balances can
                    // update.
                    Global.mNetHelper.GetUserInfo(null);
                }
                else
                {
                    Global.mToastMgr.CreatToast("交易失败(" + pcode + ")，请联系客服");
                }
            }, true);
        }
        else if (code == 1)
        {
            Global.mToastMgr.CreatToast("支付取消！");
        }
        else if (code == 2)
        {
            Global.mToastMgr.CreatToast("支付失败！");
        }
    }

    /// <summary>
    /// Handles "aliPayEvt" and "aliPayFailed", which are only subscribed while the page is shown;
    /// the payload is ignored.
    /// </summary>
    void OnPaySucess(JObject data = null)
    {
        Global.mToastMgr.CreatToast("支付成功!");
    }

    void OnPayFailed(JObject data = null)
    {
        Global.mToastMgr.CreatToast("支付失败！");
    }
}
