/*
 * Rules popup for the elimination game. Awake finds btn_back under node_top and wires it to
 * backToHall, which asks the UI manager to close the popup named "happyGameRulePop".
 */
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

/*
 * 消除游戏规则弹窗
 */
public class happyGameRulePop : TTUIPage
{
	public happyGameRulePop():base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
	{
		uiPath = "Prefabs/happyEliminate/popPrefab/happyGameRulePop";			// 资源路径
	}
		
	// 界面初始化
	public override void Awake(GameObject go)
	{
		GameObject top = UIUtils.GetChildByName(go, "node_top");
		GameObject btn_back = UIUtils.GetChildByName(top, "btn_back");
		UIUtils.AddBtnCallback(btn_back, (obj) =>
			{
				backToHall();
			},0);
	}

	public void backToHall()
	{
		Global.mUIMgr.ClosePopUI("happyGameRulePop");
	}

}
