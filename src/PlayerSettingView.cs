/*
 * Edits the player's sex, age and phone in a pop-up. OnEnter clears the inputs, and UpdateDetail
 * copies sex, age and phone from Global.mPlayer into the working JObject mPlayerInfo, which is
 * also passed to the gender pop-up. A changed phone needs a 4-digit code: SendValidCode requests
 * one and starts a 30-second countdown kept in mCodeTime. ModifyInfo checks the phone and code
 * before sending. On success it writes the values into Global.mPlayer and broadcasts
 * updatePlayerInfo, which re-runs UpdateDetail here.
 */
using System;
using PribeZa.UI;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Collections;

public class PlayerSettingView : TTUIPage
{
    /// <summary>
    /// Working copy of the edits; the phone input is compared against its phone field.
    /// </summary>
    JObject mPlayerInfo = JObject.Parse("{}");
    InputField m_ageInPut;
    InputField m_phoneInPut;
    InputField m_verifycodeInPut;
    /// <summary>
    /// True when the phone input differed from the working copy's phone at the last UpdateDetail
    /// or phone edit.
    /// </summary>
    Boolean mIsChangePhone = false;
    /// <summary>
    /// Seconds left before another code can be requested; 0 or -1 means no countdown is running.
    /// </summary>
    int mCodeTime = -1;
    public PlayerSettingView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Player/Panel_PlayerSetting";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        UIUtils.AddBtnCallback(gameObject, "Button_confrim", ModifyInfo);
        UIUtils.AddBtnCallback(gameObject, "Button_verifycode", SendValidCode);

        m_ageInPut = UIUtils.GetUI<InputField>(go, "InputField_age");
        m_phoneInPut = UIUtils.GetUI<InputField>(go, "InputField_phone");
        m_verifycodeInPut = UIUtils.GetUI<InputField>(go, "InputField_verifycode");
        UIUtils.AddBtnCallback(go, "Button_gender", () =>
        {
            // Passes the working copy itself as the pop-up's data.
            Global.mUIMgr.OpenPopUI("PlayerGenderView", mPlayerInfo);
        });

        EventKit.Subscribe<JObject>("updatePlayerInfo", UpdateDetail);

