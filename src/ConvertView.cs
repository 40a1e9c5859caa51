/*
 * Popup with two tabs, score history and exchange history, each backed by its own LoopListView2
 * and JArray. Selecting a tab asks the network helper for history of type index+1, shows that
 * tab's subview and swaps the tab sprites. The reply is routed by the type captured at request
 * time, so a late reply still fills the list it was requested for. Both lists build rows from the
 * same "ConvertListItem" prefab. OnEnter reopens the first tab every time.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PribeZa.UI;
using System.Collections.Generic;

/// <summary>
/// 兑换记录
/// </summary>
public class ConvertView : TTUIPage {

    SuperScrollView.LoopListView2 mScoreHistoryList;

    SuperScrollView.LoopListView2 mExchangeHistoryList;

    List<GameObject> mSubviews = new List<GameObject>();

    /// <summary>
    /// 1 means score history and 2 means exchange history; SelectView derives it as tab index + 1.
    /// </summary>
    int mCurType = 1;

    /// <summary>
    /// Both arrays start empty, so the list callbacks see a count of 0 before any reply arrives.
    /// </summary>
    JArray mScoreListData = JArray.Parse("[]");

    JArray mExchangeListData = JArray.Parse("[]");

    public ConvertView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/EXchange/Panel_Convert";
    }
    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(go, "Button_Close", GoBack);
        UIUtils.AddBtnCallback(go, "Button1", SelectView, 0);
        UIUtils.AddBtnCallback(go, "Button2", SelectView, 1);
        // mSubviews is indexed by tab, so index 0 is score history and index 1 is exchange
        // history, matching the SelectView arguments on the buttons.
        mSubviews.Add(UIUtils.GetChildByName(gameObject, "ScoreHistory"));
        mSubviews.Add(UIUtils.GetChildByName(gameObject, "ExchangeHistory"));
        mScoreHistoryList = UIUtils.GetUI<SuperScrollView.LoopListView2>(go, "ScoreHistoryList");
        // Both lists start with zero items; OnData sets the real count once the data arrives.
        mScoreHistoryList.InitListView(0, OnUpdateScoreList);
        mExchangeHistoryList = UIUtils.GetUI<SuperScrollView.LoopListView2>(go, "ExchangeHistoryList");
        mExchangeHistoryList.InitListView(0, OnUpdateExchangeList);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    SuperScrollView.LoopListViewItem2 OnUpdateScoreList(SuperScrollView.LoopListView2 listView, int index)
    {
        // Indexes outside the loaded data return null instead of reading past the array.
        if (index < 0 || index >= mScoreListData.Count)
        {
            return null;
        }
        JObject listItemData = (JObject)mScoreListData[index];

        SuperScrollView.LoopListViewItem2 item = listView.NewListViewItem("ConvertListItem");
        ConvertListItem listItem = item.GetComponent<ConvertListItem>();
        // Items returned by NewListViewItem may already have been set up, so Init runs only while
        // the flag is still unset.
        if (!listItem.mIsInited)
        {
            listItem.Init();
        }
        listItem.UpdateData(listItemData);
        return item;
    }

    SuperScrollView.LoopListViewItem2 OnUpdateExchangeList(SuperScrollView.LoopListView2 listView, int index)
    {
        if (index < 0 || index >= mExchangeListData.Count)
        {
            return null;
        }
        // This mirrors OnUpdateScoreList but reads the exchange array.
        JObject listItemData = (JObject)mExchangeListData[index];

        SuperScrollView.LoopListViewItem2 item = listView.NewListViewItem("ConvertListItem");
        ConvertListItem listItem = item.GetComponent<ConvertListItem>();
        if (!listItem.mIsInited)
        {
            listItem.Init();
        }
        listItem.UpdateData(listItemData);
        return item;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        SelectView(0);
    }

    void OnData(int type, JArray data)
    {
        // Data is routed by the type it was asked for: 1 fills score history, 2 fills exchange
        // history.
        if (type == 1)
        {
            // The reply array replaces the old one entirely, and the list count is reset to match
            // it.
            mScoreListData = data;
            mScoreHistoryList.SetListItemCount(mScoreListData.Count);
        } else
        {
            mExchangeListData = data;
            mExchangeHistoryList.SetListItemCount(mExchangeListData.Count);
        }
    }

    void SelectView(object index)
    {
        int selectIndex = (int)index;
        mCurType = selectIndex + 1;
        // This local copy is what the lambda captures, so the callback keeps the type of this
        // request even if mCurType changes before the reply.
        int type = mCurType;
        Global.mNetHelper.GetExchangeHistory(mCurType, data => OnData(type, data));
        // The loop covers the two tabs; for example, selectIndex 1 shows ExchangeHistory, gives
        // Button2 the list_tab3 sprite, and sets Button1 back to list_tab2.
        for (int i = 0; i <= 1; i++)
        {
            if (selectIndex == i)
            {
                mSubviews[i].SetActive(true);
                UIUtils.UpdateBtnSprite(gameObject, "Button" + (i + 1), "Textures/playerinfo/list_tab3");
            } else
            {
                mSubviews[i].SetActive(false);
                UIUtils.UpdateBtnSprite(gameObject, "Button" + (i + 1), "Textures/playerinfo/list_tab2");
            }
        }
    }

}
