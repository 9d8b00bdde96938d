using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
	static string Map() { return string.Join("\n", HomeScene.MapView()); }

	// Start: the splash bounces its letters and tries the level download; a first run goes straight into level 1, then
	// level 2, then the map; a later run builds Home under the splash, which goes after at least 3 s.
	[Fact]
	public void Start_SplashThenLevel1AndLevel2ThenTheMap()
	{
		string dir = TestGame.Fresh();
		var player = new Player(TextWriter.Null);
		player.Start("Splash");
		player.Run("wait 1");
		Assert.Equal(("Game", 0), (Engine.LoadedScene, MatchManager.Instance.levelNumber));
		SocialManager.SetScore(0, 100);
		Engine.LoadSceneNow("Home");
		Engine.Step();
		Assert.Equal(("Game", 1), (Engine.LoadedScene, MatchManager.Instance.levelNumber));
		SocialManager.SetScore(1, 100);
		Engine.LoadSceneNow("Home");
		Engine.RunSeconds(2f);
		Assert.Equal("Home", Engine.LoadedScene);
		Assert.StartsWith("map: 1-2 on, 3 now, 4-135 off", Map());

		Application.Quit();
		TestGame.Fresh(dir);
		player.Start("Splash");
		SplashScreen splash = UnityEngine.Object.FindObjectOfType<SplashScreen>();
		player.Run("wait 0.5");
		Assert.Equal(5, splash.loadingLetters.Count(l => l.enabled));
		player.Run("wait 2");
		Assert.NotNull(UiController.Instance);
		Assert.True(GameObject.Find("Splash").activeSelf);
		player.Run("wait 1");
		Assert.Null(GameObject.Find("Splash"));
	}

	// A run on saved progress: levels 1..n scored (the first three with 3, 2 and 1 stars) and the next one opened
	// (as a won level leaves it), then the Home scene.
	static PathManager Home(int scored)
	{
		TestGame.Start();
		for (int i = 0; i < scored; i++)
			SocialManager.SetScore(i, i < 3 ? (int)Rules.GetLevelRules(i).Value.stars_thresholds[2 - i] : 1);
		SocialManager.SetScore(scored, 0);
		Engine.LoadSceneNow("Home");
		Engine.RunSeconds(2f);
		return UiController.Instance.PathManager;
	}

	// Map: played levels on with their stars, the next now, the rest off; the pointer goes to the next level; a drag
	// scrolls the map camera, which stops at the bottom and at the top of the last open theme; in the game the
	// background has its theme's colour.
	[Fact]
	public void Map_LevelsPointerScrollAndThemeColour()
	{
		Home(18);
		Assert.Equal("map: 1 on***, 2 on**, 3 on*, 4-18 on, 19 now, 20-135 off\npointer at level 19, in view: themes 0 1", Map());
		Transform cam = UiController.Instance.cameraScroller.transform;
		Assert.Equal(UiController.Instance.PathManager.levels[18].transform.position.y, cam.position.y, 3);
		Player.Scroll(-400f);
		float y = cam.position.y;
		Assert.True(y < 12.8f + 3.8f - 1f);
		Player.Scroll(3000f);
		Engine.RunSeconds(1f);
		Assert.Equal(12.8f + 12.8f * 1.01f - 6.4f, cam.position.y, 2);
		Player.Scroll(-6000f);
		Engine.RunSeconds(1f);
		Assert.Equal(0f, cam.position.y);
		Assert.Contains("themes 0", Map());

		LevelLoader.LoadLevel(18);
		Engine.RunSeconds(0.5f);
		Assert.Equal(Manager.Instance.themesBackgrounds[1], GameObject.Find("Background").GetComponent<SpriteRenderer>().color);
	}

	static bool Shown(string line) { return Player.Screen().Contains(line); }

	// Level popup: a level pressed on the map opens its popup with the points needed, the best score, the stars and the
	// level's type; Play starts the level; with no lives the lives panel opens instead.
	[Fact]
	public void LevelPopup_ShowsTheLevel_PlayStartsIt_NoLivesOpensLives()
	{
		Home(18);
		var player = new Player(TextWriter.Null);
		player.Run("click 0/Level1");
		Engine.RunSeconds(1.5f);
		MatchManager.LevelRules rules = Rules.GetLevelRules(0).Value;
		Assert.True(Shown("UI/LevelPopup/Top/Level: \"LIVELLO 1\""));
		Assert.True(Shown("UI/LevelPopup/Center/Back/Linear/Score/Value: \"PUNTI NECESSARI: " + rules.stars_thresholds[0] + "\""));
		Assert.True(Shown("UI/LevelPopup/Center/Back/Linear/Best/Value: \"MIGLIORE: " + SocialManager.GetScore(0) + "\""));
		Assert.True(Shown("UI/LevelPopup/Center/Stars/Star3/Unlocked: \"*\""));
		Assert.True(Shown("UI/LevelPopup/Center/Back/Linear/Type/0/Title: \"USA " + rules.objective_tilesToDestroy + " LETTERE\""));
		player.Run("click LevelPopup/Close");
		Engine.RunSeconds(1f);
		Assert.False(UiController.Instance.LevelPopup.gameObject.activeSelf);
		Assert.True(UiController.Instance.GraphicsAnimator.IsCurrentState("Idle"));

		Manager.Instance.Lifes = 0;
		player.Run("click 1/Level4");
		Engine.RunSeconds(1.5f);
		Assert.False(UiController.Instance.LevelPopup.gameObject.activeSelf);
		Assert.True(UiController.Instance.LifeManager.gameObject.activeSelf);
		player.Run("click LivesPanel/Close");
		Engine.RunSeconds(1f);
		Manager.Instance.Lifes = 1;
		player.Run("click 1/Level4");
		Engine.RunSeconds(1.5f);
		player.Run("click LevelPopup/Play");
		Engine.RunSeconds(0.5f);
		Assert.Equal(("Game", 18), (Engine.LoadedScene, MatchManager.Instance.levelNumber));
	}

	// Lives: the header shows the lives and the refill timer; 1, 3 or 5 lives cost 25, 50 or 100 coins; with too few
	// coins a toast, then the coins shop (and no stale call to it left for the next popup that closes).
	[Fact]
	public void Lives_HeaderAndTimer_BuyOneThreeOrFive_TooFewCoinsOpensTheShop()
	{
		Home(18);
		var player = new Player(TextWriter.Null);
		Manager m = Manager.Instance;
		m.Lifes = 0;
		m.Coins = 175;
		Engine.RunSeconds(1f);
		Assert.True(Shown("UI/Header/Lives/LifeCounter: \"0\"") && Shown("UI/Header/Lives/Timer: \"" + m.Seconds / 60 + ":" + (m.Seconds % 60).ToString("00") + "\""));
		player.Run("click Header/Lives");
		Engine.RunSeconds(1f);
		player.Run("click LivesPanel/Lifes/2/Price");
		Assert.Equal((5, 75), (m.Lifes, m.Coins));
		Engine.RunSeconds(1f);
		Assert.True(Shown("UI/Header/Lives/Timer: \"PIENO\""));
		m.Lifes = 1;
		player.Run("click LivesPanel/Lifes/0/Price");
		player.Run("click LivesPanel/Lifes/1/Price");
		Assert.Equal((5, 0), (m.Lifes, m.Coins));

		m.Lifes = 0;
		player.Run("click LivesPanel/Lifes/0/Price");
		Assert.True(Shown("Toast: \"Non hai abbastanza monete\""));
		Engine.RunSeconds(1f);
		Assert.Equal(0, m.Lifes);
		Assert.True(UiController.Instance.GraphicsAnimator.IsCurrentState("CoinsPanelAnim"));
		Assert.True(UiController.Instance.BuyCoinsManager.gameObject.activeSelf && !UiController.Instance.LifeManager.gameObject.activeSelf);
		player.Run("click CoinsPanel/Close");
		Engine.RunSeconds(1.5f);
		player.Run("key escape");
		Engine.RunSeconds(1f);
		player.Run("key escape");
		Engine.RunSeconds(1f);
		Assert.True(Shown("[UI/Home/Settings]"));

		// Two days away refill the lives at once, no negative timer shown.
		BetterPrefs.SetDateTime("LastTick", DateTime.Now.AddDays(-2));
		Engine.Broadcast("OnApplicationPause", false);
		Engine.RunSeconds(1f);
		Assert.True(m.Lifes == 5 && Shown("UI/Header/Lives/Timer: \"PIENO\""));
	}

	static bool Slot(int i) { return UiController.Instance.LevelRequests[i].transform.Find("Mask").gameObject.activeSelf; }

	// Locked themes: level 16 shows the lock panel with its empty slots, the unlock timer and the price; too few coins
	// open the coins shop; coins unlock it at the wheel's discounted price; the timer, on the clock also while the game is
	// paused, unlocks a theme by itself when it runs out; a positive score on a theme's first level fills its slots.
	[Fact]
	public void LockedTheme_LockPanel_CoinsUnlock_TimerRunsOut_FirstLevelScoreFillsSlots()
	{
		Home(15);
		var player = new Player(TextWriter.Null);
		BetterPrefs.SetInt("LastWheelPrizeWon", -2);
		Manager.Instance.Coins = 60;
		player.Run("click 1/Level1");
		Engine.RunSeconds(1.5f);
		Assert.True(Shown("UI/LevelLocked/LockPanel/Time/Background/TimerText: \"" + TimeSpan.FromSeconds(Manager.Instance.UnlockedSeconds).ToString(@"hh\:mm\:ss") + "\"") && Shown("UI/LevelLocked/LockPanel/Coins/InviteText: \"70\""));
		Assert.False(Slot(0) || Slot(1) || Slot(2));
		player.Run("click LockPanel/Coins");
		Engine.RunSeconds(1.5f);
		Assert.True(UiController.Instance.GraphicsAnimator.IsCurrentState("CoinsPanelAnim"));
		player.Run("click CoinsPanel/Close");
		Engine.RunSeconds(1f);
		BetterPrefs.SetInt("LastWheelPrizeWon", 4);
		player.Run("click 1/Level1");
		Engine.RunSeconds(1.5f);
		player.Run("click LockPanel/Coins");
		Assert.Equal(10, Manager.Instance.Coins);
		Assert.True(Slot(0) && Slot(1) && Slot(2));
		Engine.RunSeconds(1f);
		player.Run("click 1/Level1");
		Engine.RunSeconds(1.5f);
		Assert.True(Shown("UI/LevelPopup/Top/Level: \"LIVELLO 16\""));

		Home(30);
		BetterPrefs.SetInt("LastWheelPrizeWon", -2);
		player.Run("click 2/Level1");
		Engine.RunSeconds(1.5f);
		int locked = Manager.Instance.UnlockedSeconds;
		Action<int> away = minutes => { Engine.Broadcast("OnApplicationPause", true); BetterPrefs.SetDateTime("LastTick", DateTime.Now.AddMinutes(-minutes)); Engine.Broadcast("OnApplicationPause", false); };
		away(31);
		Assert.InRange(locked - Manager.Instance.UnlockedSeconds, 31 * 60, 31 * 60 + 1);
		Assert.True(UiController.Instance.LockedManager.LockPanel.activeInHierarchy);
		away(3 * 24 * 60);
		Assert.Equal(0, Manager.Instance.UnlockedSeconds);
		Engine.RunSeconds(1f);
		Assert.False(UiController.Instance.LockedManager.gameObject.activeSelf);
		player.Run("click 2/Level1");
		Engine.RunSeconds(1.5f);
		Assert.True(Shown("UI/LevelPopup/Top/Level: \"LIVELLO 31\""));

		Manager.Instance.UnlockedSeconds = 100;
		Assert.True(SocialManager.IsPanelLocked(3));
		SocialManager.SetScore(45, 10);
		Assert.False(SocialManager.IsPanelLocked(3));
		Assert.True(Slot(0) && Slot(1) && Slot(2));
	}

	// Presses a locked theme's first level, lets the wheel turn, stops it (on the prize given, when one is) and takes
	// the prize it shows.
	static string Spin(Player player, string level, int prize = -1)
	{
		if (level != null) player.Run("click " + level);
		Engine.RunSeconds(1.5f);
		if (prize >= 0) UnityEngine.Object.FindObjectOfType<RuotaAnimation>().fixedTarget = prize;
		Engine.RunSeconds(2f);
		player.Run("click Wheel/Button");
		Engine.RunSeconds(10f);
		string shown = Player.Screen().Single(l => System.Text.RegularExpressions.Regex.IsMatch(l, "^UI/LevelLocked/Prize/Prizes/[0-9]+/Text"));
		player.Run("click Prize/Button");
		Engine.RunSeconds(1.5f);
		return shown;
	}

	// Wheel: a locked theme's wheel turns, stops and its prize is applied when taken: while level 16 is unscored a full
	// unlock; then the unlock timer (30 min), the 30 coins price, one then two free friend slots (three unlock the
	// theme). The daily coins wheel opens from the coins shop, then again 6 hours later by the
	// served date, and its prize adds coins.
	[Fact]
	public void Wheel_UnlockPrizes_DailyCoinsWheelFromTheShop()
	{
		Home(15);
		var player = new Player(TextWriter.Null);
		Assert.Contains("TEMA SBLOCCATO", Spin(player, "1/Level1"));
		Assert.False(SocialManager.IsPanelLocked(1));

		Home(30);
		Manager m = Manager.Instance;
		foreach ((int prize, Func<bool> applied) in new (int, Func<bool>)[] {
			(7, () => m.UnlockedSeconds > 1790 && m.UnlockedSeconds <= 1800),
			(1, () => Manager.CoinsToUnlockLevel() == 30 && Shown("UI/LevelLocked/LockPanel/Coins/InviteText: \"30\"")),
			(0, () => Slot(0) && !Slot(1) && SocialManager.IsPanelLocked(2)),
			(6, () => Slot(0) && Slot(1) && Slot(2) && !SocialManager.IsPanelLocked(2)) })
		{
			BetterPrefs.SetInt("LastWheelPrizeWon", -1);
			Spin(player, "2/Level1", prize);
			Assert.True(applied(), "prize " + prize);
			Assert.Equal(prize, BetterPrefs.GetInt("LastWheelPrizeWon"));
			player.Run("click LockPanel/Close");
			Engine.RunSeconds(1f);
		}

		int coins = m.Coins;
		player.Run("network off");
		player.Run("click Header/Coins");
		Engine.RunSeconds(1f);
		player.Run("network on");
		Assert.True(Shown("UI/CoinsPanel/Wheel/Text: \"No connessione\"")); // offline: no served date
		player.Run("click CoinsPanel/Close");
		Engine.RunSeconds(1f);
		player.Run("click Header/Coins");
		Engine.RunSeconds(1f);
		player.Run("click CoinsPanel/Wheel");
		Assert.Equal("UI/LevelLocked/Prize/Prizes/15/Text: \"20 MONETE\"", Spin(player, null));
		Assert.Equal(coins + 20, m.Coins);
		player.Run("click Header/Coins");
		Engine.RunSeconds(1f);
		Assert.False(UiController.Instance.BuyCoinsManager.prices[4].transform.parent.GetComponent<Button>().interactable);
		player.Run("click CoinsPanel/Close");
		Engine.RunSeconds(1f);
		BetterPrefs.SetDateTime("dailyWheel", DateTime.Now.AddHours(-6));
		player.Run("click Header/Coins");
		Engine.RunSeconds(1f);
		Assert.True(Shown("UI/CoinsPanel/Wheel/Text: \"Gioca!\""));
		player.Run("click CoinsPanel/Wheel");
		Assert.Matches("Prizes/(9|11|13|15|8|10|12|14)/", Spin(player, null));
	}

	// Opens the daily prizes and collects today's; the coins it gave.
	static int Collect(Player player)
	{
		int coins = Manager.Instance.Coins;
		player.Run("click PrizesButton");
		Engine.RunSeconds(0.6f);
		player.Run("click Prizes/Collect");
		player.Run("click Prizes/Close");
		Engine.RunSeconds(0.6f);
		return Manager.Instance.Coins - coins;
	}

	// Daily prizes (once level 16 is scored): day 1 gives 8 coins, once; the next day the streak goes on (day 2: 16
	// coins) and tomorrow's reminder is scheduled; after a day missed the streak starts over.
	[Fact]
	public void DailyPrizes_StreakFromTheLastCheck_CollectAddsCoinsAndSchedulesTheReminder()
	{
		Home(16);
		string dir = Application.persistentDataPath;
		var player = new Player(TextWriter.Null);
		Assert.Equal(8, Collect(player));
		Assert.Equal(0, Collect(player));
		foreach ((int daysAgo, int coins) in new[] { (1, 16), (2, 8) })
		{
			BetterPrefs.SetDateTime("last_prize_check", DateTime.Now.AddDays(-daysAgo), true);
			Application.Quit();
			TestGame.Fresh(dir);
			Engine.LoadSceneNow("Home");
			UiController.Instance.PrizesManager.gameObject.SetActive(false); // a scene may hold the popup inactive: it opens before its Start
			Engine.RunSeconds(2f);
			Assert.Equal(coins, Collect(player));
		}
		DateTime reminder = NotificationActivityStandIn.Pending()[7].at;
		Assert.InRange(reminder, DateTime.Now.AddDays(1).AddMinutes(-21), DateTime.Now.AddDays(1).AddMinutes(-19));
	}

	// Home settings and buttons: escape opens settings on the map and closes the open popup; the music, effects and
	// notifications toggles are kept in Manager; contact writes a mail; a suggested word goes to its server and a toast
	// tells the outcome; rate opens the store at 5 stars and a mail at 2; quit asks first.
	[Fact]
	public void Settings_EscapeToggles_ContactSuggestRateQuit()
	{
		Home(18);
		var player = new Player(TextWriter.Null);
		var urls = new System.Collections.Generic.List<string>();
		Action<string> opened = urls.Add;
		Application.urlOpened += opened;
		try
		{
			player.Run("key escape");
			Engine.RunSeconds(1f);
			Assert.True(UiController.Instance.SettingsManager.CloseButton.activeInHierarchy);
			foreach (string toggle in new[] { "Music", "Effects", "Notifications" }) player.Run("click Settings/" + toggle);
			Assert.False(Manager.Instance.Music || Manager.Instance.Effects || Manager.Instance.NotificationsEnabled);
			player.Run("click Settings/Contact");
			Assert.StartsWith("mailto:", urls.Last());
			player.Run("click Settings/Suggest");
			player.Run("type parola");
			player.Run("click Suggest/Send");
			Assert.True(Shown("Toast: \"Suggerimento inviato con successo\""));
			Assert.Contains("GET https://word-suggest.example/?word=parola", File.ReadAllLines(Path.Combine(Application.persistentDataPath, "server-log.txt")));
			player.Run("key escape");
			Engine.RunSeconds(1f);
			Assert.False(UiController.Instance.SettingsManager.gameObject.activeSelf);

			player.Run("click 1/Level4");
			Engine.RunSeconds(1.5f);
			player.Run("key escape");
			Engine.RunSeconds(1.5f);
			Assert.False(UiController.Instance.LevelPopup.gameObject.activeSelf);

			foreach ((int stars, string url) in new[] { (5, "https://play.google.com/"), (2, "mailto:") })
			{
				player.Run("key escape");
				Engine.RunSeconds(1f);
				player.Run("click Settings/Rate");
				Engine.RunSeconds(1f);
				player.Run("click Rate/Star" + stars);
				Engine.RunSeconds(1.5f);
				Assert.StartsWith(url, urls.Last());
			}
			player.Run("key escape");
			Engine.RunSeconds(1f);
			player.Run("click Settings/Quit");
			Engine.RunSeconds(1f);
			Assert.False(Application.isQuitting);
			Assert.False(player.Run("click QuitConfirm/Yes")); // the player ends as the game quits
			Assert.True(Application.isQuitting);
		}
		finally { Application.urlOpened -= opened; }
	}
}
