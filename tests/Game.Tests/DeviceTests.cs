using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class DeviceTests : IDisposable
{
	/// <summary>
	/// Every message Debug sends during the test, in arrival order, is what the asserts search.
	/// </summary>
	readonly List<string> log = new List<string>();

	// A new process for the device services: their static handles (the Java bridge, the analytics object, the
	// dictionary's state) as at the app's start; the log collected.
	public DeviceTests()
	{
		Set(typeof(GooglePlayGames), "jc", null);
		Set(typeof(SocialManager).GetNestedType("App42", BindingFlags.NonPublic), "push", null);
		Set(typeof(Anal), "instantiated", false);
		Set(typeof(WordValidator), "inited", false);
		// A new empty word table, so words that an earlier test downloaded don't count here.
		Set(typeof(WordValidator), "words", new Dictionary<string, bool>());
		NewScreen();
		Application.logMessageReceived += Collect;
	}

	/// <summary>
	/// Forgets the measured screen, so the next scene measures Screen.width and Screen.height
	/// again. This is needed whenever a test changes the screen size.
	/// </summary>
	static void NewScreen()
	{
		Set(typeof(ScreenHelper), "gotScreenSize", false);
		Set(typeof(ScreenHelper), "deviceSize", string.Empty);
		Set(typeof(ScreenHelper), "_ScreenRatio", -1f);
		Set(typeof(ScreenHelper), "_ScreenWidth", -1f);
	}

	void Collect(string text, string stack, LogType type) { log.Add(text); }
	public void Dispose() { Application.logMessageReceived -= Collect; }

	/// <summary>
	/// GetField gives null for a wrong name, so a renamed field makes this throw and fails the test
	/// at once instead of leaving stale state.
	/// </summary>
	static void Set(Type t, string field, object value) { t.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value); }

	// The player's start on saved progress (levels 1 and 2 scored, so the map shows): Splash, then Home.
	static void StartAtSplash(string dir = null)
	{
		TestGame.Fresh(dir);
		PlayerPrefs.SetString("S_0", "900");
		PlayerPrefs.SetString("S_1", "900");
		Engine.LoadSceneNow("Splash");
		Engine.RunSeconds(5f);
	}

	[Fact]
	public void PlayGames_SignInFromTheMap_AchievementsAnsweredOnce_LevelWonIncrementsThem()
	{
		StartAtSplash();
		Assert.False(SocialManager.GPG.IsLoggedIn);
		// The first click happens offline, so the sign-in fails. Reachability is restored only
		// after two frames, before the second click.
		Application.internetReachability = NetworkReachability.NotReachable;
		Assert.True(UnityEngine.EventSystems.EventSystem.Click(Player.FindActive("GooglePlus")));
		Engine.RunFrames(2);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Assert.False(SocialManager.GPG.IsConnected); // offline: the sign-in failed, no achievements screen
		Assert.DoesNotContain("GPG achievements screen shown", log);
		Assert.True(UnityEngine.EventSystems.EventSystem.Click(Player.FindActive("GooglePlus")));
		Engine.RunFrames(2);
		Assert.True(SocialManager.GPG.IsLoggedIn);
		Assert.Equal((PlayGamesStandIn.PlayerId, PlayGamesStandIn.PlayerName), (SocialManager.GPG.ID, SocialManager.GPG.Name));
		Assert.Contains("GPG achievements screen shown", log);

		LevelLoader.LoadLevel(2);
		Engine.RunSeconds(1f);
		// Starting a level adds exactly one to each play-count achievement, and each is logged
		// once.
		Assert.All(Achievement.GIOCA_X_VOLTE, id => Assert.Single(log, l => l == "GPG achievement " + id + " +1 = 1"));

		sc_Grid grid = GameObject.FindGameObjectWithTag("Grid").GetComponent<sc_Grid>(); // the level won
		// Keeps dragging paths that GameTests.FindPath finds in the grid, one second apart, until
		// the referee ends the game.
		while (!sc_GameReferee.Instance.gameHasEnded)
		{
			Assert.True(Player.Drag(GameTests.FindPath(grid, true, 3)));
			Engine.RunSeconds(1f);
		}
		// Twenty seconds lets the end-of-level flow finish and report the achievements and the
		// coin event.
		Engine.RunSeconds(20f);
		MatchManager m = MatchManager.Instance;
		// Stars count the thresholds that the final score reaches. For example, with thresholds
		// 100, 200 and 300 and a score of 250, stars is 2: the star achievements read +2 = 2 and
		// the coin event carries 6.
		int stars = m.levelRules.stars_thresholds.Count(t => m.Scores.score >= t);
		Assert.All(Achievement.RACCOGLI_X_STELLE, id => Assert.Single(log, l => l == "GPG achievement " + id + " +" + stars + " = " + stars));
		Assert.All(Achievement.COMPONI_X_PAROLE, id => Assert.Single(log, l => l == "GPG achievement " + id + " +" + m.levelStats.words_correct + " = " + m.levelStats.words_correct));
		Assert.Contains("GPG event " + GooglePlayGames.COINS_IN + " " + 3 * stars, log);
	}

	[Fact]
	public void Push_LoginRegistersTheDevice_AndAMessageArrives()
	{
		string dir = TestGame.Fresh();
		StartAtSplash(dir);
		Assert.True(UnityEngine.EventSystems.EventSystem.Click(Player.FindActive("Facebook")));
		Engine.RunSeconds(2f);
		// The server file is parsed again on every call, so each assert sees its current state.
		Func<JsonNode> server = () => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "app42.json")));
		string user = SocialManager.FBook.ID;
		Assert.Equal("Android", (string)server()["devices"][user][App42PushServiceStandIn.Token]);
		Assert.Contains(user, server()["channels"]["All"].AsArray().Select(u => (string)u));

		Application.Quit();
		// Clearing the push handle as a new process would, so the next start logs in and registers
		// from scratch.
		Set(typeof(SocialManager).GetNestedType("App42", BindingFlags.NonPublic), "push", null);
		StartAtSplash(dir); // a returning user registers again: the token deleted, then stored anew
		// Two registrations are expected, one for each start, and the token is still on the server
		// after the second.
		Assert.Equal(2, log.Count(l => l.StartsWith("push: registered")));
		Assert.Equal("Android", (string)server()["devices"][user][App42PushServiceStandIn.Token]);
		Assert.True(BetterPrefs.GetBool("Push_Stored_Token"));

		// the platform gives a new device ID: it is stored; offline, a store that fails is not marked stored
		Engine.SendMessageNextFrame("PushReceiver", "RegisterPush", "token-2");
		Engine.RunSeconds(1f);
		Assert.Equal("Android", (string)server()["devices"][user]["token-2"]);
		Application.internetReachability = NetworkReachability.NotReachable;
		// The finally restores reachability even if sending or running frames throws.
		try { Engine.SendMessageNextFrame("PushReceiver", "RegisterPush", "token-3"); Engine.RunSeconds(1f); }
		finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
		// The failed offline store of token-3 clears the stored flag that the earlier success had
		// set.
		Assert.False(BetterPrefs.GetBool("Push_Stored_Token"));

		// Manager.Log is on only while the push is sent and delivered, so the received
		// notification is written to the log.
		Manager.Log = true;
		try
		{
			SocialManager.SendPushToUser(user, new NotificationData("Sfida", "Luca ti ha superato", "100002", 1));
			Engine.RunFrames(2);
		}
		finally { Manager.Log = false; }
		Assert.Contains(log, l => l.StartsWith("NOTIFICATION") && l.Contains("Title: Sfida") && l.Contains("Message: Luca ti ha superato"));
	}

	[Fact]
	public void Notifications_ThemeReminderScheduledAndCleared_NoneWhileTurnedOff_LaunchPayloadParsed()
	{
		// The launch payload is read at start as the notification the app was opened with. It is
		// cleared in finally so that later tests start without one.
		Environment.SetEnvironmentVariable("LAUNCH_NOTIFICATION", "{\"title\":\"VerBoom\",\"alert\":\"Premio!\",\"link\":\"-\",\"type\":2}");
		try { TestGame.Start(); }
		finally { Environment.SetEnvironmentVariable("LAUNCH_NOTIFICATION", null); }
		NotificationData launch = SocialManager.notificationData;
		// Type 2 in the payload must come out as NotificationData.TYPE_PRIZE.
		Assert.Equal(("VerBoom", "Premio!", "-", NotificationData.TYPE_PRIZE), (launch.title, launch.message, launch.data, launch.type));

		SocialManager.SetScore(14, 500); // the last level of the first theme won
		// Pending reminders are indexed by the notification type's number, here OpenFriend.
		var reminder = NotificationActivityStandIn.Pending()[(int)NotificationData.Type.OpenFriend];
		Assert.Equal("Il livello è stato sbloccato! Gioca ora", new NotificationData(reminder.payload).message);
		// The reminder must be set three days ahead, at most one minute earlier than now plus
		// three days.
		Assert.InRange(reminder.at, DateTime.Now.AddDays(3).AddMinutes(-1), DateTime.Now.AddDays(3));

		// One second left on the unlock timer, so two seconds of frames are enough for it to run
		// out.
		Manager.Instance.UnlockedSeconds = 1;
		Engine.RunSeconds(2f);
		Assert.False(SocialManager.IsPanelLocked(1)); // the unlock timer ran out: the theme unlocks
		Assert.Empty(NotificationActivityStandIn.Pending());

		Engine.LoadSceneNow("Home");
		Engine.RunSeconds(2f);
		var player = new Player(TextWriter.Null);
		// Escape on the map opens the settings, and the click that follows turns notifications
		// off.
		player.Run("key escape"); // settings on the map: notifications off
		Engine.RunSeconds(1f);
		player.Run("click Settings/Notifications");
		SocialManager.SetScore(29, 500); // the second theme won: its reminder not scheduled
		// UnlockedSeconds is set to 259200, which is three days of 86400 seconds, the same delay
		// as the reminder, yet nothing is pending while notifications are off.
		Assert.Equal((259200, 0), (Manager.Instance.UnlockedSeconds, NotificationActivityStandIn.Pending().Count));
	}

	[Fact]
	public void Analytics_ScreensAndEventsLogged_CustomEventsGoToTheSetting()
	{
		// Starts level 1, so the Game screen's analytics calls are logged.
		TestGame.Level(1);
		Assert.Contains("GA screen Game", log);
		Assert.Contains(log, l => l.StartsWith("FB app event ViewedContent") && l.Contains("screenTitle=Game"));

		bool? sent = null;
		// sent stays null until the callback runs, so Assert.True shows that the callback ran and
		// reported success.
		Anal.RegisterCustomEvent(new Anal_Share("casa", "Game"), (ok, error) => sent = ok);
		Engine.RunFrames(2);
		Assert.True(sent);
		Assert.Contains(log, l => l.StartsWith("URL: http://events.test/add_social?"));
		Assert.DoesNotContain(log, l => l.Contains("203.0.113.10"));
	}

	// Offline, the dictionary keeps its built-in words; online, Splash tries the level bundle (its cache needs the
	// placeholder key, so it is not kept and the start goes on to the built-in level 1) and a newer dictionary adds its words.
	[Fact]
	public void Downloads_NewerDictionaryAddsWords_FailedFetchKeepsBuiltIns_LevelBundleEndsTheStart()
	{
		// The first start is offline. The finally restores reachability even if the start throws.
		Application.internetReachability = NetworkReachability.NotReachable;
		try { StartAtSplash(); }
		finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
		Assert.True(WordValidator.IsValid("casa"));
		Assert.False(WordValidator.IsValid("selfie"));

		// Clearing inited and starting on a new folder makes the next Splash load the dictionary
		// again, this time online.
		Set(typeof(WordValidator), "inited", false);
		TestGame.Fresh();
		Engine.LoadSceneNow("Splash");
		Engine.RunSeconds(5f);
		Assert.True(WordValidator.IsValid("casa"));
		Assert.True(WordValidator.IsValid("selfie"));
		// The newer dictionary's version, 2, is remembered after its words are added.
		Assert.Equal(2, BetterPrefs.GetInt("last_ab_version"));
		Assert.Contains("Levels received: 1", log);
		// -1 is the default passed in, so the levels version key was never written.
		Assert.Equal(-1, PlayerPrefs.GetInt("ab_levelsVersion", -1));
		Assert.Equal("Game", Engine.LoadedScene);
		Assert.True(string.IsNullOrEmpty(LevelLoader.CheckDownloadedLevel(0)));
		Assert.Equal(13, MatchManager.Instance.levelRules.timers_allowedMoves); // the served level has 15
	}

	[Fact]
	public void ScreenHelper_BannerHeightAndTablet_FromTheScreenSize()
	{
		TestGame.Level(1);
		Assert.False(ScreenHelper.IsTablet());
		Assert.Equal(101f, ScreenHelper.GetBannerHeight()); // 50 dp at 320 dpi, on a 1280-high screen

		NewScreen();
		(Screen.width, Screen.height) = (1536, 2048); // 768 x 1024 dp: an xlarge screen
		// The finally puts back the 720 x 1280 screen and clears the measurement, so later tests
		// measure the phone size again.
		try
		{
			TestGame.Level(1);
			Assert.True(ScreenHelper.IsTablet());
			// 181 * 1280 / 2048 is 113.125.
			Assert.Equal(181 * 1280f / 2048, ScreenHelper.GetBannerHeight()); // 90 dp
		}
		finally { (Screen.width, Screen.height) = (720, 1280); NewScreen(); }
	}
}
