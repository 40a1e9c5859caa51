/*
 * Popup with a close button and one more button that opens the AgreementView popup with no data.
 * Nothing else is loaded.
 */
using Newtonsoft.Json.Linq;
using PribeZa.UI;
using UnityEngine;

public class KeFuView : TTUIPage
{
    public KeFuView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Player/Panel_KeFu";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        UIUtils.AddBtnCallback(gameObject, "Button", () => { Global.mUIMgr.OpenPopUI("AgreementView", null); });
        
    }
}
