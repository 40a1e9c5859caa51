/*
 * Tests sign-in, the first-run tips, the hall and HttpUtil's callbacks. SignIn is the shared entry
 * the shop tests call: it signs in with WeChat and clicks past both guide pages and the share tip,
 * so later clicks start from the bare hall. The tip test keeps the first session's DataPath and
 * opens a second session on it. This shows that saved state skips the guide on the next run.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Start, sign in, the start-up tips and the hall; and HttpUtil against the server stand-in.</summary>
public class StartTests
{
    /// <summary>Signs in with WeChat and clicks through the first-run tips to the bare hall.</summary>
    internal static void SignIn(GameSession game)
    {
        // The click order follows the tips: two Button_next clicks for the two guide pages, then
        // Button_Close for the share tip.
        game.Do("click Button_wx", "wait 1", "click Button_next", "click Button_next", "click Button_Close", "wait 1");
    }

    [Fact]
    public void Sign_in_then_browse_the_hall()
    {
        using var game = new GameSession();
        Assert.Contains("Button_wx [button]", game.Show());
        game.Do("click Button_wx", "wait 1");
        string hall = game.Show();
        Assert.Contains("Text_gold \"1000\"", hall);
        Assert.Contains("Text_life \"1\"", hall);
        Assert.Contains("Text_name \"01 正红\"", hall);
        Assert.DoesNotContain("Panel_Login", hall);
        Assert.Equal("WX", (string)game.Player["LoginType"]);

        game.Do("click Button_next", "click Button_next", "click Button_Close");
        // The second category lists its own cards; the marquee shows the server's notice.
        game.Do("click Button_Type[2]", "wait 3");
        hall = game.Show();
        Assert.DoesNotContain("01 正红", hall);
        Assert.Contains("Text_name \"", hall);
        Assert.Contains("闯过三关", hall);
        game.Do("click Btn_AddGold");
        Assert.Contains("Panel_Shop", game.Show());
    }

    [Fact]
    public void Start_up_tips_come_in_order_and_the_guide_only_once()
    {
        string data;
        using (var game = new GameSession())
        {
            data = game.DataPath;
            // WeekCard makes Panel_WeekCardGold follow the share tip once the two guide pages are
            // done.
            game.ServerSettings.WeekCard = true;
            game.Do("click Button_qq", "wait 1");
            Assert.Equal("QQ", (string)game.Player["LoginType"]);
            Assert.Contains("Panel_guide1", game.Show());
            game.Do("click Button_next");
            Assert.Contains("Panel_guide2", game.Show());
            game.Do("click Button_next");
            Assert.Contains("Panel_ShareTips", game.Show());
            game.Do("click Button_Close", "wait 1");
            Assert.Contains("Panel_WeekCardGold", game.Show());
        }
        // The second session reuses the first one's DataPath, so the guide is skipped while the
        // share tip still shows.
        using (var again = new GameSession(data))
        {
            again.Do("click Button_wx", "wait 1");
            string screen = again.Show();
            Assert.DoesNotContain("Panel_MainGuide", screen);
            Assert.Contains("Panel_ShareTips", screen);
        }
    }

    [Fact]
    public void HttpUtil_codes_base64_and_reports_error_status_and_timeout()
    {
        using var game = new GameSession();
        game.Do("click Button_wx", "wait 1");
        dynamic http = game.Static("HttpUtil", "Instance");
        string baseUrl = (string)game.Static("Global", "mCfg").BaseUrl;
        string unionId = (string)game.Player["unionId"];
        int code = 99; JObject answer = null;
        // The cdkey post should call back with code 0 and errorCode 0, and with more coins than
        // the 1000 shown after sign-in.
        http.Post(baseUrl + "/cdkey?unionId=" + unionId, "{\"code\":\"888888\"}", new Action<int, JObject>((c, a) => { code = c; answer = a; }));
        // The callback only runs during the game's wait. Code starts at 99, so a callback that
        // never runs fails the check.
        game.Do("wait 0.1");
        Assert.Equal(0, code);
        Assert.Equal(0, (int)answer["errorCode"]);
        Assert.True((int)answer["coins"] > 1000);

        // Replacing /api with /missing requests a path the server does not serve, and the test
        // expects code -4 for that error status.
        http.Post(baseUrl.Replace("/api", "/missing"), "{}", new Action<int, JObject>((c, a) => { code = c; answer = a; }));
        game.Do("wait 0.1");
        Assert.Equal(-4, code);

        // Port 0 gets a free loopback port. The listener is never read from or answered, so the
        // Get, given 1 as its last argument, must end by timing out with code -2 and a null text.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        try
        {
            string text = "unset";
            http.Get($"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/", new Action<int, string>((c, t) => { code = c; text = t; }), 1);
            game.Do("wait 0.1");
            Assert.Equal(-2, code);
            Assert.Null(text);
        }
        finally { silent.Stop(); }
    }
}
