/*
 * Popup listing the player's past match entries. OnEnter wires the back button and requests the
 * history. A reply with errorCode 0 stores userPlayingList and sets the list count, which makes
 * the LoopListView2 call OnGetItemByIndex for each row it shows. Each row's HistoryListItem only
 * stores its record in initItem, then fills its labels and icon on its next Update using the
 * exchange config found by awardId.
 */
using System;
using UnityEngine;

using PribeZa.UI;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Util;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Entities.Invitation;
using Newtonsoft.Json.Linq;
using SuperScrollView;

public class HistoryListItem : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Image icon;
    [SerializeField] private UnityEngine.UI.Text lb_name;
    [SerializeField] private UnityEngine.UI.Text lb_matchNum;
    [SerializeField] private UnityEngine.UI.Text lb_maxScore;
    [SerializeField] private UnityEngine.UI.Text lb_maxRank;
    [SerializeField] private UnityEngine.UI.Text lb_isking;
    [SerializeField] private UnityEngine.UI.Text lb_kingName;
    [SerializeField] private UnityEngine.UI.Text lb_kingScore;
    [SerializeField] private UnityEngine.UI.Text lb_gameCount;

    /// <summary>
    /// 0 means no data yet, 1 means data waiting to be drawn, 2 means drawn. Calling initItem again
    /// on a reused row sets it back to 1, so the new record gets drawn.
    /// </summary>
    private int isInit = 0;
    JObject ItemData;
    public void initItem(JObject data)
    {
        ItemData = data;
        isInit = 1;
    }
    private void Update()
    {
        // Switching to 2 first makes the drawing run once per initItem call, not every frame.
        if (isInit == 1)
        {
            isInit = 2;

            JObject cfgData = UIHelper.GetExchangeCfg((int)ItemData.GetValue("awardId"));
            // Without a config entry for awardId, every label and the icon keep whatever they
            // showed before.
            if (cfgData != null)
            {
                lb_name.text = (string)cfgData["name2"];
                lb_matchNum.text = "参与期号:" + (string)ItemData["periodName"];
                lb_maxScore.text = "最高得分:" + (string)ItemData["myHighest"];
                lb_maxRank.text = "最高排名:" + (string)ItemData["myRanking"];
                lb_gameCount.text = "游戏次数:" + (string)ItemData["myPlayingNum"];

                // 0 shows grey "in progress", 1 green "champion", and 2 grey "not champion" plus
                // the winner's nickname and score. The winner labels are cleared first, so only
                // state 2 shows them, and any other value leaves the status label unchanged.
                int winState = (int)ItemData["winState"];
                lb_kingName.text = string.Empty;
                lb_kingScore.text = string.Empty;
                if (winState == 0)
                {
                    lb_isking.text = "进行中";
                    lb_isking.color = new Color(151 / 255f, 151 / 255f, 151 / 255f);
                }
                else if (winState == 1)
                {
                    lb_isking.text = "冠军";
                    lb_isking.color = new Color(75 / 255f, 192 / 255f, 43 / 255f);
                }
                else if (winState == 2)
                {
                    lb_isking.text = "未得冠";
                    lb_isking.color = new Color(151 / 255f, 151 / 255f, 151 / 255f);
                    lb_kingName.text = "冠军昵称:" + (string)ItemData["winnerNick"];
                    lb_kingScore.text = "冠军得分:" + (string)ItemData["winnerScore"];
                }
                // Resources.Load returns null for a missing path, which leaves the image with no
                // sprite.
                icon.sprite = Resources.Load((string)cfgData["icon"], typeof(Sprite)) as Sprite;    
            }
              
        }
    }
}
public class HistoryListPop : TTUIPage
{
    public SuperScrollView.LoopListView2 mLoopListView;
    /// <summary>
    /// Stays null until the first successful reply.
    /// </summary>
    public JArray userPlayingList = null;
	public HistoryListPop():base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
	{
		uiPath = "Prefabs/happyEliminate/popPrefab/HistoryListPop";			// 资源路径
	}
		
	// 界面初始化
	public override void Awake(GameObject go)
	{
        GameObject scrollView = UIUtils.GetChildByName(gameObject, "Scroll View");
        mLoopListView = scrollView.GetComponent<SuperScrollView.LoopListView2>();
        // The list starts with zero rows and only gets a count once the history reply arrives.
        mLoopListView.InitListView(0, OnGetItemByIndex);
    }

    // 界面初始化
    public override void OnEnter()
    {
        GameObject btn_back = UIUtils.GetChildByName(gameObject, "btn_back");
        UIUtils.AddBtnCallback(btn_back, (obj) =>
        {
            backTohall();
        });

        // A nonzero errorCode or a missing userPlayingList leaves the row count as it was.
        Global.mNetHelper.getHistoryList((resp) =>
        {
            int errorCode = (int)resp["errorCode"];
            if (errorCode == 0)
            {
                userPlayingList = (JArray)resp["userPlayingList"];
                if (userPlayingList != null)
                {
                    mLoopListView.SetListItemCount(userPlayingList.Count);
                }
            }
        });
    }
    /// <summary>
    /// The view asks only for indexes below the count set from userPlayingList, so the list is
    /// non-null whenever a row is built.
    /// </summary>
    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }
        // The name must match a prefab registered with the list view.
        LoopListViewItem2 item = listView.NewListViewItem("HistoryListItem");
        HistoryListItem itemScript = item.GetComponent<HistoryListItem>();
        itemScript.initItem((JObject)userPlayingList[index]);

        return item;
    }
    void backTohall()
    {
        Global.mUIMgr.ClosePopUI("HistoryListPop");
    }
}
