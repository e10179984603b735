/*
 * Tests drive the world map scene through simulated clicks, key presses and elapsed time, then
 * assert on the character's position, popup visibility, wallet counts and logged sound or service
 * calls. Save records are seeded in Root's themes and saved, then read back by a restarted game
 * before the scene is entered with a mode. Helpers reach levels, episodes and built level items by
 * theme and index. Order matters: records must be changed before Enter, and a later Restart checks
 * what actually persisted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using PriveLio;
using UnityEngine;
using Xunit;

// The world map, its walk, its level clicks and the popups it opens.
public class WorldTests : GameTest
{
    /// <summary>
    /// At compares positions with Vector3's == operator, so the walk has to end at this offset for
    /// the tests to pass.
    /// </summary>
    static readonly Vector3 Dip = new Vector3(0, -0.2f, 0); // where the walk leaves the character
    /// <summary>
    /// Set by Enter or directly by GameHost.BuildWorld; Me, Item, Click and Toggle all need it
    /// built first.
    /// </summary>
    World w;
    Transform Me { get { return w.Character.transform; } }

    /// <summary>
    /// Indexes the data tree by theme, then by level within that theme; each theme holds ten
    /// levels, so L(0, 9) is "level 10" of theme 0.
    /// </summary>
    static Data.Level L(int t, int i) { return Root.themes[t].levels[i]; }
    static Data.Episode E(int t, int e) { return Root.themes[t].episodes[e]; }
    /// <summary>
    /// Reads a theme view's built items; an unbuilt theme has an empty list, so indexing it throws.
    /// </summary>
    LevelItem Item(int t, int i) { return w.Themes[t].levelItems[i]; }
    /// <summary>
    /// Clicking through the tk2dUIItem runs the game's own handler, including its lock and walking
    /// checks.
    /// </summary>
    void Click(int t, int i) { Item(t, i).GetComponent<tk2dUIItem>().SimulateClick(); }
    void Toggle(int b) { w.Boosters[b].GetComponent<tk2dUIItem>().SimulateClick(); }
    static bool On(Component c) { return c.gameObject.activeSelf; }
    static string Sfx(string name) { return "AudioSource.Play Sound/" + name; }
    /// <summary>
    /// One frame at 30 frames per second.
    /// </summary>
    static void Frame() { Run(1f / 30f); }
    /// <summary>
    /// The frame lets the Escape key be handled before the caller asserts.
    /// </summary>
    static void Back() { Input.PressKey(KeyCode.Escape); Frame(); }
    /// <summary>
    /// An inactive theme view maps to -1, otherwise to its item count; for example {-1, 10, -1}
    /// means only theme 1 is built, with its ten items.
    /// </summary>
    int[] Built() { return w.Themes.Select(t => t.gameObject.activeSelf ? t.levelItems.Count : -1).ToArray(); }

    static void At(Vector3 want, Transform c)
    {
        Vector3 p = c.position;
        // The comparison includes z, but the message prints only x and y.
        Assert.True(want == p, string.Format("want ({0}, {1}) got ({2}, {3})", want.x, want.y, p.x, p.y));
    }

    // Levels [0, count) of theme t cleared with the grade.
    static void Clear(int t, int count, int grade = 3)
    {
        // The score is 1000 per grade, so grade 2 gives 2000. Only the record is changed; which
        // levels are open is worked out when the game loads.
        for (int i = 0; i < count; i++)
        {
            Data.Level.Record r = L(t, i).record;
            r.Cleared = true;
            r.Grade = grade;
            r.Score = 1000 * grade;
        }
    }

    static void Save()
    {
        // This must run before Restart, or the seeded records do not survive it.
        foreach (Data.Theme t in Root.themes)
        {
            t.SaveContext();
            foreach (Data.Episode e in t.episodes)
                e.SaveContext();
        }
    }

    // The saved game is read back by a started game, whose world map is entered.
    void Enter(string mode = "NONE")
    {
        Save();
        Restart();
        // The world is built after Restart so that it binds to the reloaded data.
        w = GameHost.BuildWorld();
        // An inactive MainScene object exists so that Back can show it when leaving the map.
        new GameObject("MainScene").SetActive(false);
        Scene.ChangeTo("WorldScene", mode);
    }

    [Fact]
    public void EnterShowsTheLastOpenedLevelAndScrollingBuildsTheNextTheme()
    {
        // Theme 0 is fully cleared and theme 1 has three clears, so theme 1's fourth level (index
        // 3) is the last opened one and the character stands there.
        Clear(0, 10);
        Clear(1, 3, 1);
        Root.themes[1].record.IsOpened = true;
        E(0, 1).record.IsOpened = E(1, 0).record.IsOpened = true;
        Enter();

        Assert.Same(Root.themes[1], Root.currentTheme);
        Assert.Equal(new[] { -1, 10, -1 }, Built());
        Assert.Equal(new[] { true, true, false }, w.Map.themeClouds.Select(c => c.activeSelf));
        for (int i = 0; i < 10; i++)
        {
            LevelItem it = Item(1, i);
            Assert.Same(L(1, i), it.level);
            // Items are spread along the path by distance from 0 to 1 in ninths, then raised 0.2
            // and moved to z -3.
            At(w.Themes[1].path.GetPointByDistance(i / 9f) + new Vector3(0, 0.2f, -3), it.transform);
            // Three clears plus the next level make indices 0 to 3 open.
            Assert.Equal(i <= 3 ? "level_open" : "level_lock", it.bg.spriteName);
            // Index 5 starts theme 1's second episode, which is not opened, so only it shows a
            // gate.
            Assert.Equal(i == 5, it.gate.activeSelf);
            // Jewel boxes sit on each episode's last level; episodes are five levels long.
            Assert.Equal(i == 4 || i == 9, it.jewelBox.gameObject.activeSelf);
        }
        Assert.Equal("24", Item(1, 5).signText.text);
        Assert.Equal("jewelbox_close", Item(1, 4).jewelBox.spriteName);
        At(Item(1, 3).transform.position, Me);
        Assert.Equal(7f, Me.position.y, 3); // the camera's middle
        Assert.True(GameObject.Find("WorldOverlay").activeSelf);

        w.Scroll.Value = 0.6f; // the camera's top passes theme 2's edge
        // The loading label shows at once; the theme is built on the next frame, and the label
        // hides one frame after that.
        Assert.True(w.Map.loadingLabel.activeSelf);
        Assert.Equal(-1, Built()[2]);
        Frame();
        Assert.Equal(new[] { -1, 10, 10 }, Built());
        Assert.All(w.Map.themeClouds, c => Assert.True(c.activeSelf));
        Frame();
        Assert.False(w.Map.loadingLabel.activeSelf);
    }

    [Theory, InlineData("MOVE"), InlineData("READY")]
    public void EnteringAfterAClearWalksToTheOpenedLevel(string mode)
    {
        // Two grade-2 clears open index 2, so the walk goes from index 1 to index 2.
        Clear(0, 2, 2);
        Enter(mode);
        LevelItem from = Item(0, 1), to = Item(0, 2);
        At(from.transform.position + Dip, Me);
        // The stars of the level just left stay hidden until the walk has run for a second, then
        // show two of three for grade 2.
        Assert.All(from.stars, s => Assert.False(s.gameObject.activeSelf));
        Run(1f);
        Assert.Equal(new[] { true, true, false }, from.stars.Select(s => s.gameObject.activeSelf));
        Click(0, 2); // ignored while walking
        Assert.False(On(w.Ready));
        // The character has arrived by 1.7 seconds, but the change_block sound and the
        // ConvertToSpecial_02 effect at the new level only come by 2.1 seconds.
        Run(0.7f);
        At(to.transform.position + Dip, Me);
        Assert.DoesNotContain(Sfx("change_block"), Logs);
        Run(0.4f);
        Assert.Contains(Sfx("change_block"), Logs);
        GameObject fx = GameObject.Find("ConvertToSpecial_02");
        Assert.True(fx.activeSelf);
        At(to.transform.position, fx.transform);
        Run(1.1f);
        // READY opens the ready popup by itself; MOVE waits for a click on the level.
        if (mode == "MOVE")
        {
            Assert.False(On(w.Ready));
            Click(0, 2);
        }
        Assert.True(On(w.Ready));
        Assert.Equal("LEVEL 3", w.Ready.title.text);
        Assert.Empty(Errors);
        Assert.Equal("level_open", to.bg.spriteName);
    }

    [Fact]
    public void WalkFromAnEpisodeEndOpensItsJewelBoxClearPopupPaysOnceThenCrossesThemes()
    {
        // Episode 0's reward is already gained, so only episode 1's box, on the tenth level, can
        // pay.
        Clear(0, 9);
        E(0, 1).record.IsOpened = true;
        E(0, 0).record.GainedReward = true;
        Enter(); // theme 0 built, the character on level 10
        // Going to play and then clearing the tenth level and opening theme 1 stands in for
        // finishing that level; Save must come before returning with MOVE.
        Scene.ChangeTo("PlayScene", L(0, 9));
        Clear(0, 10);
        Root.themes[1].record.IsOpened = true;
        Save();
        Scene.ChangeTo("WorldScene", "MOVE");

        LevelItem box = Item(0, 9);
        Run(1.1f);
        Assert.Equal("jewelbox_open", box.jewelBox.spriteName);
        Assert.False(On(w.Clear));
        // The clear popup shows within 5.1 seconds, pays 100 coins and marks the reward; the
        // character has not yet crossed to theme 1.
        Run(4f);
        Assert.True(On(w.Clear));
        Assert.Equal("+100", w.Clear.rewardCoin.text);
        Assert.Equal(100, Wallet.GetItemCount("coin"));
        Assert.True(E(0, 1).record.GainedReward);
        Assert.False(Item(1, 0).transform.position + Dip == Me.position);

        // The walk to theme 1 begins only when OK is clicked, and it takes at most 3 seconds.
        w.ClearOK.SimulateClick();
        At(box.transform.position + Dip, Me);
        Run(3f);
        At(Item(1, 0).transform.position + Dip, Me);

        // Entered again, it walks at once and pays nothing more.
        Scene.ChangeTo("PlayScene", L(1, 0));
        Scene.ChangeTo("WorldScene", "MOVE");
        At(box.transform.position + Dip, Me);
        Run(6f);
        Assert.False(On(w.Clear));
        Assert.Empty(Errors);
        // After Restart the flag and the coin count of 100 persist, so the reward was paid once.
        Restart();
        Assert.True(E(0, 1).record.GainedReward);
        Assert.Equal(100, Wallet.GetItemCount("coin"));
    }

    [Fact]
    public void ClickingAnOpenLevelReadiesItPlayStartsItAndBackLeavesTheMap()
    {
        // Three clears open index 3 ("LEVEL 4") and leave index 4 locked.
        Clear(0, 3);
        Enter();
        Click(0, 4); // still locked
        Assert.False(On(w.Ready));
        Click(0, 3);
        Assert.True(On(w.Ready));
        Assert.Equal("LEVEL 4", w.Ready.title.text);
        w.ReadyPlay.SimulateClick();
        Assert.True(On(w.Play));
        Assert.Same(L(0, 3), w.GM.CurrentLevel);

        // Coming back with NONE and pressing Back hides the map and the overlay and shows
        // MainScene.
        Scene.ChangeTo("WorldScene", "NONE");
        Back();
        Assert.True(GameObject.Find("MainScene").activeSelf);
        Assert.False(On(w.Map));
        Assert.False(GameObject.Find("WorldOverlay").activeSelf);
    }

    [Fact]
    public void ReadyPopupShowsTheLevelAndPlaySpendsTheChosenBoosters()
    {
        Clear(0, 4, 2);
        // This overwrites the best score of a grade-2 clear; it is shown with a thousands
        // separator.
        L(0, 3).record.Score = 12345;
        Enter();
        Wallet.Gain("liner", 1);
        Wallet.Gain("rainbow", 2);
        Click(0, 3); // a level to collect red and green blocks
        PlayReadyPopupHandler r = w.Ready;
        Assert.Equal("LEVEL 4", r.title.text);
        Assert.Equal(new[] { true, true, false }, r.stars.Select(s => s.activeSelf));
        Assert.Equal("Best Score: 12,345", r.bestScore.text);
        Assert.Equal(new[] { true, true, false }, r.missions.Select(m => m.activeSelf));
        Assert.Equal(new[] { "block_red", "block_green" }, r.missionIcons.Take(2).Select(s => s.spriteName));
        Assert.Equal(new[] { "10", "10" }, r.missionTexts.Take(2).Select(s => s.text));
        // Two missions are centred at plus and minus 1.5.
        Assert.Equal(new[] { -1.5f, 1.5f }, r.missions.Take(2).Select(m => m.transform.localPosition.x));

        // A booster chosen before closing, whether by the close button or by Back, is off again
        // when the popup reopens.
        Toggle(0);
        w.ReadyClose.SimulateClick();
        Click(0, 3);
        Assert.All(w.Boosters, b => Assert.False(b.IsOn));
        Toggle(1);
        Back();
        Assert.False(On(r));
        Click(0, 3);
        Assert.All(w.Boosters, b => Assert.False(b.IsOn));
        w.ReadyHowToPlay.SimulateClick();
        Assert.True(On(w.HowToPlay));
        w.HowToPlayClose.SimulateClick();
        Assert.True(On(w.Map)); // closing never played

        Toggle(0);
        Toggle(2);
        w.ReadyPlay.SimulateClick();
        Assert.False(On(r));
        Assert.True(On(w.Play));
        // Boosters 0 and 2 spend one liner (1 to 0) and one rainbow (2 to 1); bomb stays 0. Four
        // equipped slots are set to match.
        Assert.Equal(new[] { 0, 0, 1 }, new[] { "liner", "bomb", "rainbow" }.Select(Wallet.GetItemCount));
        Assert.Equal(new[] { true, false, true, false }, GameManager.EquippedItems);
    }

    [Fact]
    public void PurchasePopupOpensTheEpisodeOnlyWhenBillingPays()
    {
        Clear(0, 5, 1); // 5 stars, the second episode needs 8
        Enter();
        // Switched on so the test can check that buying turns the banner off.
        BannerAnchor.BannerActive = true;
        Click(0, 5);
        Assert.True(On(w.Purchase));
        Assert.Equal("3", w.Purchase.requireStarCountText.text);

        // The unlock asks billing for key01 and locks the scene until the answer comes.
        w.PurchaseUnlock.SimulateClick();
        Assert.Contains("UncleBill.AskForBuy jmk.key01", Logs);
        Assert.True(Scene.IsLocked);
        Back(); // ignored while locked; the unpaid answer comes in the same frame
        Assert.True(On(w.Purchase));
        Assert.False(Scene.IsLocked);
        Assert.False(E(0, 1).record.IsOpened);

        // Makes the next purchase succeed; a frame later the popup closes, the gate hides, key01
        // is used up, the banner is off and ads stop.
        PriveLio.Store.UncleBill.PayNext();
        w.PurchaseUnlock.SimulateClick();
        Frame();
        Assert.False(On(w.Purchase));
        Assert.False(Item(0, 5).gate.activeSelf);
        Assert.Equal(0, Wallet.GetItemCount("key01"));
        Assert.False(BannerAnchor.BannerActive);
        Assert.Contains("AdManager.Stop", Logs);

        List<object> results = new List<object>();
        foreach (Action close in new Action[] { w.PurchaseOK.SimulateClick, w.PurchaseClose.SimulateClick, Back })
        {
            // Opened directly with a callback: OK reports true, while Close and Back report false.
            Scene.ShowPopup("EpisodePurchasePopup", E(1, 0), results.Add);
            Frame();
            close();
        }
        Assert.Equal(new object[] { true, false, false }, results);
        Restart();
        Assert.True(E(0, 1).record.IsOpened);
        Assert.Equal(0, Wallet.GetItemCount("key01"));
    }

    // The episode's first level opens by total stars, or when bought; else it is offered for sale.
    [Theory, InlineData(7, false), InlineData(8, false), InlineData(7, true)]
    public void EpisodeGateOpensAtItsStarRequirementOrWhenBought(int stars, bool bought)
    {
        // Five grade-1 clears make 5 stars; grade 3 on level 0 adds 2, and level 1's grade stars-6
        // adds stars-7, giving stars in total. For 8 that is grades 3, 2, 1, 1, 1.
        bool opens = stars >= 8 || bought;
        Clear(0, 5, 1);
        L(0, 0).record.Grade = 3;
        L(0, 1).record.Grade = stars - 6;
        E(0, 1).record.IsOpened = bought;
        Enter();
        Assert.Equal(stars, Root.TotalStarCount);
        // Even with enough stars the gate stays up until the level is clicked; the click then
        // opens the episode and saves it.
        Assert.Equal(!bought, Item(0, 5).gate.activeSelf);
        Click(0, 5);
        Assert.Equal(opens, On(w.Ready));
        Assert.Equal(!opens, On(w.Purchase));
        Assert.Equal(!opens, Item(0, 5).gate.activeSelf);
        Restart();
        Assert.Equal(opens, E(0, 1).record.IsOpened);
    }

    [Fact]
    public void SavedClearsOpenTheNextLevelAcrossThemesAndAddUpTheStars()
    {
        // Flattens all 30 levels in theme order.
        bool[] Opened() { return Root.themes.SelectMany(t => t.levels).Select(l => l.Opened).ToArray(); }
        Assert.Equal(Enumerable.Range(0, 30).Select(i => i == 0), Opened());
        Assert.Equal(new[] { true, false, false }, Root.themes.Select(t => t.record.IsOpened));
        Assert.Equal(0, Root.TotalStarCount);

        // Grades cycle 1, 2, 3, giving 19 stars over ten levels; theme 1's first level adds 2, for
        // 21. Twelve levels are open: theme 0's ten, theme 1's first and the one after it.
        for (int i = 0; i < 10; i++)
            L(0, i).record = new Data.Level.Record { Cleared = true, Grade = i % 3 + 1 };
        L(1, 0).record = new Data.Level.Record { Cleared = true, Grade = 2 };
        Root.themes[1].record.IsOpened = true;
        Enter();
        Assert.Equal(Enumerable.Range(0, 30).Select(i => i < 12), Opened());
        Assert.Equal(21, Root.TotalStarCount);
        Assert.Same(Root.themes[1], Root.currentTheme);
        At(Item(1, 1).transform.position, Me);
    }

    [Fact]
    public void LoadingAThirdThemeDropsTheFarOne()
    {
        // Scrolling down to 0.2 builds theme 0 next to theme 1. Scrolling up to 0.6 builds theme
        // 2, deactivates theme 0 and empties its item list.
        Clear(0, 10);
        Clear(1, 5);
        Root.themes[1].record.IsOpened = true;
        Enter();
        w.Scroll.Value = 0.2f; // theme 0's top shows
        Run(0.1f);
        Assert.Equal(new[] { 10, 10, -1 }, Built());
        w.Scroll.Value = 0.6f;
        Run(0.1f);
        Assert.Equal(new[] { -1, 10, 10 }, Built());
        Assert.Empty(w.Themes[0].levelItems);
    }

    [Fact]
    public void EnteringOnTheNextThemesFirstLevelBuildsThePreviousThemeForTheWalk()
    {
        Clear(0, 10);
        // The reward is already gained, so no clear popup holds up the walk from theme 0's last
        // level to theme 1.
        Root.themes[1].record.IsOpened = E(0, 1).record.GainedReward = true;
        Enter("MOVE");
        Assert.Equal(new[] { 10, 10, -1 }, Built());
        At(Item(0, 9).transform.position + Dip, Me);
        Run(3f);
        At(Item(1, 0).transform.position + Dip, Me);
        Assert.Empty(Errors);
    }

    // Five themes: the shipped three and copies of the first two.
    [Fact]
    public void ScrollingToANewNeighbourDropsEveryFarTheme()
    {
        // Root.json is read from the build output and themes 0 and 1 are deep-cloned onto its end
        // as themes 3 and 4. IncludeFields makes the deserializer read public fields as well as
        // properties.
        JsonNode json = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "Root.json")));
        JsonArray themes = json["themes"].AsArray();
        themes.Add(themes[0].DeepClone());
        themes.Add(themes[1].DeepClone());
        DataContainer<Data.Root>.Data = json.Deserialize<Data.Root>(new JsonSerializerOptions { IncludeFields = true });
        Clear(0, 10);
        Clear(1, 10);
        Clear(2, 9);
        Root.themes[1].record.IsOpened = Root.themes[2].record.IsOpened = E(2, 1).record.GainedReward = true;
        // The world is built without Enter, so the seeded records are used as they stand, without
        // being saved or reloaded.
        w = GameHost.BuildWorld();
        Scene.ChangeTo("WorldScene", "NONE");
        // Scrolling down to theme 0 builds it and drops theme 2.
        w.Scroll.Value = 0.1f; // down to theme 0
        Run(0.5f);
        Assert.Equal(new[] { 10, 10, -1, -1, -1 }, Built());

        Scene.ChangeTo("PlayScene", L(2, 9));
        Clear(2, 10);
        Root.themes[3].record.IsOpened = true;
        Scene.ChangeTo("WorldScene", "MOVE");
        // A MOVE entry from theme 2 to theme 3 builds themes 1 to 3 and drops theme 0.
        Assert.Equal(new[] { -1, 10, 10, 10, -1 }, Built());
        Run(3f);
        At(Item(3, 0).transform.position + Dip, Me);
        w.Scroll.Value = 0.8f; // up to theme 4
        Run(0.5f);
        // Scrolling up to theme 4 leaves only themes 3 and 4 built.
        Assert.Equal(new[] { -1, -1, -1, 10, 10 }, Built());
        Assert.Empty(Errors);
    }
}
