/*
 * Popup page over the hall_happyGame prefab whose Awake does nothing, so opening it just shows
 * that prefab.
 */
using UnityEngine;

using PribeZa.UI;
using Newtonsoft.Json.Linq;
using SuperScrollView;

public class KingListPop : TTUIPage
{
    public LoopListView2 mLoopListView;
    public KingListPop():base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
	{
		uiPath = "Prefabs/happyEliminate/popPrefab/hall_happyGame";			// 资源路径
	}
		
	// 界面初始化
	public override void Awake(GameObject go)
	{

	}
}
