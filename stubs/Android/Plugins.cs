// Stand-in for the game's Android Java plugins (WeChat, QQ, Alipay, Umeng, the launch activity).
using System;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public static class AndroidPlugins
    {
        public static string TestUnionId = Environment.GetEnvironmentVariable("STANDIN_UNIONID") ?? "test-user-1";
        public static bool Paid;
        public static string LastSharedImage;

        public static object Call(string className, string method, object[] args)
        {
            args = args ?? new object[0];
            string cls = className.Substring(className.LastIndexOf('.') + 1);
            Console.Out.WriteLine("[native] " + cls + "." + method + (args.Length > 0 ? " " + string.Join(" ", args) : ""));
            switch (cls + "." + method)
            {
                case "WxHelper.getInstance":
                case "QQHelper.getInstance":
                case "UserInfoImpl.getInstance":
                case "Umeng.getInstance":
                    return null;
                case "WxHelper.isWXAppInstalled":
                    return 1;
                case "WxHelper.sendAuthRequest":
                    // Sign-in here succeeds at once with the test user, whereas the real WeChat
                    // and QQ login goes through their apps.
                    SignIn("WX");
                    return null;
                case "QQHelper.loginQQ":
                    SignIn("QQ");
                    return null;
                case "WxHelper.shareImageToWX":
                case "QQHelper.shareImageToQQ":
                    LastSharedImage = args.Length > 0 ? (string)args[0] : null;
                    return null;
                case "WxHelper.shareURLToWX":
                case "QQHelper.shareURLToQQ":
                case "QQHelper.logoutQQ":
                case "Umeng.sendEvent":
                case "UnityPlayerActivity.removeLaunchImage":
                    return null;
                case "UserInfoImpl.alipay":
                    // Payment here gives success or fail from the Paid flag alone, whereas Alipay
                    // takes the user through its own payment screens.
                    Send("OnPayResult", new JObject { ["result"] = Paid ? "success" : "fail" });
                    return null;
                case "UserInfoImpl.getAppVersionInfo":
                    return "1.0.0_0_standin_1";
            }
            throw new InvalidOperationException("No stand-in for " + className + "." + method);
        }

        static void SignIn(string loginType)
        {
            Send("OnLoginResult", new JObject
            {
                ["unionId"] = TestUnionId,
                ["LoginType"] = loginType,
                ["nickname"] = "Tester",
                ["headimgurl"] = "",
                ["sex"] = 1,
            });
        }

        static void Send(string message, JObject data)
        {
            string json = data.ToString(Newtonsoft.Json.Formatting.None);
            Loop.Post(() =>
            {
                UnityEngine.GameObject global = UnityEngine.GameObject.Find("Global");
                if (global != null) global.SendMessage(message, json);
            });
        }
    }
}
