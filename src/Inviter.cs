/*
 * Popup that shows Global.mPlayer's "masterName" in Text_master, set once in Awake, with a close
 * button.
 */
using Newtonsoft.Json.Linq;
using PribeZa.UI;
using UnityEngine;

public class Inviter : TTUIPage
{
    public Inviter() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Player/Panel_Inviter";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        UIUtils.UpdateText(gameObject, "Text_master", (string)Global.mPlayer["masterName"]);
    }
}
