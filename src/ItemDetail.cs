/*
 * Detail popup for one prize-draw item. OnEnter deep-copies the JObject passed in, then
 * OnUpdateDetail fills the banner, sale progress, remaining count, period and first codes. The
 * sub-list shows either current-period purchase records or past-period winners; two buttons switch
 * mSelectIndex and rebuild the list through UpdateListView. While shown, the page listens for
 * "OnUpdateCode" and closes itself when it fires; OnHide removes that listener and empties the
 * list. Other buttons open the rules, all-codes and buy-code popups, passing the copied data.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using PribeZa.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// 夺宝商品详情
/// </summary>
public class ItemDetail : TTUIPage
{
    private SuperScrollView.LoopListView2 mLoopListView;

    /// <summary>
    /// Holds the rows of the active tab; UpdateListView reassigns it, and OnGetItemByIndex reads
    /// from it.
    /// </summary>
    private JArray mDataList;

    private float mMainScrollHValue = 1;

    /// <summary>
    /// 1 selects current purchase records; any other value selects past winner records.
    /// </summary>
    private int mSelectIndex = 1;

    JObject mItemDetail = JObject.Parse("{}");

    public ItemDetail() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Duobao/Panel_ItemDetail";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        UIUtils.AddBtnCallback(gameObject, "Button_Rule", () => {
            Global.mUIMgr.OpenPopUI("DBRules");
        });
        UIUtils.AddBtnCallback(gameObject, "Button_precent", () => {
            mSelectIndex = 1;
            UpdateListView();
        });
        UIUtils.AddBtnCallback(gameObject, "Button_history", () => {
            mSelectIndex = 2;
            UpdateListView();
        });
        UIUtils.AddBtnCallback(gameObject, "Button_allCode", () => {
            // The all-codes popup receives the copied "ticketCodes" array, not the caller's
            // original.
            Global.mUIMgr.OpenPopUI("AllCodes", mItemDetail["ticketCodes"] as JArray);
        });
        UIUtils.AddBtnCallback(gameObject, "Button_jifen", () => {
            Global.mUIMgr.OpenPopUI("BuyCode", mItemDetail);
        });
        mLoopListView = UIUtils.GetUI<SuperScrollView.LoopListView2>(go, "SubList");
        mLoopListView.InitListView(0, OnGetItemByIndex);
    }
        
    public override void OnEnter()
    {
        // The page resets to the purchase tab on each open, before OnUpdateDetail calls
        // UpdateListView.
        mSelectIndex = 1;
        base.OnEnter();
        // Empties the copy shown last time before taking a copy of the new one from m_data, so the
        // caller's object stays whole.
        mItemDetail.RemoveAll();
        mItemDetail = (JObject)(m_data as JObject).DeepClone();
        // The main content is moved back to the origin, so a reopened page starts at the same
        // position.
        UIUtils.GetChildByName(gameObject, "Content_main").transform.localPosition = new Vector3(0, 0, 0);

        OnUpdateDetail();

        // This subscription is paired with the unsubscribe in OnHide, so the handler is attached
        // only while the page is shown.
        EventKit.Subscribe<JArray>("OnUpdateCode", OnUpdateCodes);
    }
        
    public override void OnHide()
    {
        base.OnHide();
        EventKit.Unsubscribe<JArray>("OnUpdateCode", OnUpdateCodes);
        mLoopListView.SetListItemCount(0);
    }

    SuperScrollView.LoopListViewItem2 OnGetItemByIndex(SuperScrollView.LoopListView2 listView, int rowIndex)
    {
        // Only the lower bound is checked here; the upper bound comes from the count set in
        // UpdateListView.
        if (rowIndex < 0)
        {
            return null;
        }


        SuperScrollView.LoopListViewItem2 item = listView.NewListViewItem("SubListItem");

        UpdateItemDetail(item.gameObject, mDataList[rowIndex] as JObject);
        return item;
    }

    void UpdateItemDetail(GameObject itemObj, JObject itemData)
    {
        // Row kind is decided by whether "wc" is present: winner records read pi, wn, wc, et and
        // wh, while purchase records read tn, un, tm and uh.
        bool isHistory = itemData["wc"] != null;
        // The default icon is set first, so the row shows it until the async loader replaces it
        // with the head image.
        UIUtils.UpdateImage(itemObj, "Image_Head", "Textures/common/defalut_icon");
        UIUtils.GetChildByName(itemObj, "Text_name").SetActive(!isHistory);
        UIUtils.GetChildByName(itemObj, "Text_name_history").SetActive(isHistory);
        UIUtils.GetChildByName(itemObj, "Text_name_wincode").SetActive(isHistory);
        long time = 0;
        string head = string.Empty;
        if (isHistory)
        {
            UIUtils.UpdateText(itemObj, "Text_desc", string.Format("<color=#000000>{0}期</color>", itemData["pi"]));
            UIUtils.UpdateText(itemObj, "Text_name_history", "获奖用户:" + (string)itemData["wn"]);
            UIUtils.UpdateText(itemObj, "Text_name_wincode", "获奖号码:" + (string)itemData["wc"]);
            time = (long)itemData["et"];
            head = (string)itemData["wh"];
        } else {
            UIUtils.UpdateText(itemObj, "Text_desc", string.Format("<color=#000000>获得</color><color=#FF7F00>{0}</color><color=#000000>夺宝码</color>", itemData["tn"]));
            UIUtils.UpdateText(itemObj, "Text_name", (string)itemData["un"]);
            time = (long)itemData["tm"];
            head = (string)itemData["uh"];
        }
        
        // Times are seconds since the Unix epoch, added to the epoch converted to local time; for
        // example, 86400 shows one day after the local epoch.
        System.DateTime startDate = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        System.DateTime date = startDate.AddSeconds(time);
        UIUtils.UpdateText(itemObj, "Text_time", date.ToString("yyyy-MM-dd HH:mm:ss"));

        Image imgHead = UIUtils.GetUI<Image>(itemObj, "Image_Head");
        Global.mAsyncImgLoader.SetAsyncImage(head, imgHead, false);
    }

    void OnUpdateDetail()
    {
        JObject oneWinData = UIHelper.GetOneWinData((string)mItemDetail["id"]);
        UIUtils.UpdateImage(gameObject, "Image_banners", (string)oneWinData["img_desc"][0]);
        float percent = 0;
        // A total of zero leaves percent at 0, which avoids a division by zero.
        if ((int)mItemDetail["totalTicketNum"] != 0)
        {
            percent = ((int)mItemDetail["soldTicketNum"]) * 1.0f / (int)mItemDetail["totalTicketNum"];
        }
        // For example, 3 sold of 1000 gives 0.3, which floors to 0 and is raised to 1, so any sale
        // shows at least 1%; 999 of 1000 shows 99.
        int p = (int)Mathf.Floor(percent * 100);
        if ((int)mItemDetail["soldTicketNum"] > 0 && p == 0)
        {
            p = 1;
        }
        UIUtils.UpdateText(gameObject, "Text_on_go_process", "夺宝码已售" + p + "%");
        // Remaining is total minus sold; for example, 1000 and 250 show 750/1000.
        UIUtils.UpdateText(gameObject, "Text_left", string.Format("夺宝码剩余 :{0}/{1}", (int)mItemDetail["totalTicketNum"] - (int)mItemDetail["soldTicketNum"], mItemDetail["totalTicketNum"]));
        UIUtils.UpdateText(gameObject, "Text_qihao", string.Format("当前期号 :{0}", mItemDetail["periodId"]));
        UIUtils.GetUI<ProgressBar>(gameObject, "Image_progress").SetProgressValue(percent);
        UIUtils.UpdateText(gameObject, "Text_name", (string)oneWinData["name_title"]);
        UIUtils.UpdateText(gameObject, "Text_onecode_price", string.Format("<color=#ffffff><size=40>{0}</size></color><color=#0fffff><size=24>积分=1夺宝码</size></color>", (string)oneWinData["code_price"]));
        UpdateListView();
        UpdateCodes(mItemDetail["ticketCodes"] as JArray);
    }

    void UpdateCodes(JArray allCodes)
    {
        string codeStr = string.Empty;
        // At most the first ten codes are joined, each followed by a comma; for example, ["a","b"]
        // becomes "a,b,".
        for (int i = 0; i < 10; i++)
        {
            if (i <= allCodes.Count - 1)
            {
                codeStr = codeStr + (string)allCodes[i] + ",";
            }
        }
        UIUtils.UpdateText(gameObject, "Text_allCode", codeStr);
        // Visibility is decided from the stored ticketCodes rather than the argument: with no
        // codes, the code-left text shows and the AllCode block is hidden.
        bool hasCodes = (mItemDetail["ticketCodes"] as JArray).Count > 0;
        UIUtils.GetChildByName(gameObject, "Text_code_left").SetActive(!hasCodes);
        UIUtils.GetChildByName(gameObject, "AllCode").SetActive(hasCodes);
    }

    /// <summary>
    /// Any code update closes the page; the array passed in is not used.
    /// </summary>
    void OnUpdateCodes(JArray allCodes)
    {
        GoBack();
    }

    void UpdateListView()
    {
        // The count is set to zero before the real count, so the list is rebuilt from scratch when
        // the tab changes.
        mLoopListView.SetListItemCount(0);
        bool isHistory = mSelectIndex != 1;
        UIUtils.GetChildByName(gameObject, "Image_line_h").SetActive(isHistory);
        UIUtils.GetChildByName(gameObject, "Image_line_p").SetActive(!isHistory);
        mDataList = isHistory ? mItemDetail["endPeriodWinRecord"] as JArray : mItemDetail["curPeriodPurchaseRecord"] as JArray;
        Debuger.Log("mDataList   " + mDataList);
        mLoopListView.SetListItemCount(mDataList.Count);
        // The no-data image shows only when the chosen record array is empty.
        UIUtils.GetChildByName(gameObject, "Image_nodata").SetActive(mDataList.Count == 0);
    }
}
