/*
 * Pop-up shown before a round starts, given an item JObject (id, cost, img, itemType) as page
 * data. It shows either the cost per round, the remaining free plays, or, for itemType 1 with
 * minute-card time left, a countdown, and refreshes the coin text on "UpdateUserInfo". Start opens
 * GameView straight away in test mode, or first asks the server and adds fields to its reply.
 * mIsRequestGame and a two-second coroutine block repeated start clicks. The other buttons open
 * the shop, reward rules, share-for-free and time-card pop-ups.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using PribeZa.UI;
using UnityEngine;

public class StartGameView : TTUIPage
{
    public StartGameView() : base(UIType.PopUp)
    {
        uiPath = "Prefabs/Main/Panel_StartGame";
    }

    /// <summary>
    /// Set on a start click and cleared by StartTimeDown after two seconds, whether or not the
    /// server has replied.
    /// </summary>
    bool mIsRequestGame = false;
    public override void Awake(GameObject go)
    {
        // OnEnter assigns this field again from m_data on every entry.
        mParams = (JObject)m_data;
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        // The bool argument becomes the isTest flag that OnStartGame unboxes.
        UIUtils.AddBtnCallback(gameObject, "Button_start", OnStartGame, false);
        UIUtils.AddBtnCallback(gameObject, "Button_test", OnStartGame, true);
        UIUtils.AddBtnCallback(gameObject, "Button_btnDetail", OnOpenDetail);
        UIUtils.AddBtnCallback(gameObject, "Btn_AddGold", OpenShop);
        UIUtils.AddBtnCallback(gameObject, "Button_rewardrule", () =>
        {
            Global.mUIMgr.OpenPopUI(nameof(RewardRuleView), (int)mParams["cost"]);
        });
        UIUtils.AddBtnCallback(gameObject, "Button_free", () =>
        {
            Global.mUIMgr.OpenPopUI(nameof(ShareFree), null);
        });
        UIUtils.AddBtnCallback(gameObject, "Button_timecard", () =>
        {
            NativeHelper.GetInstance().SendUmengEvent("takeplay");
            Global.mUIMgr.OpenPopUI(nameof(TimeCard), null);
        });
        EventKit.Subscribe("UpdateUserInfo", FreshData);
        // Updates the countdown text while minute-card time is running.
        EventKit.Subscribe("minuteTimeInfo", OnMinuteTimeInfo);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        EventKit.Unsubscribe("UpdateUserInfo", FreshData);
        EventKit.Unsubscribe("minuteTimeInfo", OnMinuteTimeInfo);
    }

    JObject mParams;
    public override void OnEnter()
    {
        base.OnEnter();
        mParams = (JObject)m_data;
        // A missing itemType defaults to 1, written into the page data object itself. It decides
        // whether the time-card button and the countdown are shown.
        if (mParams["itemType"] == null)
        {
            mParams["itemType"] = 1;
        }
        EventKit.Broadcast("UpdateUserInfo");
        bool showTimeCardBtn = ((int)mParams["itemType"] == 1);
        UIUtils.GetChildByName(gameObject, "Button_timecard").SetActive(showTimeCardBtn);

        UIUtils.UpdateImage(gameObject, "Image_detail", (string)mParams["img"]);
        // Both branches call UpdateDetail; with card time left, OnMinuteTimeInfo may then replace
        // the cost text with the countdown.
        if(Global.mInstance.mMinuteCardTime > 0)
        {
            UpdateDetail();
            OnMinuteTimeInfo();
        }else
        {
            UpdateDetail();
        }
    }

    void FreshData()
    {
        UIUtils.UpdateText(gameObject, "Text_gold", (string)Global.mPlayer["coins"]);
    }
    
    void OpenShop()
    {
        Global.mUIMgr.OpenPopUI(nameof(ShopView), null);
    }

    void OnOpenDetail()
    {
        Global.mNetHelper.OpenGoodsDetail((int)mParams["id"]);
    }

    void UpdateDetail()
    {
        UIUtils.UpdateText(gameObject, "Text_cost", (string)mParams["cost"]+ "币/局");
        Vector3 pos = UIUtils.GetChildByName(gameObject, "Text_cost").transform.localPosition;
        // An x of 62 leaves room for the gold icon; it is set to 0 when the icon is hidden for
        // free plays.
        int xPos = 62;
        UIUtils.GetChildByName(gameObject, "Image_goldicon").SetActive(true);
        UIUtils.UpdateImage(gameObject, "Image_detail", (string)mParams["img"]);
        // Free plays apply only to items costing 500 or less. Example: with free 2 and cost 300,
        // the free-play count replaces the cost text; with cost 600, the cost is still shown.
        if((int)Global.mPlayer["free"] > 0 && (int)mParams["cost"] <= 500)
        {
            UIUtils.GetChildByName(gameObject, "Image_goldicon").SetActive(false);
            UIUtils.UpdateText(gameObject, "Text_cost", string.Format("可免费{0}次", Global.mPlayer["free"]));
            xPos = 0;
        }
        UIUtils.GetChildByName(gameObject, "Text_cost").transform.localPosition = new Vector3(xPos, pos.y, pos.z);
    }
    void OnMinuteTimeInfo()
    {
        // The free-play display takes precedence, so no countdown is drawn over it.
        if ((int)Global.mPlayer["free"] > 0 && (int)mParams["cost"] <= 500)
        {
            return;
        }
        int time = Global.mInstance.mMinuteCardTime;
        // The countdown appears only for itemType 1; otherwise, or once the time reaches 0, the
        // cost view is restored.
        if(time > 0 && (int)mParams["itemType"] == 1)
        {
            UIUtils.GetChildByName(gameObject, "Image_goldicon").SetActive(false);
            UIUtils.UpdateText(gameObject, "Text_cost", UIUtils.FormatTwoTime(time));
            Vector3 pos = UIUtils.GetChildByName(gameObject, "Text_cost").transform.localPosition;
            UIUtils.GetChildByName(gameObject, "Text_cost").transform.localPosition = new Vector3(62, pos.y, pos.z);
        }else
        {
            UpdateDetail();
        }
    }

    void OnStartGame(object isTestParam)
    {
        if(mIsRequestGame)
        {
            return;
        }
        
        mIsRequestGame = true;
        // The two-second unlock starts on TTUIRoot.Instance before the request is sent.
        TTUIRoot.Instance.StartCoroutine(StartTimeDown());
        bool isTest = (bool)isTestParam;
        if(isTest)
        {
            // Test mode builds the reply locally without a server call, and isWinParam is always
            // false.
            JObject respJson = JObject.Parse("{}");
            respJson.Add("lipsCfg", mParams);
            respJson.Add("level", 1);
            respJson.Add("select_lips_id", mParams["id"]);
            respJson.Add("isTest", isTest);
            respJson.Add("isWinParam", false);
            GoBack();
            Global.mUIMgr.OpenPopUI(nameof(GameView), respJson);
        }else
        {
            Global.mNetHelper.DoStartGameReq((int)mParams["id"], 1, (JObject resp) =>
            {
                int code = (int)resp["errorCode"];
                if (code == 0)
                {
                    resp.Add("lipsCfg", mParams);
                    resp.Add("level", 1);
                    resp.Add("select_lips_id", mParams["id"]);
                    resp.Add("isTest", isTest);
                    int param = (int)resp["param"];
                    // isWinParam is true when the server's "param" is even: 4 gives true, 7 gives
                    // false.
                    resp.Add("isWinParam", (param % 2) == 0);
                    GoBack();
                    Global.mUIMgr.OpenPopUI(nameof(GameView), resp);
                }else
                {
                    // The error text is looked up in the first "errorcode" entry, keyed by the
                    // code as a string; a toast is shown only if a text is found.
                    JObject infoObj = (JObject)Global.mGameData.GetData("errorcode")[0];
                    string info = UIUtils.TryGetValue<string>(infoObj, code+ string.Empty);
                    if(!string.IsNullOrEmpty(info))
                    {
                        Global.mToastMgr.CreatToast(info);
                    }
                    // Code 101 also opens the shop.
                    if(code == 101)
                    {
                        Global.mUIMgr.OpenPopUI(nameof(ShopView), null);
                    }
                }
            });
        }
    }

    IEnumerator StartTimeDown()
    {
        yield return new WaitForSeconds(2);
        mIsRequestGame = false;
    }
}
