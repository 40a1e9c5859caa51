/*
 * Checks UIMgr, EventKit and GameData directly in this test process, using small page classes that
 * count how often they are entered, and checks AsyncImgLoader through a GameSession, which boots
 * the whole game in its own load context and is reached only by reflection and typed commands.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PribeZa.UI;
using Xunit;

/// <summary>The rules the pages rest on: UIMgr's page stack, EventKit's delivery and GameData's config views.</summary>
public class FrameworkTests
{
    /// <summary>
    /// Every page type loads the same prefab and takes its assembly-qualified type name as its
    /// name, the same string that Name&lt;T&gt; returns, so a name passed to OpenPopUI or
    /// ClosePopUI matches the page; entered counts OnEnter calls.
    /// </summary>
    public abstract class CountingPage : TTUIPage
    {
        public int entered;
        protected CountingPage(UIType type, UIMode mode) : base(type, mode)
        {
            uiPath = "Prefabs/Player/Panel_Agreement";
            name = GetType().AssemblyQualifiedName;
        }
        public override void OnEnter() { entered++; }
    }
    public class PopPage : CountingPage { public PopPage() : base(UIType.PopUp, UIMode.DoNothing) { } }
    public class CoverPage : CountingPage { public CoverPage() : base(UIType.PopUp, UIMode.HideOther) { } }
    public class NormalPage : CountingPage { public NormalPage() : base(UIType.Normal, UIMode.DoNothing) { } }
    public class FixedPage : CountingPage { public FixedPage() : base(UIType.Fixed, UIMode.DoNothing) { } }

    static string Name<T>() { return typeof(T).AssemblyQualifiedName; }

    [Fact]
    public void UIMgr_keeps_a_stack_of_pages()
    {
        UIMgr ui = UIMgr.Instance();
        var pop = (PopPage)ui.OpenPopUI(Name<PopPage>(), 1);
        Assert.True(pop.isActive());
        Assert.Equal(1, pop.m_data);

        // Reopened with new data: the same page, entered again.
        Assert.Same(pop, ui.OpenPopUI(Name<PopPage>(), 2));
        Assert.Equal(2, pop.m_data);
        // Two opens give two OnEnter calls on one instance, so reopening runs OnEnter again
        // instead of building a new page.
        Assert.Equal(2, pop.entered);

        // A HideOther page hides the pop-ups below it until it closes.
        var cover = (CoverPage)ui.OpenPopUI(Name<CoverPage>());
        Assert.False(pop.isActive());
        ui.ClosePopUI(cover.name);
        Assert.False(cover.isActive());
        Assert.True(pop.isActive());

        // Closed by page, then reused from the cache when opened again.
        ui.ClosePopUI(pop);
        Assert.False(pop.isActive());
        Assert.Same(pop, ui.OpenPopUI(Name<PopPage>()));
        Assert.Same(cover, ui.OpenPopUI(Name<CoverPage>()));
        ui.ClosePopUI(cover);

        // CloseAllPopUI closes only the pop-ups.
        var normal = ui.OpenPopUI(Name<NormalPage>());
        // Normal and Fixed pages also open through OpenPopUI here, so the checks show that
        // CloseAllPopUI leaves them open whatever call opened them.
        var fix = ui.OpenPopUI(Name<FixedPage>());
        ui.CloseAllPopUI();
        Assert.False(pop.isActive());
        Assert.True(normal.isActive());
        Assert.True(fix.isActive());
        ui.CloseAllUI();
    }

    [Fact]
    public void EventKit_delivers_by_name_and_argument_types_until_unsubscribed()
    {
        var got = new List<object>();
        Callback<int> onInt = v => got.Add(v);
        Callback<string, int> onPair = (s, v) => got.Add(s + v);
        EventKit.Subscribe("kit.test", onInt);
        EventKit.Subscribe("kit.pair", onPair);

        EventKit.Broadcast("kit.test", 5);
        // The same name with a string argument reaches no callback, since the only subscriber of
        // kit.test takes an int, and a name nobody subscribed to delivers nothing either, so got
        // ends as 5 then "a1".
        EventKit.Broadcast("kit.test", "wrong type");
        EventKit.Broadcast("kit.pair", "a", 1);
        EventKit.Broadcast("kit.other", 6);
        Assert.Equal(new object[] { 5, "a1" }, got);

        EventKit.Unsubscribe("kit.test", onInt);
        EventKit.Broadcast("kit.test", 7);
        Assert.Equal(2, got.Count);
        // Removes the pair subscriber too, so no callback from this test stays registered after
        // it.
        EventKit.Unsubscribe("kit.pair", onPair);
    }

    [Fact]
    public void GameData_indexes_types_builds_the_all_list_and_rolls_play_segments()
    {
        var data = new GameData();
        data.LoadAllCfg();
        JArray types = data.GetTypeList();
        Assert.Equal(data.GetData("typeCfg").Count, types.Count);
        // GetSubTypeList is expected to give the very same array for type 1 and type 0.
        Assert.Same(data.GetSubTypeList(1), data.GetSubTypeList(0));

        // Sub-list 0 is every other sub-list, built on the first call and kept.
        JArray all = data.GetItemArray(1, 0);
        // For a sub-type list of 3 entries, parts joins the items of sub-lists 1 and 2 in order,
        // and sub-list 0 must match it id for id.
        var parts = Enumerable.Range(1, data.GetSubTypeList(1).Count - 1).SelectMany(i => data.GetItemArray(1, i)).ToList();
        Assert.Equal(parts.Select(t => (int)t["id"]), all.Select(t => (int)t["id"]));
        Assert.Equal(all.Count, data.GetItemArray(1, 0).Count);

        // Level 1 plays segments of level 1 or 2, level 3 of 5 to 7; "min:max" values are rolled in range.
        for (int i = 0; i < 20; i++)
        {
            // Twenty rounds, since levels and angles are rolled at random and a single round could
            // pass by chance.
            Assert.All(data.GetPlayCfg(1), s => Assert.InRange((int)s["level"], 1, 2));
            foreach (JObject s in data.GetPlayCfg(3))
            {
                Assert.InRange((int)s["level"], 5, 7);
                if (s["ranangle"] is JToken range)
                {
                    // A range such as "10:30" splits into 10 and 30, and the rolled angle must lie
                    // between them, inclusive.
                    string[] bounds = ((string)range).Split(':');
                    Assert.InRange((float)s["angle"], float.Parse(bounds[0]), float.Parse(bounds[1]));
                }
            }
        }
        Assert.Equal(40, (int)data.GetLevelData(1)["totalTime"]);
        Assert.Null(data.GetLevelData(9));
    }

    [Fact]
    public void AsyncImgLoader_saves_no_picture_that_failed_to_load()
    {
        using var game = new GameSession();
        StartTests.SignIn(game);
        dynamic icon = ((IEnumerable)game.Type("StandIn.Host").GetMethod("FindShown").Invoke(null, new object[] { "Image_icon" })).Cast<dynamic>().First();
        string url = (string)game.Static("Global", "mCfg").ResUrl + "/missing.txt";
        game.Static("Global", "mAsyncImgLoader").SetAsyncImage(url, icon.GetComponent("Image"), true, null);
        game.Do("wait 0.5");
        // Directory.GetFiles throws if ImageCache does not exist, so the test also needs that
        // folder to exist after the half-second wait.
        Assert.Empty(Directory.GetFiles(Path.Combine(game.DataPath, "ImageCache")));
    }
}
