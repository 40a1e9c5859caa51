/*
 * Popup page that only loads its prefab and closes from its close button; Agent opens it from its
 * help button.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using PribeZa.EventSys;
using PribeZa.UI;
public class TixianHelp : TTUIPage
{
    public TixianHelp() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Agent/Panel_TixianHelp";
    }
    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(this.gameObject, "Button_Close", this.GoBack);
    }
}
