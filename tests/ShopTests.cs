/*
 * Drives a GameSession through clicks and waits, then checks the printed screen text for the shop
 * tabs, the time card pop-up and its countdown, the exchange store and its variant picker, and the
 * score history. Each test builds its own session in a using block. It may change ServerSettings
 * before signing in, then signs in through StartTests.SignIn so its own clicks start from the bare
 * hall. Most checks are substring matches on game.Show(). Count is used where a text must appear a
 * set number of times, and Texts reads live Text components when colour matters.
 */
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The shop, the time card, the exchange store and the score history.</summary>
public class ShopTests
{
    /// <summary>
    /// The text is escaped so quotes and brackets in screen text match literally; the result is the
    /// number of non-overlapping occurrences.
    /// </summary>
    static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

    /// <summary>The shown Texts of a name, with their colour.</summary>
    static (string text, float r, float g)[] Texts(GameSession game, string name)
    {
        // Calls the static FindShown of StandIn.Host by reflection, with the name as its only
        // argument. The result is handled only as a non-generic IEnumerable, so each item is cast
        // to dynamic.
        var found = (IEnumerable)game.Type("StandIn.Host").GetMethod("FindShown").Invoke(null, new object[] { name });
        // Each found object's Text component gives its text and the red and green channels of its
        // colour; only these two channels are kept because the history test compares only red
        // against green.
        return found.Cast<dynamic>().Select(go => go.GetComponent("Text")).Select(t => ((string)t.text, (float)t.color.r, (float)t.color.g)).ToArray();
    }

    /// <summary>Signs in and opens the start pop-up of the 800-coin card (above the free-play limit), then its time card.</summary>
    static void OpenTimeCard(GameSession game)
    {
        StartTests.SignIn(game);
        // Game_Item2 is the second card in the hall; each wait lets a pop-up open before the next
        // click.
        game.Do("click Game_Item2", "wait 1", "click Button_timecard", "wait 1");
    }

    [Fact]
    public void Shop_tabs_and_an_unpaid_purchase()
    {
        using var game = new GameSession();
        // WeekCard is set before sign-in, so the signed-in player holds a week card and the day's
        // reward pop-up appears before the hall.
        game.ServerSettings.WeekCard = true;
        StartTests.SignIn(game);
        // A week card holder first gets the day's reward pop-up with the card's end date.
        Assert.Contains("Text_time \"到期时间：" + new System.DateTimeOffset(System.DateTime.Today.AddDays(7)).UtcDateTime.ToString("yyyy-MM-dd") + "\"", game.Show());
        // Button_OK closes the reward pop-up, and Btn_AddGold opens the shop on its first tab.
        game.Do("click Button_OK", "wait 1", "click Btn_AddGold", "wait 1");
        string shop = game.Show();
        Assert.Contains("Text_coins \"3000+300\"", shop);
        Assert.Contains("Text_coins \"600\"", shop);
        // Billing is not switched on, so the purchase reaches the native Alipay call with product
        // 30 and then shows the failure text.
        string paid = game.Do("click ShopButtonItem1", "wait 1");
        Assert.Contains("[native] UserInfoImpl.alipay alipay_sdk=", paid);
        Assert.Contains("product=30&", paid);
        Assert.Contains("\"支付失败！\"", game.Show());

        // Button2 is the time card tab, and the three-second wait lets it load before the screen
        // is read. ShopButtonItem0 from the first tab must no longer be on screen.
        game.Do("click Button2", "wait 3");
        shop = game.Show();
        Assert.Contains("Text_TimecardNum \"已拥有1张\"", shop);
        Assert.Contains("Text_Rmb \"￥68\"", shop);
        Assert.DoesNotContain("ShopButtonItem0", shop);
        Assert.Contains("product=bs_68&", game.Do("click ShopTimeCardItem1", "wait 1"));

        // After three unpaid purchases on three tabs, exactly one failure text must be on screen.
        game.Do("click Button3", "wait 3");
        Assert.Contains("product=zk_80&", game.Do("click ShopWeekCardItem", "wait 1"));
        Assert.Equal(1, Count(game.Show(), "\"支付失败！\""));
    }

