// The Game scene's screens around the grid, built in code: the score bar, the start popup, the tutorial panel,
// the footer with its pause and settings, the out-of-moves and objectives popups, the power-up popup, the end
// screen and the back key. Names and child paths are the ones the scripts look up; art is blank.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static GameScene;

public static class GameScreens
{
	// Fills the GameUI root (t, still inactive) with the screens that live in it; returns the other roots (the
	// settings, the end screen, the back key), inactive, to be woken after GameUI.
	public static GameObject[] Build(GameUI ui, Transform t, sc_Grid grid, sc_GameReferee referee)
	{
		Hud(t.Find("Header"));
		ui.gameStartUI = StartPopup(t, ui, grid);
		Tutorial(ui.tutorialUI);
		PauseUI pause = Footer(t, ui);
		ui.pauseUI = pause;
		ui.movesOverUI = MovesOver(t, ui, pause);
		referee.levelObjectivesUI = Objectives(t, ui, referee);
		BuyPopupUI buy = BuyPopup(t, ui, pause);
		ui.footerLineUI.buyPopupUI = buy;

		GameObject settingsRoot = new GameObject("SettingsCanvas", typeof(RectTransform), typeof(Canvas));
		settingsRoot.SetActive(false);
		ui.settingsManager = pause.settingsManager = Settings(settingsRoot.transform);
		GameObject endRoot = new GameObject("GameEndCanvas", typeof(RectTransform), typeof(Canvas));
		endRoot.SetActive(false);
		ui.gameEndUI = EndScreen(endRoot.transform, ui, pause);

		GameObject keys = new GameObject("DeviceHardwareControls");
		keys.SetActive(false);
		sc_DeviceHardwareControls d = keys.AddComponent<sc_DeviceHardwareControls>();
		d.scene = sc_DeviceHardwareControls.Scene.Game;
		d.settingsPanel = ui.settingsManager;
		d.pauseUI = pause;
		d.gameEndUI = ui.gameEndUI;
		d.movesOverUI = ui.movesOverUI;
		d.buyPopupUI = buy;
		return new[] { settingsRoot, endRoot, keys };
	}

	static AnimationCurve Curve(float from = 0f, float to = 1f) { return AnimationCurve.EaseInOut(0f, from, 1f, to); }

