/*
 * Same inviter-binding flow as ShareFree on its own prefab, but with separate QQ and WX share
 * buttons instead of one chosen by LoginType. FreshDetail runs on every OnEnter and after each
 * successful bind, switching between the bound inviter's name and the code input. It also writes
 * the player's inviteCode into both code texts.
 */
using System;
using System.Text.RegularExpressions;
using PribeZa.UI;
using UnityEngine.UI;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class ShareInvite : TTUIPage
{
    InputField mCodeInput;
    public ShareInvite() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Share/Panel_ShareInvite";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        UIUtils.AddBtnCallback(gameObject, "Button_confirm", OnConfirmCode);
        UIUtils.AddBtnCallback(gameObject, "Button_qq", OnQQShare);
        UIUtils.AddBtnCallback(gameObject, "Button_wx", OnWXShare);

        mCodeInput = UIUtils.GetUI<InputField>(go, "InputField_code");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        FreshDetail();
    }

    private void FreshDetail()
    {
        String masterId = (String)Global.mPlayer["masterId"];
        // masterId must be non-empty and longer than 2 characters for the player to count as
        // having an inviter.
        Boolean hasMaster = !String.IsNullOrEmpty(masterId) && masterId.Length > 2;
        if (hasMaster)
        {
            UIUtils.UpdateText(gameObject, "Text_mastercode", "我的邀请人:" + (String)Global.mPlayer["masterName"]);
        }
        UIUtils.GetChildByName(gameObject, "Image_masterbg").SetActive(hasMaster);
        // The code input and the inviter badge are always shown opposite each other.
        UIUtils.GetChildByName(gameObject, "InputField_code").SetActive(!hasMaster);
        UIUtils.UpdateText(gameObject, "Text_code", (String)Global.mPlayer["inviteCode"]);
        UIUtils.UpdateText(gameObject, "Text_sharecode", (String)Global.mPlayer["inviteCode"]);
    }
    public override void OnHide()
    {
        base.OnHide();
    }

    private void OnConfirmCode()
    {
        var isValid = CheckCodeValid(mCodeInput.text, 6);
        if (!isValid)
        {
            // Empty input is cleared and no request is made.
            mCodeInput.text = string.Empty;
            return;
        }

        Global.mNetHelper.ReqBindMasterCode(mCodeInput.text, (JObject resp) =>
        {
            // A zero errorCode means the bind succeeded; any other code is shown through
            // ErrorToast.
            int code = (int)resp["errorCode"];

            if (code == 0)
            {
                Global.mToastMgr.CreatToast("绑定成功！");
                // Merges the response into Global.mPlayer before FreshDetail, so the new masterId
                // and masterName appear without waiting for GetUserInfo.
                Global.mPlayer.UpdateData(resp);
                Global.mNetHelper.GetUserInfo();
                FreshDetail();
            }
            else
            {
                ErrorToast.ShowErrorToast(code);
            }
        });
    }

    private Boolean IsNumber(String input)
    {
        String pattern = @"^-?\d+$|^(-?\d+)(\.\d+)?$";
        Regex regex = new Regex(pattern);
        return regex.IsMatch(input);
    }

    private Boolean CheckCodeValid(String input, int len)
    {
        Boolean isValid = false;
        if (String.IsNullOrEmpty(input))
        {
            Global.mToastMgr.CreatToast("请正确输入！");
            return isValid;
        }
        isValid = true;
        return isValid;
    }
    private void OnQQShare()
    {
        UIHelper.DoQQShareImg(UIUtils.GetChildByName(gameObject, "Image_capture"));

    }
    private void OnWXShare()
    {
        UIHelper.DoWXShareImg(UIUtils.GetChildByName(gameObject, "Image_capture"));
    }

}
