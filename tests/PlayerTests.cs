/*
 * Covers the pages of the player tab through the session's clicks and dump, reading and changing
 * the server side through ServerPlayer. PlayerTab builds a session, lets a test change server
 * settings before sign-in and opens the tab; the caller owns and disposes the session. Api posts
 * straight to the server as another unionId, so a test can create other players and bind codes
 * between them. Shows and Toast wrap the dump checks that most tests share.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Player area and settings, profile, daily sign-in, prizes, redeem codes, invites and sharing, agent.</summary>
public class PlayerTests
{
    static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

    /// <summary>
    /// A toast appears in the dump as a text field holding the quoted message.
    /// </summary>
    static string Toast(string text) => "text \"" + text + "\"";

    /// <summary>Asserts that the screen shows each text, and returns it.</summary>
    static string Shows(GameSession game, params string[] texts)
    {
        string screen = game.Show();
        foreach (string t in texts) Assert.Contains(t, screen);
        return screen;
    }

    /// <summary>Calls a BaseUrl api as another player (getInfo creates it) through the game's HttpUtil.</summary>
    static JObject Api(GameSession game, string unionId, string api, string body = "{}")
    {
        dynamic http = game.Static("HttpUtil", "Instance");
        JObject answer = null;
        // The unionId travels as a query parameter, and the callback keeps the reply; if no reply
        // comes within the 0.1-second wait, answer is still null.
        http.Post((string)game.Static("Global", "mCfg").BaseUrl + "/" + api + "?unionId=" + unionId, body, new Action<int, JObject>((c, a) => answer = a));
        game.Do("wait 0.1");
        return answer;
    }

    static GameSession PlayerTab(Action<dynamic> settings = null)
    {
        var game = new GameSession();
        // Settings are applied before sign-in so the player signs in with them.
        settings?.Invoke(game.ServerSettings);
        StartTests.SignIn(game);
        game.Do("click Button_player", "wait 1");
        return game;
    }

    [Fact]
    public void Player_tab_and_settings()
    {
        using var game = PlayerTab();
        // A new player starts with 1000 coins, one free play and a 200-coin profile reward shown
        // as pending.
        Shows(game, "Text_name \"玩家100001\"", "Text_id \"100001\"", "Text_sex \"男\"", "Text_gold \"1000\"", "免费游戏次数：1", "Text_givegold \"200\"", "Image_Head <sprite>");
        game.Do("click Button_setting", "click Button_music");
        Shows(game, "<Textures/common/com_switch_off>");
        // The switch turns music off in the sound manager itself, not only on screen.
        Assert.False((bool)game.Static("SoundMgr", "Instance").GetMusicEnabled());
        game.Do("click Button_Kefu", "click Panel_KeFu/Button");
        Shows(game, "Text_title \"用户协议\"");
        game.Do("click Button_Close", "click Button_Close", "click Button_Introduce");
        Shows(game, "Text_title \"游戏玩法\"", "<Textures/player/intro_1>");

        game.Do("click Button_Close", "click Button_Exit", "wait 1");
        // Exiting returns to the sign-in screen and clears the userId, and music is expected to be
        // on again.
        Assert.DoesNotContain("Panel_PlayerInfo", Shows(game, "Button_wx [button]"));
        Assert.Null(game.Player["userId"]);
        Assert.True((bool)game.Static("SoundMgr", "Instance").GetMusicEnabled());
    }

    [Fact]
    public void Profile_phone_with_sms_code_gives_the_reward_once_and_sex_changes()
    {
        using var game = PlayerTab();
        game.Do("click Button_ondetail", "type InputField_phone 13812345678");
        // The verification code is taken from the sms line in Do's output: the four digits after
        // the phone.
        string code = Regex.Match(game.Do("click Button_verifycode", "wait 1"), @"\[sms\] 13812345678 (\d{4})").Groups[1].Value;
        Shows(game, Toast("验证码发送成功！"));
        game.Do("type InputField_verifycode " + code, "type InputField_age 25", "click Button_confrim", "wait 1");
        // The first complete profile pays the reward, 1000 + 200 = 1200, and the pending badge
        // disappears.
        Assert.DoesNotContain("Image_givegold", Shows(game, Toast("个人信息修改成功"), "+200</color>", "Text_gold \"1200\""));
        Assert.Equal("13812345678", (string)game.ServerPlayer().Phone);
        Assert.Equal(25, (int)game.ServerPlayer().Age);

        game.Do("click Button_close", "click Button_ondetail", "click Button_gender", "click Button_female", "click Button_Close", "click Button_confrim", "wait 1");
        // A second save changes only sex, which the server stores as 2 for female; no reward
        // pop-up appears and coins stay at 1200.
        Assert.DoesNotContain("Panel_Reward", Shows(game, "Text_sex \"女\"", "person_female", "Text_gold \"1200\""));
        Assert.Equal(2, (int)game.ServerPlayer().Sex);
    }

    [Fact]
    public void Profile_rules_phone_code_and_empty_age()
    {
        using var game = PlayerTab();
        game.Do("click Button_ondetail");
        // Each bad phone is refused on the client with its own toast and the field is cleared: ten
        // digits, one with a letter, and an eleven-digit number in a form the client rejects.
        foreach (var (phone, toast) in new[] { ("1381234567", "手机号长度不正确！"), ("1381234567a", "手机号里只能包含数字"), ("12345678901", "手机号验证不正确！") })
        {
            game.Do("type InputField_phone " + phone, "click Button_confrim");
            Shows(game, Toast(toast), "InputField_phone [input \"\"]");
        }
        // The client takes a landline form; the server refuses it.
        game.Do("type InputField_phone 01012345678", "click Button_verifycode", "wait 0.5");
        Shows(game, Toast("手机号不正确"));

        // Of two requests in a row, the first sends a code, shown in the output, and the client
        // holds back the second.
        string sent = game.Do("type InputField_phone 13900001111", "click Button_verifycode", "click Button_verifycode");
        Shows(game, Toast("稍后再次请求验证码！"));
        string code = Regex.Match(sent, @"\[sms\] 13900001111 (\d{4})").Groups[1].Value;
        // A changed phone needs its code: none, then a short one, is refused on the client.
        Assert.DoesNotContain("phone_valid", game.Do("click Button_confrim", "wait 0.5"));
        Shows(game, Toast("验证码中只能包含数字"));
        game.Do("type InputField_verifycode 12", "click Button_confrim");
        Shows(game, Toast("验证码中只能包含数字"));
        // Picks a four-digit code that differs from the one sent, so the server must refuse it.
        game.Do("type InputField_verifycode " + (code == "0000" ? "1111" : "0000"), "click Button_confrim", "wait 0.5");
        Shows(game, Toast("验证码错误"));
        Assert.Equal("", (string)game.ServerPlayer().Phone);

        // Saved with no age (and no phone), the page opens again with the age empty.
        game.Do("click Button_Close", "click Button_ondetail", "click Button_confrim", "wait 1");
        // Reopening after a save with an empty age must log no error; the age is then 0 in the
        // player data and the field shows empty.
        Assert.DoesNotContain("[error]", game.Do("click Button_ondetail", "wait 0.5"));
        Shows(game, "InputField_age [input \"\"]");
        Assert.Equal(0, (int)game.Player["age"]);
    }

    [Fact]
    public void Daily_sign_in_once_a_day()
    {
        using var game = PlayerTab();
        game.Do("click Button_sign", "wait 1");
        // Seven day items are shown; closing the pop-up signs today and pays 10 coins, 1000 + 10 =
        // 1010.
        Assert.Equal(7, Count(Shows(game, "Text_day \"第七天\"", "Text_gold \"金币+100\""), "Item_Sign(Clone)"));
        // Closing before today's sign signs.
        game.Do("click Panel_Sign/Button_Close", "wait 1");
        Shows(game, "+10</color>", "Text_gold \"1010\"");

        game.Do("click Button_close", "click Button_sign", "wait 1");
        Shows(game, "Button_Sign <Textures/common/com_grey_btn> [button off]");
        game.Do("click Panel_Sign/Button_Close");
        Assert.DoesNotContain("Panel_Sign", game.Show());
        int code = 0;
        // The server also refuses a second sign-in for the day with 103, and coins stay at 1010.
        game.Static("Global", "mNetHelper").DoSign(new Action<JObject>(r => code = (int)r["errorCode"]));
        game.Do("wait 0.2");
        Assert.Equal(103, code);
        Assert.Equal(1010, (int)game.ServerPlayer().Coins);
    }

    [Fact]
    public void Prizes_are_shipped_to_a_saved_address()
    {
        using var game = PlayerTab();
        dynamic net = game.Static("Global", "mNetHelper");
        // Starts game 10002 and ends its order with result 1 inside the reply callback, so the
        // player has a prize to ship before the page opens.
        net.DoStartGameReq(10002, 1, new Action<JObject>(r => net.ResEndGame((string)r["orderId"], "", 1, null)));
        game.Do("wait 0.5", "click Button_reward", "wait 1");
        Assert.Equal(2, Count(game.Show(), "Button_select"));
        game.Do("click Button2");
        Shows(game, "订单处理中......");
        game.Do("click Button3");
        Shows(game, "Text_desc \"SF");

        game.Do("click Button1", "click Button_getmore");
        Shows(game, Toast("当前没有选择任何订单！"));
        game.Do("click Button_select[2]", "click Button_getmore", "click Button_confirm");
        // Without an address, confirming shows a fifteen-digit order id and asks for an address
        // first.
        Assert.Matches("Text_orderid \"订单号：\\d{15}\"", Shows(game, "NoAddress \"请填写收货地址\"", Toast("请先填写地址后再确认订单")));

        game.Do("click Button_address");
        // Each submit names the first empty field and then fills it, so the toasts come in the
        // order name, phone, area, detail.
        foreach (var (field, value, toast) in new[] { ("name", "张三", "名称不能为空！"), ("phone", "13812345678", "联系方式不能为空！"), ("city", "北京", "所在地区不能为空！"), ("detail", "长安街1号", "详细地址不能为空！") })
        {
            game.Do("click Button_submit");
            Shows(game, Toast(toast));
            game.Do($"type InputField_{field} {value}");
        }
        game.Do("click Button_submit");
        Assert.DoesNotContain("Panel_Address", Shows(game, "Text_info \"收件人:张三     13812345678\""));

        game.Do("click Button_confirm", "wait 1");
        // The shipped order leaves the selectable list, which drops from 2 to 1, and the
        // processing tab now lists two.
        Assert.Equal(1, Count(Shows(game, Toast("下单成功")), "Button_select"));
        game.Do("click Button2");
        Assert.Equal(2, Count(game.Show(), "订单处理中......"));

        // An order that is no longer unshipped is refused by filladdress.
        game.Do("click Button1", "click Button_select", "click Button_getmore");
        // Sets every server prize to status 2 so that the next order is no longer unshipped.
        foreach (JProperty prize in game.ServerPlayer().Prizes.Properties()) prize.Value["status"] = 2;
        game.Do("click Button_confirm", "wait 1");
        Shows(game, Toast("下单失败，ErrorCode:1"));
    }

    [Fact]
    public void Redeem_codes_and_their_error_toasts()
    {
        using var game = PlayerTab();
        game.Do("click Button_code");
        // Codes are tried in order in one pop-up: a blank or non-numeric code is refused on the
        // client, and 888888 works once, then is refused as used.
        foreach (var (code, toast) in new[] { ("", "请输入兑换码！"), ("abc", "只能包含数字"), ("888888", "兑换成功！"), ("888888", "兑换码已经使用过！"), ("111111", "兑换码不存在！"), ("999999", "兑换码已经用完！"), ("123456", "兑换码无效！") })
        {
            game.Do("type InputField_code " + code, "click Button_Exchange", "wait 0.2");
            // Exactly one copy of each toast must show, and the 3-second wait lets it go before
            // the next code.
            Assert.Equal(1, Count(game.Show(), Toast(toast)));
            game.Do("wait 3");
        }
        // Only 888888 paid out: 1000 + 500 = 1500.
        Shows(game, "Text_gold \"1500\"");
    }

    [Fact]
    public void Invite_code_binds_once_and_shares_a_picture()
    {
        using var game = PlayerTab();
        // Creates the player whose invite code 100002 is bound below.
        Api(game, "friend-1", "getInfo");
        game.Do("click Button_free");
        Shows(game, "Text_code \"100001\"");
        game.Do("type InputField_code 999", "click Button_confirm", "wait 0.5");
        Shows(game, Toast("邀请码不存在"));
        game.Do("type InputField_code 100002", "click Button_confirm", "wait 1");
        Assert.DoesNotContain("InputField_code", Shows(game, Toast("绑定成功！"), "Text_mastercode \"我的邀请人:玩家100002\""));
        Assert.Equal(100002, (int)game.ServerPlayer().MasterId);
        // The inviter, friend-1, gains a free play and now has 2.
        Assert.Equal(2, (int)game.ServerPlayer("friend-1").Free);

        Assert.Contains("[native] WxHelper.shareImageToWX", game.Do("click Button_Share", "wait 0.5"));
        string png = (string)game.Static("StandIn.AndroidPlugins", "LastSharedImage");
        Assert.StartsWith(game.DataPath, png);
        byte[] bytes = File.ReadAllBytes(png);
        // A PNG file starts with byte 0x89, and its IHDR width is a big-endian number at offset
        // 16, so bytes 18 and 19 hold its low half; 600 means a 600-pixel-wide picture.
        Assert.Equal((0x89, 600), (bytes[0], bytes[18] << 8 | bytes[19]));  // a PNG as wide as the capture node
        game.Do("click Button_Close", "click Button_inviter");
        Shows(game, "Text_master \"玩家100002\"");

        // ShareInvite: an empty code is refused; the QQ share. Then the server's other refusals.
        game.Do("click Button_Close", "click Button_game", "click Btn_AddLife", "click Button_confirm");
        Shows(game, Toast("请正确输入！"));
        Assert.Contains("[native] QQHelper.shareImageToQQ", game.Do("click Button_qq", "wait 0.5"));
        // A second bind for unionId test-user-1 is refused with 104.
        Assert.Equal(104, (int)Api(game, "test-user-1", "bindCode", "{\"code\":\"100002\"}")["errorCode"]);
        Api(game, "friend-2", "getInfo");
        // friend-2 binding code 100003 is refused with 108.
        Assert.Equal(108, (int)Api(game, "friend-2", "bindCode", "{\"code\":\"100003\"}")["errorCode"]);
    }

    [Fact]
    public void Agent_pay_is_unpaid_and_enter_code_binds_after_a_new_sign_in()
    {
        using var game = PlayerTab();
        Api(game, "friend-1", "getInfo");
        game.Do("click Button_agent", "wait 1");
        Shows(game, "Button_okpay");
        // The pay request names product dl_98 and is expected to fail, leaving the agent unpaid.
        Assert.Contains("product=dl_98", game.Do("click Button_okpay", "wait 1"));
        Shows(game, Toast("支付失败！"));
        game.Do("click Button1");
        // Tab 1 offers the become-agent button with no commission view.
        Assert.DoesNotContain("view_yongjin", Shows(game, "Button_beagent"));
        game.Do("click Button_beagent");
        Shows(game, "pay_agent");

        // Signed in again (QQ this time: the start-up share tip shares to QQ), the new page's invite still binds.
        game.Do("click Panel_Agent/Button_Close", "click Button_setting", "click Button_Exit", "wait 1", "click Button_qq", "wait 1", "click Button_next", "click Button_next");
        Assert.Contains("[native] QQHelper.shareImageToQQ", game.Do("click Panel_ShareTips/Button_Share", "wait 0.5"));
        game.Do("click Button_Close", "wait 1", "click Button_player", "wait 1", "click Button_agent", "wait 1", "click Button_invite");
        // Typing the code alone binds it, with no error in the output.
        Assert.DoesNotContain("[error]", game.Do("type InputField_code 100002", "wait 1"));
        string screen = Shows(game, Toast("绑定成功！"));
        Assert.DoesNotContain("Panel_EnterCode", screen);
        Assert.DoesNotContain("Button_invite [", screen);
    }

    [Fact]
    public void Agent_lists_and_withdrawals()
    {
        // The player starts as an agent with money 5000.
        using var game = PlayerTab(s => { s.Agent = true; s.Money = 5000; });
        Api(game, "friend-1", "getInfo");
        // friend-1 binds the player's own code, becoming a first-level user; friend-2 binds
        // friend-1's code, becoming a second-level user.
        Api(game, "friend-1", "bindCode", "{\"code\":\"100001\"}");
        Api(game, "friend-2", "getInfo");
        Api(game, "friend-2", "bindCode", "{\"code\":\"100002\"}");
        game.Do("click Button_agent", "wait 1");
        // First-level users are paid 1.00 and second-level users 0.50.
        Shows(game, "Text_tab1 \"一级用户(1.00)元\"", "Text_tab2 \"二级用户(0.50)元\"", "Text_name \"玩家100002\"");
        game.Do("click Button_tab2");
        Shows(game, "Text_name \"玩家100003\"");
        game.Do("click Button3");
        Shows(game, "Text_money \"代理\"");

        game.Do("click Button2");
        Shows(game, "<size=48>6.50元</size>");
        game.Do("click Button_tx_tx");
        // Below the 10-unit minimum, the client refuses the withdrawal itself.
        Shows(game, Toast("账号余额大于10元方可提现"));
        game.Do("click Button_tx_help");
        Shows(game, "Panel_TixianHelp");

        game.ServerPlayer().Money = 20000;
        // With the server's money raised to 20000, reopening the page makes 20.00 available to
        // withdraw.
        game.Do("click Button_Close", "click Button_Close", "click Button_agent", "wait 1", "click Button2", "click Button_tx_tx", "wait 1");
        Shows(game, Toast("提现成功，请关注微信现金到账信息"), "Text_money \"20.00元\"", "<size=48>0.00元</size>");
        // Withdrawing empties the server balance.
        Assert.Equal(0, (int)game.ServerPlayer().Money);

        // The server refuses when its balance is lower than the one the page last read.
        game.Player["money"] = 20000;
        // The 3-second wait clears the earlier toast of the same text, so the server's refusal
        // counts exactly once.
        game.Do("wait 3", "click Button_tx_tx", "wait 0.5");
        Assert.Equal(1, Count(game.Show(), Toast("账号余额大于10元方可提现")));
    }
}