        // Runs each time phone editing ends, so typing the stored phone back hides the code row
        // again.
        m_phoneInPut.onEndEdit.AddListener((string text) =>
        {
            String origStr = (String)mPlayerInfo["phone"];
            mIsChangePhone = !origStr.Equals(text);
            UIUtils.GetChildByName(gameObject, "Item_verifycode").SetActive(mIsChangePhone);
        });
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        EventKit.Unsubscribe<JObject>("updatePlayerInfo", UpdateDetail);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        m_ageInPut.text = string.Empty;
        m_phoneInPut.text = string.Empty;
        m_verifycodeInPut.text = string.Empty;
        // A null payload makes UpdateDetail rebuild the working copy from Global.mPlayer.
        UpdateDetail(null);
    }

    private void UpdateDetail(JObject data = null)
    {
        if (data != null)
        {
            // A payload replaces the working copy entirely. After a successful save, the payload
            // is ModifyInfo's sendData, which carries sex, age, phone, uid and phone_valid.
            this.mPlayerInfo = data;
        }
        else
        {
            // Cleared and refilled in place rather than replaced, so the object already handed to
            // the gender pop-up stays the same one.
            mPlayerInfo.RemoveAll();
            mPlayerInfo.Add("sex", (int)Global.mPlayer["sex"]);
            mPlayerInfo.Add("age", Global.mPlayer["age"]);
            mPlayerInfo.Add("phone", (string)Global.mPlayer["phone"]);
            // The phone input is set only on this branch. With a payload it keeps the typed text,
            // so the comparison below can mark the phone as changed.
            m_phoneInPut.text = (string)Global.mPlayer["phone"];
        }

        String sexStr = (int)mPlayerInfo["sex"] == 1 ? "男" : "女";

        UIUtils.UpdateText(gameObject, "Text_sex", sexStr);
        String orgPhone = (String)mPlayerInfo["phone"];
        mIsChangePhone = false;
        if (!orgPhone.Equals(m_phoneInPut.text))
        {
            UIUtils.GetChildByName(gameObject, "Item_verifycode").SetActive(true);
            mIsChangePhone = true;
        }

        // A stored phone that matches the pattern and is unchanged hides the code row. A stored
        // phone that fails the pattern leaves the row in whatever state it already had.
        if (IsPhoneNum(orgPhone) && !mIsChangePhone)
        {
            UIUtils.GetChildByName(gameObject, "Item_verifycode").SetActive(false);
        }

        // Age is read from Global.mPlayer, not from the working copy. An age of 0 leaves the input
        // as OnEnter cleared it.
        if ((Int32)Global.mPlayer["age"] != 0)
        {
            m_ageInPut.text = "" + (Int32)Global.mPlayer["age"];
        }

        // With mCodeTime at 0 or less, this only restores the normal code button. A running
        // countdown goes on by itself.
        if (mCodeTime <= 0)
        {
            TTUIRoot.Instance.StartCoroutine(CountDown());
        }
    }


    private Boolean IsPhoneNum(string str_handset)
    {
        // The pattern has two alternatives. One is a landline form: 0, then 2 to 3 digits, an
        // optional dash, 7 to 8 digits and an optional dash-and-3-to-5-digit extension. The other
        // is a mobile form: a 13x, 14x, 15x (not 154), 17x or 18x prefix followed by 8 digits.
        return Regex.IsMatch(str_handset, @"^(0\d{2,3}-?\d{7,8}(-\d{3,5}){0,1})|(((13[0-9])|(15([0-3]|[5-9]))|(18[0-9])|(17[0-9])|(14[0-9]))\d{8})$");
    }

    private void ModifyInfo()
    {
        // Phone checks run only when the input differs from the stored phone, so an unchanged
        // phone skips both checks. Any failed check clears its field and sends nothing.
        if (!((String)Global.mPlayer["phone"]).Equals(m_phoneInPut.text))
        {
            if (!CheckIsPhoneNumValid())
            {
                m_phoneInPut.text = string.Empty;
                return;
            }

            if (mIsChangePhone)
            {
                if (!CheckCodeValid())
                {
                    m_verifycodeInPut.text = string.Empty;
                    return;
                }
            }
        }

        // The typed phone goes into the working copy before sending, even when it is unchanged.
        mPlayerInfo["phone"] = m_phoneInPut.text;

        JObject sendData = JObject.Parse("{}");
        sendData.Add("sex", mPlayerInfo["sex"]);
        // Age is sent as raw input text. Only the local record parses it, and empty or non-numeric
        // text is stored as 0.
        sendData.Add("age", m_ageInPut.text);
        sendData.Add("phone", mPlayerInfo["phone"]);
        sendData.Add("uid", Global.mPlayer["userId"]);
        // Carries the typed code, which is empty when no code was entered.
        sendData.Add("phone_valid", m_verifycodeInPut.text);
        Global.mNetHelper.ReqModifyPlayerInfo(sendData, (JObject resp) =>
        {
            // A non-zero code shows the server's response text and leaves the pop-up open with the
            // inputs intact.
            if ((int)resp["code"] != 0)
            {
                Global.mToastMgr.CreatToast((String)resp["response"]);
            }
            else
            {
                mPlayerInfo["phone"] = m_phoneInPut.text;
                Global.mPlayer.UpdateDataByKey("sex", sendData["sex"]);
                Global.mPlayer.UpdateDataByKey("age", int.TryParse(m_ageInPut.text, out int age) ? age : 0);
                Global.mPlayer.UpdateDataByKey("phone", sendData["phone"]);
                // This broadcast reaches UpdateDetail here and UpdateInfo in PlayerInfo, both with
                // sendData as payload.
                EventKit.Broadcast("updatePlayerInfo", sendData);
                GoBack();
                Global.mToastMgr.CreatToast("个人信息修改成功");

                 // The reward pop-up opens only when extra.add_coin is 1. Its amount is
                 // setPhoneRewardCoin from the player record, and GetUserInfo then reloads the
                 // player data.
                 if (resp["extra"] != null &&  resp["extra"]["add_coin"] != null && (int)resp["extra"]["add_coin"] == 1) {
                    JObject data = JObject.Parse ("{}");
                    data.Add ("isSign", false);
                    data.Add ("coins", Global.mPlayer["setPhoneRewardCoin"]);
                    Global.mUIMgr.OpenPopUI("RewardView", data);
                    Global.mNetHelper.GetUserInfo();
                }

                mIsChangePhone = false;
            }
        });
    }

    /// <summary>
    /// Checks in order that the phone is non-empty, numeric, exactly 11 characters long and matches
    /// IsPhoneNum. The first failure shows its own toast and returns false.
    /// </summary>
    private Boolean CheckIsPhoneNumValid()
    {
        String str_phone = m_phoneInPut.text;
        Boolean isValid = false;
        if (String.IsNullOrEmpty(str_phone))
        {
            Global.mToastMgr.CreatToast("请输入正确的手机号！");
            return isValid;
        }

        if (!IsNumber(str_phone))
        {
            Global.mToastMgr.CreatToast("手机号里只能包含数字");
            return isValid;
        }

        if (str_phone.Length != 11)
        {
            Global.mToastMgr.CreatToast("手机号长度不正确！");
            return isValid;
        }

        if (!IsPhoneNum(str_phone))
        {
            Global.mToastMgr.CreatToast("手机号验证不正确！");
            return isValid;
        }

        //匹配手机号
        isValid = true;
        return isValid;
    }

    private Boolean IsNumber(String input)
    {
        // Matches an integer or a decimal, either of which may be negative, such as 123, -5 or
        // 1.25.
        String pattern = @"^-?\d+$|^(-?\d+)(\.\d+)?$";
        Regex regex = new Regex(pattern);
        return regex.IsMatch(input);
    }

    /// <summary>
    /// Requires numeric text exactly 4 characters long: 1234 passes, while 12a4 and 12345 fail.
    /// </summary>
    private Boolean CheckCodeValid()
    {
        Boolean isValid = false;
        String str_code = m_verifycodeInPut.text;
        if (!IsNumber(str_code))
        {
            Global.mToastMgr.CreatToast("验证码中只能包含数字");
            return isValid;
        }

        if (str_code.Length != 4)
        {
            Global.mToastMgr.CreatToast("验证码中只能包含数字");
            return isValid;
        }

        isValid = true;
        return isValid;

    }

    private void SendValidCode()
    {
        // A running countdown blocks a new request. The phone must also pass validation and differ
        // from the stored phone.
        if (mCodeTime > 0)
        {
            Global.mToastMgr.CreatToast("稍后再次请求验证码！");
            return;
        }
        if (!CheckIsPhoneNumValid())
        {
            return;
        }


        String phone = m_phoneInPut.text;
        if (phone.Equals((String)Global.mPlayer["phone"]))
        {
            Global.mToastMgr.CreatToast("手机号没有发生改变！");
            return;
        }
        Global.mNetHelper.ReqGetVerifyCode(phone, (JObject resp) =>
        {
            if ((int)resp["code"] == 0)
            {
                // The countdown starts only after the server reports code 0.
                mCodeTime = 30;
                TTUIRoot.Instance.StartCoroutine(CountDown());
                Global.mToastMgr.CreatToast("验证码发送成功！");
            }
            else
            {
                Global.mToastMgr.CreatToast((String)resp["response"]);
            }
        });
    }

    /// <summary>
    /// Each run decrements mCodeTime once, shows the remaining seconds, waits one second and then
    /// starts a new coroutine on TTUIRoot instead of looping. Starting from 30, the text shows 29
    /// down to 0, and the run that finds 0 restores the normal button sprite and hides the text.
    /// </summary>
    private IEnumerator CountDown()
    {
        if (mCodeTime <= 0)
        {
            UIUtils.UpdateBtnSprite(gameObject, "Button_verifycode", "Textures/common/get_code");
            UIUtils.GetChildByName(gameObject, "Text_countDown").SetActive(false);
            yield break;
        }

        mCodeTime--;
        UIUtils.GetChildByName(gameObject, "Text_countDown").SetActive(true);
        UIUtils.UpdateText(gameObject, "Text_countDown", string.Format("已发送({0})", mCodeTime));
        UIUtils.UpdateBtnSprite(gameObject, "Button_verifycode", "Textures/common/get_code_gray");
        yield return new WaitForSeconds(1.0f);
        TTUIRoot.Instance.StartCoroutine(CountDown());

    }
}
