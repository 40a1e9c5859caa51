/*
 * Runs the lobby page that lists game rounds two per scroll row, with buttons for rules, winner
 * history and the player's own record. The page becomes visible when SwitchMainView names it, and
 * it then broadcasts GetHappyGameListData. That handler requests the round lists, tags and merges
 * them, sorts them into gameListSort and sets the row count. OnGetItemByIndex then reads pairs
 * from gameListSort for each visible row. On entry the page also checks the player's win flag and
 * may open a reward popup from server data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PribeZa.UI;
using System;
using Assets.Scripts.Game;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using SuperScrollView;

public class hall_happyGame : TTUIPage
{
    const string uiname = "hall_happyGame";
    public LoopListView2 mLoopListView;
    JObject[] gameListSort;

    public hall_happyGame() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/happyEliminate/popPrefab/hall_happyGame";
    }

    public override void Awake(GameObject go)
    {   
        UIUtils.AddBtnCallback(gameObject, "btn_rule", (object obj) =>
        {
            openRulePop();
        }, 0);
        UIUtils.AddBtnCallback(gameObject, "btn_kings", (object obj) =>
        {
            openKingsHistory();
        }, 0);
        UIUtils.AddBtnCallback(gameObject, "btn_rewardHistory", (object obj) =>
        {
            openMyHistory();
        }, 0);

        mLoopListView = UIUtils.GetChildByName( gameObject, "Scroll View" ).GetComponent<LoopListView2>();
        mLoopListView.InitListView(0, OnGetItemByIndex,null);
        // Both subscriptions are removed in OnDestroy; the list refresh runs whenever
        // GetHappyGameListData is broadcast, not only from this page.
        EventKit.Subscribe("GetHappyGameListData", GetHappyGameListData);
        EventKit.Subscribe<string>("SwitchMainView", OnSwitchMainView);
    }

    public void GetHappyGameListData()
    {
        // On a nonzero errorCode only a log line is written, and the previous gameListSort and row
        // count stay.
        Global.mNetHelper.getPlayingList(100, (JObject resp) =>
        {
            int err_code = (int)resp["errorCode"];
            if (err_code == 0)
            {
                JArray allGameList = new JArray();
                if(resp["playingList"] != null)
                {
                    foreach (JObject data in resp.GetValue("playingList"))
                    {
                        // Each entry gets a status matching its source list: 0 playing, 1 paused,
                        // 2 sold out for today, the same codes as GameDetailPop.state.
                        data.Add("status", 0);
                        allGameList.Add(data);
                    }
                }

                if (resp["pausedList"] != null)
                {
                    foreach (JObject data in resp.GetValue("pausedList"))
                    {
                        data.Add("status", 1);
                        allGameList.Add(data);
                    }
                }

                if (resp["todaySoldOutList"] != null)
                {
                    foreach (JObject data in resp.GetValue("todaySoldOutList"))
                    {
                        data.Add("status", 2);
                        allGameList.Add(data);
                    }
                }

                // Copied to a plain array because Array.Sort needs one; order is by ascending
                // showId, regardless of source list.
                gameListSort = new JObject[allGameList.Count];
                for (int i = 0; i < allGameList.Count; i++)
                {
                    gameListSort[i] = (JObject)allGameList[i];
                }
                Array.Sort<JObject>(gameListSort, (JObject a, JObject b) =>
                    {
                        return (int)a.GetValue("showId") - (int)b.GetValue("showId");
                    });
                // Two rounds per row, rounded up: e.g. 5 rounds give 3 rows.
                mLoopListView.SetListItemCount(Mathf.CeilToInt(allGameList.Count * 1f / 2f));
            }
            else
            {
                Debug.Log("获取列表信息失败");
            }
        });
    }

    public override void onMessage( string msgName, object msgData )
    {
        
    }

    public void openRulePop()
    {
        Debug.Log("openRulePop");
        Global.mUIMgr.OpenPopUI("happyGameRulePop");
    }

    public void openKingsHistory()
    {
        Debug.Log("openKingsHistory");
        Global.mUIMgr.OpenPopUI("WinnerListPop");
    }
    public void openMyHistory()
    {
        Debug.Log("openMyHistory");
        Global.mUIMgr.OpenPopUI("HistoryListPop");
    }
    
    private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }
        
        LoopListViewItem2 item = null;

        item = listView.NewListViewItem("hall_happyItem");
        // The row index becomes the left round's index; for 5 rounds, row 2 gets index 4, and
        // index 5 is past the end, so the right slot is null.
        index = 2 * index;
        JObject _dataL = gameListSort[index];
        JObject _dataR = null;
        if (index + 1 < gameListSort.Length)
        {
            _dataR = gameListSort[index + 1];
        }
        // The doubled index is passed along, not the row index.
        item.GetComponent<hall_happygame_Item>().initItemWithDatas(index, _dataL, _dataR);
        return item;
    }

    public override void OnDestroy()
    {
        EventKit.Unsubscribe("GetHappyGameListData", GetHappyGameListData);
        EventKit.Unsubscribe<string>("SwitchMainView", OnSwitchMainView);
    }

    private void OnSwitchMainView(string viewName)
    {
        // Compared against this page's name, so every other view name hides the page.
        bool enabled = viewName == name;
        gameObject.SetActive(enabled);
        if (enabled)
        {
            // On becoming visible it sends an analytics event and refreshes the list through the
            // broadcast rather than a direct call.
            NativeHelper.GetInstance().SendUmengEvent("xiaoxiaole");
            EventKit.Broadcast("GetHappyGameListData");
            gameObject.transform.SetSiblingIndex(1);  //第二层
        }
    }

    public override void OnEnter()
    {
        ShowRewardPop();
    }

    private void ShowRewardPop()
    {
        bool isWin = false;
        JToken tmp;
        // A player without the eliminationWin key is treated as not having won.
        if (Global.mPlayer.TryGetValue("eliminationWin", out tmp))
        {
            isWin = (bool)Global.mPlayer["eliminationWin"];    
        }            
        
        if (isWin)
        {
            Global.mNetHelper.GetHappyGameRewardData((JObject resp) =>
            {
                int err_code = (int)resp["errorCode"];
                if (err_code == 0)
                {
                    JToken winPeriodNotice;
                    // The reward popup opens only when the response carries winPeriodNotice, which
                    // is passed to it as its data.
                    if (resp.TryGetValue("winPeriodNotice", out winPeriodNotice))
                        Global.mUIMgr.OpenPopUI("ShowRewardPop", resp.GetValue("winPeriodNotice"));
                }
                else
                {
                    Debug.Log("获奖提示====" + err_code);
                }
            });   
        }
    }
}
