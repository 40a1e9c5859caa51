/*
 * Pop-up page for the gold week card: both buttons go back, each entry shows the expiry date from
 * player data, and hiding it broadcasts "NextTips" so listeners can show the next tip.
 */
using UnityEngine;
using UnityEngine.UI;
using PribeZa.UI;
using PribeZa;

public class WeekCardGold : TTUIPage
{
	public WeekCardGold() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
	{
        uiPath = "Prefabs/Main/Shop/Panel_WeekCardGold";
	}

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(this.gameObject, "Button_Close", base.GoBack);
        UIUtils.AddBtnCallback(this.gameObject, "Button_OK", base.GoBack);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Without cardExpiredTime the text keeps its prefab content.
        if (Global.mPlayer["cardExpiredTime"] != null)
        {
            UIUtils.UpdateText(gameObject, "Text_time", "到期时间：" + UIHelper.GetTimeFmt((long)Global.mPlayer["cardExpiredTime"], "yyyy-MM-dd"));
        }
    }

    public override void OnHide()
    {
        base.OnHide();
        EventKit.Broadcast("NextTips");
    }
}
