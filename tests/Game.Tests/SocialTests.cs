using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The social side as a player meets it: Facebook login, the App42 cloud save, friends' scores, requests and the story.
// Facebook's and App42's data files sit in the run's data folder unless a test shares one between installs.
public class SocialTests
{
	// A run on saved progress (levels 1..n scored, the next one open, the free coins wheel seen) at the Home scene.
	static UiController Home(int scored, string dir = null)
	{
		TestGame.Start(dir);
		BetterPrefs.SetBool("free_wheel_showed", true);
		for (int i = 0; i < scored; i++)
			SocialManager.SetScore(i, 1000);
		SocialManager.SetScore(scored, 0);
		Engine.LoadSceneNow("Home");
		Engine.RunSeconds(2f);
		return UiController.Instance;
	}

	static void Click(string path) { Assert.True(EventSystem.Click(Player.FindActive(path)), "click " + path); Engine.Step(); }

	static string Pins() { return SocialParts.View().Last(); }

	// Login from the map's Facebook button (offline first: the toast), profile, first-connection life, picture, pins
	// and the login event; the pins once each when the next run logs in again under the map; logout and login from settings.
	[Fact]
	public void Login_FromTheMap_AndLogoutFromSettings()
	{
		string dir = TestGame.Fresh();
		UiController ui = Home(2, dir);
		Manager.Instance.Lifes = 3;
		bool? login = null;
		bool logout = false;
		Action<bool> onLogin = s => login = s;
		Action onLogout = () => logout = true;
		Manager.OnFacebookLogin += onLogin;
		Manager.OnFacebookLogout += onLogout;
		try
		{
			Application.internetReachability = NetworkReachability.NotReachable;
			Click("UI/Facebook");
			Assert.Equal("Nessuna connessione", GameObject.Find("Toast").GetComponent<Text>().text);
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Click("UI/Facebook");
			Engine.RunSeconds(1f);
			Assert.True(login);
			Assert.Equal(("100001", "Luca", "Bianchi", "luca.bianchi@example.com"), (BetterPrefs.GetString("FB_ID"), BetterPrefs.GetString("FB_FNAME"), BetterPrefs.GetString("FB_LNAME"), BetterPrefs.GetString("FB_EMAIL")));
			Assert.Equal(4, Manager.Instance.Lifes);
			Assert.Equal("pointer picture: http://graph.facebook.test/picture.png", SocialParts.View().First());
			Assert.Equal("friends on the map: Giulia at level 6, Marco at level 3, Sara at level 9", Pins());
			Assert.False(ui.Facebook.gameObject.activeSelf);

			Application.Quit();
			TestGame.Fresh(dir);
			new Player(TextWriter.Null).Start("Splash");
			Engine.RunSeconds(4f);
			Assert.Equal("friends on the map: Giulia at level 6, Marco at level 3, Sara at level 9", Pins());
			Assert.Equal(4, Manager.Instance.Lifes);

			Click("UI/Home/Settings");
			Engine.RunSeconds(1f);
			Click("Settings/Facebook");
			Assert.True(logout);
			Assert.Equal("-", BetterPrefs.GetString("FB_ID"));
			Assert.Equal("CONNETTI", UiController.Instance.SettingsManager.FacebookButton.transform.Find("Text").GetComponent<Text>().text);
			Assert.Equal(new[] { "pointer picture: DefaultImage" }, SocialParts.View());
			Assert.True(UiController.Instance.Facebook.gameObject.activeSelf);

			Click("Settings/Facebook"); // back in from settings: no second life
			Engine.RunSeconds(1f);
			Assert.Equal("DISCONNETTI", UiController.Instance.SettingsManager.FacebookButton.transform.Find("Text").GetComponent<Text>().text);
			Assert.Equal("friends on the map: Giulia at level 6, Marco at level 3, Sara at level 9", Pins());
			Assert.Equal(4, Manager.Instance.Lifes);
		}
		finally
		{
			Manager.OnFacebookLogin -= onLogin;
			Manager.OnFacebookLogout -= onLogout;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	static string Doc(string file, string user) { return System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file))["storage"]["TheDB"]["WordsData"].AsObject().Single(d => (string)d.Value["i"] == user).Value.ToJsonString(); }

