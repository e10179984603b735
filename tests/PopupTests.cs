/*
 * Tests popups by building each popup node in code, opening it through Scene.ShowPopup and
 * clicking its buttons as a touch would. Popup creates an inactive node with the handler and one
 * child button per message name, Click and Tap go through tk2dUIItem.SimulateClick, and Open
 * stores the close callback's value in result. Shut then checks that the popup closed with the
 * expected value and that no error was logged. Records, Fill and Dump cover every public field of
 * the game, theme and level records, so saving, loading and restarting can be checked by comparing
 * strings. Restart reloads the game, so a value that survives it was stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PriveLio;
using PriveLio.Store.PromotionPlanner;
using UnityEngine;
using Xunit;
using static GameHost;

// Popups built as the engine loads them, opened with Scene.ShowPopup and clicked through.
public class PopupTests : GameTest
{
	/// <summary>
	/// The log line that opening the help page writes through Application.OpenURL.
	/// </summary>
	const string Help = "Application.OpenURL https://help.example.com/";
	/// <summary>
	/// A marker that no popup returns, null included, so a popup that never closed can be told from
	/// one that closed with null.
	/// </summary>
	static readonly object Opened = new object();
	object result = Opened;

	/// <summary>
	/// Each button is a child named after the message it sends to the popup, so Click finds it by
	/// that name.
	/// </summary>
	static GameObject Popup<T>(string name, out T h, params string[] buttons) where T : Component, new()
	{
		var go = Node(name, null);
		go.SetActive(false);
		h = go.AddComponent<T>();
		foreach (string m in buttons) Button(m, go.transform, go, m);
		return go;
	}

	/// <summary>
	/// Goes through SimulateClick, so a hidden, disabled or collider-off item ignores the tap.
	/// </summary>
	static void Tap(Component c) => c.GetComponent<tk2dUIItem>().SimulateClick();

	/// <summary>
	/// Searches direct children only, and First throws when no child has the name.
	/// </summary>
	static void Click(GameObject go, string child) => Tap(Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild).First(c => c.name == child));

	/// <summary>
	/// Resets result first, so a popup that stays open leaves Opened rather than the last popup's
	/// value.
	/// </summary>
	void Open(GameObject go, object param = null) { result = Opened; Scene.ShowPopup(go.name, param, r => result = r); }

	// Closes by a button, the back key (null) or itself ("").
	void Shut(GameObject go, string button, object expected)
	{
		// The back key is handled in a later frame, so one 0.04 s step is run before the check.
		if (button == null) { Input.PressKey(KeyCode.Escape); Run(0.04f); }
		else if (button != "") Click(go, button);
		Assert.False(go.activeSelf);
		Assert.Equal(expected, result);
		Assert.Empty(Errors); // nothing unwired, no failed assert
	}

	/// <summary>
	/// Counts log lines equal to log, unlike a prefix match.
	/// </summary>
	int Count(string log) => Logs.Count(l => l == log);

	/// <summary>
	/// Counts in a fixed order: coin, liner, bomb, rainbow.
	/// </summary>
	static int[] Items() => new[] { "coin", "liner", "bomb", "rainbow" }.Select(Wallet.GetItemCount).ToArray();

	// Cells as a past claim left them: colliders off, uncovered, marked.
	static DailyPopupHandler Daily()
	{
		// Nine cells that send OnClickCell to the popup; opening must turn the colliders back on
		// and cover the cells again.
		var go = Popup("DailyPopup", out DailyPopupHandler h);
		h.coinText = Text("Coin", go.transform);
		h.dailyCells = new List<DailyCell>();
		for (int i = 0; i < 9; i++)
		{
			var c = Button("Cell", go.transform, go, "OnClickCell").gameObject.AddComponent<DailyCell>();
			c.GetComponent<BoxCollider>().enabled = false;
			(c.cover = Node("Cover", c.transform)).SetActive(false);
			(c.selectMark, c.countText) = (Node("Mark", c.transform), Text("Count", c.transform));
			h.dailyCells.Add(c);
		}
		return h;
	}

	static HowToPlayPopupHandler HowToPlay()
	{
		var go = Popup("HowToPlayPopup", out HowToPlayPopupHandler h, "OnClickNext", "OnClickOk", "OnClickClose");
		// Three pages; only the first is expected to show after opening.
		h.pages = Enumerable.Range(0, 3).Select(i => Node("Page", go.transform)).ToArray();
		return h;
	}

	static GooglePlayPopupHandler GooglePlay()
	{
		var go = Popup("GooglePlayPopup", out GooglePlayPopupHandler h, "OnClickSignIn", "OnClickSave", "OnClickLoad", "OnClickAchievement", "OnClickLeaderBoard", "OnClickClose");
		foreach (string f in new[] { "loginBtnText", "saveBtn", "loadBtn", "achieveBtn", "leaderboardBtn" })
			h.GetType().GetField(f).SetValue(h, Sprite(f, go.transform, null));
		return h;
	}

	/// <summary>
	/// The game record first, then each theme's record followed by its levels' records, in array
	/// order.
	/// </summary>
	static IEnumerable<object> Records() =>
		Root.themes.SelectMany(t => t.levels.Select(l => (object)l.record).Prepend(t.record)).Prepend(Root.gameData.record);

	/// <summary>
	/// Every public field value of every record, in Records order, joined by commas.
	/// </summary>
	static string Dump() => string.Join(",", Records().SelectMany(r => r.GetType().GetFields().Select(f => f.GetValue(r))));

	// Each record field gets its own value; another seed changes every one.
	static string Fill(int seed)
	{
		foreach (object r in Records())
			foreach (var f in r.GetType().GetFields())
				f.SetValue(r, f.FieldType == typeof(bool) ? seed++ % 2 == 0 : (object)seed++);
		return Dump();
	}

	/// <summary>
	/// With 1000 coins the popup shows "1,000", covers and unmarks all cells and turns their
	/// colliders on.
	/// </summary>
	[Fact]
	public void Daily_ClickPaysSavesDateBooksReminderOpensRestCloses()
	{
		Wallet.Gain("coin", 1000);
		var h = Daily();
		Open(h.gameObject);
		Assert.Equal("1,000", h.coinText.text);
		Assert.All(h.dailyCells, c => Assert.True(c.cover.activeSelf && !c.selectMark.activeSelf && c.GetComponent<BoxCollider>().enabled));
		var cell = h.dailyCells.First(c => c.countText.text == "50");
		// The cell showing 50 pays 50 coins, making 1050; a second tap on another cell pays
		// nothing.
		Tap(cell);
		Tap(h.dailyCells.First(c => c != cell)); // refused
		Assert.Equal(1050, Wallet.GetItemCount("coin"));
		Assert.True(cell.selectMark.activeSelf && !cell.cover.activeSelf && PlayerPrefs.HasKey("JPMAlarm.Daily"));
		// The next claim date is stored about a day ahead as "yyyy/MM/dd HH:mm:ss", and is checked
		// within 2 s of now plus one day.
		var next = DateTime.Now.AddDays(1);
		Assert.InRange(DateTime.ParseExact(PlayerPrefs.GetString("dailyRewardDate"), "yyyy/MM/dd HH:mm:ss", null), next.AddSeconds(-2), next);
		// The other cells are uncovered one at a time: two are open at 2.15 s, all by 3.65 s, and
		// the popup closes itself by 5.15 s.
		Run(2.15f); // one more cell opened
		Assert.Equal(("1,050", 2), (h.coinText.text, h.dailyCells.Count(c => !c.cover.activeSelf)));
		Run(1.5f);
		Assert.True(h.dailyCells.All(c => !c.cover.activeSelf) && h.gameObject.activeSelf);
		Run(1.5f);
		Shut(h.gameObject, "", null);
		Restart();
		Assert.Equal(1050, Wallet.GetItemCount("coin"));
		// With the reminder setting at 0, a claim books no reminder, so the empty string stays.
		PlayerPrefs.SetInt("JPMAlarm.ReceiveDaily", 0); // reminder turned off
		PlayerPrefs.SetString("JPMAlarm.Daily", "");
		h = Daily();
		Open(h.gameObject);
		Tap(h.dailyCells[0]);
		Assert.Equal("", PlayerPrefs.GetString("JPMAlarm.Daily"));
	}

	/// <summary>
	/// Twenty openings each deal the nine amounts once; seeing more than one order shows they are
	/// shuffled.
	/// </summary>
	[Fact]
	public void Daily_EachOpenDealsEveryRewardOnceShuffled()
	{
		var h = Daily();
		var orders = new HashSet<string>();
		for (int i = 0; i < 20; i++)
		{
			Open(h.gameObject);
			var shown = h.dailyCells.Select(c => c.countText.text).ToArray();
			Assert.Equal(new[] { "5", "10", "15", "20", "25", "30", "35", "40", "50" }, shown.OrderBy(int.Parse));
			orders.Add(string.Join(",", shown));
			Scene.ClosePopup(h.name);
		}
		Assert.True(orders.Count > 1);
	}

	/// <summary>
	/// A "welcome" plan with 100 coins and boosters shows its text, count, price and the current
	/// coins.
	/// </summary>
	[Fact]
	public void Gift_ShowsPlan_GetDeliversOnceCountsCoinsCloses()
	{
		var go = Popup("GiftPopup", out GiftPopupHandler h, "Get");
		var t = go.transform;
		(h.description, h.itemCountText, h.itemPriceText, h.coinText) = (Text("A", t), Text("B", t), Text("C", t), Text("D", t));
		(h.shine, h.coinIcon, h.moveIcon) = (Node("E", t).transform, Node("F", t).transform, Node("G", t));
		Wallet.Gain("coin", 1500);
		Open(go, new Plan { name = "welcome", text = "A gift", items = new[] { "gift_coin_100", "gift_boosters" }.Select(i => new Plan.Item { item = i }).ToArray() });
		Assert.Equal(("A gift", "100", "$0.99", "1,500"), (h.description.text, h.itemCountText.text, h.itemPriceText.text, h.coinText.text));
		// Only the first Get delivers: 1500 + 100 coins and one of each booster, and
		// PromotionPlanner.welcome is marked 1.
		Click(go, "Get");
		Click(go, "Get");
		Assert.Equal(new[] { 1600, 1, 1, 1 }, Items());
		Assert.Equal(1, PlayerPrefs.GetInt("PromotionPlanner.welcome"));
		// The coin text counts up to "1,600" by 2.2 s, and the popup closes itself by 2.7 s.
		Run(2.2f);
		Assert.True(go.activeSelf && h.coinText.text == "1,600");
		Run(0.5f);
		Shut(go, "", null);
	}

	/// <summary>
	/// The description is URL-decoded and shown, "gamemoney" is shown as "coin" and "bomb" as
	/// "Bomb", and the popup closes with the message it was given.
	/// </summary>
	[Fact]
	public void PushMessage_ShowsTextAndReward_ClosesWithIt()
	{
		var go = Popup("PushMessagePopup", out PushMessagePopupHandler h, "OnClickClose");
		(h.description, h.RewardInfo) = (Add<TextMesh>("Text", go.transform), Add<TextMesh>("Reward", go.transform));
		var coin = new ControlCenter.Msg { item = "gamemoney", amount = "100", desc = "Hi%20there%21" };
		Open(go, coin);
		Assert.Equal(("Hi there!", "coin 100"), (h.description.text.TrimEnd(), h.RewardInfo.text));
		Shut(go, "OnClickClose", coin);
		var bomb = new ControlCenter.Msg { item = "bomb", amount = "3", desc = "Bombs" };
		Open(go, bomb);
		Assert.Equal("Bomb 3", h.RewardInfo.text);
		Shut(go, null, bomb);
		// An amount that is not a number leaves the reward text empty and logs an error from
		// SetPushMessage.
		Open(go, new ControlCenter.Msg { item = "gamemoney", amount = "lots", desc = "Sorry" });
		Assert.Equal(("Sorry", ""), (h.description.text, h.RewardInfo.text));
		Assert.Contains(Errors, e => e.StartsWith("PushMessagePopup.SetPushMessage"));
	}

	/// <summary>
	/// With BGM stored as off, the toggles open as SFX on and BGM off; turning BGM on starts the
	/// music once.
	/// </summary>
	[Fact]
	public void Pause_SoundToggles_ResultButtons_HelpAndFeedback()
	{
		var go = Popup("PausePopup", out PausePopupHandler h, "OnClickResume", "OnClickRestart", "OnClickQuit", "OnClickHelp", "OnClickFeedback");
		h.sfx = Toggle("SFX", go.transform, go, "OnToggleSFX");
		h.bgm = Toggle("BGM", go.transform, go, "OnToggleBGM");
		var help = HowToPlay().gameObject;
		PlayerPrefs.SetInt("EnableBGM", 0);
		Open(go);
		Assert.Equal((true, false), (h.sfx.IsOn, h.bgm.IsOn));
		Click(go, "BGM");
		Assert.Equal(1, Count("AudioSource.Play Sound/play_bgm"));
		Click(go, "SFX");
		// Feedback stores SUPPORT_PAGE as the recover point and opens the help page; the back key
		// then gives RESUME.
		Click(go, "OnClickFeedback");
		Assert.Equal("SUPPORT_PAGE", PlayerPrefs.GetString("RecoverPoint"));
		Assert.Contains(Help, Logs);
		Shut(go, null, PAUSE_RESULT.RESUME);
		// Each result button closes with its own result, and every reopening shows the toggles as
		// last stored.
		foreach (var (b, r) in new[] { ("OnClickResume", PAUSE_RESULT.RESUME), ("OnClickRestart", PAUSE_RESULT.RESTART), ("OnClickQuit", PAUSE_RESULT.QUIT) })
		{
			Open(go);
			Assert.Equal((false, true), (h.sfx.IsOn, h.bgm.IsOn)); // as toggled and stored
			Shut(go, b, r);
		}
		Open(go);
		// Help opens the HowToPlay popup made above.
		Click(go, "OnClickHelp");
		Assert.True(help.activeSelf);
	}

	/// <summary>
	/// Level index 1 is shown as "LEVEL 2", and scores get thousands separators. The back key
	/// closes with CLOSE, the same as OnClickLevel.
	/// </summary>
	[Fact]
	public void Fail_ShowsScores_ClosesWithResult()
	{
		var go = Popup("FailPopup", out FailPopupHandler h, "OnClickLevel", "OnClickReplay");
		var t = go.transform;
		(h.cam, h.title, h.scoreText, h.bestText, h.rewards) = (Add<Camera>("A", t), Text("B", t), Text("C", t), Text("D", t), new GameObject[0]);
		var level = Root.themes[0].levels[1];
		level.record.Score = 12345;
		foreach (var (b, r) in new[] { ("OnClickLevel", FAIL_RESULT.CLOSE), ("OnClickReplay", FAIL_RESULT.REPLAY), (null, FAIL_RESULT.CLOSE) })
		{
			Open(go, new FailInfo { level = level, score = 9876 });
			Assert.Equal(("LEVEL 2", "9,876", "12,345"), (h.title.text, h.scoreText.text, h.bestText.text));
			Shut(go, b, r);
		}
	}

	/// <summary>
	/// Every opening starts on page one whichever close was used before; Next moves to page two.
	/// </summary>
	[Fact]
	public void HowToPlay_StartsOnFirstPage_PagesAndCloses()
	{
		var h = HowToPlay();
		string Shown() => string.Concat(h.pages.Select(p => p.activeSelf ? 1 : 0));
		foreach (string close in new[] { "OnClickOk", "OnClickClose", null })
		{
			Open(h.gameObject);
			Assert.Equal("100", Shown());
			Click(h.gameObject, "OnClickNext");
			Assert.Equal("010", Shown());
			Shut(h.gameObject, close, null);
		}
	}

	/// <summary>
	/// Clicks and the back key in the frame the popup opens change nothing; one frame later
	/// Feedback stores EMAIL_FEEDBACK, opens help once and closes.
	/// </summary>
	[Fact]
	public void Feedback_LinksHelpAndCloses_IgnoredWhileOpening()
	{
		var go = Popup("FeedbackPopup", out FeedbackPopupHandler _, "OnClickFeedback", "OnClickNO");
		Open(go);
		Click(go, "OnClickFeedback");
		Click(go, "OnClickNO");
		go.SendMessage("OnEscape"); // what the back key sends, in the frame the popup opened
		Assert.True(go.activeSelf && Count(Help) == 0);
		Run(0.04f);
		Shut(go, "OnClickFeedback", null);
		Assert.Equal(("EMAIL_FEEDBACK", 1), (PlayerPrefs.GetString("RecoverPoint"), Count(Help)));
		foreach (string b in new[] { "OnClickNO", null })
		{
			Open(go);
			Run(0.04f);
			Shut(go, b, null);
		}
	}

	[Fact]
	public void Quit_QuitQuits_CloseAndBackDismiss()
	{
		// Quit calls Application.Quit once; closing by button or back key quits no more.
		var go = Popup("QuitPopup", out QuitPopupHandler _, "OnClickQuit", "OnClickClose");
		Open(go);
		Click(go, "OnClickQuit");
		Assert.Equal(1, Count("Application.Quit"));
		Shut(go, "OnClickClose", null);
		Open(go);
		Shut(go, null, null);
		Assert.Equal(1, Count("Application.Quit"));
	}

	GameObject Monthly()
	{
		var go = Popup("MonthlyPackagePopup", out MonthlyPackagePopupHandler _, "OnClickBuy", "OnClickClose");
		// Set before opening, so the tests can see whether a purchase turns the banner off.
		BannerAnchor.BannerActive = true;
		Open(go);
		return go;
	}

	[Fact]
	public void Monthly_PaidBuyGrantsAndClosesTrue_CloseAndBackFalse()
	{
		// Close and the back key both close with false.
		var go = Monthly();
		Shut(go, "OnClickClose", false);
		Open(go);
		Shut(go, null, false);
		Open(go);
		// The next purchase is paid. While it runs the scene is locked, and one frame later the
		// popup closes with true, unlocks, hides the banner and stops ads.
		PriveLio.Store.UncleBill.PayNext();
		Click(go, "OnClickBuy");
		Assert.True(Scene.IsLocked);
		Run(0.04f);
		Shut(go, "", true);
		Assert.False(Scene.IsLocked || BannerAnchor.BannerActive);
		Assert.Contains("AdManager.Stop", Logs);
		// After Restart the purchase month and the grant of 1000 coins and three of each item are
		// still there, so both were stored.
		Restart();
		Assert.Equal(DateTime.Now.Month, Root.gameData.record.packageBuyToMonth);
		Assert.Equal(new[] { 1000, 3, 3, 3 }, Items());
	}

	[Fact]
	public void Monthly_UnpaidBuyStaysOpenUnlocked()
	{
		PriveLio.Store.UncleBill.PayNext();
		Restart(); // a restart drops PayNext
		var go = Monthly();
		// An unpaid purchase leaves the popup open and unlocked, grants nothing and keeps the
		// banner and ads.
		Click(go, "OnClickBuy");
		Run(0.04f);
		Assert.True(go.activeSelf && BannerAnchor.BannerActive && result == Opened && !Scene.IsLocked);
		Assert.Equal(0, Root.gameData.record.packageBuyToMonth);
		Assert.Equal(new[] { 0, 0, 0, 0 }, Items());
		Assert.DoesNotContain("AdManager.Stop", Logs);
	}

	[Fact]
	public void GameCenter_OpensAndClosesAsPopup()
	{
		var go = Popup("GameCenterPopup", out GameCenterPopupHandler _);
		Open(go);
		Assert.True(go.activeSelf);
		// A value passed to ClosePopup reaches the close callback.
		Scene.ClosePopup(go.name, 7);
		Shut(go, "", 7);
	}

	[Fact]
	public void GooglePlay_ButtonsFollowSignIn_ReportAndOpenViews()
	{
		// Before sign-in the buttons are gray and do nothing: no report and no click sound.
		var h = GooglePlay();
		var go = h.gameObject;
		string Look() => string.Join(" ", new[] { h.loginBtnText, h.saveBtn, h.loadBtn, h.achieveBtn, h.leaderboardBtn }.Select(s => s.spriteName).Distinct());
		Open(go);
		Assert.Equal("text_signin btn_gray", Look());
		foreach (string b in new[] { "OnClickSave", "OnClickLoad", "OnClickAchievement", "OnClickLeaderBoard" })
			Click(go, b);
		Assert.Empty(Context.SocialPlatformBase.Reported);
		Assert.Equal(0, Count("AudioSource.Play Sound/button_click"));
		// Sign-in finishes a frame later, turning the text to sign out and the buttons green.
		Click(go, "OnClickSignIn");
		Assert.Equal("text_signin btn_gray", Look());
		Run(0.04f);
		Assert.Equal("text_signout btn_green", Look());
		(Root.gameData.record.TotalClearedLevelCount, Root.gameData.record.BestCombo, Root.themes[0].levels[0].record.Grade) = (12, 7, 3);
		Click(go, "OnClickAchievement");
		Click(go, "OnClickLeaderBoard");
		Assert.Equal(new[] { 12, 7, Root.TotalStarCount }, new[] { "TotalClearedLevelCount", "BestCombo", "TotalStarCount" }.Select(k => Context.SocialPlatformBase.Reported[k]));
		Assert.Equal((1, 1), (Count("SocialPlatform.ShowAchievementsUI"), Count("SocialPlatform.ShowLeaderboardUI")));
		Click(go, "OnClickSignIn");
		Assert.Equal("text_signin btn_gray", Look());
		Shut(go, "OnClickClose", null);
	}

	[Fact]
	public void GooglePlay_LoadRestoresEverySavedRecordField()
	{
		// After sign-in, a load before any save leaves the filled values as they are.
		var go = GooglePlay().gameObject;
		Open(go);
		Click(go, "OnClickSignIn");
		Run(0.04f);
		string saved = Fill(1);
		Click(go, "OnClickLoad"); // the slot was never saved
		Assert.Equal(saved, Dump());
		// Saving writes savedgames/jmksave.bytes under the PlayerPrefs folder; a load after
		// Fill(2) brings the Fill(1) values back.
		Click(go, "OnClickSave");
		Assert.True(File.Exists(Path.Combine(PlayerPrefs.Folder, "savedgames", "jmksave.bytes")));
		Assert.NotEqual(saved, Fill(2));
		Click(go, "OnClickLoad");
		Assert.Equal(saved, Dump());
		// A save made with one more level and one more theme: what this game has is restored.
		var (themes, levels) = (Root.themes, Root.themes[0].levels);
		(Root.themes, themes[0].levels) = (themes.Append(themes[1]).ToArray(), levels.Append(new Data.Level()).ToArray());
		// Saved with an extra theme and an extra level. Loading into the smaller game restores the
		// Fill(1) values it has room for, without an error or a lock.
		Click(go, "OnClickSave");
		(Root.themes, themes[0].levels) = (themes, levels);
		Fill(3);
		Click(go, "OnClickLoad");
		Assert.Equal(saved, Dump());
		Assert.False(Scene.IsLocked);
		Assert.Empty(Errors);
		// The loaded values survive a restart, so loading also stored them.
		Restart();
		Assert.Equal(saved, Dump());
	}

	[Fact]
	public void FriendCard_NameMarkPhotoAndReset()
	{
		// A card node that is its own click target, supplied as the FBFriendCard prefab and taken
		// from the pool.
		var tap = Button("FBFriendCard", null, null, "OnClickSelf");
		var t = (tap.sendMessageTarget = tap.gameObject).transform;
		var p = t.gameObject.AddComponent<FBFriendCard>();
		(p.mark, p.nameLabel, p.photoFrame) = (Node("Mark", t), Add<TextMesh>("Name", t), Add<SpriteRenderer>("Photo", t));
		Resources.Supply("FBFriendCard", t.gameObject);
		var card = BMPool.GetItem<FBFriendCard>("FBFriendCard", null);
		Assert.False(card.mark.activeSelf);
		card.SetData(new FBUser { Name = "Ann" });
		Assert.Equal("Ann", card.nameLabel.text);
		// Taps toggle the mark on and off; the third tap leaves it marked for the reset below.
		Tap(card);
		Assert.True(card.mark.activeSelf);
		Tap(card);
		Assert.False(card.mark.activeSelf);
		Tap(card);
		var pic = new Texture2D(80, 60);
		// The photo sprite covers the whole 80 by 60 texture at 40 pixels per unit.
		card.UpdatePhoto(pic);
		var s = card.photoFrame.sprite;
		Assert.Equal((pic, 80f, 60f, 40f), (s.texture, s.rect.width, s.rect.height, s.pixelsPerUnit));
		// Recycle returns the card to the pool; the next GetItem hands back the same card with its
		// user, mark and flag cleared.
		card.Recycle();
		Assert.Same(card, BMPool.GetItem<FBFriendCard>("FBFriendCard", null));
		Assert.True(card.User == null && !card.DidMark && !card.mark.activeSelf);
		Assert.Empty(Errors);
	}
}
