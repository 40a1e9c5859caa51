/*
 * Builds the hall page: a row of type buttons, the sub-type buttons for the chosen type, a
 * two-column virtualized grid of game items for the chosen type and sub-type, and a banner strip
 * that a 5-second timer advances while the page is shown. Selection moves through EventKit.
 * "onTypeEvent" stores the type and rebuilds the sub-type buttons, which resets the sub-type to 0,
 * refills the grid and broadcasts "onSubTypeEvent". Because this page also subscribes to
 * "onSubTypeEvent", that broadcast reaches OnSubTypeEvent and refills the grid again. Awake must
 * run before OnEnter, since OnEnter's broadcast relies on the list views and subscriptions created
 * there.
 */
using UnityEngine;
using PribeZa.UI;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using SuperScrollView;

public class HallView : TTUIPage
{
    /// <summary>
    /// Next banner index to scroll to. The timer increments it without wrapping, and
    /// OnGetBannerItemByIndex maps it back into mBannerCfg with a modulo.
    /// </summary>
    private int mBannerCount = 0;
    private LoopListView2 mLoopListView;
    /// <summary>
    /// OnGetRowItemByIndex looks up exactly two slots, "Game_Item1" and "Game_Item2", so this value
    /// must match the number of slots in the row prefab.
    /// </summary>
    private const int mItemCountPerRow = 2;
    private LoopListView2 mBannerListView;
    /// <summary>
    /// Each entry holds an "img" resource path and may hold an "openui" page name, which is opened
    /// when the banner is clicked.
    /// </summary>
    private List<JObject> mBannerCfg = new List<JObject>();

    /// <summary>
    /// Together these select the items that Global.mGameData returns. The type starts at 1 and is
    /// re-broadcast on every OnEnter.
    /// </summary>
    private int m_TypeIndex = 1;
    private int m_SubTypeIndex = 1;

    /// <summary>
    /// Cached count of mGameItemDataList, used by the row callback to hide slots past the end.
    /// </summary>
    private int mItemTotalCount = 1;
    private JArray mGameItemDataList = JArray.Parse("[]");

