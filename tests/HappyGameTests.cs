/*
 * Drives the happy-game hall through a GameSession: each test signs in, opens the hall, then
 * clicks and waits with Do and reads the text dump from Show, matching names, quoted texts and
 * sprite paths. Helpers read the active scene and the player's round data by reflection. Several
 * tests call the game's net helper directly with callbacks and wait a tenth of a second so the
 * replies arrive before the asserts. Every test relies on the seeded rounds listed in the comment
 * on ToHall.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The happyGame hall, entering a round, the round's server calls; alerts and toasts.</summary>
public class HappyGameTests
{
    // Seeded rounds by showId: 1 "50ml 花香" playing, 2 "30ml 果香" sold out, 3 "01 正红" playing
    // (2 of 3 plays made), 4 "02 豆沙" paused, 5 "03 橘红" playing (costs 300).
    static void ToHall(GameSession game)
    {
        StartTests.SignIn(game);
        // Opening the hall needs a signed-in player, so sign-in comes first; the one-second wait
        // gives the round list time to appear before a test reads it.
        game.Do("click Button_happygame", "wait 1");
    }

    static string Scene(GameSession game) =>
        ((dynamic)game.Type("UnityEngine.SceneManagement.SceneManager").GetMethod("GetActiveScene").Invoke(null, null)).name;

    static string[] All(string screen, string field) =>
        Regex.Matches(screen, field + " \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

    static JObject HappyData(GameSession game) =>
        (JObject)game.Player.GetType().GetMethod("getHappyGameData").Invoke(game.Player, null);

    [Fact]
    public void HappyGame_hall_lists_rounds_with_rules_winners_and_my_history()
    {
        using var game = new GameSession();
        ToHall(game);
        string hall = game.Show();
        // Five rounds fill three hall items: showIds 1, 3 and 5 on the left and 2 and 4 on the
        // right, which is why item_left runs to 3 and item_right to 2 in the other tests.
        Assert.Equal(3, Regex.Matches(hall, "hall_happyItem").Count);
        game.Do("click btn_rule");
        Assert.Contains("游戏规则", game.Show());
        game.Do("click btn_back", "click btn_kings", "wait 1");
        string kings = game.Show();
        Assert.DoesNotContain("happyGameRulePop", kings);
        // Only names that carry the winner prefix are counted, so five past winners are expected.
        Assert.Equal(5, All(kings, "lb_kingName").Count(t => t.StartsWith("冠军昵称:")));
        game.Do("click btn_back", "click btn_rewardHistory", "wait 1");
        Assert.Contains("HistoryListPop", game.Show());
        // A fresh player has played no rounds, so the history pop-up opens with no items.
        Assert.DoesNotContain("HistoryListItem", game.Show());
    }

    [Fact]
    public void Enter_a_round_see_its_ranking_and_past_winners_then_start()
    {
        using var game = new GameSession();
        ToHall(game);
        // item_left[3] is showId 5, the round that costs 300.
        game.Do("click item_left[3]", "wait 1");
        string detail = game.Show();
        Assert.Contains("lb_progress \"比赛进度: 3/10\"", detail);
        Assert.Contains("rankIcon <Textures/happyEliminate/UI/king1>", detail);
        Assert.Contains("GameDetail_prefab3", detail);
        game.Do("click btn_tab2", "wait 1");
        detail = game.Show();
        // The second tab lists the round's past periods, hides the ranking prefab and turns its
        // own tab button off.
        Assert.Contains("lb_periodId \"103001期\"", detail);
        Assert.DoesNotContain("GameDetail_prefab3", detail);
        Assert.Contains("btn_tab2 [button off]", detail);
        game.Do("click btn_tab1", "wait 1", "click btn_startGame", "wait 1");
        Assert.Equal("happyGame", Scene(game));
        Assert.Equal("", (string)game.Static("Global", "mUIMgr").mNextSceneName);
        // The cost is taken on both client and server: 1000 - 300 = 700.
        Assert.Equal(700, (int)game.Player["coins"]);
        Assert.Equal(700, (int)game.ServerPlayer().Coins);
        JObject data = HappyData(game);
        Assert.True((int)data["playingId"] > 0);
        Assert.Equal(90, (int)data["playingTime"]);
        // The new play runs as period 103002, the one after the listed past period 103001.
        Assert.Equal("103002", (string)data["periodName"]);
    }

    [Fact]
    public void In_round_calls_reach_the_server_and_a_won_round_shows_its_reward_and_history()
    {
        using var game = new GameSession();
        ToHall(game);
        game.Do("click item_left[2]", "wait 1", "click btn_startGame", "wait 1");
        JObject data = HappyData(game);
        int id = (int)data["playingId"];
        dynamic net = game.Static("Global", "mNetHelper");
        // Seven of the eight slots are filled, each by its own callback when the reply arrives;
        // the asserts read them only after the waits.
        var answers = new JObject[8];
        net.updateHappyGameScore(id, 45000, new Action<JObject>(r => answers[0] = r));
        net.UseTimeProp(id, new Action<JObject>(r => answers[1] = r));
        game.Do("wait 0.1");
        // A second time prop in the same round is expected to be refused with 1207, after the
        // first one added 5 seconds.
        net.UseTimeProp(id, new Action<JObject>(r => answers[2] = r));
        bool recorded = false;
        net.putRecordData((string)data["periodName"], (int)data["periodId"], (int)game.Player["userId"], id, 45000, "moves", new Action<JObject>(r => recorded = true));
        net.GetServerVersion(new Action<JObject>(r => answers[3] = r));
        net.ReqPayIapOrder("6", new Action<JObject>(r => answers[4] = r), null);
        game.Do("wait 0.1");
        net.endHappyGame(id, 50000, new Action<JObject>(r => answers[5] = r), null);
        game.Do("wait 0.1");
        // A second end for the same playingId is expected to be refused with 1205, after the first
        // one recorded 50000 as the best score.
        net.endHappyGame(id, 60000, new Action<JObject>(r => answers[6] = r), null);
        game.Do("wait 0.1");
        Assert.Equal(45000, (int)answers[0]["score"]);
        Assert.Equal(1, (int)answers[0]["myRanking"]);
        Assert.Equal(5, (int)answers[1]["addedTime"]);
        Assert.Equal(1207, (int)answers[2]["errorCode"]);
        Assert.True(recorded);
        Assert.Equal("1.0.0", (string)answers[3]["version"]);
        Assert.Contains("type=apple", (string)answers[4]["data"]);
        Assert.Equal(50000, (int)answers[5]["highestScore"]);
        Assert.Equal(1205, (int)answers[6]["errorCode"]);

        // The round's scene goes back to the hall; the win shows, then it is in my history.
        game.Type("UnityEngine.SceneManagement.SceneManager").GetMethod("LoadScene", new[] { typeof(string) }).Invoke(null, new object[] { "Lips" });
        // Back in the hall's scene the player signs in again and reopens the happy game, which
        // shows the won round's reward pop-up with its period and score.
        game.Do("wait 0.5", "click Button_wx", "wait 1", "click Button_happygame", "wait 1");
        string reward = game.Show();
        Assert.Contains("lb_matchNum \"期号:101003\"", reward);
        Assert.Contains("lb_score \"50000\"", reward);
        game.Do("click bgimage", "click btn_rewardHistory", "wait 1");
        string history = game.Show();
        Assert.DoesNotContain("ShowRewardPop", history);
        Assert.Contains("lb_maxScore \"最高得分:50000\"", history);
        Assert.Contains("lb_isking \"冠军\"", history);
    }

    [Fact]
    public void Rounds_sort_by_showId_across_states_and_closed_ones_say_why()
    {
        using var game = new GameSession();
        ToHall(game);
        string hall = game.Show();
        Assert.Equal(new[] { "50ml 花香", "30ml 果香", "01 正红", "02 豆沙", "03 橘红" }, All(hall, "Text_name"));
        Assert.Equal(new[] { "进行中", "今日已售罄", "进行中", "已暂停", "进行中" }, All(hall, "Text_state"));
        Assert.Equal(2, Regex.Matches(hall, "item_right").Count);
        game.Do("click item_right[2]");
        // Carriage returns are stripped so the alert's name and its text, indented on the next
        // line, match whatever newline style the dump uses.
        Assert.Contains("AlertPop(Clone)\n    Text_desc \"本期游戏已暂停\"", game.Show().Replace("\r", ""));
        game.Do("click item_right[1]");
        Assert.Contains("今日已售罄,请明天再来", game.Show());
        Assert.DoesNotContain("GameDetailPop", game.Show());
        // Alerts close by themselves; 1.6 seconds is enough for this one.
        game.Do("wait 1.6");
        Assert.DoesNotContain("AlertPop", game.Show());
    }

    [Fact]
    public void Past_winners_belong_to_the_round_opened()
    {
        using var game = new GameSession();
        ToHall(game);
        game.Do("click item_left[3]", "wait 1", "click btn_tab2", "wait 1");
        Assert.Contains("lb_periodId \"103001期\"", game.Show());
        game.Do("click btn_back", "click item_left[1]", "wait 1", "click btn_tab2", "wait 1");
        string detail = game.Show();
        Assert.Contains("lb_periodId \"201001期\"", detail);
        // The first round's winners must not stay in the list once another round is opened.
        Assert.DoesNotContain("103001期", detail);
    }

    [Fact]
    public void Start_is_refused_with_too_few_coins_and_for_a_round_that_filled_up()
    {
        using var game = new GameSession();
        // 150 coins pay for showId 3, which costs 100, but not for showId 5, which costs 300.
        game.ServerSettings.Coins = 150;
        ToHall(game);
        game.Do("click item_left[3]", "wait 1", "click btn_startGame", "wait 0.5");
        Assert.Contains("Text_desc \"金币不足\"", game.Show());
        Assert.Equal(150, (int)game.ServerPlayer().Coins);
        game.Do("wait 1.5", "click btn_back", "click item_left[2]", "wait 1");
        // The round's last play is taken (here by the same player elsewhere) while its detail is open.
        dynamic net = game.Static("Global", "mNetHelper");
        JObject list = null;
        net.getPlayingList(100, new Action<JObject>(r => list = r));
        game.Do("wait 0.1");
        // Takes the periodId of the listed round with awardId 10001; First throws if no such round
        // is listed.
        int period = (int)list["playingList"].First(r => (int)r["awardId"] == 10001)["periodId"];
        net.startHappyGame(period, new Action<JObject>(r => { }));
        game.Do("wait 0.1", "click btn_startGame", "wait 0.5");
        Assert.Contains("Text_desc \"本期游戏已结束,正在开奖中\"", game.Show());
        // Only the net-helper start was charged, 150 - 100 = 50; the refused click took nothing.
        Assert.Equal(50, (int)game.ServerPlayer().Coins);
        Assert.Equal("Lips", Scene(game));
    }

    [Fact]
    public void Alerts_and_toasts_show_their_texts_and_go()
    {
        using var game = new GameSession();
        StartTests.SignIn(game);
        // The empty confirm and the unknown code 999999 each leave a toast, so both are on screen
        // together.
        game.Do("click Btn_AddLife", "click Button_confirm", "type InputField_code 999999", "click Button_confirm", "wait 0.2");
        string screen = game.Show();
        Assert.Contains("text \"请正确输入！\"", screen);
        Assert.Contains("text \"邀请码不存在\"", screen);
        Assert.True((bool)game.Type("ErrorToast").GetMethod("ShowErrorToast").Invoke(null, new object[] { 777 }));
        // ShowErrorToast is expected to return true for 777 and add its toast next to the invite
        // one, making two.
        Assert.Equal(2, Regex.Matches(game.Show(), "ToastHandler").Count);
        game.Do("wait 2.1");
        Assert.DoesNotContain("ToastHandler", game.Show());

        var ui = game.Type("UIUtils");
        // 1203 is expected to show the same text as the filled-up round, while an unlisted code
        // such as 999 falls back to a text that carries the number.
        ui.GetMethod("showError").Invoke(null, new object[] { 1203 });
        ui.GetMethod("showError").Invoke(null, new object[] { 999 });
        game.Do("wait 0.1");
        screen = game.Show();
        Assert.Contains("Text_desc \"本期游戏已结束,正在开奖中\"", screen);
        Assert.Contains("Text_desc \"错误码:999\"", screen);
        game.Do("wait 1.5");
        Assert.DoesNotContain("AlertPop", game.Show());
    }
}
