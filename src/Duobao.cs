/*
 * Main lottery page: shows current treasure items two per row in a recycling list and opens the
 * rules, my-records, history, item-detail and win popups. OnEnter takes the item array from m_data
 * and sizes the list. It subscribes to the DuoBaoItemData and OnUpdateCode events, and shows the
 * win popup once if the player carries a lotteryWin flag. DuoBaoItemData fetches one item's detail
 * and opens ItemDetail. OnUpdateCode, broadcast after a purchase, refetches the current periods
 * and rebuilds the list. OnHide removes both subscriptions.
 */
using UnityEngine;
using Text = UnityEngine.UI.Text;
using PribeZa.UI;
using PribeZa.Tool;
using PribeZa.DesignPattern;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperScrollView;

using UnityEngine.Networking;
using HttpUtils;
using Object = UnityEngine.Object;
using System.Timers;

/**
 * 夺宝
 */
public class Duobao : PribeZa.UI.TTUIPage
{
    private JArray mItemsData = JArray.Parse("[]");
    private LoopListView2 mLoopListView;
    /// <summary>
    /// OnGetItemRowByIndex fetches exactly two slot children per row, so this value has to match
    /// that count.
    /// </summary>
    private int mItemCountPerRow = 2; //每行显示的个数
    private int mItemTotalCount; // 总数

    public Duobao()
        : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Duobao/Panel_Duobao";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        mLoopListView = UIUtils.GetUI<LoopListView2>(go, "scr_items");
        mLoopListView.InitListView(0, OnGetItemRowByIndex);
        // 规则
        UIUtils.AddBtnCallback(gameObject, "Button_Rule", () => { Global.mUIMgr.OpenPopUI("DBRules");});
        // 我的夺宝
        UIUtils.AddBtnCallback(gameObject, "Button_My",
            () =>
            {
                // Records are fetched on each click; a nonzero errorCode opens nothing, and a
                // missing participationRecord becomes an empty array before MyDBRecord opens.
                Global.mNetHelper.DoCommonRes("lotteryParticipationRecord", JObject.Parse("{}"), resp =>
                {
                    var errCode = (int) resp["errorCode"];
                    if (errCode != 0)
                    {
                        return;
                    }

                    resp["participationRecord"] = resp["participationRecord"] == null
                        ? JArray.Parse("[]")
                        : resp["participationRecord"];
                    Global.mUIMgr.OpenPopUI("MyDBRecord", resp);
                });
            });
        // 夺宝历史
        UIUtils.AddBtnCallback(gameObject, "Button_History",
            () =>
            {
                Global.mNetHelper.DoCommonRes("lotteryEndPeriodList", JObject.Parse("{}"), resp =>
                {
                    var errCode = (int) resp["errorCode"];
                    if (errCode != 0)
                    {
                        return;
                    }

                    // DBHistory casts endPeriodList to a JArray and reads its Count, so a missing
                    // list is replaced with an empty one here.
                    resp["endPeriodList"] = resp["endPeriodList"] == null ? JArray.Parse("[]") : resp["endPeriodList"];
                    Global.mUIMgr.OpenPopUI("DBHistory", resp);
                });
            });
        
    }
    
    public override void OnEnter()
    {
        base.OnEnter();
        mItemsData = (JArray) m_data;
        mLoopListView.SetListItemCount(0);
        UpdateList();
        // Subscriptions are made on every enter and removed in OnHide; the two must stay paired or
        // handlers would be added again on each entry.
        EventKit.Subscribe<JObject>("DuoBaoItemData", OnDuoBaoItemData);
        EventKit.Subscribe<JArray>("OnUpdateCode", OnUpdateCodes);

        if (Global.mPlayer["lotteryWin"] != null && (bool) Global.mPlayer["lotteryWin"])
        {
            // The flag is cleared before the request so the win popup opens only once, even if the
            // page is entered again.
            Global.mPlayer["lotteryWin"] = false;
            Global.mNetHelper.DoCommonRes("lotteryWinInfo", JObject.Parse("{}"), resp =>
            {
                Global.mUIMgr.OpenPopUI("DBWinDetail", resp);
            });
        }
    }

    // 更新列表
    private void UpdateList()
    {
        mItemTotalCount = mItemsData.Count;
        // Ceiling division: 5 items give 2 full rows plus 1, so 3 rows.
        int len = mItemTotalCount / mItemCountPerRow;
        if (mItemTotalCount % mItemCountPerRow > 0)
        {
            len++;
        }

        mLoopListView.SetListItemCount(len);
    }

    /**
    * 更新可见列表的Cells 
    */
    private void OnUpdateCodes(JArray allCodes)
    {
        // The list is emptied before the request; if the reply carries a nonzero errorCode it
        // stays at zero rows. The event's array argument is not used.
        mLoopListView.SetListItemCount(0);
        Global.mNetHelper.DoCommonRes("lotteryCurPeriodList", JObject.Parse("{}"),
            resp =>
            {
                var errCode = (int) resp["errorCode"];
                if (errCode == 0)
                {
                    var curPeriodList = (JArray) resp["curPeriodList"];
                    if (curPeriodList == null)
                    {
                        curPeriodList = JArray.Parse("[]");
                    }

                    mItemsData = curPeriodList;
                    UpdateList();
                }
            });
    }
    
    public override void OnHide()
    {
        base.OnHide();
        EventKit.Unsubscribe<JObject>("DuoBaoItemData", OnDuoBaoItemData);
        EventKit.Unsubscribe<JArray>("OnUpdateCode", OnUpdateCodes);
    }

    // 单个商品点击详情
    private void OnDuoBaoItemData(JObject itemData)
    {
        JObject msgData = JObject.Parse("{}");
        msgData.Add("treasureId", itemData["id"]);
        // Unlike the close path in BuySuccess, this handler prepares the response without checking
        // errorCode before opening ItemDetail.
        Global.mNetHelper.DoCommonRes("lotteryCurTreasureDetail", msgData, resp =>
        {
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

            resp["id"] = itemData["id"];
            Global.mUIMgr.OpenPopUI("ItemDetail", resp);
        });
    }

    // 每行item
    private LoopListViewItem2 OnGetItemRowByIndex(LoopListView2 listView, int rowIndex)
    {
        if (rowIndex < 0 || rowIndex >= mItemsData.Count)
        {
            return null;
        }

        LoopListViewItem2 item = listView.NewListViewItem("ItemRow");
        List<GameObject> items = new List<GameObject>();
        items.Add(UIUtils.GetChildByName(item.gameObject, "OneItem1"));
        items.Add(UIUtils.GetChildByName(item.gameObject, "OneItem2"));

        for (int i = 0; i < mItemCountPerRow; i++)
        {
            // Row 2 of 5 items covers indices 4 and 5; index 5 is past the end, so OneItem2 is
            // hidden.
            int itemIndex = rowIndex * mItemCountPerRow + i;
            if (itemIndex >= mItemTotalCount)
            {
                items[i].SetActive(false);
            }
            else
            {
                // Slots are reactivated because a recycled row may carry a slot hidden for an
                // earlier short row; ItemDuobao.UpdateData fills the visible one.
                items[i].SetActive(true);
                var comp = items[i].GetComponent<ItemDuobao>();
                comp.UpdateData((JObject) mItemsData[itemIndex]);
            }
        }

        return item;
    }
}
