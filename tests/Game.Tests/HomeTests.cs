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
}
