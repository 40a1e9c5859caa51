/*
 * Shows a list of lottery codes passed in as a JArray, three per row, in a recycling
 * LoopListView2. OnEnter takes the array from m_data, works out the row count and sizes the list.
 * The list then calls OnGetItemByIndex for each visible row. That method slices out the row's
 * codes and passes them to UpdateItemDetail, which joins them into one text line. The arrow image
 * appears only when there are more than six rows.
 */
using System;
using DG.Tweening;
using PribeZa.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperScrollView;
using UnityEngine;

/**
 * 全部夺宝码
 */
public class AllCodes : TTUIPage
{
    private JArray mDataList;
    private LoopListView2 mLoopListView;
    private const int mItemCountPerRow = 3; // 每行显示3个夺宝码
    private int mItemTotalCount;

    public AllCodes()
        : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Duobao/Panel_AllCodes";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        mLoopListView = UIUtils.GetUI<LoopListView2>(go, "Scr_view");
        // Starts with zero rows; the real count is set in OnEnter once the data is known.
        mLoopListView.InitListView(0, OnGetItemByIndex);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        mDataList = (JArray) m_data;
        mLoopListView.ResetListView();
        mItemTotalCount = mDataList.Count;
        // Ceiling division of codes by three: 7 codes give 2 full rows plus 1 for the remainder,
        // so 3 rows.
        int len = mItemTotalCount / mItemCountPerRow;
        if (mItemTotalCount % mItemCountPerRow > 0)
        {
            len++;
        }

        if (mItemTotalCount > 0 && len == 0)
        {
            len = 1;
        }

        mLoopListView.SetListItemCount(len);
        UIUtils.GetChildByName(gameObject, "Image_arrow").SetActive(len > 6);
    }

    private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int rowIndex)
    {
        // The bound accepts rows up to Count / 3; a row past the data yields an empty slice, and
        // UpdateItemDetail hides such an item.
        if (rowIndex < 0 || rowIndex > mDataList.Count / mItemCountPerRow)
        {
            return null;
        }

        LoopListViewItem2 item = listView.NewListViewItem("Scr_items");
        var data = JArray.Parse("[]");
        // Row 2 covers indices 6 to 8; the check below keeps only indices that exist, so the last
        // row may hold one or two codes.
        var startIndex = rowIndex * mItemCountPerRow;
        for (int j = startIndex; j < startIndex + mItemCountPerRow; j++)
        {
            if (j <= mDataList.Count - 1)
            {
                data.Add(mDataList[j]);
            }
        }

        UpdateItemDetail(item.gameObject, data);
        return item;
    }

    private void UpdateItemDetail(GameObject itemObj, JArray itemData)
    {
        if (itemData == null || itemData.Count <= 0)
        {
            itemObj.SetActive(false);
            return;
        }

        var codeStr = String.Empty;
        for (int i = 0; i < itemData.Count; i++)
        {
            codeStr += itemData[i];

            if (i != itemData.Count - 1)
            {
                codeStr += ",   ";
            }
        }
        
        UIUtils.UpdateText(itemObj, "Text_code", codeStr);
    }
}
