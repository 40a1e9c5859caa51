/*
 * Popup offering to open the game tab. The go button broadcasts "changeTabByIndex" with 3 and then
 * closes, while tapping the background only closes. Both paths go through onClose, which
 * broadcasts "NextTips" before asking the UI manager to close this popup.
 */
using UnityEngine;

using PribeZa.UI;
using Newtonsoft.Json.Linq;
public class TohappyGamePop : TTUIPage
{
	public TohappyGamePop():base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
	{
		uiPath = "Prefabs/happyEliminate/popPrefab/TohappyGamePop";			// 资源路径
	}
		
	// 界面初始化
	public override void Awake(GameObject go)
	{
        GameObject btn_ToGame = UIUtils.GetChildByName(gameObject, "btn_ToGame");
        UIUtils.AddBtnCallback(btn_ToGame, (obj) =>
        {
            TohappyGame();

        }, 0);

        GameObject btnBackGround = UIUtils.GetChildByName(gameObject, "btn_background");
        UIUtils.AddBtnCallback(btnBackGround, (obj) =>
        {
            onClose();
        }, 0);
    }
    public void TohappyGame() 
    {
        EventKit.Broadcast<int>("changeTabByIndex", 3);
        onClose();
    }
    void onClose() 
    {
        EventKit.Broadcast("NextTips");
        Global.mUIMgr.ClosePopUI("TohappyGamePop");
    }
}
