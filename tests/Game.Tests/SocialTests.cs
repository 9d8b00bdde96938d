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
	static Manager LoggedIn(Manager m = null)
	{
		m = m ?? TestGame.Start();
		m.FacebookLogin(null);
		Engine.RunSeconds(2f);
		Assert.True(SocialManager.FBook.IsConnected);
		return m;
	}

	// A run on saved progress (levels 1..n scored, the next one open) at the Home scene.
	static UiController Home(int scored, string dir = null)
	{
		TestGame.Start(dir);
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
	// and the login event; the pins once each when the next run logs in again under the map; logout from settings.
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

			UiController.Instance.SettingsManager.Button_FacebookConnectDisconnect(); // the settings' Facebook button
			Engine.Step();
			Assert.True(logout);
			Assert.Equal("-", BetterPrefs.GetString("FB_ID"));
			Assert.Equal("CONNETTI", UiController.Instance.SettingsManager.FacebookButton.transform.Find("Text").GetComponent<Text>().text);
			Assert.Equal(new[] { "pointer picture: DefaultImage" }, SocialParts.View());
			Assert.True(UiController.Instance.Facebook.gameObject.activeSelf);
		}
		finally
		{
			Manager.OnFacebookLogin -= onLogin;
			Manager.OnFacebookLogout -= onLogout;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	static string Doc(string file, string user) { return System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file))["storage"]["TheDB"]["WordsData"].AsObject().Single(d => (string)d.Value["i"] == user).Value.ToJsonString(); }

	[Fact]
	public void CloudSave_FinishedLevelsUpload_AndAFreshInstallRestoresThem()
	{
		string server = Path.Combine(Directory.CreateTempSubdirectory("app42-").FullName, "app42.json");
		Environment.SetEnvironmentVariable("APP42_DATA_FILE", server);
		try
		{
			LoggedIn();
			SocialManager.SetScore(0, 500);
			SocialManager.SetScore(1, 300);
			SocialManager.UploadScores();
			Engine.RunSeconds(0.5f);
			SocialManager.SetScore(1, 700);
			SocialManager.UploadScores();
			Engine.RunSeconds(0.5f);
			Assert.Contains("\"0\":\"500\",\"1\":\"700\"", Doc(server, "f100001")); // one document, updated

			Manager fresh = TestGame.Start();
			SocialManager.SetScore(0, 900);
			LoggedIn(fresh);
			Assert.Equal((900, 700), (SocialManager.GetScore(0), SocialManager.GetScore(1)));
			Assert.True(PathManager.refresh);
			Assert.Contains("\"0\":\"900\"", Doc(server, "f100001"));
		}
		finally { Environment.SetEnvironmentVariable("APP42_DATA_FILE", null); }
	}

	[Fact]
	public void FriendsScores_OneQueryPer70Friends_AndTheLevelLeaderboard()
	{
		// 75 friends, 2xx; those at 201, 270 and 275 have played level 1, so their documents come from two queries
		string dir = TestGame.Fresh(), users = "\"100001\": { \"first_name\": \"Luca\", \"last_name\": \"B\", \"friends\": [" + string.Join(",", Enumerable.Range(201, 75).Select(i => "\"" + i + "\"")) + "] }";
		for (int i = 201; i <= 275; i++) users += ", \"" + i + "\": { \"first_name\": \"F" + i + "\", \"last_name\": \"L\" }";
		File.WriteAllText(Path.Combine(dir, "facebook.json"), "{ \"me\": \"100001\", \"users\": { " + users + " } }");
		File.WriteAllText(Path.Combine(dir, "app42.json"), "{ \"storage\": { \"TheDB\": { \"WordsData\": { \"a\": { \"i\": \"f201\", \"0\": \"300\" }, \"b\": { \"i\": \"f270\", \"0\": \"900\" }, \"c\": { \"i\": \"f275\", \"0\": \"600\", \"1\": \"50\" } } } } }");
		Manager m = TestGame.Start(dir);
		SocialManager.SetScore(0, 400);
		LoggedIn(m);
		Assert.Equal(75, SocialManager.FBook.Friends.Count);
		Assert.Equal(new[] { "F270 900", "F275 600", "Luca 400", "F201 300" }, SocialManager.GenerateLeaderboard(0).Select(f => f.firstName + " " + f.scores[0]));
	}

	static string[] Requests(string dir, string user)
	{
		var requests = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "facebook.json")))["users"][user]["apprequests"].AsArray();
		return requests.Select(r => (string)r["from"]["name"] + " " + ((string)r["data"]).Split('"')[3]).ToArray();
	}

	// Requests: ask the friends for a life; the list of incoming requests (seeded); accepting one, then all: a life
	// (max 5), the locked theme's slots filled by the friends, the friends' requests answered, every request deleted.
	[Fact]
	public void Requests_AskALife_AcceptOneThenAll()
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
		Assert.Equal(new[] { "Luca Bianchi LIFE_REQUEST" }, Requests(dir, "100003"));
		Click("LivesPanel/Close");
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
		Assert.Equal(new[] { "Luca Bianchi LIFE_REQUEST", "Luca Bianchi LIFE_ACCEPTED" }, Requests(dir, "100002"));
		Assert.Equal(new[] { "Luca Bianchi LIFE_REQUEST", "Luca Bianchi LEVEL_ACCEPTED" }, Requests(dir, "100004"));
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
