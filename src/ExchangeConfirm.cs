/*
 * Shows a popup for confirming an exchange. OnEnter takes the clicked entry's JSON as page data
 * and collects every on-sale prop id in the same category as that entry's id. It lays these ids
 * out two per row in a looping list. The ColorItemsClicked event feeds UpdateSelect, which
 * refreshes the top detail panel and the remembered selection. The exchange button sends the
 * selected id to a pay-order request and passes the returned payload to the native Alipay call.
 * Payment results arrive as events that are subscribed from OnEnter until OnHide.
 */
using System;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using SuperScrollView;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using static Global;
using static UIHelper;
using static UIUtils;

public class ExchangeConfirm : TTUIPage
{
    private JObject mColorParams;
    private LoopListView2 mLoopListView;
    private const int mItemCountPerRow = 2;
    private int mItemTotalCount;
    /// <summary>
    /// -1 means nothing is selected; while it holds, the exchange button and the item image do
    /// nothing.
    /// </summary>
    private int mSelectColorId = -1;
    /// <summary>
    /// Holds bare prop ids, not config objects; each row reads two consecutive ids from it.
    /// </summary>
    private JArray mShowData;
    private GameObject mTop_Detail;

    public ExchangeConfirm() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Exchange/Panel_ExchangeConfirm";
    }

    public override void Awake(GameObject go)
    {
        mLoopListView = GetUI<LoopListView2>(go, "ScrollView");
        AddBtnCallback(go, "Button_Close", GoBack);
        AddBtnCallback(go, "Button_Exchange", OnExchangedClicked);
        AddBtnCallback(go, "Image_item", () =>
        {
            if (mSelectColorId != -1)
                mNetHelper.OpenGoodsDetail(mSelectColorId);
        });
        mLoopListView.InitListView(0, OnGetRowItemByIndex);
        mTop_Detail = GetChildByName(go, "Top_Detail");
        // Stays subscribed from Awake to OnDestroy, so the broadcast in OnEnter always reaches
        // UpdateSelect.
        EventKit.Subscribe<int>("ColorItemsClicked", UpdateSelect);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        EventKit.Unsubscribe<int>("ColorItemsClicked", UpdateSelect);
    }

    private void OnPaySucess(JObject data = null)
    {
        mToastMgr.CreatToast("兑换成功！");
    }

    private void OnPayFailed(JObject data = null)
    {
        mToastMgr.CreatToast("兑换失败！");
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Clears the rows left from a previous opening before mShowData is rebuilt.
        mLoopListView.SetListItemCount(0);
        mColorParams = (JObject) m_data;
        mSelectColorId = (int) mColorParams["id"];
        // The category is the id divided by 10000 in integer division, so id 20003 gives 2; config
        // entries with the same quotient are listed.
        var curCategory = (int) Mathf.Ceil(mSelectColorId / 10000);
        JArray propCfgs = mGameData.GetData("propCfg");
        mShowData = JArray.Parse("[]");
        foreach (JObject propCfg in propCfgs)
        {
            if ((int) propCfg["sale"] == -1) continue;
            var category = (int) Mathf.Ceil((int) propCfg["id"] / 10000);
            if (category == curCategory) mShowData.Add((int) propCfg["id"]);
        }

        mItemTotalCount = mShowData.Count;
        // Rounds up so an odd item still gets its own row: 5 ids give 2 full rows plus 1, so 3
        // rows.
        int count = mItemTotalCount / mItemCountPerRow;
        if (mItemTotalCount % mItemCountPerRow > 0)
            count++;
        mLoopListView.SetListItemCount(count);
        // Runs after the list is sized, so the top panel starts on the entry that opened the page.
        EventKit.Broadcast("ColorItemsClicked", mSelectColorId);
        // Paired with the unsubscribes in OnHide, so success and failure toasts appear only
        // between entering and hiding the popup.
        EventKit.Subscribe<JObject>("aliPayEvt", OnPaySucess);
        EventKit.Subscribe<JObject>("aliPayFailed", OnPayFailed);
    }

    private void UpdateSelect(int id)
    {
        mSelectColorId = id;
        var data = GetExchangeCfg(id);
        UpdateText(mTop_Detail, "Text_subname", (string) data["name2"]);
        UpdateText(mTop_Detail, "Text_name", (string) data["name1"]);
        UpdateText(mTop_Detail, "Text_Rmb", "RMB " + (string) data["dispay"] + " +");
        UpdateText(mTop_Detail, "Text_rmb_score", (string) data["point"]);
        // The coin price is dispay times 100, so dispay 12 shows 1200 coins.
        UpdateText(mTop_Detail, "Text_coins", "金币 " + (int) data["dispay"] * 100 + " +");
        UpdateText(mTop_Detail, "Text_coins_score", (string) data["point"]);
        UpdateImage(mTop_Detail, "Image_item", (string) data["icon"]);
    }

    private LoopListViewItem2 OnGetRowItemByIndex(LoopListView2 listView, int rowIndex)
    {
        if (rowIndex < 0)
        {
            return null;
        }

        var item = listView.NewListViewItem("Color_rowItem");
        var itemScript = item.GetComponent<ColorItemRow>();
        var rowData = JArray.Parse("[]");
        // Row r covers ids 2r and 2r+1. With 5 ids, row 2 gets only index 4, because index 5 would
        // pass the end.
        int colorIndex = rowIndex * mItemCountPerRow;
        rowData.Add(mShowData[colorIndex]);
        if (colorIndex + 1 <= mShowData.Count - 1)
        {
            rowData.Add(mShowData[colorIndex + 1]);
        }

        itemScript.InitData(rowData);

        return item;
    }

    private void OnExchangedClicked()
    {
        if (mSelectColorId == -1) return;
        var apiname = "buy_goods";
        // Requests a buy_goods order for the selected id, which is passed to the request as a
        // string.
        mNetHelper.ReqPayOrder(apiname, (resp) =>
        {
            var alipay = (string) resp["data"];
            // A response containing alipay_sdk is treated as an order string for the native Alipay
            // call. Anything else is parsed as JSON, and its response field is shown as a toast.
            var msg_content_index = alipay.LastIndexOf("alipay_sdk", StringComparison.Ordinal);
            if (msg_content_index != -1)
            {
                NativeHelper.GetInstance().Alipay((string) resp["data"]);
            }
            else
            {
                JObject json = JObject.Parse(alipay);
                mToastMgr.CreatToast((string) json["response"]);
            }
        }, mSelectColorId + string.Empty);
    }

    public override void OnHide()
    {
        base.OnHide();
        EventKit.Unsubscribe<JObject>("aliPayEvt", OnPaySucess);
        EventKit.Unsubscribe<JObject>("aliPayFailed", OnPayFailed);
    }
}