    [Fact]
    public void Use_a_time_card_and_the_countdown_runs_in_both_pages()
    {
        using var game = new GameSession();
        OpenTimeCard(game);
        string card = game.Show();
        Assert.Contains("Text_nums \"已有1张\"", card);
        Assert.Contains("Button_Use [button]", card);
        // Using a card lowers the count by one, replaces Button_Use with Button_InUse and starts
        // the countdown at 09:59. The countdown shows both in the card page (Text_CountDown) and
        // in the start pop-up behind it (Text_cost).
        game.Do("click Button_Use", "wait 1");
        card = game.Show();
        Assert.Contains("使用包时卡成功!", card);
        Assert.Contains("Text_nums \"已有0张\"", card);
        Assert.Contains("Button_InUse", card);
        Assert.DoesNotContain("Button_Use ", card);
        Assert.Contains("Text_CountDown \"09:59\"", card);
        Assert.Contains("Text_cost \"09:59\"", card);
        // About three more seconds of waits take 09:59 to 09:56, so the start pop-up keeps
        // counting after the card page closes. The server's MinuteCards drops to 0 because the
        // only card was spent.
        game.Do("wait 2", "click Panel_TimeCard/Button_Close", "wait 1");
        Assert.Contains("Text_cost \"09:56\"", game.Show());
        Assert.Equal(0, (int)game.ServerPlayer().MinuteCards);
        // A card of 500 coins or less still offers the free play while the countdown runs.
        game.Do("click Panel_StartGame/Button_Close", "click Game_Item1", "wait 1");
        Assert.Contains("Text_cost \"可免费1次\"", game.Show());
    }

    [Fact]
    public void Countdown_end_brings_back_the_cost()
    {
        using var game = new GameSession();
        // MinuteCardSeconds of 3 makes the card last three seconds, so one second after use the
        // countdown reads 00:02 and three seconds later 00:00.
        game.ServerSettings.MinuteCardSeconds = 3;
        OpenTimeCard(game);
        game.Do("click Button_Use", "wait 1");
        Assert.Contains("Text_CountDown \"00:02\"", game.Show());
        game.Do("wait 3");
        string screen = game.Show();
        Assert.Contains("Text_CountDown \"00:00\"", screen);
        // When the countdown ends, the start pop-up shows the per-play coin cost and coin icon
        // again, and Global.mInstance.mMinuteCardTime is back at zero.
        Assert.Contains("Text_cost \"800币/局\"", screen);
        Assert.Contains("Image_goldicon", screen);
        Assert.Equal(0, (int)game.Static("Global", "mInstance").mMinuteCardTime);
    }

    [Fact]
    public void No_card_left_shows_the_error_text()
    {
        using var game = new GameSession();
        // With no cards on the server, Use shows the shortage text, the countdown stays at 00:00
        // and Button_Use stays clickable.
        game.ServerSettings.MinuteCards = 0;
        OpenTimeCard(game);
        game.Do("click Button_Use", "wait 1");
        string screen = game.Show();
        Assert.Contains("\"包时卡不足，请购买\"", screen);
        Assert.Contains("Text_CountDown \"00:00\"", screen);
        Assert.Contains("Button_Use [button]", screen);
    }

    [Fact]
    public void Paid_only_when_the_test_switches_billing_and_only_the_shown_page_answers()
    {
        using var game = new GameSession();
        StartTests.SignIn(game);
        // An exchange pop-up opened and closed again no longer answers pay results.
        game.Do("click Button_shop", "wait 1", "click Exchange_Item[1]", "wait 1", "click Panel_ExchangeConfirm/Button_Close", "wait 1");
        // From the hall, the time card shop opens from the start pop-up. With billing still off,
        // this purchase shows the failure text.
        game.Do("click Button_game", "wait 1", "click Game_Item2", "wait 1", "click Button_timecard", "wait 1");
        game.Do("click ShopTimeCardItem2", "wait 1");
        Assert.Contains("\"支付失败！\"", game.Show());

        // Setting StandIn.AndroidPlugins.Paid makes the next purchase count as paid. The player's
        // minuteCard is set to 4 first, so the refreshed page shows four cards.
        game.SetStatic("StandIn.AndroidPlugins", "Paid", true);
        game.Player["minuteCard"] = 4;
        game.Do("click ShopTimeCardItem1", "wait 1");
        string screen = game.Show();
        // Exactly one success text and no exchange success text show that the result was handled
        // only by the open time card page, not by the closed exchange pop-up.
        Assert.Equal(1, Count(screen, "\"支付成功!\""));
        Assert.DoesNotContain("兑换成功", screen);
        Assert.Contains("Text_nums \"已有4张\"", screen);
    }

