/*
 * Popup that shows the player's invite code in two text fields and shares the Image_capture object
 * through QQ or WeChat helpers. The code text is filled once in Awake, not on each OnEnter, so a
 * code that changes afterwards is not shown while the page object lives.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using PribeZa.EventSys;
using PribeZa.UI;
public class ShareAgent : TTUIPage
{
    public ShareAgent() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Agent/Panel_ShareAgent";
    }
    public override void Awake(GameObject go)
    {
        base.Awake(go);
        
        UIUtils.AddBtnCallback(this.gameObject, "Button_Close", this.GoBack);
        UIUtils.AddBtnCallback(this.gameObject, "Button_qq", OnQQShare);
        UIUtils.AddBtnCallback(this.gameObject, "Button_wx", OnWXShare);
        gameObject.UpdateText("Text_code", (string)Global.mPlayer["inviteCode"]);
        gameObject.UpdateText("Text_code_c", (string)Global.mPlayer["inviteCode"]);
    }

    void OnQQShare()
    {
        UIHelper.DoQQShareImg(gameObject.GetChildByName("Image_capture"));
    }

    void OnWXShare()
    {
        UIHelper.DoWXShareImg(gameObject.GetChildByName("Image_capture"));
    }
}
