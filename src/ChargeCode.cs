/*
 * Redeems a numeric code typed into a popup. OnConfirmCode first runs CheckCodeValid, which shows
 * a toast for the first rule the text breaks. Valid text is sent through
 * Global.mNetHelper.ReqChargeCode, and the callback reads "errorCode" from the response. A value
 * of 0 merges the response into Global.mPlayer and broadcasts "UpdateUserInfo"; any other value
 * shows a toast for that code.
 */
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.UI;

public class ChargeCode : TTUIPage
{
    InputField mCodeInput;
    public ChargeCode() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Player/Panel_ChargeCode";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        UIUtils.AddBtnCallback(gameObject, "Button_Exchange", OnConfirmCode);
        mCodeInput = UIUtils.GetUI<InputField>(go, "InputField_code");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnEnter()
    {
        base.OnEnter();
    }


    public override void OnHide()
    {
        base.OnHide();
    }

    private void OnConfirmCode()
    {
        // Passing -1 as the length switches off the length rule, so a code of any length is
        // accepted.
        bool isValid = CheckCodeValid(mCodeInput.text, -1);
        if (!isValid)
        {
            // Rejected input is cleared so the user starts again from an empty field.
            mCodeInput.text = string.Empty;
            return;
        }
        Global.mNetHelper.ReqChargeCode(mCodeInput.text, (resp) =>
        {
            int err = (int)resp["errorCode"];
            // The field is cleared on success and on failure alike, but only once the response
            // arrives.
            mCodeInput.text = string.Empty;
            if (err==0)
            {
                Global.mToastMgr.CreatToast("兑换成功！");
                Global.mPlayer.UpdateData(resp);
                EventKit.Broadcast("UpdateUserInfo");
            }
            else
            {
                // Codes 1 to 4 have their own toasts and every other nonzero code gets a generic
                // one. ShowErrorToast still runs after the switch for every nonzero code.
                switch (err)
                {
                    case 1:
                        Global.mToastMgr.CreatToast("兑换码已经使用过！");
                        break;
                    case 2:
                        Global.mToastMgr.CreatToast("兑换码不存在！");
                        break;
                    case 3:
                        Global.mToastMgr.CreatToast("兑换码已经用完！");
                        break;
                    case 4:
                        Global.mToastMgr.CreatToast("兑换码无效！");
                        break;
                    default:
                        Global.mToastMgr.CreatToast("兑换失败！");
                        break;
                }

                ErrorToast.ShowErrorToast(err);
            }
        });
    }

    private bool IsNumber(string input)
    {
        // The pattern matches an optional leading minus followed by digits, with an optional
        // decimal part. For example "123", "-45" and "12.5" match, while "", "1e5" and "12a" do
        // not.
        string pattern = "^-?\\d+$|^(-?\\d+)(\\.\\d+)?$";
        Regex rg = new Regex(pattern);
        return rg.IsMatch(input);
    }

    /// <summary>
    /// The rules are checked in the order empty, numeric, length, and the method returns false
    /// after the first toast. For example, with len 6 the input "12345" passes the first two rules
    /// and fails on length.
    /// </summary>
    private bool CheckCodeValid(string input, int len)
    {
        bool ret = false;
        if (string.IsNullOrEmpty(input))
        {
            Global.mToastMgr.CreatToast("请输入兑换码！");
            return ret;
        }
        if (!IsNumber(input))
        {
            Global.mToastMgr.CreatToast("只能包含数字");
            return ret;
        }
        if (len != -1 && input.Length!=len)
        {
            Global.mToastMgr.CreatToast("长度不正确！");
            return ret;
        }

        ret = true;
        return ret;
    }
}