    public HallView() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Main/Panel_Hall";
    }

    public override void Awake(GameObject go)
    {
        // Only one banner is configured, and it has no "openui" key, so its click handler opens
        // nothing.
        JObject bannerdata = JObject.Parse("{}");
        bannerdata.Add("img", "Textures/main/banners/banner_1");
        mBannerCfg.Add(bannerdata);

        mLoopListView = UIUtils.GetUI<LoopListView2>(go, "Scr_MainItems");
        mBannerListView = UIUtils.GetUI<LoopListView2>(go, "BannerList");

        InitType();

        // The grid starts with zero rows; UpdateGameItems sets the real row count. The banner list
        // gets -1 instead of a count, and its item indices are wrapped by modulo in
        // OnGetBannerItemByIndex.
        mLoopListView.InitListView(0, OnGetRowItemByIndex);
        mBannerListView.InitListView(-1, OnGetBannerItemByIndex);

        UIUtils.AddBtnCallback(go, "Btn_AddGold", OpenShop);
        // Hides the scene child that has the same name as the banner prefab passed to
        // NewListViewItem.
        UIUtils.GetChildByName(go, "BannerItem").SetActive(false);

        // Each subscription here is paired with an Unsubscribe in OnDestroy; add and remove them
        // together.
        EventKit.Subscribe<int>("onSubTypeEvent", OnSubTypeEvent);
        EventKit.Subscribe<int>("onTypeEvent", OnTypeEvent);
        EventKit.Subscribe<JObject>("onGameItemEvent", OnGameItemEvent);
        EventKit.Subscribe("UpdateUserInfo", FreshData);
        EventKit.Subscribe<string>("SwitchMainView", OnSwitchMainView);
        mBannerListView.gameObject.GetComponent<ScrollRect>().enabled = false; //暂时关闭横滚

        UIUtils.GetChildByName(go, "Btn_AddLife").SetActive(true);
        UIUtils.AddBtnCallback(go, "Btn_AddLife", OpenShare);
    }

    public override void OnDestroy()
    {
        base.OnDestroy ();
        EventKit.Unsubscribe<int>("onSubTypeEvent", OnSubTypeEvent);
        EventKit.Unsubscribe<int>("onTypeEvent", OnTypeEvent);
        EventKit.Unsubscribe<JObject>("onGameItemEvent", OnGameItemEvent);
        EventKit.Unsubscribe("UpdateUserInfo", FreshData);
        EventKit.Unsubscribe<string>("SwitchMainView", OnSwitchMainView);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // Re-broadcasting the stored type runs OnTypeEvent, which rebuilds the sub-type buttons
        // and the grid each time the page is entered.
        EventKit.Broadcast("onTypeEvent", m_TypeIndex);
        EventKit.Broadcast("UpdateUserInfo");
        // Loops every 5 seconds until OnHide clears it, so the banner only moves while the page is
        // visible.
        TimersManager.SetLoopableTimer(this, 5f, OnTimerBanner);
    }

    public override void OnHide()
    {
        base.OnHide();

        TimersManager.ClearTimer(OnTimerBanner);
    }

    private void OnTimerBanner()
    {
        // The first tick moves to index 0 and the second to index 1. With a single config, every
        // index shows the same banner.
        mBannerListView.MovePanelToItemIndex(mBannerCount, 0);
        mBannerCount++;
    }

    private void OnSwitchMainView(string uiname)
    {
        // Only the page whose name matches stays active; any other page deactivates itself on the
        // same broadcast.
        bool isCurrent = uiname == name;
        gameObject.SetActive(isCurrent);
        if(isCurrent)
        {
            EventKit.Broadcast("OnPaoMaDeng", string.Empty);
            gameObject.transform.SetSiblingIndex(1);
            FreshData();
        }
    }

    private void OpenShop()
    {
        Global.mUIMgr.OpenPopUI("ShopView");
    }

    private void OpenShare()
    {
        Global.mUIMgr.OpenPopUI("ShareInvite");
    }

    private void FreshData()
    {
        // Reads the player's "coins" and "free" tokens as strings for the gold and life labels.
        UIUtils.UpdateText(gameObject, "Text_gold", (string)Global.mPlayer["coins"]);
        UIUtils.UpdateText(gameObject, "Text_life", (string)Global.mPlayer["free"]);
    }

    // ==================== event =====================
    private void OnSubTypeEvent(int itemType)
    {
        m_SubTypeIndex = itemType;
        UpdateGameItems();
    }

    private void OnGameItemEvent(JObject obj)
    {
        Global.mUIMgr.OpenPopUI("StartGameView", obj);
    }

    private void OnTypeEvent(int itemType)
    {
        m_TypeIndex = itemType;
        InitSubType();
    }

    // ==================== function =====================

    private void InitType()
    {
        // Uses gameObject rather than the go argument, so gameObject must already be set when
        // Awake runs.
        GameObject parent = UIUtils.GetChildByName(gameObject, "Content_Type");

        JArray data = Global.mGameData.GetTypeList();

        for (int i = 0; i < data.Count; i++)
        {
            GameObject item = Instantiate(Resources.Load("Prefabs/Main/Type_Btn")) as GameObject;
            item.transform.SetParent(parent.transform,false);
            item.GetComponent<TypeBtn>().InitData((JObject)data[i]);
        }
    }

    private void InitSubType()
    {
        // Every type change starts again at sub-type 0.
        m_SubTypeIndex = 0;

        ScrollRect parent = UIUtils.GetUI<ScrollRect>(gameObject, "Scr_SubType");

        JArray data = Global.mGameData.GetSubTypeList(m_TypeIndex);

        // Each old button detaches its event through RemoveEvent before it is destroyed. Destroy
        // takes effect at the end of the frame, so the children stay in place while this loop
        // runs.
        foreach (Transform tr in parent.content.transform)
        {
            if (tr != parent.content)
            {
                tr.gameObject.GetComponent<SubTypeBtn>().RemoveEvent();
                Destroy(tr.gameObject);
            }
        }

        for (int i = 0; i < data.Count; i++)
        {
            GameObject item = Instantiate(Resources.Load("Prefabs/Main/SubType_Btn")) as GameObject;
            item.transform.SetParent(parent.content.transform,false);
            item.GetComponent<SubTypeBtn>().InitData((JObject)data[i]);
        }

        // Refills the grid for sub-type 0. The broadcast that follows also runs OnSubTypeEvent
        // here, which refills the grid a second time with the same indices.
        UpdateGameItems();

        EventKit.Broadcast("onSubTypeEvent",m_SubTypeIndex);
    }

    private void UpdateGameItems( )
    {
        mGameItemDataList = Global.mGameData.GetItemArray(m_TypeIndex, m_SubTypeIndex);

        // Dropping to zero rows before setting the real count makes the list request every row
        // again for the new data.
        mLoopListView.SetListItemCount(0);

        mItemTotalCount = mGameItemDataList.Count;

        // Ceiling division: 5 items give 5/2 = 2 with remainder 1, so 3 rows; 4 items give exactly
        // 2 rows.
        int count = mItemTotalCount / mItemCountPerRow;
        if (mItemTotalCount % mItemCountPerRow > 0)
        {
            ++count;
        }

        mLoopListView.SetListItemCount(count);
    }

    LoopListViewItem2 OnGetBannerItemByIndex(LoopListView2 listView, int itemIndex)
    {
        if (itemIndex < 0)
        {
            return null;
        }

        if (mBannerCfg.Count <= 0)
        {
            return null;
        }
        // For example, with 3 configs, itemIndex 7 maps to config 1.
        int curIndex = itemIndex % mBannerCfg.Count;

        LoopListViewItem2 item = listView.NewListViewItem("BannerItem");
        UIUtils.UpdateImage(item.gameObject, "Banner_view", (string)mBannerCfg[curIndex]["img"]);
        // The click handler uses the curIndex captured here, and opens a page only when that
        // config has an "openui" value.
        UIUtils.AddBtnCallback(item.gameObject, "Button",
            (obj) =>
            {
                if(mBannerCfg[curIndex]["openui"] != null)
                {
                    Global.mUIMgr.OpenPopUI((string)mBannerCfg[curIndex]["openui"]);
                }
            }
        );

        return item;
    }

    LoopListViewItem2 OnGetRowItemByIndex(LoopListView2 listView, int rowIndex)
    {
        if (rowIndex < 0)
        {
            return null;
        }
        LoopListViewItem2 item = listView.NewListViewItem("GameRowItems");

        List<GameObject> itemlist = new List<GameObject>();
        itemlist.Add(UIUtils.GetChildByName(item.gameObject, "Game_Item1"));
        itemlist.Add(UIUtils.GetChildByName(item.gameObject, "Game_Item2"));

        for (int i = 0; i < mItemCountPerRow; i++)
        {
            // Row 2 covers items 4 and 5. With 5 items, item 5 is out of range, so the second slot
            // is hidden.
            int idx = rowIndex * mItemCountPerRow + i;
            if (idx >= mItemTotalCount)
            {
                itemlist[i].SetActive(false);
            }
            else
            {
                itemlist[i].SetActive(true);

                Game_Item gameItem = itemlist[i].GetComponent<Game_Item>();
                // Each Game_Item is initialised once, tracked by mIsInited, and recycled rows only
                // get their data updated.
                if (!gameItem.mIsInited)
                {
                    gameItem.Init();
                }
                gameItem.UpdateData(mGameItemDataList[idx] as JObject);
            }
        }

        return item;
    }
}
