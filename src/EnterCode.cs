/*
 * Popup where the player types an invite code. Ending the edit rejects empty input with a toast;
 * otherwise it sends a bind request. On success it updates the player data, fetches user info,
 * broadcasts OnUpdateInviteCode so Agent can hide its invite button, and closes.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using PribeZa.EventSys;
using PribeZa.UI;

public class EnterCode : TTUIPage
{
    private InputField mCodeInput;
    public EnterCode() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Agent/Panel_EnterCode";
    }
    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(this.gameObject, "Button_Close", this.GoBack);
        mCodeInput = go.GetUI<InputField>("InputField_code");
        // Unity raises onEndEdit on submit and also when the field loses focus, so either one
        // sends the code.
        mCodeInput.onEndEdit.AddListener(OnConfirmCode);
    }
    public override void OnEnter()
    {
        base.OnEnter();
        // Each opening starts with an empty field.
        mCodeInput.text = string.Empty;
    }
    void OnConfirmCode(string text)
    {
        // Only null or empty text is rejected here; a rejected entry is cleared.
        var isValid = CheckCodeValid(mCodeInput.text, 7);
        if (!isValid)
        {
            mCodeInput.text = string.Empty;
            return;
        }
        Global.mNetHelper.ReqBindMasterCode(mCodeInput.text, (resp) =>
        {
            var errCode = (int)resp["errorCode"];

            if (errCode == 0)
            {
                Global.mToastMgr.CreatToast("绑定成功！");
                Global.mPlayer.UpdateData(resp);
                Global.mNetHelper.GetUserInfo(null);
                EventKit.Broadcast("OnUpdateInviteCode");
                GoBack();
            }
            else
            {
                // A nonzero errorCode is shown through ErrorToast, and the popup stays open.
                ErrorToast.ShowErrorToast(errCode);
            }
        });
    }

    bool IsNumber(string input)
    {
        string pattern = @"^-?\d+$|^(-?\d+)(\.\d+)?$";
        Regex reg = new Regex(pattern);

        return reg.IsMatch(input);
    }

    bool CheckCodeValid(string input, int len)
    {
        bool result = false;
        if (string.IsNullOrEmpty(input))
        {
            Global.mToastMgr.CreatToast("请正确输入！");
            return result;
        }
        result = true;

        return result;
    }
}
