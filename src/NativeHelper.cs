/*
 * Wraps four Android Java plugin singletons: WeChat, QQ, user info and payment, and Umeng
 * analytics. GetInstance creates the wrapper lazily and looks up all four Java instances once.
 * Every other method forwards a single call by method name, with an optional string argument, to
 * one of them. It relies on AndroidJavaClass and the plugin classes, so it works only in an
 * Android build that includes them.
 */
using System;
using UnityEngine;

/*
 * 原生通信帮助类
 */
public class NativeHelper
{
        private AndroidJavaObject WxHelper;
        private AndroidJavaObject QQHelper;
        private AndroidJavaObject UserInfoImpl;
        private AndroidJavaObject Umeng;

        /// <summary>
        /// Public and static, but GetInstance is the path that also runs InitNative; an instance
        /// created any other way has null helpers.
        /// </summary>
        public static NativeHelper m_Instance;
        private string mAppInfo = string.Empty;

        public static NativeHelper GetInstance ()
        {
                if (m_Instance == null) {
                        m_Instance = new NativeHelper ();
                        m_Instance.InitNative ();
                }
                return m_Instance;
        }

        public void InitNative ()
        {
                //安卓平台初始化相关helper类
                AndroidJavaClass wxClass = new AndroidJavaClass ("com.ralderex.plugins.WxHelper");
                WxHelper = wxClass.CallStatic<AndroidJavaObject> ("getInstance");

                AndroidJavaClass qqClass = new AndroidJavaClass ("com.ralderex.plugins.QQHelper");
                QQHelper = qqClass.CallStatic<AndroidJavaObject> ("getInstance");

                AndroidJavaClass userInfoClass = new AndroidJavaClass ("com.ralderex.plugins.UserInfoImpl");
                UserInfoImpl = userInfoClass.CallStatic<AndroidJavaObject> ("getInstance");

                AndroidJavaClass umengClass = new AndroidJavaClass ("com.ralderex.plugins.Umeng");
                Umeng = umengClass.CallStatic<AndroidJavaObject> ("getInstance");
        }

        //是否安装了微信
        public bool IsWxInstalled ()
        {
                // The Java side reports "installed" as the int 1, and any other value counts as
                // not installed.
                if (WxHelper.Call<int> ("isWXAppInstalled") == 1) {
                        return true;
                } else {
                        return false;
                }

        }

        //请求微信授权以获取openId，即：用户唯一标识
        public void GetWXoAuthCode ()
        {
                WxHelper.Call ("sendAuthRequest");
        }

        //QQ登录
        public void LoginQQ ()
        {
                QQHelper.Call ("loginQQ");
        }

        //支付宝支付
        public void Alipay (String ordercontent)
        {
                // The order content string is passed unchanged to the Java "alipay" method.
                UserInfoImpl.Call ("alipay", ordercontent);
        }

        //苹果原生内购iOS
        public void ChargeWithIAP (String ordercontent)
        {
                
        }

        //获取appVersion, appHotFix, channelName, channelId信息
        public string GetAppVersionInfo ()
        {
                // The result is cached after the first non-empty reply, while an empty reply is
                // queried again on the next call.
                if (string.IsNullOrEmpty (mAppInfo)) {
                        mAppInfo = UserInfoImpl.Call<string> ("getAppVersionInfo");
                }
                return mAppInfo;
        }

        //退出QQ
        public void LogoutQQ ()
        {
                QQHelper.Call ("logoutQQ");
        }

        //分享url到微信
        public void ShareURLToWX (string data)
        {
                WxHelper.Call ("shareURLToWX", data);
        }

        //分享图片到微信
        public void ShareImageToWX (string data)
        {
                WxHelper.Call ("shareImageToWX", data);
        }

        //分享url到QQ
        public void ShareURLToQQ (string data)
        {
                QQHelper.Call ("shareURLToQQ", data);
        }

        //分享图片到QQ
        public void ShareImageToQQ (string data)
        {
                QQHelper.Call ("shareImageToQQ", data);
        }

        //发送友盟统计事件
        public void SendUmengEvent (string data)
        {
                // The whole event is passed as one string to the Java "sendEvent" method.
                Umeng.Call ("sendEvent", data);
        }
}
