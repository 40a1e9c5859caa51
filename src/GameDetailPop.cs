/*
 * Shows the detail popup for one game round in a single virtual scroll list: a header row with the
 * player's own standing, a tab row, and then either the current round's ranking or the past
 * winners' list. OnEnter copies the round fields out of the JObject passed in as m_data and fills
 * the list with the current ranking. The tab row broadcasts happyGame_listType, which lands in
 * changeListBytype. That method picks the list, fetching past winners from the server when none
 * are held, and reload resizes the scroll list so OnGetItemByIndex builds rows from listType.
 * startGame checks coins and asks the server to start the round before opening the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PribeZa.UI;
using System;
using Assets.Scripts.Game;
using Newtonsoft.Json.Linq;
using SuperScrollView;
using DG.Tweening;

public class GameDetailPop : TTUIPage
{
    public LoopListView2 mLoopListView;
    public int state;           //游戏状态 0:进行中  1:已暂停  2:今日已售罄
    public int totalPlayingNum;
    public int curPlayingNum;
    public int myHighest;
    public int myRanking;
    public JArray RankingList_cur;
    public JArray RankingList_last;
    public int listType;        //列表类型 0:当期排名  1:上期获奖名单

    const string uiname = "GameDetailPop";
    private GameObject node_top;
    int periodId;
    int coin_cost;

    public GameDetailPop() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/happyEliminate/popPrefab/GameDetailPop";
    }

    public override void Awake(GameObject go)
    {
        mLoopListView = UIUtils.GetChildByName(gameObject, "Scroll View").GetComponent<LoopListView2>();
        // Starts with zero rows; rows appear only once reload sets a count, and each visible row
        // is requested through OnGetItemByIndex.
        mLoopListView.InitListView(0, OnGetItemByIndex, null);
        // Unsubscribed in OnDestroy, so the page reacts to tab switches for as long as it exists.
        EventKit.Subscribe<int>("happyGame_listType", changeListBytype);
    }

    public override void OnEnter()
    {
        mLoopListView.SetListItemCount(0);

        node_top = UIUtils.GetChildByName( gameObject, "node_top" );
        GameObject btn_back = UIUtils.GetChildByName(node_top, "btn_back");
        UIUtils.AddBtnCallback(btn_back, (object obj) =>
        {
            backToHall();
        }, 0);

        UIUtils.AddBtnCallback(UIUtils.GetChildByName(gameObject, "btn_startGame"), (object obj) =>
        {
            startGame();
        }, 0);

        JObject data = (JObject)m_data;
        state = (int)data.GetValue("state");
        totalPlayingNum = (int)data.GetValue("totalPlayingNum");
        curPlayingNum = (int)data.GetValue("curPlayingNum");
        myHighest = (int)data.GetValue("myHighest");
        myRanking = (int)data.GetValue("myRanking");
        periodId = (int)data.GetValue("periodId");
        coin_cost = (int)data.GetValue("coin");

        RankingList_cur = (JArray)data.GetValue("periodRankingList");
        // Cleared on every entry so the past-winner list is fetched again for the round now shown.
        RankingList_last = null;

        reload(0);
    }

    void reload(int ptype)
    {
        listType = ptype;

        // Two fixed rows (header and tabs) come first; e.g. 5 current entries give 7 rows, and a
        // tab whose list is still null shows only those two.
        int rowCount = 2;
        if (ptype == 0 && RankingList_cur != null)
        {
            rowCount += RankingList_cur.Count;
        }
        else if (ptype == 1 && RankingList_last != null)
        {
            rowCount += RankingList_last.Count;
        }

        mLoopListView.SetListItemCount(rowCount);
    }

    private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }
        LoopListViewItem2 item = null;
        if (index == 0)
        {
            item = listView.NewListViewItem("GameDetail_prefab1");
            item.GetComponent<GameDetail_Item1>().initItem((JObject)m_data);
        }
        else if (index == 1)
        {
            item = listView.NewListViewItem("GameDetail_prefab2");
            item.GetComponent<GameDetail_Item2>().tabClick(listType);
        }
        else
        {
            // Rows from index 2 map to list entry index - 2, so row 2 shows the first entry.
            if (listType == 0)
            {
                item = listView.NewListViewItem("GameDetail_prefab3");
                item.GetComponent<GameDetail_Item3>().initItem((JObject)RankingList_cur[index - 2]);
            }else if (listType == 1)
            {
                item = listView.NewListViewItem("GameDetail_prefab4");
                item.GetComponent<GameDetail_Item4>().initItem((JObject)RankingList_last[index - 2]);
            }
        }

        return item;
    }

    public void backToHall()
    {
        Global.mUIMgr.ClosePopUI(uiname);
    }

    public void startGame()
    {
        // Checked locally first so no request is sent when the player's coins are below the
        // round's cost.
        if (coin_cost > (int)Global.mPlayer["coins"])
        {
            UIUtils.showAlert("金币不足");
            return;
        }
        
        Global.mNetHelper.startHappyGame(periodId, (JObject resp) =>
        {
            // Error codes 1203 and 1208 get fixed alerts; any other nonzero code shows the
            // server's errorMsg.
            int err_code = (int)resp["errorCode"];
            if (err_code == 0){
                // The balance is taken from the response rather than reduced locally, before the
                // game scene opens.
                Global.mPlayer.UpdateDataByKey("coins", resp["coins"]);
                Global.mUIMgr.OpenSceneUI("happyGame");
            }
            else if (err_code == 1203)
                UIUtils.showAlert("本期游戏已结束,正在开奖中");
            else if (err_code == 1208)
                UIUtils.showAlert("游戏玩法发生变化,请更新最新版本" );
            else
                UIUtils.showAlert((string)resp["errorMsg"]);
        });
    }

    /// <summary>
    /// Tab 0 reloads at once from data read in OnEnter; tab 1 may wait for a request, and if that
    /// request fails only a log line is written and the list keeps its current rows.
    /// </summary>
    public void changeListBytype(int ptype = 0)
    {
        if(ptype == 0)
        {
            reload(0);
        }
        else
        {
            // Past winners are requested once per round opened and then kept, so later tab switches
            // reuse the cached list without a request.
            if(RankingList_last == null)
            {
                Global.mNetHelper.getLastRankByAwardId((int)((JObject)m_data).GetValue("lipstickID"), (JObject resp) =>
                {
                    int err_code = (int)resp["errorCode"];
                    if (err_code == 0)
                    {
                        RankingList_last = (JArray)resp.GetValue("awardEndPeriodList");

                        reload(1);
                    }
                    else
                    {
                        Debug.Log("获取列表信息失败");
                    }
                });
            }
            else
            {
                reload(1);
            }
        }
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
        EventKit.Unsubscribe<int>("happyGame_listType", changeListBytype);
    }
}
