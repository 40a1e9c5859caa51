/*
 * Popup listing the user's own prize-draw participation. OnEnter regroups "participationRecord" by
 * status "ws" in the order 0, 1, 2, and each row shows product config, period, draw time, quantity
 * and status-specific text and colors. The detail button opens only ongoing items through
 * "DuoBaoItemData". The code button asks the server for the user's codes in that period and opens
 * them in the AllCodes popup.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using PribeZa.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// 我的夺宝记录
/// </summary>
public class MyDBRecord : TTUIPage
{
    private SuperScrollView.LoopListView2 mLoopListView;

    /// <summary>
    /// This array is reused across opens; OnEnter clears it before refilling it.
    /// </summary>
    JArray mDataList = new JArray();

    public MyDBRecord() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Duobao/Panel_MyDBRecord";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        mLoopListView = UIUtils.GetUI<SuperScrollView.LoopListView2>(go, "Scr_items");
        mLoopListView.InitListView(1, OnGetItemByIndex);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        JArray allData = (m_data as JObject)["participationRecord"] as JArray;
        mDataList.Clear();
        // Three passes group records by status while keeping their order inside each group; for
        // example, ws values [2,0,1,0] become 0,0,1,2. Records whose ws is not 0, 1 or 2 are never
        // added.
        for (int j = 0; j < 3; j++)
        {
            foreach (JObject item in allData)
            {
                if ((int)item["ws"] == j)
                {
                    mDataList.Add(item);
                }
            }
        }

        mLoopListView.SetListItemCount(mDataList.Count);
        UIUtils.GetChildByName(gameObject, "Image_nodata").SetActive(mDataList.Count == 0);
    }

    SuperScrollView.LoopListViewItem2 OnGetItemByIndex(SuperScrollView.LoopListView2 listView, int itemIndex)
    {
        // Indexes outside the regrouped data return null.
        if (itemIndex < 0 || itemIndex >= mDataList.Count)
        {
            return null;
        }
        SuperScrollView.LoopListViewItem2 item = listView.NewListViewItem("detail_info");
        UpdateItemDetail(item.gameObject, mDataList[itemIndex] as JObject);
        return item;
    }

    void UpdateItemDetail(GameObject itemObj, JObject itemData)
    {
        JObject oneData = UIHelper.GetOneWinData((string)itemData["id"]);
        // "et" is seconds since the Unix epoch, added to the epoch converted to local time; an
        // "et" of 0 shows the ongoing text instead of a date.
        System.DateTime startDate = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        System.DateTime endDate = startDate.AddSeconds((long)itemData["et"]);
        UIUtils.UpdateImage(itemObj, "Image_item", (string)oneData["img"]);
        UIUtils.UpdateText(itemObj, "Text_name", (string)oneData["name_title"]);
        UIUtils.UpdateText(itemObj, "Text_qihao", "期号:" + itemData["pi"]);
        string endTime = (long)itemData["et"] == 0 ? "进行中" : endDate.ToString("yyyy-MM-dd HH:mm:ss");
        UIUtils.UpdateText(itemObj, "Text_time", "开奖时间:" + endTime);
        UIUtils.UpdateText(itemObj, "Text_num", "购买数量:" + itemData["tn"]);
        // Both are hidden first, and each status case turns back on only what it needs.
        UIUtils.GetChildByName(itemObj, "Image_arrow").SetActive(false);
        UIUtils.GetChildByName(itemObj, "Text_other_num").SetActive(false);
        int ws = (int)itemData["ws"];
        // 0 is ongoing, shown in red with the arrow; 1 is won, shown in green with the winning
        // code; 2 is not won, shown in gray with the winning code and the winner's name.
        switch (ws)
        {
            case 0:
                UIUtils.UpdateText(itemObj, "Text_status", "进行中");
                UIUtils.GetUI<Text>(itemObj, "Text_status").color = new Color(1, 0, (float)48 / 255);
                UIUtils.GetChildByName(itemObj, "Text_other_num").SetActive(false);
                UIUtils.GetChildByName(itemObj, "Text_winner_detail").SetActive(false);
                UIUtils.GetChildByName(itemObj, "Image_arrow").SetActive(true);
                break;
            case 1:
                UIUtils.UpdateText(itemObj, "Text_other_num", "获奖号码:" + itemData["wc"]);
                UIUtils.UpdateText(itemObj, "Text_status", "中奖");
                UIUtils.GetUI<Text>(itemObj, "Text_status").color = new Color((float)75 / 255, (float)192 / 255, (float)43 / 255);
                UIUtils.GetUI<Text>(itemObj, "Text_other_num").color = new Color((float)75 / 255, (float)192 / 255, (float)43 / 255);
                UIUtils.GetChildByName(itemObj, "Text_winner_detail").SetActive(false);
                UIUtils.GetChildByName(itemObj, "Text_other_num").SetActive(true);
                break;
            case 2:
                UIUtils.UpdateText(itemObj, "Text_other_num", "获奖号码:" + itemData["wc"]);
                UIUtils.UpdateText(itemObj, "Text_status", "未中奖");
                UIUtils.UpdateText(itemObj, "Text_winner_detail", "获奖用户:" + itemData["wn"]);
                UIUtils.GetUI<Text>(itemObj, "Text_status").color = new Color((float)151 / 255, (float)151 / 255, (float)151 / 255);
                UIUtils.GetUI<Text>(itemObj, "Text_other_num").color = new Color((float)151 / 255, (float)151 / 255, (float)151 / 255);
                UIUtils.GetChildByName(itemObj, "Text_other_num").SetActive(true);
                UIUtils.GetChildByName(itemObj, "Text_winner_detail").SetActive(true);
                break;
        }
        UIUtils.AddBtnCallback(itemObj, "Button_detail", (object obj)=> {
            // ws is captured per row, so tapping a drawn item shows a toast, and only ongoing
            // items broadcast their data.
            if (ws != 0)
            {
                Global.mToastMgr.CreatToast("商品已开奖，请参与其他夺宝活动");
                return;
            }
            EventKit.Broadcast("DuoBaoItemData", itemData);
        });
        // The code button appears only when "tn" is present and greater than zero.
        if (itemData["tn"] != null && (int)itemData["tn"] > 0)
        {
            UIUtils.GetChildByName(itemObj, "Button_code").SetActive(true);
            UIUtils.AddBtnCallback(itemObj, "Button_code", (object obj) => {
                JObject msgData = JObject.Parse("{}");
                msgData.Add("periodId", itemData["pi"]);
                // The request sends only the periodId; a nonzero errorCode shows a failure toast,
                // and otherwise the returned ticketCodes are converted by
                // UIHelper.GetCodeFromStruct before the popup opens.
                Global.mNetHelper.DoCommonRes("lotteryPeriodIdUserCodes", msgData, (resp)=> {
                    int errorCode = (int)resp["errorCode"];
                    if (errorCode != 0)
                    {
                        Global.mToastMgr.CreatToast("未能获取成功！");
                        return;
                    }
                    JArray allcodes = UIHelper.GetCodeFromStruct(resp["ticketCodes"] as JArray);
                    Global.mUIMgr.OpenPopUI("AllCodes", allcodes);
                });
            });
        } else
        {
            UIUtils.GetChildByName(itemObj, "Button_code").SetActive(false);
        }
    }
}
