using System;
using System.IO;
using System.Linq;
using UnityEngine;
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
}
