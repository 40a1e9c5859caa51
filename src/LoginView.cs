using PribeZa.UI;
using UnityEngine;

/// <summary>
/// Sign-in page: WeChat or QQ through the native helper, then the player's data, then the hall.
/// </summary>
public class LoginView : TTUIPage
{
    private static bool mIsSocketOpen = false;
    private bool mIsLogin = false;

    public LoginView() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Main/Panel_Login";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_wx", () => { NativeHelper.GetInstance().GetWXoAuthCode(); });
        UIUtils.AddBtnCallback(gameObject, "Button_qq", () => { NativeHelper.GetInstance().LoginQQ(); });
        EventKit.Subscribe("loginResult", OnLoginResult);
        EventKit.Subscribe("UpdateUserInfo", OnUserInfo);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        EventKit.Unsubscribe("loginResult", OnLoginResult);
        EventKit.Unsubscribe("UpdateUserInfo", OnUserInfo);
    }

    private void OnLoginResult()
    {
        mIsLogin = true;
        Global.mNetHelper.GetUserInfo();
    }

    private void OnUserInfo()
    {
        // Only the answer to this page's getInfo goes on to the hall.
        if (!mIsLogin)
        {
            return;
        }
        mIsLogin = false;
        GoBack();
        Global.mUIMgr.OpenPopUI("MainHall");
        if (!mIsSocketOpen)
        {
            mIsSocketOpen = true;
            WebsIns.Instance.Init();
        }
    }
}
