/*
 * Popup listing ended periods and their winners in a two-column staggered grid. OnEnter wires the
 * back button and requests the winner list, and a successful reply sets the grid count, which
 * makes the grid call OnGetItemByIndex. Each WinnerListItem stores its record in initItem and
 * draws its labels and icon on its next Update, using the exchange config found by awardId.
 */
using System;
using UnityEngine;

using PribeZa.UI;
using Newtonsoft.Json.Linq;
using SuperScrollView;

public class WinnerListItem: MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Image icon;
    [SerializeField] private UnityEngine.UI.Text lb_name;
    [SerializeField] private UnityEngine.UI.Text lb_matchNum;
    [SerializeField] private UnityEngine.UI.Text lb_kingName;
    [SerializeField] private UnityEngine.UI.Text lb_kingScore;
    /// <summary>
    /// 0 means no data yet, 1 means waiting to be drawn, 2 means drawn. A new initItem call on a
    /// reused item draws it again.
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
        if (isInit == 1)
        {
            isInit = 2;

            JObject cfgData = UIHelper.GetExchangeCfg((int)ItemData.GetValue("awardId"));
            // A missing config entry leaves every label unchanged, including the period and winner
            // texts that do not depend on it.
            if (cfgData != null)
            {
                lb_name.text = (string)cfgData["name2"];
                lb_matchNum.text = "期号:" + (string)ItemData["periodName"];
                lb_kingName.text = "冠军昵称:" + (string)ItemData["winnerNick"];
                lb_kingScore.text = "冠军得分:" + (string)ItemData["winnerScore"];

                icon.sprite = Resources.Load((string)cfgData["icon"], typeof(Sprite)) as Sprite;
            }
        }
    }
}
public class WinnerListPop : TTUIPage
{
    public LoopStaggeredGridView mLoopListView;
    JArray endPeriodList;
    public WinnerListPop():base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
	{
		uiPath = "Prefabs/happyEliminate/popPrefab/WinnerListPop";			// 资源路径
	}
		
	// 界面初始化
	public override void Awake(GameObject go)
	{
        GameObject scrollView = UIUtils.GetChildByName(gameObject, "Scroll View");
        mLoopListView = scrollView.GetComponent<LoopStaggeredGridView>();
        // Two columns, each item 360 wide.
        GridViewLayoutParam staggeredParam = new GridViewLayoutParam();
        staggeredParam.mColumnOrRowCount = 2; //每行的个数
        staggeredParam.mItemWidthOrHeight = 360; //单个Item的宽度
        mLoopListView.InitListView(0, staggeredParam, OnGetItemByIndex);
    }

    // 界面初始化
    public override void OnEnter()
    {
        GameObject btn_back = UIUtils.GetChildByName(gameObject, "btn_back");
        UIUtils.AddBtnCallback(btn_back, (obj) =>
        {
            backTohall();
        });

        // A failed reply or a missing endPeriodList keeps the previous list and count. The array is
        // stored so OnGetItemByIndex can index into it.
        Global.mNetHelper.getWinnerList((resp) =>
        {
            int errorCode = (int)resp["errorCode"];
            if (errorCode == 0)
            {
                endPeriodList = (JArray)resp["endPeriodList"] ?? endPeriodList;
                if (endPeriodList != null)
                {
                    mLoopListView.SetListItemCount(endPeriodList.Count);
                }
            }
        });
    }
    /// <summary>
    /// The grid asks only for indexes below the count set from endPeriodList, so that list is set
    /// whenever an item is built.
    /// </summary>
    LoopStaggeredGridViewItem OnGetItemByIndex(LoopStaggeredGridView listView, int index)
    {
        if (index < 0)
        {
            return null;
        }
        LoopStaggeredGridViewItem item = listView.NewListViewItem("WinnerListItem");
        WinnerListItem itemScript = item.GetComponent<WinnerListItem>();
        itemScript.initItem((JObject)endPeriodList[index]);

        return item;
    }
    void backTohall()
    {
        Global.mUIMgr.ClosePopUI("WinnerListPop");
    }
}
