/*
 * Runs the agent popup: non-agents get a pay panel or a notice, while agents get three record
 * views (yongjin, tixian and team) that are switched by buttons. Agent status is read again from
 * Global.mPlayer["agent"] whenever the view is rebuilt, so OnPaySucess only has to set that field
 * and call InitView. Each record view posts to the same backend path with a "type" of 1 or 2 (the
 * yongjin tabs), 3 (tixian) or 4 (team). It clears its list first, and on reply stores a JArray
 * that the matching item callback reads by index. OnEnter subscribes to the invite-code and
 * payment events, and OnHide removes them again.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using PribeZa.EventSys;
using PribeZa.UI;

using DG.Tweening;
using SuperScrollView;

public class Agent : TTUIPage
{
    /// <summary>
    /// Filled on the first OnSubviewList call, and both lists share indices: 0 is view_yongjin with
    /// UpdateYongJin, 1 is view_tixian with UpdateTixian, and 2 is view_team with UpdateTeam.
    /// </summary>
    private List<Action> mSubViewInitFunc = new List<Action>();
    private List<GameObject> mSubViewObj = new List<GameObject>();
    /// <summary>
    /// Each list view stays null until the first reply of its Update method, which finds it and
    /// initializes it with zero items; that is why the Update methods check for null before
    /// clearing it.
    /// </summary>
    private LoopListView2 mTixianListview;
    private LoopListView2 mTeamListview;
    private LoopListView2 mYongjinListview;

    /// <summary>
    /// Either 1 or 2, set by Button_tab1 and Button_tab2; it is sent as the request "type" and
    /// decides which tab button gets the selected sprite.
    /// </summary>
    private int mYongjinType = 1;

    /// <summary>
    /// Replaced by each reply and read by index in the item callbacks, so a list view's item count
    /// has to come from the array its callback reads.
    /// </summary>
    private JArray mYongJinListData = JArray.Parse("[]");
    private JArray mTixianListData = JArray.Parse("[]");
    private JArray mTeamListData = JArray.Parse("[]");

    /// <summary>
    /// Only a cache: InitView, OnSubviewList and OnUpdateInviteCode each recompute it from
    /// Global.mPlayer["agent"] before using it.
    /// </summary>
    private bool mIsAgent = false;
    public Agent() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Agent/Panel_Agent";
    }
    public override void Awake(GameObject go)
    {
        // Awake only binds buttons; the views are built on every OnEnter.
        UIUtils.AddBtnCallback(this.gameObject, "Button_Close", this.GoBack);
        UIUtils.AddBtnCallback(this.gameObject, "Button_beagent", this.OpenPayAgent);
        UIUtils.AddBtnCallback(this.gameObject, "Button_invite", this.ShowEnterCode);
        UIUtils.AddBtnCallback(this.gameObject, "Button_tx_help", OnTixianHelp);
        UIUtils.AddBtnCallback(this.gameObject, "Button_tx_tx", DoTixian);

        UIUtils.AddBtnCallback(this.gameObject, "Button_okpay", DoPayAgent);

        // The tab buttons store the type and then fetch again at once.
        UIUtils.AddBtnCallback(this.gameObject, "Button_tab1", () =>
        {
            mYongjinType = 1;
            UpdateYongJin();
        });
        UIUtils.AddBtnCallback(this.gameObject, "Button_tab2", () =>
        {
            mYongjinType = 2;
            UpdateYongJin();
        });
        // Button1 to Button3 pass 0, 1 and 2 as the boxed index that OnSubviewList unboxes;
        // Button4 is bound separately to the share popup.
        for (int i = 1; i < 4; ++i)
        {
            UIUtils.AddBtnCallback(this.gameObject, "Button" + i, OnSubviewList, i - 1);
        }
        UIUtils.AddBtnCallback(this.gameObject, "Button4", OpenAgentShare);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Every entry starts back on the first yongjin tab.
        this.mYongjinType = 1;
        InitView();
        EventKit.Subscribe("OnUpdateInviteCode", OnUpdateInviteCode);
        EventKit.Subscribe<JObject>("aliPayEvt", OnPaySucess);
        EventKit.Subscribe<JObject>("aliPayFailed", OnPayFailed);
        Global.mNetHelper.GetUserInfo(null);
    }

    void InitView()
    {
        // A missing or zero agent field means not an agent; -1 then shows the pay panel, while 0
        // opens the yongjin view.
        var isnotagnet = Global.mPlayer["agent"] == null || (int)Global.mPlayer["agent"] == 0;
        mIsAgent = !isnotagnet;
        if (isnotagnet)
        {
            OnSubviewList(-1);
        }
        else
        {
            OnSubviewList(0);
        }
        this.gameObject.GetChildByName("charge_info").SetActive(!isnotagnet);
        OnUpdateInviteCode();
    }

    public override void OnHide()
    {
        base.OnHide();
        // Removes the three handlers added in OnEnter, so events raised while the page is hidden
        // don't reach it.
        EventKit.Unsubscribe<JObject>("aliPayEvt", OnPaySucess);
        EventKit.Unsubscribe<JObject>("aliPayFailed", OnPayFailed);
        EventKit.Unsubscribe("OnUpdateInviteCode", OnUpdateInviteCode);
    }

    void OnPaySucess(JObject data = null)
    {
        // Setting the agent field before InitView is what lets InitView see the new status and
        // open the yongjin view instead of the pay panel.
        Global.mPlayer["agent"] = 1;
        this.mIsAgent = true;
        this.gameObject.GetChildByName("pay_agent").SetActive(false);
        Global.mToastMgr.CreatToast("支付成功!");
        InitView();
    }
    void OnPayFailed(JObject data = null)
    {
        Global.mToastMgr.CreatToast("支付失败！");
    }

    void OnTixianHelp()
    {
        Global.mUIMgr.OpenPopUI("TixianHelp", null);
    }

    void ShowEnterCode()
    {
        Global.mUIMgr.OpenPopUI("EnterCode", null);
    }

    /// <summary>
    /// Takes object because the button helper passes its extra argument boxed. For non-agents, -1
    /// shows pay_agent, any other index shows no_agent, and every subview is hidden. For agents,
    /// only the subview at the index stays active and its loader runs.
    /// </summary>
    void OnSubviewList(object index)
    {
        var curIndex = (int)index;
        if (mSubViewInitFunc.Count <= 0)
        {
            mSubViewInitFunc.Add(UpdateYongJin);
            mSubViewInitFunc.Add(UpdateTixian);
            mSubViewInitFunc.Add(UpdateTeam);
            mSubViewObj.Add(gameObject.GetChildByName("view_yongjin"));
            mSubViewObj.Add(gameObject.GetChildByName("view_tixian"));
            mSubViewObj.Add(gameObject.GetChildByName("view_team"));
        }

        bool isnotagnet = Global.mPlayer["agent"] == null || (int)Global.mPlayer["agent"] == 0;
        mIsAgent = !isnotagnet;

        if (!mIsAgent)
        {
            if (curIndex == -1)
            {
                gameObject.GetChildByName("no_agent").SetActive(false);
                gameObject.GetChildByName("pay_agent").SetActive(true);
            }
            else
            {
                gameObject.GetChildByName("no_agent").SetActive(true);
                gameObject.GetChildByName("pay_agent").SetActive(false);
            }
            for (int i = 0; i < mSubViewObj.Count; i++)
            {
                mSubViewObj[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < mSubViewObj.Count; i++)
            {
                mSubViewObj[i].SetActive(curIndex == i);
            }
            // A negative index, such as the -1 from OpenPayAgent, leaves every subview hidden and
            // loads nothing.
            if (mSubViewInitFunc.Count < curIndex || curIndex < 0)
            {
                return;
            }
            mSubViewInitFunc[curIndex]?.Invoke();
            this.gameObject.GetChildByName("no_agent").SetActive(false);
        }
    }

    /// <summary>
    /// Clears the old rows before posting, so switching tabs doesn't leave the previous tab's
    /// records on screen while the reply is pending.
    /// </summary>
    void UpdateYongJin()
    {
        var url = Global.mCfg.OrderUrl + "/khj/appapi/recordytw";
        var reqData = JObject.Parse("{}");
        reqData.Add("uId", Global.mPlayer["userId"]);
        reqData.Add("unionId", Global.mPlayer["unionId"]);
        reqData.Add("type", mYongjinType);
        mYongJinListData.RemoveAll();
        if (mYongjinListview != null)
        {
            mYongjinListview.SetListItemCount(0);
        }
        Global.mHttpUtil.Post_Backend(url, reqData, (ret, resp) =>
        {
            // Missing totals default to 0 and missing data to an empty array, so the casts below
            // have values to convert.
            resp["a_num"] = resp["a_num"] == null ? 0 : resp["a_num"];
            resp["b_num"] = resp["b_num"] == null ? 0 : resp["b_num"];
            resp["data"] = resp["data"] == null ? JArray.Parse("[]") : resp["data"];

            var go = gameObject.GetChildByName("view_yongjin");
            go.SetActive(true);
            if (mYongjinListview == null)
            {
                mYongjinListview = go.GetUI<LoopListView2>("Scr_yongjin");
                mYongjinListview.InitListView(0, OnyongjinListItem);
            }
            // Amounts arrive in thousandths: an a_num of 12500 becomes 12.5 and shows as 12.50
            // with the usual two decimals.
            string str_a = ((int)resp["a_num"] / 1000.0f).ToString("F");
            string str_b = ((int)resp["b_num"] / 1000.0f).ToString("F");
            go.UpdateText("Text_tab1", string.Format("一级用户({0})元", str_a));
            go.UpdateText("Text_tab2", string.Format("二级用户({0})元", str_b));
            // For i = 1 and 2, the tab that matches mYongjinType gets list_tab1 and the other tab
            // gets list_tab2.
            for (int i = 1; i < 3; i++)
            {
                string path = i == mYongjinType ? "Textures/common/list_tab1" : "Textures/common/list_tab2";
                go.UpdateBtnSprite("Button_tab" + i, path);
            }

            // The item callback reads from this array, so it is assigned before the count is set.
            mYongJinListData = (JArray)resp["data"];
            mYongjinListview.SetListItemCount(mYongJinListData.Count);
        }, true);
    }

    LoopListViewItem2 OnyongjinListItem(LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }
        LoopListViewItem2 item = listView.NewListViewItem("yongjin_item");
        JObject itemData = mYongJinListData[index] as JObject;
        // operParam is Base64 text that decodes to an id and a name joined by '|'; if there is no
        // '|', the ID and name texts are not updated, while money and time always are.
        var idAndName = Global.mHttpUtil.Base64Decode((string)itemData["operParam"]);
        var parts = idAndName.Split('|');
        if (parts.Length > 1)
        {
            item.gameObject.UpdateText("Text_ID", parts[0]);
            item.gameObject.UpdateText("Text_name", parts[1]);
        }
        // Same thousandths scaling as the totals.
        string money = ((int)itemData["changeNum"] / 1000.0f).ToString("F");
        item.gameObject.UpdateText("Text_money", money + "元");
        item.gameObject.UpdateText("Text_time", (string)itemData["time"]);
        return item;
    }

    /// <summary>
    /// Same request as UpdateYongJin but with type 3; the remaining balance shown below comes from
    /// Global.mPlayer["money"], not from this reply.
    /// </summary>
    void UpdateTixian()
    {
        var url = Global.mCfg.OrderUrl + "/khj/appapi/recordytw";
        var reqData = JObject.Parse("{}");
        reqData.Add("uId", Global.mPlayer["userId"]);
        reqData.Add("unionId", Global.mPlayer["unionId"]);
        reqData.Add("type", 3);
        mTixianListData.RemoveAll();
        if (mTixianListview != null)
        {
            mTixianListview.SetListItemCount(0);
        }
        Global.mHttpUtil.Post_Backend(url, reqData, (ret, resp) =>
        {
            // Here "data" is a JSON-encoded string rather than an array, and it is parsed further
            // down; a missing one is an empty list.
            resp["data"] = resp["data"] == null ? "[]" : resp["data"];

            var go = gameObject.GetChildByName("view_tixian");

            go.SetActive(true);
            if (mTixianListview == null)
            {
                mTixianListview = go.GetUI<LoopListView2>("Scr_tixian");
                mTixianListview.InitListView(0, OnTixianListItem);
            }

            mTixianListData = JArray.Parse((string)resp["data"]);
            mTixianListview.SetListItemCount(mTixianListData.Count);

            // Also in thousandths, so a money value of 25000 shows as 25.00.
            var txremine = ((int)Global.mPlayer["money"] / 1000.0f).ToString("F");
            go.UpdateText("Text_tx_remine", string.Format("<size=32>当前剩余:</size><size=48>{0}元</size>", txremine));
        }, false);
    }

    LoopListViewItem2 OnTixianListItem(LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }
        LoopListViewItem2 item = listView.NewListViewItem("item_tixian");
        JObject itemData = mTixianListData[index] as JObject;

        string money = ((int)itemData["changeNum"] / 1000.0f).ToString("F");
        item.gameObject.UpdateText("Text_money", money + "元");
        item.gameObject.UpdateText("Text_time", (string)itemData["time"]);
        return item;
    }

    /// <summary>
    /// Type 4 request; as in UpdateTixian, its data is a JSON-encoded string that is parsed into
    /// the team array.
    /// </summary>
    void UpdateTeam()
    {
        var url = Global.mCfg.OrderUrl + "/khj/appapi/recordytw";
        var reqData = JObject.Parse("{}");
        reqData.Add("uId", Global.mPlayer["userId"]);
        reqData.Add("unionId", Global.mPlayer["unionId"]);
        reqData.Add("type", 4);
        mTeamListData.RemoveAll();
        if (mTeamListview != null)
        {
            mTeamListview.SetListItemCount(0);
        }
        Global.mHttpUtil.Post_Backend(url, reqData, (ret, resp) =>
        {
            resp["data"] = resp["data"] == null ? "[]" : resp["data"];

            var go = gameObject.GetChildByName("view_team");
            go.SetActive(true);
            if (mTeamListview == null)
            {
                mTeamListview = go.GetUI<LoopListView2>("Scr_team");
                mTeamListview.InitListView(0, OnTeamListItem);
            }

            mTeamListData = JArray.Parse((string)resp["data"]);
            mTeamListview.SetListItemCount(mTeamListData.Count);
        }, false);
    }

    LoopListViewItem2 OnTeamListItem(LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }
        LoopListViewItem2 item = listView.NewListViewItem("item_team");
        JObject itemData = mTeamListData[index] as JObject;

        // nike is Base64 and is decoded for the name; an agent value of 0 shows the
        // ordinary-player label and any other value shows the agent label, both in the Text_money
        // slot.
        var name = Global.mHttpUtil.Base64Decode((string)itemData["nike"]);
        item.gameObject.UpdateText("Text_ID", (string)itemData["id"]);
        item.gameObject.UpdateText("Text_name", name);
        string identity = ((int)itemData["agent"] == 0) ? "普通玩家" : "代理";
        item.gameObject.UpdateText("Text_money", identity);
        item.gameObject.UpdateText("Text_time", (string)itemData["regTime"]);
        return item;
    }
    void OpenAgentShare()
    {
        Global.mUIMgr.OpenPopUI("ShareAgent", null);
    }
    void OpenPayAgent()
    {
        // Shows the pay panel; for an agent, the -1 call also hides every subview.
        this.gameObject.GetChildByName("pay_agent").SetActive(true);
        OnSubviewList(-1);
    }
    void DoTixian()
    {
        // Checks the balance locally first: a money value of 9999 is 9.999 and is refused with a
        // toast, while 10000 is exactly 10 and goes through. On errorCode 0, the reply updates the
        // player data and index 1 reloads the tixian view, which redraws the remaining balance
        // from it.
        if ((int)Global.mPlayer["money"] / 1000.0f < 10.0f)
        {
            Global.mToastMgr.CreatToast("账号余额大于10元方可提现");
            return;
        }
        Global.mNetHelper.DoCommonRes("exchangeMoney", JObject.Parse("{}"), (resp) =>
        {
            var errCode = (int)resp["errorCode"];

            if (errCode == 0)
            {
                Global.mToastMgr.CreatToast("提现成功，请关注微信现金到账信息");
                Global.mPlayer.UpdateData(resp);
                OnSubviewList(1);
            }
            else
            {
                ErrorToast.ShowErrorToast(errCode);
            }
        });
    }

    void OnUpdateInviteCode()
    {
        // The invite button shows only while masterId is missing or 0; for agents this also hides
        // the pay and no_agent panels, and charge_info follows agent status either way.
        var masterIdInvalid = Global.mPlayer["masterId"] == null || (int)Global.mPlayer["masterId"] == 0;
        this.gameObject.GetChildByName("Button_invite").SetActive(masterIdInvalid);

        var isnotagnet = Global.mPlayer["agent"] == null || (int)Global.mPlayer["agent"] == 0;
        mIsAgent = !isnotagnet;
        if (mIsAgent)
        {
            this.gameObject.GetChildByName("pay_agent").SetActive(false);
            this.gameObject.GetChildByName("no_agent").SetActive(false);
        }

        this.gameObject.GetChildByName("charge_info").SetActive(!isnotagnet);
    }

    void DoPayAgent()
    {
        // Requests a pay order for the fixed "dl_98" item. A data string that contains
        // "alipay_sdk" goes to the native Alipay call; any other is parsed as JSON and its
        // response field is shown as a toast. The page learns the payment outcome only through the
        // aliPayEvt and aliPayFailed handlers subscribed in OnEnter.
        Global.mNetHelper.ReqPayOrder("dl_98",
             (resp) =>
             {
                 var data = (string)resp["data"];
                 var res = data.LastIndexOf("alipay_sdk", StringComparison.Ordinal);
                 if (res != -1)
                 {
                     NativeHelper.GetInstance().Alipay((string)resp["data"]);
                 }
                 else
                 {
                     var aliData = JObject.Parse(data);
                     Global.mToastMgr.CreatToast((string)aliData["response"]);
                 }
             }, null);
    }

}