    [Fact]
    public void Exchange_store_variants_and_an_unpaid_order()
    {
        using var game = new GameSession();
        StartTests.SignIn(game);
        game.Do("click Button_shop", "wait 1");
        string store = game.Show();
        Assert.Contains("Text_name \"经典丝绒口红 02 豆沙\"", store);
        // The first store tab lists each item with its score price.
        Assert.Contains("Text_score \"500\"", store);
        game.Do("click Exchange_Item[1]", "wait 1");
        string pop = game.Show();
        Assert.Contains("Text_subname \"01 正红\"", pop);
        Assert.Contains("Text_coins \"金币 1200 +\"", pop);
        // 10003 is not for sale: one row of two.
        Assert.Equal(1, Count(pop, "Color_rowItem"));
        Assert.DoesNotContain("03 橘红", pop);

        // Picking the second colour swaps the subname and item image to goods 10002, and
        // Button_Exchange then orders that id.
        game.Do("click Exchange_coloritem2/Button", "wait 1");
        pop = game.Show();
        Assert.Contains("Text_subname \"02 豆沙\"", pop);
        Assert.Contains("Image_item <Textures/goods/10002>", pop);
        string order = game.Do("click Button_Exchange", "wait 1");
        Assert.Contains("product=buy_goods&goods_id=10002", order);
        Assert.Contains("\"兑换失败！\"", game.Show());
        // Clicking the image in Top_Detail opens Panel_GoodsDetail.
        game.Do("click Top_Detail/Image_item", "wait 1");
        Assert.Contains("Panel_GoodsDetail", game.Show());
    }

    [Fact]
    public void Second_tab_and_the_odd_last_row_of_variants()
    {
        using var game = new GameSession();
        StartTests.SignIn(game);
        // Button_2 switches the store to its second tab, whose list replaces the first tab's
        // goods.
        game.Do("click Button_shop", "wait 1", "click Button_2", "wait 1");
        string store = game.Show();
        Assert.Contains("Text_name \"清新淡香水 50ml\"", store);
        Assert.DoesNotContain("经典丝绒口红", store);
        game.Do("click Exchange_Item", "wait 1");
        string pop = game.Show();
        // Three variants: two rows, the last with its second slot hidden.
        Assert.Equal(2, Count(pop, "Color_rowItem"));
        Assert.Equal(2, Count(pop, "Exchange_coloritem1"));
        Assert.Equal(1, Count(pop, "Exchange_coloritem2"));
        Assert.Contains("Text_name \"100ml 木香\"", pop);
        // The [2] index picks the second Exchange_coloritem1 button, on the second row, which
        // holds the third variant. After the click there is a single Image_select on screen.
        game.Do("click Exchange_coloritem1/Button[2]", "wait 1");
        Assert.Contains("Text_subname \"100ml 木香\"", game.Show());
        Assert.Equal(1, Count(game.Show(), "Image_select"));
    }

    [Fact]
    public void Score_and_exchange_history_in_red_and_green()
    {
        using var game = new GameSession();
        StartTests.SignIn(game);
        // Btn_AddScore opens the score history. Texts is used instead of Show because the check
        // needs each row's colour.
        game.Do("click Button_shop", "wait 1", "click Btn_AddScore", "wait 1");
        var rows = Texts(game, "ConvertListItem/Text_score");
        Assert.Equal(new[] { "-20", "+520" }, rows.Select(r => r.text).ToArray());
        // The spent row is pure red (r 1, g 0); the earned row has more green than red.
        Assert.True(rows[0].r == 1 && rows[0].g == 0);
        Assert.True(rows[1].g > rows[1].r);
        string screen = game.Show();
        Assert.Equal(1, Count(screen, "Text_name \"经典丝绒口红\""));

        // Button2 switches to the exchange history, where the score list is gone and three rows
        // show; Button1 brings back the two score rows.
        game.Do("click Button2", "wait 1");
        screen = game.Show();
        Assert.DoesNotContain("ScoreHistory", screen);
        Assert.Equal(3, Texts(game, "ConvertListItem/Text_score").Length);
        Assert.Contains("Text_name \"限定礼盒口红\"", screen);
        game.Do("click Button1", "wait 1");
        Assert.Equal(2, Texts(game, "ConvertListItem/Text_score").Length);
    }
}
