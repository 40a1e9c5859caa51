/*
 * Pop-up for buying and using minute cards. Awake reads the shop config and subscribes
 * UpdateDetail to "UpdateUserInfo" until OnDestroy. OnEnter adds the payment and "minuteTimeInfo"
 * handlers, which OnHide removes, then refreshes the detail and fills item rows from the config's
 * "timeCard" array. Buying sends a "bs_"-prefixed product id through the same order request used
 * by the shop and passes the returned order string to the native pay call. Using a card sends
 * "useMinuteCard", merges the reply into player data and broadcasts a refresh.
 */
using System;
using PribeZa.UI;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class TimeCard : TTUIPage
{
    public TimeCard()
        : base(UIType.PopUp)
    {
        uiPath = "Prefabs/Main/Panel_TimeCard";
    }

    JObject mShopCfg;
    public override void Awake(GameObject go)
    {
        mShopCfg = UIHelper.GetShopCfg();
        UIUtils.AddBtnCallback(go, "Button_Close", GoBack);
        UIUtils.AddBtnCallback(go, "Button_Use", OnUseTimeCard);
        EventKit.Subscribe("UpdateUserInfo", UpdateDetail);
    }

    public override void OnDestroy()
    {
        EventKit.Unsubscribe("UpdateUserInfo", UpdateDetail);
        base.OnDestroy();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        RegisterEvent();
        UpdateDetail();
        InitTimeCard(UIUtils.GetChildByName(gameObject, "Content_items"), (JArray)mShopCfg["timeCard"]);
    }

    public override void OnHide()
    {
        UnRegisterEvent();
        base.OnHide();
    }
    void RegisterEvent()
    {
        EventKit.Subscribe<JObject>("aliPayEvt", OnPaySucess);
        EventKit.Subscribe<JObject>("aliPayFailed", OnPayFailed);
        EventKit.Subscribe("minuteTimeInfo", OnMinuteTimeInfo);
    }

    void OnMinuteTimeInfo()
    {
        int time = Global.mInstance.mMinuteCardTime;
        // While time is left, only the countdown text changes. At 0 or below, a full refresh runs
        // only if the countdown is still visible, which switches the buttons back.
        if(time > 0)
        {
            UIUtils.UpdateText(gameObject, "Text_CountDown", UIUtils.FormatTwoTime(time));
        }else
        {
            bool countDownShown = UIUtils.GetChildByName(gameObject, "Text_CountDown").activeInHierarchy;
            if (countDownShown)
            {
                UpdateDetail();
            }
        }
    }

    void UnRegisterEvent()
    {
        EventKit.Unsubscribe<JObject>("aliPayEvt", OnPaySucess);
        EventKit.Unsubscribe<JObject>("aliPayFailed", OnPayFailed);
        EventKit.Unsubscribe("minuteTimeInfo", OnMinuteTimeInfo);
    }

    void OnUseTimeCard()
    {
        Global.mNetHelper.DoCommonRes("useMinuteCard", JObject.Parse("{}"), (JObject resp) =>
        {
            int code = (int)resp["errorCode"];
            if(code == 0)
            {
                // The reply is merged into the player data before the broadcast, so listeners read
                // the new card count.
                Global.mPlayer.UpdateData(resp);
                EventKit.Broadcast("UpdateUserInfo");
                UpdateDetail();
                Global.mToastMgr.CreatToast("使用包时卡成功!");
            }else
            {
                ErrorToast.ShowErrorToast(code);
            }
        });
    }

    void InitTimeCard(GameObject timeCardObj, JArray timeCardData)
    {
        for (int i = 0; i < timeCardData.Count; i++)
        {
            JObject goods = (JObject)timeCardData[i];
            // Rows are numbered from 1 here: config entry 0 fills "ShopTimeCardItem1".
            GameObject itemObj = UIUtils.GetChildByName(timeCardObj, string.Format("ShopTimeCardItem{0}", i+1));
            string pidstr = (string)goods["pid"];
            string price = pidstr.Replace("bs_", string.Empty);
            UIUtils.UpdateText(itemObj, "Text", (string)goods["desc2"]);
            UIUtils.UpdateText(itemObj, "Text_Score", "送" + (string)goods["point"] + "积分");
            UIUtils.UpdateText(itemObj, "Text_Count", (string)goods["desc"]);
            UIUtils.UpdateText(itemObj, "Text_Rmb", "￥" + price);
            UIUtils.AddBtnCallback(itemObj, "ShopTimeCardItem" + (i + 1), OnBuyItem, "bs_" + price);
        }
    }

    void UpdateDetail()
    {
        int time = Global.mInstance.mMinuteCardTime;
        // A negative remaining time is clamped to 0 before formatting.
        if(time < 0)
        {
            time = 0;
        }
        UIUtils.UpdateText(gameObject, "Text_nums", string.Format("已有{0}张", (int)Global.mPlayer["minuteCard"]));
        UIUtils.UpdateText(gameObject, "Text_CountDown", UIUtils.FormatTwoTime(time));
        // In-use state comes from the player's "minuteCardTime" field, not mMinuteCardTime. A
        // positive value shows Button_InUse in place of Button_Use.
        int leftTime = UIUtils.TryGetValue<int>(Global.mPlayer, "minuteCardTime");
        bool isInUse = leftTime > 0;
        UIUtils.GetChildByName(gameObject, "Button_Use").SetActive(!isInUse);
        UIUtils.GetChildByName(gameObject, "Button_InUse").SetActive(isInUse);
    }

    void OnBuyItem(object serialNumObj)
    {
        string pid = (string)serialNumObj;

        Global.mNetHelper.ReqPayOrder(pid, (JObject resp) =>
        {
            string payinfo = (string)resp["data"];
            // Any "alipay_sdk" text means an order string for the native pay call; anything else
            // must be JSON with a "response" to show as a toast.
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

    void OnPaySucess(JObject data = null)
    {
        // Refreshes the card count and buttons after a successful payment.
        UpdateDetail();
        Global.mToastMgr.CreatToast("支付成功!");
    }

    void OnPayFailed(JObject data = null)
    {
        Global.mToastMgr.CreatToast("支付失败！");
    }
}