	// Cloud save: the first login uploads the progress made before it; a level won while logged in uploads the scores
	// document; a fresh install sharing the App42 server logs in, finds its document by "i", keeps the higher score per
	// level, refreshes the map and saves back to that document.
	[Fact]
	public void CloudSave_AWonLevelUploads_AFreshInstallRestoresIt()
	{
		string server = Path.Combine(Directory.CreateTempSubdirectory("app42-").FullName, "app42.json");
		Environment.SetEnvironmentVariable("APP42_DATA_FILE", server);
		try
		{
			Home(2);
			Click("UI/Facebook");
			Engine.RunSeconds(1f);
			Assert.Contains("\"0\":\"1000\",\"1\":\"1000\",\"2\":\"0\"", Doc(server, "f100001")); // the progress made before the first login
			Click("0/Level3");
			Engine.RunSeconds(1.5f);
			Click("LevelPopup/Play");
			Engine.RunSeconds(1f);
			Win();
			int score = SocialManager.GetScore(2);
			Assert.Contains("\"2\":\"" + score + "\"", Doc(server, "f100001"));
			Assert.Contains("\"3\":\"0\"", Doc(server, "f100001"));

			TestGame.Start();
			SocialManager.SetScore(0, 5000);
			BetterPrefs.SetBool("ToSkipMap", false);
			Engine.LoadSceneNow("Home");
			Engine.RunSeconds(2f);
			Assert.StartsWith("map: 1 on*, 2 now", HomeScene.MapView().First());
			Click("UI/Facebook");
			Engine.RunSeconds(2f);
			Assert.Equal((5000, 1000, score), (SocialManager.GetScore(0), SocialManager.GetScore(1), SocialManager.GetScore(2)));
			Assert.Contains(", 4 now", HomeScene.MapView().First());
			Assert.Contains("\"0\":\"5000\"", Doc(server, "f100001")); // the same document
		}
		finally { Environment.SetEnvironmentVariable("APP42_DATA_FILE", null); }
	}

	// The rows that a leaderboard shows: name and score.
	static string[] Board(string path) { return Enumerable.Range(0, 4).Select(i => Player.FindActive(path + "/Leaderboard/ScrollRect/Content/" + i)).Where(r => r != null).Select(r => r.transform.Find("Name").GetComponent<Text>().text + " " + r.transform.Find("Score").GetComponent<Text>().text).ToArray(); }

	static void Win(float wait = 20f)
	{
		sc_Grid grid = GameObject.FindGameObjectWithTag("Grid").GetComponent<sc_Grid>();
		for (int i = 0; i < 40 && !sc_GameReferee.Instance.gameHasEnded; i++)
		{
			Assert.True(Player.Drag(GameTests.FindPath(grid, true, 3)));
			Engine.RunSeconds(1f);
		}
		Engine.RunSeconds(wait);
	}

	// Friends' scores and leaderboards: 75 friends (2xx), whose documents come from two OR queries (70 + 5); login from
	// the level popup, whose leaderboard lists the friends and the player for that level, sorted; so does the end screen.
	[Fact]
	public void FriendsScores_OneQueryPer70Friends_LevelPopupAndEndScreenLeaderboards()
	{
		string dir = TestGame.Fresh(), users = "\"100001\": { \"first_name\": \"Luca\", \"last_name\": \"B\", \"friends\": [" + string.Join(",", Enumerable.Range(201, 75).Select(i => "\"" + i + "\"")) + "] }";
		for (int i = 201; i <= 275; i++) users += ", \"" + i + "\": { \"first_name\": \"F" + i + "\", \"last_name\": \"L\" }";
		File.WriteAllText(Path.Combine(dir, "facebook.json"), "{ \"me\": \"100001\", \"users\": { " + users + " } }");
		File.WriteAllText(Path.Combine(dir, "app42.json"), "{ \"storage\": { \"TheDB\": { \"WordsData\": { \"a\": { \"i\": \"f201\", \"2\": \"300\" }, \"b\": { \"i\": \"f270\", \"2\": \"1100\" }, \"c\": { \"i\": \"f275\", \"1\": \"50\", \"2\": \"5000\" } } } } }");
		Home(15, dir);
		Click("0/Level3");
		Engine.RunSeconds(1.5f);
		Click("LevelPopup/Bottom/Facebook Button");
		Engine.RunSeconds(1f);
		Assert.Equal(75, SocialManager.FBook.Friends.Count);
		Assert.Equal(new[] { "F275 5000", "F270 1100", "Luca 1000", "F201 300" }, Board("LevelPopup/Bottom"));

		Click("LevelPopup/Play");
		Engine.RunSeconds(1f);
		Win();
		int score = SocialManager.GetScore(2);
		Assert.Equal(new[] { "F275 5000", "F270 1100", "Luca " + score, "F201 300" }.OrderByDescending(r => int.Parse(r.Split(' ')[1])), Board("Game End/Bottom"));
	}

