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
	// coins a toast, then the coins shop.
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
	}
}
