/*
 * Popup showing a won reward. The page data is a JArray of reward records, and only the first is
 * shown: period name, winning score, and the name and icon from the exchange config found by
 * awardId. Tapping the background closes it. Every hide broadcasts "NextTips".
 */
using System;
using UnityEngine;

using PribeZa.UI;
using Newtonsoft.Json.Linq;
public class ShowRewardPop : TTUIPage
{
    public UnityEngine.UI.Image icon;
    public UnityEngine.UI.Text lb_matchNum;
    public UnityEngine.UI.Text lb_score;
    public UnityEngine.UI.Text lb_lipstickName;
    static Action op;
	public ShowRewardPop():base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
	{
		uiPath = "Prefabs/happyEliminate/popPrefab/ShowRewardPop";			// 资源路径
	}
		
	// 界面初始化
	public override void Awake(GameObject go)
	{
        GameObject bgimage = UIUtils.GetChildByName(go, "bgimage");
        UIUtils.AddBtnCallback(bgimage,()=> {
            Global.mUIMgr.ClosePopUI("ShowRewardPop");
        });
    }
    public override void OnEnter()
    {
        // m_data must be a JArray, or the cast throws. An empty array leaves the prefab's labels
        // and icon as they are.
        JArray reward = (JArray)m_data;
        if(reward.Count>0)
        {
            // Looked up by child name each time OnEnter runs, replacing any value assigned in the
            // inspector.
            icon = UIUtils.GetChildByName(gameObject, "icon").GetComponent<UnityEngine.UI.Image>();
            lb_matchNum = UIUtils.GetChildByName(gameObject, "lb_matchNum").GetComponent<UnityEngine.UI.Text>();
            lb_score = UIUtils.GetChildByName(gameObject, "lb_score").GetComponent<UnityEngine.UI.Text>();
            lb_lipstickName = UIUtils.GetChildByName(gameObject, "lb_name").GetComponent<UnityEngine.UI.Text>();
            lb_matchNum.text = "期号:" + (string)((JObject)reward[0]).GetValue("periodName");
            lb_score.text = (string)((JObject)reward[0]).GetValue("winnerScore");

            int lipstickId = (int)((JObject)reward[0]).GetValue("awardId");
            JObject cfgData = UIHelper.GetExchangeCfg(lipstickId);
            // Without a config entry, the name label and icon keep their prefab values.
            if (cfgData != null)
            {
                lb_lipstickName.text = (string)cfgData["name2"];
                icon.sprite = Resources.Load((string)cfgData["icon"], typeof(Sprite)) as Sprite;
            }
        }
    }
    public override void OnHide()
    {
        EventKit.Broadcast("NextTips");
    }
}
