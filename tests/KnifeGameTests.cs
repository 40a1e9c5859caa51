/*
 * Plays the start pop-up and the knife game through the session's clicks and dump, with helpers
 * that fetch live objects through StandIn.Host.FindShown and read their z rotation. Throw watches
 * the plate turn over one short wait, predicts where a knife would land and clicks only when that
 * spot suits the test. ClearLevel repeats this for a whole level, and SignIn seeds Unity's random
 * generator first so the plate's turns repeat from run to run. The tests then check counts, the
 * timer, and the server's coins, prizes and score after wins, strikes, relives and timeouts.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The start pop-up and the knife game.</summary>
public class KnifeGameTests
{
    /// <summary>
    /// Counts literal occurrences, since Regex.Escape stops brackets or dots in the text from
    /// acting as pattern syntax.
    /// </summary>
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    static dynamic[] Shown(GameSession game, string name) =>
        ((IEnumerable)game.Type("StandIn.Host").GetMethod("FindShown").Invoke(null, new object[] { name })).Cast<dynamic>().ToArray();

    static float Z(dynamic go) => (float)go.transform.localEulerAngles.z;

    /// <summary>
    /// Signed shortest turn from a to b, in [-180, 180): for a = 350 and b = 10, (-340 % 360 + 540)
    /// % 360 - 180 = 200 - 180 = 20, and swapping them gives -20. The +540 keeps the second
    /// modulo's operand positive, because C#'s % keeps the sign of a negative left side.
    /// </summary>
    static float Delta(float a, float b) => ((b - a) % 360 + 540) % 360 - 180;

    /// <summary>
    /// Throws the loaded knife as a player aims: watching the plate turn, it taps so that the knife
    /// lands (seven frames later) in the middle of one of the widest gaps between the knives in the plate, or,
    /// given <paramref name="from"/>, that many degrees from the nearest one.
    /// </summary>
    static void Throw(GameSession game, float? from = null)
    {
        // At most 2000 tries of 0.02 seconds each, so about 40 seconds of game time are watched
        // before the exception.
        for (int i = 0; i < 2000; i++)
        {
            float z0 = Z(Shown(game, "plate_item")[0]);
            game.Do("wait 0.02");
            float z1 = Z(Shown(game, "plate_item")[0]);
            // Assumes the plate keeps its current rate: with z0 = 100 and z1 = 103 the step is 3
            // degrees and the landing angle is 103 + 7 * 3 = 124.
            float land = z1 + 7 * Delta(z0, z1);
            // Each stuck knife's angle against the plate, sorted after folding into [0, 360) so
            // that neighbours in the array are neighbours around the plate.
            float[] stuck = Shown(game, "ItemOnPlate/knife_item").Select(k => z1 - (float)Z(k)).OrderBy(a => (a % 360 + 360) % 360).ToArray();
            // (middle, width) of each gap between neighbouring knives
            var gaps = stuck.Select((a, k) => stuck.Length == 1 ? 360 : (Delta(a, stuck[(k + 1) % stuck.Length]) + 360) % 360)
                .Select((gap, k) => (mid: stuck[k] + gap / 2, gap)).ToArray();
            // With from set, the throw goes when the nearest knife is within 2.5 degrees of from
            // away from the landing angle, so from = 0 aims straight at a knife. Without it, the
            // throw goes on an empty plate, or when the landing angle is within 4 degrees of the
            // middle of a gap at most 5 degrees narrower than the widest.
            bool go = from != null ? stuck.Min(a => Math.Abs(Delta(a, land))) is float near && Math.Abs(near - from.Value) < 2.5f
                : stuck.Length == 0 || gaps.Any(g => g.gap > gaps.Max(x => x.gap) - 5 && Math.Abs(Delta(g.mid, land)) < 4);
            if (go) { game.Do("click Button_UI", "wait 0.1"); return; }
        }
        throw new Exception("no moment to throw");
    }

    static void ClearLevel(GameSession game, int level)
    {
        // Level n holds 4 + 2n knives, so 6, 8 and 10 for levels 1 to 3, matching the remaining
        // counts the tests read; the 3-second wait covers the change to the next level.
        for (int k = 0; k < 4 + 2 * level; k++) Throw(game);
        game.Do("wait 3");
    }

    /// <summary>Signs in with the plate's turns (playCfg's random picks) fixed, so a run plays the same each time.</summary>
    static void SignIn(GameSession game)
    {
        game.Type("UnityEngine.Random").GetMethod("InitState").Invoke(null, new object[] { 7 });
        StartTests.SignIn(game);
    }

    /// <summary>Signs in, opens the start pop-up of a hall card, starts it and passes the first splash and the guide.</summary>
    static void Start(GameSession game, string card)
    {
        SignIn(game);
        // The two-second wait passes the level splash, and the guide must be closed before Throw
        // can read the plate.
        game.Do("click " + card, "wait 1", "click Button_start", "wait 2", "click Panel_GameGuide/Button_Close");
    }

    static void AssertBackInHall(GameSession game)
    {
        string hall = game.Show();
        Assert.DoesNotContain("Panel_Game", hall);
        // Being back in the hall shows as no game panel and the lips nav tab selected.
        Assert.Contains("Button_game <Textures/main/main_nav_lips_selected>", hall);
    }

    [Fact]
    public void Start_popup_shows_cost_rule_and_goods_pictures_and_too_few_coins_open_the_shop()
    {
        using var game = new GameSession();
        game.ServerSettings.Coins = 100;
        StartTests.SignIn(game);
        game.Do("click Game_Item1", "wait 1");
        // The first card still has its single free play, so it shows the free text instead of a
        // price.
        Assert.Contains("Text_cost \"可免费1次\"", game.Show());
        game.Do("click Panel_StartGame/Button_Close", "click Game_Item2", "wait 1");
        string start = game.Show();
        Assert.Contains("Text_cost \"800币/局\"", start);
        Assert.Contains("Image_detail <Textures/main/items/10002>", start);

        game.Do("click Button_rewardrule");
        Assert.Contains("Text_des2 \"240积分\"", game.Show());
        game.Do("click Panel_RewardRule/Button_Close", "click Button_btnDetail", "wait 1");
        Assert.Equal(2, Count(game.Show(), "Image_pic(Clone) <"));
        game.Do("click Panel_GoodsDetail/Button_Close", "click Button_free", "wait 1");
        Assert.Contains("Panel_ShareFree", game.Show());
        game.Do("click Panel_ShareFree/Button_Close", "click Button_timecard", "wait 1");
        Assert.Contains("Panel_TimeCard", game.Show());

        // 800 coins a game with 100: error 101 shows its text and opens the shop.
        game.Do("click Panel_TimeCard/Button_Close", "click Button_start", "wait 0.5");
        string shop = game.Show();
        Assert.Contains("text \"金币不足，请充值\"", shop);
        Assert.Contains("Panel_Shop", shop);
        Assert.DoesNotContain("Panel_Game", shop);
        // The refused start leaves the server's coins at 100.
        Assert.Equal(100, (int)game.ServerPlayer().Coins);
    }

    [Fact]
    public void Paid_run_won_through_three_levels()
    {
        using var game = new GameSession();
        Start(game, "Game_Item2");
        string screen = game.Show();
        // The second card costs 800, so 1000 coins drop to 200 on screen and on the server, and
        // level 1 starts with 6 knives.
        Assert.Contains("Text_gold \"200\"", screen);
        Assert.Contains("Text_remain_num \"6\"", screen);
        Assert.Equal(200, (int)game.ServerPlayer().Coins);

        ClearLevel(game, 1);
        Assert.Contains("Image_item <Textures/game/plate_2>", game.Show());
        ClearLevel(game, 2);
        // Level 3 starts with 4 + 2 * 3 = 10 knives.
        Assert.Contains("Text_remain_num \"10\"", game.Show());
        ClearLevel(game, 3);
        screen = game.Show();
        Assert.Contains("Panel_Win", screen);
        Assert.Contains("Text_name \"02 豆沙\"", screen);
        Assert.Contains("闯关成功", screen);
        Assert.Equal(4, ((Newtonsoft.Json.Linq.JObject)game.ServerPlayer().Prizes).Count);

        game.Do("click Panel_Win/Button_skip", "wait 1");
        AssertBackInHall(game);
    }

    [Fact]
    public void A_win_the_server_refuses_shows_its_error_and_returns_to_the_hall()
    {
        using var game = new GameSession();
        Start(game, "Game_Item1");
        ClearLevel(game, 1);
        ClearLevel(game, 2);
        // The server has closed the run already (reported lost), so it refuses the win.
        object play = Shown(game, "Panel_Game(Clone)")[0].GetComponent("Game");
        // Reads the game component's private mSceneParams by reflection for the start reply's
        // orderId, then ends that order on the server with result 0 before level 3 is played.
        var start = (Newtonsoft.Json.Linq.JObject)game.Type("Game").GetField("mSceneParams", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(play);
        game.Static("Global", "mNetHelper").ResEndGame((string)start["orderId"], "", 0, null);
        // Ten throws clear level 3, so the win is reached and sent to the server after the early
        // end.
        for (int k = 0; k < 10; k++) Throw(game);
        game.Do("wait 1.5");
        string screen = game.Show();
        Assert.Contains("AlertPop", screen);
        Assert.DoesNotContain("Panel_Win", screen);
        AssertBackInHall(game);
        Assert.Equal(3, ((Newtonsoft.Json.Linq.JObject)game.ServerPlayer().Prizes).Count);
    }

    [Fact]
    public void The_plate_turns_on_after_its_last_segment()
    {
        using var game = new GameSession();
        // Segments that cover only the first seconds of a level: play starts over at the first.
        var segments = (Newtonsoft.Json.Linq.JArray)game.Static("Global", "mGameData").GetData("playCfg");
        // Drops every segment whose duration is 120, leaving only segments that cover the start of
        // a level; ToArray copies the matches first so removing them does not disturb the
        // enumeration of the JArray.
        foreach (var segment in segments.Where(s => (int?)s["duration"] == 120).ToArray()) segment.Remove();
        Start(game, "Game_Item1");
        // Eight seconds runs past the remaining segments, and no error may be logged when play
        // wraps back to the first one.
        Assert.DoesNotContain("[error]", game.Do("wait 8"));
        float z = Z(Shown(game, "plate_item")[0]);
        game.Do("wait 1.2");
        Assert.NotEqual(z, Z(Shown(game, "plate_item")[0]));
    }

    [Fact]
    public void Trial_run_ends_in_TestOver_and_plays_again()
    {
        using var game = new GameSession();
        SignIn(game);
        game.Do("click Game_Item1", "wait 1", "click Button_test", "wait 0.5");
        Assert.Contains("Text_level \"第1关\"", game.Show());
        game.Do("wait 1.5");
        Assert.Contains("Panel_GameGuide", game.Show());
        game.Do("click Panel_GameGuide/Button_Close");
        Throw(game);
        game.Do("wait 2");
        string screen = game.Show();
        Assert.Contains("Text_remain_num \"5\"", screen);
        // One throw leaves 5 of the 6 knives, with 38 seconds on the timer.
        Assert.Contains("Text_count \"38\"", screen);

        // The time runs out.
        game.Do("wait 40");
        Assert.Contains("Panel_TestOver", game.Show());
        game.Do("click Button_play_again", "wait 2");
        screen = game.Show();
        Assert.DoesNotContain("Panel_TestOver", screen);
        // Playing again skips the guide and gives back all six knives.
        Assert.DoesNotContain("Panel_GameGuide", screen);
        Assert.Contains("Text_remain_num \"6\"", screen);

        // A strike ends a trial too.
        Throw(game);
        // A throw aimed straight at the first stuck knife strikes it and ends the trial.
        Throw(game, 0);
        game.Do("wait 2");
        Assert.Contains("Panel_TestOver", game.Show());
        game.Do("click Panel_TestOver/Button_skip", "wait 1");
        AssertBackInHall(game);
        // The trial took no coins and left the one free play unused.
        Assert.Equal(1000, (int)game.ServerPlayer().Coins);
        Assert.Equal(1, (int)game.ServerPlayer().Free);
    }

    /// <summary>
    /// Reads the countdown from the dump; int.Parse throws if no timer is shown.
    /// </summary>
    static int Seconds(GameSession game) => int.Parse(Regex.Match(game.Show(), "Text_count \"(\\d+)\"").Groups[1].Value);

    [Fact]
    public void A_knife_strikes_within_the_angle_and_a_relive_gives_a_knife_and_25_s_back()
    {
        using var game = new GameSession();
        Start(game, "Game_Item1");
        Throw(game);
        // 16 degrees from the nearest knife is outside the strike angle, so both knives stay in
        // the plate.
        Throw(game, 16);
        Assert.Equal(2, Shown(game, "ItemOnPlate/knife_item").Length);
        game.Do("wait 30");
        // 8 degrees from a knife is close enough to strike; the 30-second wait first leaves room
        // on the clock to see the time that the relive adds.
        Throw(game, 8);
        game.Do("wait 2");
        string relive = game.Show();
        Assert.Contains("Text_relive_times \"3\"", relive);
        Assert.Contains("Text_cost \"250\"", relive);
        int left = Seconds(game);

        game.Do("click Button_Ok", "wait 0.1");
        Assert.DoesNotContain("Panel_Relive", game.Show());
        // The relive adds 25 seconds, and the range allows one second to tick away between the two
        // readings.
        Assert.InRange(Seconds(game), left + 24, left + 25);
        Assert.Contains("Text_remain_num \"4\"", game.Show());
        // The relive costs 250: 1000 - 250 = 750.
        Assert.Equal(750, (int)game.ServerPlayer().Coins);
        // With four knives left, three keep level 1 on its first plate and the fourth clears it.
        for (int k = 0; k < 3; k++) Throw(game);
        Assert.Contains("Image_item <Textures/game/plate_1>", game.Show());
        Throw(game);
        game.Do("wait 3");
        Assert.Contains("Image_item <Textures/game/plate_2>", game.Show());
    }

    [Fact]
    public void Out_of_time_relive_declined_ends_in_GameFail_which_reports_the_loss_once()
    {
        using var game = new GameSession();
        Start(game, "Game_Item1");
        ClearLevel(game, 1);
        // 41 seconds lets level 2's clock run out; output collects every log line for the report
        // count at the end.
        string output = game.Do("wait 41");
        Assert.Contains("Panel_Relive", game.Show());
        output += game.Do("click Button_Quit", "wait 1");
        string fail = game.Show();
        Assert.Contains("Image_pass_desc1", fail);
        Assert.Contains("Text_reward_num \"10\"", fail);
        // The loss pays 10 points: 500 + 10 = 510.
        Assert.Equal(510, (int)game.ServerPlayer().Score);

        // Play again: a new paid game from level 1.
        output += game.Do("click Button_play_again", "wait 2");
        string again = game.Show();
        Assert.DoesNotContain("Panel_Fail", again);
        Assert.Contains("display_level1", again);
        // The free play is spent, so playing again costs 500 of the 1000 coins.
        Assert.Equal(500, (int)game.ServerPlayer().Coins);
        Throw(game);
        Throw(game, 0);
        game.Do("wait 2");
        Assert.Contains("Panel_Relive", game.Show());
        // Quit and skip at once, before GameFail's own report is due.
        game.Type("StandIn.Host").GetMethod("Click").Invoke(null, new object[] { "Button_Quit" });
        string quit = game.Show();
        Assert.Contains("Level1", quit);
        Assert.DoesNotContain("go_score", quit);
        game.Type("StandIn.Host").GetMethod("Click").Invoke(null, new object[] { "Button_skip" });
        output += game.Do("wait 1");
        // Across both games exactly two JSON log lines are expected, one loss report per game,
        // with no 104 reply in the output.
        Assert.Equal(2, Count(output, "[log] {"));
        Assert.DoesNotContain("\"errorCode\": 104", output);
        AssertBackInHall(game);
    }
}
