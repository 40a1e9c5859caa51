/*
 * Share pop-up whose QQ and WX buttons each pass the Image_capture child to the matching UIHelper
 * share method; the only other button closes the pop-up.
 */
using PribeZa.UI;
using UnityEngine.UI;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class ShareDuobao : TTUIPage
{
    InputField mCodeInput;
    public ShareDuobao() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Share/Panel_ShareDuobao";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        UIUtils.AddBtnCallback(gameObject, "Button_qq", OnQQShare);
        UIUtils.AddBtnCallback(gameObject, "Button_wx", OnWXShare);
    }

    private void OnQQShare()
    {
        // Image_capture is looked up again on every click.
        UIHelper.DoQQShareImg(UIUtils.GetChildByName(gameObject, "Image_capture"));
    }
    private void OnWXShare()
    {
        UIHelper.DoWXShareImg(UIUtils.GetChildByName(gameObject, "Image_capture"));
    }
}
