/*
 * Runs the main exchange page, whose config holds one array of entries per tab. OnSelectGroup
 * picks a tab, swaps the tab sprites and backgrounds, and resizes the looping list. The list then
 * builds ExchangeItem cells from the chosen array. A cell click arrives as ExchangeItemClicked and
 * opens the ExchangeConfirm popup with that entry. Coin and score texts refresh through the
 * UpdateUserInfo event and whenever SwitchMainView selects this page.
 */
using DG.Tweening;
using LitJson;
using Newtonsoft.Json.Linq;
using SuperScrollView;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.UI;
using static Global;
using static UIHelper;
using static UIUtils;

public class ExchangeView : TTUIPage
{
    public ExchangeView() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Exchange/Panel_Exchange";
    }

    private JArray mExchangeData;
    private LoopListView2 mLoopListView;
    /// <summary>
    /// 0 for the first tab and 1 for the second; it indexes mExchangeData directly.
    /// </summary>
    private int mSelectIndex;
    private JArray mSelectData;

    public override void Awake(GameObject go)
    {
        mExchangeData = mGameData.GetData("exchangeCfg");
        Debug.Log(mExchangeData.ToString());
        mLoopListView = GetUI<LoopListView2>(go, "ScrollView");
        mLoopListView.InitListView(1, OnGetItemByIndex);
        AddBtnCallback(gameObject, "Button_1", OnSelectGroup, 0);
        AddBtnCallback(gameObject, "Button_2", OnSelectGroup, 1);
        // Starts on the first tab, so mSelectData is set and the list is sized.
        OnSelectGroup(0);
        EventKit.Subscribe<JObject>("ExchangeItemClicked", OnExchangeItemClicked);
        EventKit.Subscribe("UpdateUserInfo", FreshData);
        EventKit.Subscribe<string>("SwitchMainView", OnSwitchMainView);
        AddBtnCallback(go, "Btn_AddGold", (object obj) => { Global.mUIMgr.OpenPopUI("ShopView"); });
        
        AddBtnCallback(go, "Btn_AddScore", (object obj) =>
        {
            Global.mUIMgr.OpenPopUI("ConvertView");
        });
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        EventKit.Unsubscribe<JObject>("ExchangeItemClicked", OnExchangeItemClicked);
        EventKit.Unsubscribe("UpdateUserInfo", FreshData);
        EventKit.Unsubscribe<string>("SwitchMainView", OnSwitchMainView);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // FreshData is subscribed to this event in Awake, so entering the page refreshes the coin
        // and score texts.
        EventKit.Broadcast("UpdateUserInfo");
    }

    private void OnSwitchMainView(string uiname)
    {
        // The page hides itself unless the broadcast names it. When shown, it moves to sibling
        // index 1 and refreshes its balances.
        bool isThisPage = uiname == name;
        gameObject.SetActive(isThisPage);
        if (isThisPage)
        {
            gameObject.transform.SetSiblingIndex(1);
            FreshData();
        }
    }

    private void FreshData()
    {
        UpdateText(gameObject, "Text_gold", (string) mPlayer["coins"]);
        UpdateText(gameObject, "Text_score", (string) mPlayer["score"]);
    }

    private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0 || index >= mSelectData.Count)
        {
            return null;
        }

        var item = listView.NewListViewItem("Exchange_Item");
        var itemScript = item.GetComponent<ExchangeItem>();
        // The guard keeps a cell that comes back already initialised from getting a second click
        // handler.
        if (!itemScript.mIsInited)
        {
            itemScript.Init();
        }

        itemScript.UpdateData((JObject) mSelectData[index]);
        return item;
    }

    private void OnSelectGroup(object IndexObj)
    {
        mSelectIndex = (int) IndexObj;
        // The active tab gets list_tab1 and the other tab gets list_tab2.
        if (mSelectIndex == 0)
        {
            UpdateBtnSprite(gameObject, "Button_1", "Textures/common/list_tab1");
            UpdateBtnSprite(gameObject, "Button_2", "Textures/common/list_tab2");
        }

        if (mSelectIndex == 1)
        {
            UpdateBtnSprite(gameObject, "Button_2", "Textures/common/list_tab1");
            UpdateBtnSprite(gameObject, "Button_1", "Textures/common/list_tab2");
        }

        GetChildByName(gameObject, "Image_bg_1").SetActive(mSelectIndex == 0);
        GetChildByName(gameObject, "Image_bg_2").SetActive(mSelectIndex == 1);
        // The chosen tab's array length becomes the list length, so OnGetItemByIndex rejects any
        // index outside it.
        mSelectData = (JArray) mExchangeData[mSelectIndex];
        mLoopListView.SetListItemCount(mSelectData.Count);
    }

    private void OnExchangeItemClicked(JObject itemData)
    {
        NativeHelper.GetInstance().SendUmengEvent("ShopMal");
        // The entry becomes ExchangeConfirm's page data, and its id selects the category that
        // popup lists.
        mUIMgr.OpenPopUI("ExchangeConfirm", itemData);
    }
}
