/*
 * Takes the lottery from the hall through buying codes, a won draw and the records, checking each
 * pop-up in its own part of the dump. The seeded first goods has 10 of its 100 codes left; the
 * second costs 20 points a code and has 8 of 50 left. A buy is checked on the client against the
 * shown score and again on the server. Two tests call the code-run converter and the record pop-up
 * directly with JSON they build.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The lottery (duobao) from the hall to a won draw; its buying rules, codes and records.</summary>
public class LotteryTests
{
    /// <summary>
    /// Cuts the dump at the panel's first mention, so an assert sees that panel and what follows
    /// it; with no such panel IndexOf gives -1 and Substring throws.
    /// </summary>
    static string Part(string screen, string panel) => screen.Substring(screen.IndexOf(panel));

    [Fact]
    public void Buy_codes_see_them_win_a_draw_and_see_the_records()
    {
        using var game = new GameSession();
        game.ServerSettings.Score = 2000;
        StartTests.SignIn(game);
        game.Do("click Button_duobao", "wait 1");
        string screen = game.Show();
        // 90% of the draw reached means 10 of the 100 codes are left.
        Assert.Contains("Text_subname \"开奖进度90%\"", screen);
        Assert.Contains("Text_name \"清新淡香水 50ml\"", screen);

        game.Do("click OneItem1/Button_Item", "wait 1");
        screen = Part(game.Show(), "Panel_ItemDetail");
        Assert.Contains("Text_left \"夺宝码剩余 :10/100\"", screen);
        Assert.Contains("Text_code_left \"暂无夺宝码\"", screen);
        Assert.Contains("夺宝码</color>", screen);
        game.Do("click Button_history");
        Assert.Contains("获奖号码:", game.Show());

        // Buying the last 10 codes: BuySuccess with the count and the codes, three a row.
        game.Do("click Button_jifen", "click Button2", "click Button_ok", "wait 1");
        screen = Part(game.Show(), "Panel_BuySuccess");
        Assert.Contains("购买成功", screen);
        Assert.Contains("<color=#262626>10</color>", screen);
        Assert.Contains("<color=#FF7F00>10</color>", screen);
        game.Do("click Button_check", "wait 1");
        screen = Part(game.Show(), "Panel_AllCodes");
        // Ten codes fill rows of three: 91 to 93, 94 to 96, 97 to 99, then 100 alone.
        Assert.Contains("Text_code \"10000091,   10000092,   10000093\"", screen);
        Assert.Contains("Text_code \"10000100\"", screen);
        game.Do("click Panel_AllCodes/Button_Close", "click Button_xuanyao", "wait 1");
        Assert.Contains("[native] WxHelper.shareImageToWX", game.Do("click Panel_ShareDuobao/Button_wx", "wait 1"));
        game.Do("click Panel_ShareDuobao/Button_Close");

        // The closed period was followed by a new one; buying all its 100 codes wins it.
        game.Do("click Panel_BuySuccess/Button_Close", "wait 1");
        Assert.Contains("Text_left \"夺宝码剩余 :100/100\"", game.Show());
        // Buying every code of the new period wins its draw, period 1006.
        game.Do("click Button_jifen", "click Button4", "click Button_ok", "wait 1");
        Assert.Equal(900, (int)game.ServerPlayer().Score);
        game.Do("click Panel_BuySuccess/Button_Close", "wait 1", "click Panel_ItemDetail/Button_Close");

        game.Do("click Button_Rule");
        Assert.Contains("夺宝规则", game.Show());
        game.Do("click Panel_DBRules/Button_Close", "click Button_My", "wait 1");
        screen = Part(game.Show(), "Panel_MyDBRecord");
        Assert.Contains("Text_status \"中奖\"", screen);
        game.Do("click Panel_MyDBRecord/Button_Close", "click Button_History", "wait 1");
        Assert.Contains("期号:1006", Part(game.Show(), "Panel_DBHistory"));

        // The won draw is shown once, the next time the page opens.
        game.Do("click Panel_DBHistory/Button_Close", "click Panel_Duobao/Button_Close", "click Button_duobao", "wait 1");
        screen = Part(game.Show(), "Panel_DBWinDetail");
        Assert.Contains("Text_qihao \"期号：1006\"", screen);
        Assert.Contains("Text_name \"经典丝绒口红 02 豆沙\"", screen);
        game.Do("click Panel_DBWinDetail/Button_Close", "click Panel_Duobao/Button_Close", "click Button_duobao", "wait 1");
        // Once shown, the win detail does not open again.
        Assert.DoesNotContain("Panel_DBWinDetail", game.Show());
    }

    [Fact]
    public void Score_is_checked_and_only_the_codes_left_are_sold()
    {
        using var game = new GameSession();
        StartTests.SignIn(game);
        // 20001: 20 points a code, 8 of 50 left; the player has 500 points.
        game.Do("click Button_duobao", "wait 1", "click OneItem2/Button_Item", "wait 1", "click Button_jifen", "click Button4");
        // Button4's count costs more than the 500 points, so the confirm button is grey and a
        // click only toasts, charging nothing.
        Assert.Contains("Button_ok <Textures/common/com_grey_btn_small>", game.Show());
        game.Do("click Button_ok", "wait 1");
        Assert.Contains("积分不足！", game.Show());
        Assert.Equal(500, (int)game.ServerPlayer().Score);

        // The server checks too: with its score gone the buy fails.
        game.Do("click Button2");
        // Empties the server's score while the client still shows 500, so only the server's own
        // check can refuse.
        game.ServerPlayer().Score = 0;
        game.Do("click Button_ok", "wait 1");
        Assert.Contains("未购买成功", game.Show());
        game.ServerPlayer().Score = 500;

        // With 500 restored, only the 8 codes left are sold: 8 * 20 = 160, so 500 - 160 = 340 on
        // both server and client, with the rest of the points returned.
        game.Do("click Button_ok", "wait 1");
        string screen = Part(game.Show(), "Panel_BuySuccess");
        Assert.Contains("已购买剩余夺宝码，多余积分已退回账户！", screen);
        Assert.Contains("<color=#262626>8</color>", screen);
        Assert.Equal(340, (int)game.ServerPlayer().Score);
        Assert.Equal(340, (int)game.Player["score"]);
    }

    [Fact]
    public void Ticket_code_runs_become_code_strings()
    {
        using var game = new GameSession();
        var convert = game.Type("UIHelper").GetMethod("GetCodeFromStruct");
        // Each pair is a start code and a count: [10000001, 3] gives three consecutive codes and
        // [10000010, 1] gives one.
        var codes = (JArray)convert.Invoke(null, new object[] { JArray.Parse("[[10000001,3],[10000010,1]]") });
        Assert.Equal(new[] { "10000001", "10000002", "10000003", "10000010" }, codes.Select(c => (string)c));
        Assert.Empty((JArray)convert.Invoke(null, new object[] { new JArray() }));
    }

    [Fact]
    public void My_records_come_in_progress_then_won_then_lost()
    {
        using var game = new GameSession();
        StartTests.SignIn(game);
        game.Do("click Button_duobao", "wait 1");
        // Six records for periods 1001 to 1006 with states 2, 0, 1, 2, 0, 3; a record in state 0
        // gets end time 0.
        var records = new JArray(new[] { 2, 0, 1, 2, 0, 3 }.Select((ws, i) => new JObject
        {
            ["id"] = 10002, ["pi"] = 1001 + i, ["ws"] = ws, ["et"] = ws == 0 ? 0 : 1700000000, ["tn"] = 1, ["wc"] = 10000001, ["wn"] = "小鹿",
        }));
        game.Static("Global", "mUIMgr").OpenPopUI("MyDBRecord", (object)new JObject { ["participationRecord"] = records });
        string screen = Part(game.Show(), "Panel_MyDBRecord");
        var order = Regex.Matches(screen, "期号:(\\d+)").Select(m => m.Groups[1].Value);
        // Records in progress come first (1002, 1005), then won (1003), then lost (1001, 1004),
        // each group in period order, and the state-3 record 1006 is not listed.
        Assert.Equal(new[] { "1002", "1005", "1003", "1001", "1004" }, order);
        Assert.Contains("开奖时间:进行中", screen);

        // A drawn record only says so; one in progress opens its goods.
        game.Do("click Button_detail[3]");
        // The third entry is 1003, already drawn; the first is 1002, still running.
        Assert.Contains("商品已开奖，请参与其他夺宝活动", game.Show());
        game.Do("click Button_detail[1]", "wait 1");
        Assert.Contains("Panel_ItemDetail", game.Show());
    }
}