	static string[] Requests(string dir, string user)
	{
		var requests = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "facebook.json")))["users"][user]["apprequests"].AsArray();
		return requests.Select(r => (string)r["from"]["name"] + " " + ((string)r["data"]).Split('"')[3]).ToArray();
	}

	// Requests: ask the friends for a life and for the locked theme; the list of incoming requests (seeded); accepting one, then all: a life
	// (max 5), the locked theme's slots filled by the friends, the friends' requests answered, every request deleted.
	[Fact]
	public void Requests_AskALifeAndATheme_AcceptOneThenAll()
	{
		string dir = TestGame.Fresh();
		UiController ui = Home(15, dir);
		Manager.Instance.Lifes = 3;
		Click("UI/Facebook");
		Engine.RunSeconds(1f);
		Click("UI/Header/Lives");
		Engine.RunSeconds(1f);
		Click("LivesPanel/AskFriend");
		Engine.RunSeconds(0.5f);
		Click("LivesPanel/Close");
		Engine.RunSeconds(1f);
		BetterPrefs.SetInt("LastWheelPrizeWon", -2); // the theme's wheel spun already: the lock panel
		Click("1/Level1");
		Engine.RunSeconds(1.5f);
		Click("LockPanel/InviteFB");
		Engine.RunSeconds(0.5f);
		Assert.Equal(new[] { "Luca Bianchi LIFE_REQUEST", "Luca Bianchi LEVEL_REQUEST" }, Requests(dir, "100003"));
		Click("LockPanel/Close");
		Engine.RunSeconds(1f);

		Click("UI/Home/Requests");
		Engine.RunSeconds(1f);
		Assert.Equal("6", ui.RequestsCounter.text);
		Assert.Equal("MARCO VERDI TI HA INVIATO UNA VITA! TOCCA PER AGGIUNGERLA", Player.FindActive("Requests/ScrollView/Content/1/RequestText").GetComponent<Text>().text.Replace("\n", " "));
		Click("Requests/ScrollView/Content/1");
		Engine.RunSeconds(0.5f);
		Assert.Equal(5, Manager.Instance.Lifes); // 3, one for the first connection, one from Marco
		Assert.Equal("5", ui.RequestsCounter.text);
		Click("Requests/AcceptAll");
		Engine.RunSeconds(1f);
		Assert.Equal(5, Manager.Instance.Lifes);
		Assert.Equal(new[] { "100002", "100003", "100004" }, SocialManager.GetLock(1));
		Assert.False(SocialManager.IsPanelLocked(1));
		Assert.Contains("\"l1_0\":\"100002\",\"l1_1\":\"100003\",\"l1_2\":\"100004\"", Doc(Path.Combine(dir, "app42.json"), "f100001")); // saved in the cloud
		Assert.Empty(Requests(dir, "100001"));
		Assert.Equal(new[] { "Luca Bianchi LIFE_REQUEST", "Luca Bianchi LEVEL_REQUEST", "Luca Bianchi LIFE_ACCEPTED" }, Requests(dir, "100002"));
		Assert.Equal(new[] { "Luca Bianchi LIFE_REQUEST", "Luca Bianchi LEVEL_REQUEST", "Luca Bianchi LEVEL_ACCEPTED" }, Requests(dir, "100004"));
	}

	// Story: the lives panel's purchase with too few coins goes back through UiController.LifePopupPressed, which posts
	// the "Sbloccato" story (livello = Peanult.Lives) through FB.API.
	[Fact]
	public void Story_PostedThroughTheGraph()
	{
		string dir = TestGame.Fresh();
		Home(15, dir);
		Manager.Instance.Coins = 10;
		Manager.Instance.Lifes = 2;
		Click("UI/Facebook");
		Engine.RunSeconds(1f);
		Click("UI/Header/Lives");
		Engine.RunSeconds(1f);
		Click("LivesPanel/Lifes/0/Price");
		Engine.RunSeconds(0.5f);
		var stories = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "facebook.json")))["users"]["100001"]["stories"].AsArray();
		Assert.Equal(new[] { FB.AppId + ":Sbloccato 5" }, stories.Select(st => (string)st["action"] + " " + (string)st["livello"]));
	}
}
