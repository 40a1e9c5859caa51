/*
 * Lists finished lottery periods two per row, each with the item image, name, period, winner and
 * winning code. OnEnter takes endPeriodList from the response passed by Duobao's history button,
 * toggles the empty-state image and sizes the recycling list. OnGetItemByIndex fills both slots of
 * each row through UpdateItemDetail. That method joins server fields with the item's local config.
 */
using PribeZa.UI;
using Newtonsoft.Json.Linq;
using SuperScrollView;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/**
 * 夺宝历史
 */
public class DBHistory : TTUIPage
{
    private JArray mDataList;
    private LoopListView2 mLoopListView;
    private const int mItemCountPerRow = 2;
    private int mItemTotalCount;

    public DBHistory()
        : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Duobao/Panel_DBHistory";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        mLoopListView = UIUtils.GetUI<LoopListView2>(go, "Scr_items");
        // Starts with one row; OnEnter sets the real count.
        mLoopListView.InitListView(1, OnGetItemByIndex);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        mDataList = (JArray) ((JObject) m_data)["endPeriodList"];
        mLoopListView.ResetListView();
        mLoopListView.SetListItemCount(0);
        UIUtils.GetChildByName(gameObject, "Image_nodata").SetActive(mDataList.Count == 0);
        mItemTotalCount = mDataList.Count;
        // 5 periods give 5 / 2 = 2 rows plus 1 for the remainder, so 3 rows.
        int len = mItemTotalCount / mItemCountPerRow;
        if (mItemTotalCount % mItemCountPerRow > 0)
        {
            len++;
        }

        mLoopListView.SetListItemCount(len);
    }

    private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int rowIndex)
    {
        // This bound is on the item count; the per-slot check below is what hides slots past the
        // last item.
        if (rowIndex < 0 || rowIndex >= mDataList.Count)
        {
            return null;
        }

        LoopListViewItem2 item = listView.NewListViewItem("RowItems");
        List<GameObject> itemList = new List<GameObject>();
        itemList.Add(UIUtils.GetChildByName(item.gameObject, "item1"));
        itemList.Add(UIUtils.GetChildByName(item.gameObject, "item2"));
        for (int i = 0; i < mItemCountPerRow; i++)
        {
            int itemIndex = rowIndex * mItemCountPerRow + i;
            if (itemIndex >= mItemTotalCount)
            {
                itemList[i].SetActive(false);
            }
            else
            {
                // Slots are reactivated because a recycled row may have had a slot hidden for an
                // earlier, shorter last row.
                itemList[i].SetActive(true);
                UpdateItemDetail(itemList[i], (JObject) mDataList[itemIndex]);
            }
        }

        return item;
    }

    private void UpdateItemDetail(GameObject itemObj, JObject itemData)
    {
        if (itemData == null)
        {
            itemObj.SetActive(false);
            return;
        }

        // Image and title come from the local config looked up by id; period, winner and code come
        // from the server fields pi, wn and wc.
        var oneWinData = UIHelper.GetOneWinData((string) itemData["id"]);
        UIUtils.UpdateImage(itemObj, "Image_item", (string) oneWinData["img"]);
        UIUtils.UpdateText(itemObj, "Text_name", (string) oneWinData["name_title"]);
        UIUtils.UpdateText(itemObj, "Text_qihao", "期号:" + itemData["pi"]);
        UIUtils.UpdateText(itemObj, "Text_winner_detail", "获奖用户:" + (string) itemData["wn"]);
        UIUtils.UpdateText(itemObj, "Text_other_num", "获奖号码:" + itemData["wc"]);
        UIUtils.AddBtnCallback(itemObj, "Button_tips", obj =>
        {
            Global.mToastMgr.CreatToast("商品已开奖，请参与其他夺宝活动");
        });
    }
}