	// The score bar: the score counted up, the bar filled and its three star marks lit at the level's thresholds.
	static void Hud(Transform header)
	{
		Transform points = Child(header, "Points");
		PointsUI p = points.gameObject.AddComponent<PointsUI>();
		p.text = Label(points, "Text");
		p.bar = Child(points, "Bar", typeof(Image)).GetComponent<Image>();
		p.starsLines = new RectTransform[3];
		p.starsOn = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			p.starsLines[i] = (RectTransform)Child(points, "Bar/Star" + (i + 1), typeof(Image));
			p.starsOn[i] = Child(p.starsLines[i], "On", typeof(Image));
			p.starsOn[i].localScale = Vector3.zero;
		}
		p.starCurve = Curve();
	}

	// "LIVELLO n" and the level's objective; a tap on it fades it out at once.
	static GameStartUI StartPopup(Transform t, GameUI ui, sc_Grid grid)
	{
		Transform root = Child(t, "GameStart", typeof(Image), typeof(Button));
		GameStartUI s = root.gameObject.AddComponent<GameStartUI>();
		root.GetComponent<Button>().onClick.AddListener(s.FadeOut);
		s.canvasGroup = root.gameObject.AddComponent<CanvasGroup>();
		s.overlayImage = root.GetComponent<Image>();
		s.overlayImage.color = new Color(0f, 0f, 0f, 0.75f);
		s.tutorialUI = ui.tutorialUI;
		s.grid = grid;
		Transform popup = Child(root, "Popup", typeof(Image), typeof(sc_PopupLerper));
		s.titleText = Label(popup, "Title");
		s.gameTypesRoots = new Transform[4];
		string[] titles = { "", "SCOPPIA LE GELATINE", "TROVA LA FRASE", "RAGGIUNGI LA PORTA" };
		for (int i = 0; i < 4; i++)
		{
			s.gameTypesRoots[i] = Child(popup, i.ToString());
			Label(s.gameTypesRoots[i], "Title", titles[i]);
			s.gameTypesRoots[i].gameObject.SetActive(false);
		}
		for (int i = 1; i <= 3; i++)
		{
			Child(s.gameTypesRoots[0], "Logo/Tile" + i, typeof(Image), typeof(BouncyScale));
			Child(s.gameTypesRoots[2], "Logo/Tile" + i + "/Inside", typeof(Image), typeof(BouncyScale));
		}
		Child(s.gameTypesRoots[1], "Logo", typeof(Image), typeof(BouncyScale));
		Child(s.gameTypesRoots[1], "Logo/Tile/Jelly_destroy_fx").gameObject.SetActive(false);
		Child(s.gameTypesRoots[1], "Logo/Tile/Jelly", typeof(Image));
		Transform arrow = Child(s.gameTypesRoots[3], "Arrow", typeof(Image));
		Child(arrow, "Char", typeof(Image), typeof(sc_Lerper)).GetComponent<sc_Lerper>().targetPosition = Child(arrow, "Door", typeof(Image));
		arrow.Find("Char").GetComponent<sc_Lerper>().speed = 1f;
		arrow.Find("Char").GetComponent<sc_Lerper>().enabled = false;
		return s;
	}

	// A message at a time; Continue goes on, Video opens the level's help video.
	static void Tutorial(TutorialUI tutorial)
	{
		Transform t = tutorial.transform;
		tutorial.messageText = Label(t, "Text");
		tutorial.continueButton = Button(t, "Continue", tutorial.Continue).gameObject;
		Label(tutorial.continueButton.transform, "Text", "CONTINUA");
		tutorial.videoButton = Button(t, "Video", tutorial.OpenHelpVideo).gameObject;
		Label(tutorial.videoButton.transform, "Text", "GUARDA IL VIDEO");
	}

	// Bottom: PauseUI (the back button's modes, the old pause menu's toggles) holding the footer line: the back
	// button and the three power-up buttons.
	static PauseUI Footer(Transform t, GameUI ui)
	{
		Transform bottom = Child(t, "Bottom");
		PauseUI pause = bottom.gameObject.AddComponent<PauseUI>();
		pause.overlay = ui.overlay;
		pause.openingCurve = pause.delayCurve = Curve();
		pause.animationDuration = 0.5f;
		pause.buttonGraphics_red = Resources.Load<Sprite>("ButtonRosso");
		pause.buttonGraphics_orange = Resources.Load<Sprite>("ButtonArancio");
		Transform menu = Child(bottom, "Pause Menu");
		Child(menu, "Toggles/Music Button/Button", typeof(Image), typeof(Toggle)).GetComponent<Toggle>().onValueChanged.AddListener(pause.MusicPressed);
		Child(menu, "Toggles/Effects Button/Button", typeof(Image), typeof(Toggle)).GetComponent<Toggle>().onValueChanged.AddListener(pause.EffectsPressed);

		Transform line = Child(bottom, "Footer Line");
		Child(line, "PowerUp Helper/Icon Container/Icon/Image", typeof(Image));
		Child(Button(line, "Home/Home Button", pause.Button_Back), "Icon", typeof(Image));
		ui.footerLineUI = line.gameObject.AddComponent<FooterLineUI>();
		ui.footerLineUI.delayCurve = Curve();
		ui.footerLineUI.animationDuration = 0.5f;
		for (int i = 0; i < 3; i++)
		{
			int n = i;
			Child(Button(line, "Buy/" + i + "/Button", () => ui.footerLineUI.buyPopupUI.PowerUpButton(n)), "Icon", typeof(Image), typeof(Outline));
		}
		return pause;
	}

	// The coins box at the top of a popup.
	static void Coins(Transform popup) { Label(popup, "Top/Container_right/Box/Text"); }

	// Out of moves or bomb exploded: buy 5 more moves, retry for a life; the footer's back button gives up.
	static MovesOverUI MovesOver(Transform t, GameUI ui, PauseUI pause)
	{
		Transform g = Child(t, "Game Over", typeof(Image));
		MovesOverUI m = g.gameObject.AddComponent<MovesOverUI>();
		m.overlay = ui.overlay;
		m.openingCurve = m.delayCurve = Curve();
		m.animationDuration = 0.5f;
		m.hideIfOpen = new[] { t.Find("Word").gameObject };
		m.ObjectivesBar = ui.objectives;
		Coins(g);
		Label(g, "Text", "ACQUISTA 5 MOSSE E CONTINUA A GIOCARE!");
		Transform back = Button(g, "Back", pause.Button_Back);
		Label(back, "Title");
		Transform buy = Button(back, "Buy Moves Button", () => m.BuyMoves(5));
		Label(buy, "Text", "+5 MOSSE");
		Label(buy, "Text_Cost");
		Child(buy, "Icon", typeof(Image));
		for (int i = 0; i < 2; i++) Label(back, "AlmostCounter/" + i + "/Text");
		Child(back, "AlmostCounter/2");
		Child(back, "BombsGraphics", typeof(Image));
		Child(g, "Coins", typeof(Image));
		Label(Button(g, "Retry Button", () => m.Retry(1)), "Text", "RIPROVA");
		return m;
	}

	// After giving up (or a win short of the points): what was met, retry or the map.
	static LevelObjectivesUI Objectives(Transform t, GameUI ui, sc_GameReferee referee)
	{
		Transform g = Child(t, "Game Over_2", typeof(Image));
		LevelObjectivesUI o = g.gameObject.AddComponent<LevelObjectivesUI>();
		o.overlay = ui.overlay;
		o.openingCurve = o.delayCurve = Curve();
		o.animationDuration = 0.5f;
		o.hideIfOpen = new GameObject[0];
		o.gameReferee = referee;
		Coins(g);
		Label(g, "Text", "LIVELLO NON COMPLETATO");
		Label(Button(g, "Back/Retry Button", () => o.Retry(0)), "Text", "RIPROVA");
		Label(Button(g, "Back/Map Button", () => ui.pauseUI.GoToHome(0)), "Text", "MAPPA");
		for (int i = 0; i < 5; i++)
		{
			Transform line = Child(g, "Back/ObjectivesDisplay/" + i);
			Label(line, "Text");
			Child(line, "Image", typeof(Image));
			Child(line, "Check/Mark", typeof(Image), typeof(BouncyScale));
		}
		return o;
	}

	// A power-up's description and price, its little animation, buy and close.
	static BuyPopupUI BuyPopup(Transform t, GameUI ui, PauseUI pause)
	{
		Transform p = Child(t, "Buy Popup", typeof(Image));
		BuyPopupUI b = p.gameObject.AddComponent<BuyPopupUI>();
		b.overlay = ui.overlay;
		b.buyOpeningCurve = b.delayCurve = Curve();
		b.animationDuration = 0.5f;
		b.pauseUI = pause;
		b.tutorialUI = ui.tutorialUI;
		b.icons = new[] { "powerup_martello", "powerup_raddoppio", "powerup_bomba" }.Select(sc_SpriteAtlas.GetSprite).ToArray();
		b.disabledIfOpen = ui.footerLineUI.GetComponentsInChildren<Button>(true);
		Coins(p);
		Label(p, "Back/Text");
		Transform buy = Button(p, "Back/Buy Button", b.Buy);
		Label(buy, "Text", "ACQUISTA");
		Label(buy, "Text_Cost");
		Child(buy, "Icon", typeof(Image));
		Button(p, "Back/CloseButton", b.ClosePowerUpWindow);

		Transform anim = Child(p, "Back/Animation");
		Transform hammer = Child(anim, "0/Hammer");
		Powerup_hammer_fx fx = hammer.gameObject.AddComponent<Powerup_hammer_fx>();
		fx.destroyWhenFinished = false;
		fx.speed = 1f;
		fx.rotation = Curve();
		fx.alpha = Curve(1f, 1f);
		fx.pivotToRotate = Child(hammer, "Pivot");
		fx.sprite = Child(fx.pivotToRotate, "Hammer", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		Child(anim, "0/Tile", typeof(Image), typeof(BouncyScale));
		Child(anim, "0/Tile/Particle System", typeof(ParticleSystem));
		Child(anim, "1/Hand", typeof(Image), typeof(sc_Lerper)).GetComponent<sc_Lerper>().enabled = false;
		for (int i = 0; i < 4; i++) Child(anim, "1/Container/" + i, typeof(Image), typeof(BouncyScale));
		for (int i = 0; i < 5; i++) Child(anim, "1/Word/" + i, typeof(Image));
		b.bombIcon = Child(anim, "2/Bomb", typeof(Image), typeof(BouncyScale)).GetComponent<BouncyScale>();
		return b;
	}

	// The settings panel in game, over its own overlay, and the quit confirm that leaves for the map for a life.
	static SettingsManager Settings(Transform root)
	{
		Transform background = Child(root, "Background", typeof(Image), typeof(Button));
		background.gameObject.SetActive(false);
		Transform panel = Child(root, "Settings", typeof(Image));
		panel.gameObject.SetActive(false);
		SettingsManager s = panel.gameObject.AddComponent<SettingsManager>();
		s.inGame = true;
		s.Background = background.gameObject;
		s.openingCurve = s.delayCurve = Curve();
		s.animationDuration = 0.5f;
		background.GetComponent<Button>().onClick.AddListener(s.SettingsButton);
		Label(panel, "Title", "IMPOSTAZIONI");
		s.Music = Button(panel, "Music", s.MusicPressed).GetComponent<Image>();
		Label(s.Music.transform, "Text", "MUSICA");
		s.Effects = Button(panel, "Effects", s.EffectsPressed).GetComponent<Image>();
		Label(s.Effects.transform, "Text", "EFFETTI");
		s.Notifications = Button(panel, "Notifications", s.NotificationsPressed).GetComponent<Image>();
		Label(s.Notifications.transform, "Text", "NOTIFICHE");
		s.FacebookButton = Button(panel, "Facebook", s.Button_FacebookConnectDisconnect).gameObject;
		Child(s.FacebookButton.transform, "Image", typeof(Image));
		Label(s.FacebookButton.transform, "Text");
		s.GooglePlusButton = Button(panel, "GooglePlus", () => Manager.Instance.GooglePlusLogin(null)).gameObject;
		s.ContactUsButton = Child(panel, "ContactUs").gameObject;
		s.CloseButton = Button(panel, "Close", s.SettingsButton).gameObject;

		Transform quit = Child(root, "QuitConfirm", typeof(Image), typeof(sc_PopupLerper));
		quit.gameObject.SetActive(false);
		QuitConfirmUI q = quit.gameObject.AddComponent<QuitConfirmUI>();
		q.settingsOverlay = background;
		Label(quit, "Text", "VUOI USCIRE? PERDERAI UNA VITA.");
		Label(Button(quit, "Yes", q.ReturnToMenu), "Text", "ESCI");
		// Hide slides it off screen; the player takes it away once it is out of sight.
		Label(Button(quit, "No", () => { q.Hide(); q.StartCoroutine(Deactivate(quit.gameObject, quit.GetComponent<sc_PopupLerper>().exitingDuration)); }), "Text", "CONTINUA");
		s.GoToHomeButtom = Button(panel, "Quit", () => { s.ClosePauseMenu(false); q.Show(s.animationDuration); }).gameObject;
		Label(s.GoToHomeButtom.transform, "Text", "ESCI DAL LIVELLO");
		return s;
	}

	static IEnumerator Deactivate(GameObject go, float after)
	{
		yield return new WaitForSeconds(after);
		go.SetActive(false);
	}

	// The won screen: stars one by one, coins for the new ones, score and best; AVANTI goes on, Home to the map.
	static GameEndUI EndScreen(Transform root, GameUI ui, PauseUI pause)
	{
		Transform g = Child(root, "Game End");
		GameEndUI e = g.gameObject.AddComponent<GameEndUI>();
		e.entranceCurve = e.starCurve = e.delayCurve = Curve();
		e.entranceDuration = 0.5f;
		Label(g, "Top/Level");
		Transform center = Child(g, "Center");
		e.back = Child(center, "Back", typeof(Image)).gameObject;
		Label(Button(center, "Retry Button", () => ui.movesOverUI.Retry(0)), "Text", "RIPROVA");
		Label(Button(center, "Continue Button", () => pause.GoToHome(0)), "Text", "AVANTI");
		Anim(center.Find("Continue Button").gameObject, null);
		Label(center, "Back/Scores/Score/Title", "PUNTI");
		Label(center, "Back/Scores/Score/Value");
		Label(center, "Back/Scores/Best/Title", "RECORD");
		Label(center, "Back/Scores/Best/Value");
		for (int s = 0; s < 3; s++)
		{
			for (int c = 0; c < 3; c++) Child(center, "Coins/Back/" + s + "/" + c, typeof(Image)).gameObject.SetActive(false);
			Label(Child(center, "Stars/Star" + (s + 1) + "/Unlocked", typeof(Image)), "Text", "STELLA").transform.parent.localScale = Vector3.zero;
		}
		Label(center, "Coins/Back/Value/Text").gameObject.AddComponent<Shadow>(); // after the three coin rows
		Transform bottom = Child(g, "Bottom");
		Child(bottom, "Home Button", typeof(Image));
		Label(Button(bottom, "Home Button/Button", e.GoToHomeNoNumber), "Text", "MAPPA");
		Transform fb = Button(bottom, "Facebook Button", e.FacebookButton);
		Child(fb, "Icon_hearth", typeof(Image));
		Label(fb, "Text", "CONNETTI");
		Transform scroll = Child(bottom, "Leaderboard/ScrollRect");
		LeaderboardScrollView board = scroll.gameObject.AddComponent<LeaderboardScrollView>();
		board.content = Child(scroll, "Content");
		SocialParts.LeaderboardRows(board.content);
		Child(bottom, "Back", typeof(Image));
		e.arrowImage = Child(bottom, "Arrow/Image", typeof(Image)).GetComponent<Image>();
		Transform message = Child(bottom, "Arrow/Messages/0", typeof(Text), typeof(BouncyScale));
		message.parent.gameObject.AddComponent<Image>();
		message.GetComponent<Text>().text = "SFIDA I TUOI AMICI!";
		message.GetComponent<BouncyScale>().loop = BouncyScale.Loop.OneShotAndDestroy;
		message.gameObject.SetActive(false);
		return e;
	}
}
