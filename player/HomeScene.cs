// The Home scene, built in code: the level map (PathManager over the nine themed panels of fifteen level buttons,
// the pointer, the map camera that scrolls), the header, the level popup, the locked theme's panel with the wheel,
// the daily prizes, settings, the popups and the Animator graph that moves between them. Names and child paths are
// the ones the scripts look up; art is blank.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using static GameScene;

/// <summary>
/// Build assembles every object of the Home scene and wires it into UiController and the other
/// scripts. MapView later reads the built map back as text.
/// </summary>
public static class HomeScene
{
	/// <summary>
	/// The pointer and the End marker both get this tag, and CameraScroll gets it in its
	/// ignoreTagsForClip list.
	/// </summary>
	const string MARKER = "MapMarker";

	/// <summary>
	/// Order matters here. Scenes.Common and Scenes.Persistent run first, and an EventSystem must
	/// exist by then: FindObjectOfType returns null when there is none, so the .gameObject read
	/// would throw.
	/// </summary>
	public static void Build()
	{
		Scenes.Common();
		Scenes.Persistent();
		// This one curve instance is shared by the pointer, the settings menu and the scenery
		// animations. The wheel and the popups get curves of their own.
		AnimationCurve ease = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		GameObject eventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>().gameObject;

		// Roots are filled while inactive and woken at the end, the UI first: its UiController is the one others find.
		GameObject uiGo = Root("UI", typeof(RectTransform), typeof(Canvas), typeof(HomeUiManager));
		Transform ui = uiGo.transform;
		// PathManager, LevelLockedManager and the Graph call at the end all use this Animator on
		// the UI root. Graph gives it its controller.
		Animator animator = uiGo.AddComponent<Animator>();
		UiController c = uiGo.AddComponent<UiController>();
		c.GraphicsAnimator = uiGo.AddComponent<AnimatorHelper>();
		c.eventSystem = eventSystem.GetComponent<EventSystem>();
		// Prices is an empty array, not null.
		c.Prices = new Text[0];
		// Each button gets a closure, and SetTrigger runs only on click. Every name passed here
		// must match a trigger used by the transitions in Graph, or the click changes no state.
		UnityAction Trigger(string name) { return () => c.GraphicsAnimator.SetTrigger(name); }

		// The map: the themed panels "0".."8" bottom to top, each with its buttons Level15 down to Level1.
		GameObject map = Root("Map", typeof(RectTransform), typeof(Canvas));
		// At 0.01 world units per pixel, a 1280 px panel is 12.8 units tall. The map camera's
		// orthographicSize of 6.4 is half of that, so one panel fills the view's height.
		map.transform.localScale = Vector3.one * 0.01f;
		Transform content = Child(map.transform, "Content");
		PathManager path = content.gameObject.AddComponent<PathManager>();
		path.UNLOCKED = false;
		path.UIAnimator = animator;
		// Both arrays have nine slots and are filled with the same panel objects. Scenery indexes
		// them 0 to 8.
		path.LevelContainers = new GameObject[9];
		path.LevelsPanel = new GameObject[9];
		for (int j = 0; j < 9; j++)
		{
			var panel = (RectTransform)Child(content, j.ToString(), typeof(Image));
			// With the pivot at the bottom middle, panel j's bottom edge sits at j * 1280. Panel 0
			// spans 0 to 1280 and panel 8 spans 10240 to 11520.
			panel.pivot = new Vector2(0.5f, 0f);
			panel.sizeDelta = new Vector2(720f, 1280f);
			panel.anchoredPosition = new Vector2(0f, j * 1280f);
			path.LevelContainers[j] = path.LevelsPanel[j] = panel.gameObject;
			// Counting down makes Level15 the panel's first child and Level1 its last.
			for (int n = 15; n >= 1; n--)
			{
				var b = (RectTransform)Child(panel, "Level" + n, typeof(Image), typeof(Button));
				// Odd levels sit at x 0, levels with n % 4 == 2 at 180, and multiples of 4 at
				// -180, so levels 1 to 4 go 0, 180, 0, -180. The height is n * 84 - 40, so level 1
				// is at 44 and level 15 at 1220, both inside the 1280 px panel.
				b.anchoredPosition = new Vector2(n % 2 == 1 ? 0f : n % 4 == 2 ? 180f : -180f, n * 84f - 40f);
				LevelManager level = b.gameObject.AddComponent<LevelManager>();
				level.PathManager = path;
				level.Body = b.GetComponent<Image>();
				// The shown number counts across panels: panel 2, button 3 reads 33, and the
				// labels run from 1 to 135.
				level.LevelText = Label(b, "Text", (j * 15 + n).ToString());
				level.Star1 = Child(b, "Star1", typeof(Image)).GetComponent<Image>();
				level.Star2 = Child(b, "Star2", typeof(Image)).GetComponent<Image>();
				level.Star3 = Child(b, "Star3", typeof(Image)).GetComponent<Image>();
				b.GetComponent<Button>().onClick.AddListener(level.OnLevelPressed);
			}
		}
		// Scenery decorates panels 0 to 6 and panel 8. Panel 7 gets nothing.
		Scenery(path.LevelsPanel.Select(g => g.transform).ToArray(), ease);
		// The pointer is created after the nine panels, so as a later sibling it draws over them.
		Transform pointer = Child(content, "Puntatore");
		pointer.gameObject.tag = MARKER;
		PuntatoreManager p = path.Puntatore = pointer.gameObject.AddComponent<PuntatoreManager>();
		p.moveCurve = ease;
		// This bounce goes from 0 up to 1 at the halfway point and back to 0.
		p.bounceCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		p.image = Child(pointer, "Photo", typeof(RawImage)).GetComponent<RawImage>();
		var end = (RectTransform)Child(content, "End");
		end.gameObject.tag = MARKER;
		end.sizeDelta = new Vector2(720f, 0f);
		// The End marker has zero height and a panel's width. Its y is 1280 * 1.01 = 1292.8, which
		// is 12.8 px above the top edge of panel "0". It serves as the scroller's topLimiter.
		end.anchoredPosition = new Vector2(0f, 1280f * 1.01f);
		path.End = end;

		GameObject camGo = Root("MapCamera", typeof(Camera));
		camGo.GetComponent<Camera>().orthographicSize = 6.4f;
		camGo.transform.position = new Vector3(0f, 0f, -10f);
		// A single CameraScroll is shared by PathManager.Scroller and UiController.cameraScroller.
		CameraScroll scroll = path.Scroller = c.cameraScroller = camGo.AddComponent<CameraScroll>();
		scroll.content = (RectTransform)content;
		scroll.topLimiter = end;
		scroll.eventSystem = eventSystem;
		scroll.ignoreTagsForClip = new List<string> { MARKER };
		scroll.overallFadeIn = Child(ui, "FadeIn", typeof(Image)).GetComponent<Image>();

		// The header and the buttons over the map.
		Transform header = Child(ui, "Header");
		c.GraphicsPanel = header.gameObject;
		// The LivesPressed trigger moves the graph from Idle to the LivesPressed state, and that
		// state's enter action shows LifeManager.
		Transform lives = Button(header, "Lives", Trigger("LivesPressed"));
		c.LifeCounter = Label(lives, "LifeCounter", "");
		c.Timer = Label(lives, "Timer", "");
		c.AddLifes = Child(lives, "Add", typeof(Image)).GetComponent<Image>();
		c.CoinsCounter = Label(Button(header, "Coins", Trigger("CoinsPressed")), "CoinsCounter", "");
		c.Home = (RectTransform)Child(ui, "Home");
		Button(c.Home, "Settings", Trigger("SettingsPressed"));
		// This button has two listeners that both run on a click: PrizesPopupPressed, and then the
		// PrizesPressed trigger added on the next line.
		Transform prizesButton = Button(c.Home, "PrizesButton", c.PrizesPopupPressed);
		prizesButton.GetComponent<Button>().onClick.AddListener(Trigger("PrizesPressed"));
		// This Animator is added with no controller assigned.
		prizesButton.gameObject.AddComponent<Animator>();
		c.PrizesButton = prizesButton.gameObject;
		Transform requests = Button(c.Home, "Requests", c.RequestsPopupPressed);
		c.RequestManager = requests.gameObject.AddComponent<FriendsRequestsManager>();
		c.RequestsCounter = Label(requests, "Badge/Count", "0");
		Button(c.Home, "GooglePlus", c.OpenGooglePlus);
		c.Facebook = (RectTransform)Button(ui, "Facebook", c.FacebookPressed);
		// Button returns the Play button's transform, so its parent is the HomePanel object stored
		// here.
		c.HomePanel = Button(ui, "HomePanel/Play", c.PlayPressed).parent.gameObject;
		c.JourneyPanel = map;
		c.Particles = Child(ui, "Particles", typeof(ParticleSystem)).gameObject;
		c.coinsParticles = Child(ui, "CoinsParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		c.livesParticles = Child(ui, "LivesParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		// Inactive hides the object and hands back its GameObject, so the result goes straight
		// into GameObject fields.
		c.PopUpBackground = Inactive(Child(ui, "PopUpBackground", typeof(Image)));
		c.BackButton = Inactive(Button(ui, "BackButton", Trigger("BackPressed")));
		// Resources.Load returns null when no asset of that name and type exists. The same value
		// is passed to the wheel as its free-friend icon.
		c.wheelFreeFriendImage = Resources.Load<Texture2D>("FreeFriend");
		c.PathManager = path;
		// The texts on the lives panel's ask-a-friend button (the panel itself comes with the coins shop).
		c.LifeText = Label(ui, "LivesPanel/AskFriend/Text", "");
		c.LifeCount = Label(ui, "LivesPanel/AskFriend/Count", "");

		// This must come before the two Show calls. Show skips a null panel, so the calls do
		// nothing if BuyCoinsManager or LifeManager is still unset.
		CoinsPanel.Build(ui);
		Show(c.BuyCoinsManager, false);
		Show(c.LifeManager, false);
		// The popup's close button sends BackPressed, which in Graph goes from LevelPopup to
		// LevelPopupClosed and then back to Idle.
		LevelPopup(ui, c, Trigger("BackPressed"));
		// This sets c.LockedManager, which the LevelLockedPanel and LevelLockedClosed actions in
		// Graph read when those states are entered or left.
		LevelLocked(ui, c, path, animator);

		// Daily prizes: a week of them, on a popup that opens from the prizes button.
		Transform prizes = Child(ui, "Prizes");
		PrizeManager prizeManager = prizes.gameObject.AddComponent<PrizeManager>();
		// The same PopupManager is also kept in a local, because the Prizes state's exit action
		// closes it only while the prizes object is active.
		PopupManager prizesPopup = c.PrizesManager = Popup(prizes);
		// There are seven prize slots, named "SinglePrize 0" to "SinglePrize 6".
		for (int i = 0; i < 7; i++)
		{
			Transform t = Child(prizes, "PrizesPanel/SinglePrize " + i);
			Child(t, "Background", typeof(Image));
			PrizeItem item = t.gameObject.AddComponent<PrizeItem>();
			item.multiplayerBackground = Child(t, "Multiplier", typeof(Image)).GetComponent<Image>();
			item.multiplier = Label(t, "Multiplier/Text", "");
			item.title = Label(t, "Title", "");
			item.MoneyWon = Label(t, "Money", "");
			item.PrizeAnimator = t.gameObject.AddComponent<Animator>();
			item.PrizeToUnlock = Child(t, "ToUnlock").gameObject;
		}
		prizeManager.ComeBackText = Label(prizes, "ComeBack", "TORNA DOMANI PER UN NUOVO PREMIO!");
		prizeManager.ComeBackAnimator = prizeManager.ComeBackText.gameObject.AddComponent<Animator>();
		prizeManager.CurrentCoinsText = c.CoinsCounter;
		prizeManager.prizesButton = c.PrizesButton;
		Button(prizes, "Collect", prizeManager.GetPrize);
		Button(prizes, "Close", Trigger("BackPressed"));

		// The rate popup, the friends' requests and the quit confirmation.
		Transform rate = Child(ui, "Rate");
		c.RateManager = Popup(rate);
		c.rateAnimator = rate.gameObject.AddComponent<Animator>();
		for (int s = 1; s <= 5; s++)
		{
			// A C# for loop shares one variable across iterations. Without this copy, all five
			// buttons would pass the loop's final value, 6, instead of 1 to 5.
			int stars = s;
			Button(rate, "Star" + s, () => c.RatePressed(stars));
		}
		Button(rate, "Close", Trigger("BackPressed"));
		Transform requestsPanel = Child(ui, "Requests");
		c.RequestsManager = Popup(requestsPanel);
		RequestsScrollview list = Child(requestsPanel, "ScrollView").gameObject.AddComponent<RequestsScrollview>();
		list.content = Child(list.transform, "Content");
		// There are five request rows, named "0" to "4". Each row's Button calls the
		// RequestListener added to the same object in the same expression.
		for (int i = 0; i < 5; i++)
		{
			Transform e = Child(list.content, i.ToString(), typeof(Image));
			e.gameObject.AddComponent<Button>().onClick.AddListener(e.gameObject.AddComponent<RequestListener>().OnItemClicked);
			Label(e, "RequestText", "");
			Child(e, "Type", typeof(Image));
			Child(e, "Picture/RequestPicture", typeof(RawImage));
		}
		Button(requestsPanel, "AcceptAll", c.AcceptAllRequests);
		Button(requestsPanel, "Close", Trigger("BackPressed"));
		Transform quit = Child(ui, "QuitConfirm");
		Label(quit, "Text", "VUOI DAVVERO USCIRE?");
		Button(quit, "Yes", c.QuitGame);
		Button(quit, "No", Trigger("BackPressed"));
		// The quit confirmation stays hidden until the QuitConfirm state's enter action shows it.
		quit.gameObject.SetActive(false);

		// Settings, with the word suggestion over them.
		Transform settingsT = Child(ui, "Settings");
		settingsT.gameObject.SetActive(false);
		SettingsManager settings = c.SettingsManager = settingsT.gameObject.AddComponent<SettingsManager>();
		// Both curves are the shared ease curve. The menu opens over 0.5 s, the same duration
		// Popup gives the other popups.
		settings.openingCurve = settings.delayCurve = ease;
		settings.animationDuration = 0.5f;
		settings.Background = Inactive(Child(ui, "SettingsBackground", typeof(Image)));
		settings.CloseButton = Button(settingsT, "Close", Trigger("BackPressed")).gameObject;
		// The GoToHome object starts hidden.
		settings.GoToHomeButtom = Inactive(Child(settingsT, "GoToHome"));
		Transform fb = Button(settingsT, "Facebook", settings.Button_FacebookConnectDisconnect);
		Child(fb, "Image", typeof(Image));
		Label(fb, "Text", "CONNETTI");
		settings.FacebookButton = fb.gameObject;
		settings.ContactUsButton = Button(settingsT, "Contact", c.ContactUs).gameObject;
		settings.GooglePlusButton = Button(settingsT, "GooglePlus", c.OpenGooglePlus).gameObject;
		settings.Music = Button(settingsT, "Music", settings.MusicPressed).GetComponent<Image>();
		settings.Effects = Button(settingsT, "Effects", settings.EffectsPressed).GetComponent<Image>();
		settings.Notifications = Button(settingsT, "Notifications", settings.NotificationsPressed).GetComponent<Image>();
		Button(settingsT, "Rate", Trigger("RatePressed"));
		Button(settingsT, "Suggest", c.SuggestWordPressed);
		Button(settingsT, "Quit", c.Button_OpenQuitConfirmUI);
		// The suggestion panel is a child of the UI root, not of Settings, and it starts hidden.
		c.SuggestPanel = Child(ui, "Suggest").gameObject;
		c.input = Child(c.SuggestPanel.transform, "Input", typeof(InputField)).GetComponent<InputField>();
		Button(c.SuggestPanel.transform, "Send", c.SuggestConfirm);
		Button(c.SuggestPanel.transform, "Cancel", c.SuggestCancel);
		c.SuggestPanel.SetActive(false);

		// The hardware key handler runs in Menu mode. Its levelPopup field copies c.LevelPopup, so
		// this block has to follow the LevelPopup call that sets it.
		sc_DeviceHardwareControls keys = uiGo.AddComponent<sc_DeviceHardwareControls>();
		keys.scene = sc_DeviceHardwareControls.Scene.Menu;
		keys.settingsPanel = settings;
		keys.homeUI = uiGo.GetComponent<HomeUiManager>();
		keys.uiController = c;
		keys.levelPopup = c.LevelPopup;

		// The Animator graph: the popups' states, each showing its panel while in it (what its clip does).
		Graph(animator,
			("Settings", () => settings.OpenPauseMenu(), () => { c.BackButton.SetActive(false); settings.ClosePauseMenu(true); }),
			("CoinsPanelAnim", () => Show(c.BuyCoinsManager, true), () => Show(c.BuyCoinsManager, false)),
			("LivesPressed", () => Show(c.LifeManager, true), () => Show(c.LifeManager, false)),
			("LevelLockedPanel", () => c.LockedManager.gameObject.SetActive(true), null),
			("LevelLockedClosed", null, () => c.LockedManager.gameObject.SetActive(false)),
			("RatePressed", () => rate.gameObject.SetActive(true), () => rate.gameObject.SetActive(false)),
			("RequestsPressed", () => requestsPanel.gameObject.SetActive(true), () => requestsPanel.gameObject.SetActive(false)),
			("QuitConfirm", () => quit.gameObject.SetActive(true), () => quit.gameObject.SetActive(false)),
			("Prizes", null, () => { c.BackButton.SetActive(false); if (prizes.gameObject.activeSelf) prizesPopup.ClosePauseMenu(); }));

		// The map is woken before its camera, so PathManager and the level buttons are already
		// active when CameraScroll is woken.
		foreach (GameObject root in new[] { uiGo, map, camGo }) root.SetActive(true);
	}

	// The themes' scenery, each piece on the panel of the theme it draws: trees and a cloud on the hills, a campfire in
	// the desert, a helicopter in the sky, a lit hut and marmots in the mountains, city lights, pumpkins and a bat at
	// Halloween, an octopus in the sea, a turning starry sky at night.
	static void Scenery(Transform[] panels, AnimationCurve ease)
	{
		// TreeGroupManager on panel "0" gets three trees, Tree0 to Tree2, each easing out and back
		// on the shared curve.
		TreeGroupManager trees = panels[0].gameObject.AddComponent<TreeGroupManager>();
		trees.Trees = Enumerable.Range(0, 3).Select(i =>
		{
			TreeAnimation tree = Child(panels[0], "Tree" + i, typeof(Image)).gameObject.AddComponent<TreeAnimation>();
			tree.moveCurve = tree.moveCurveBack = ease;
			return tree;
		}).ToArray();
		BouncyTranslation cloud = Child(panels[0], "Cloud", typeof(Image)).gameObject.AddComponent<BouncyTranslation>();
		cloud.translationAmount = new Vector3(2.5f, 0f, 0f); // world units: 250 px under the map's 0.01 scale
		cloud.speed = new Vector3(0.5f, 0f, 0f);
		// The cloud moves along x only, at 0.5 on that axis, and loops.
		cloud.loop = BouncyTranslation.Loop.Loop;
		FireAnimation fire = Child(panels[1], "Fire").gameObject.AddComponent<FireAnimation>();
		fire.moveCurve = fire.moveCurveBack = ease;
		fire.Fire1 = Child(fire.transform, "Fire1", typeof(Image)).GetComponent<Image>();
		fire.Fire2 = Child(fire.transform, "Fire2", typeof(Image)).GetComponent<Image>();
		HelicopterAnimation helicopter = Child(panels[2], "Helicopter", typeof(Image)).gameObject.AddComponent<HelicopterAnimation>();
		helicopter.moveCurve = ease;
		// The helix child gets a RotateHelix component through the child's type list; nothing else
		// refers to it.
		Child(helicopter.transform, "Helix", typeof(Image), typeof(RotateHelix));
		BaitaController hut = Child(panels[3], "Hut", typeof(Image)).gameObject.AddComponent<BaitaController>();
		hut.Window = Child(hut.transform, "Window", typeof(Image)).GetComponent<Image>();
		hut.LightOn = Color.yellow;
		hut.LightOff = Color.black;
		// The marmots array and the lights array on the next line each hold a single image, "0".
		Child(panels[3], "Marmots").gameObject.AddComponent<MarmotsAnimator>().marmots = new[] { Child(panels[3], "Marmots/0", typeof(Image)).GetComponent<Image>() };
		Child(panels[4], "Lights").gameObject.AddComponent<LightsController>().Lights = new[] { Child(panels[4], "Lights/0", typeof(Image)).GetComponent<Image>() };
		// PumpkinManager on panel "5" gets two pumpkins, each with its own Light image switched
		// between yellow and black.
		PumpkinManager pumpkins = panels[5].gameObject.AddComponent<PumpkinManager>();
		pumpkins.Pumpkins = Enumerable.Range(0, 2).Select(i =>
		{
			PumpkinAnimator pumpkin = Child(panels[5], "Pumpkin" + i, typeof(Image)).gameObject.AddComponent<PumpkinAnimator>();
			pumpkin.moveCurve = pumpkin.moveCurveBack = ease;
			pumpkin.LightOn = Color.yellow;
			pumpkin.LightOff = Color.black;
			pumpkin.PumpkinLight = Child(pumpkin.transform, "Light", typeof(Image)).GetComponent<Image>();
			return pumpkin;
		}).ToArray();
		BatAnimation bat = Child(panels[5], "Bat").gameObject.AddComponent<BatAnimation>();
		bat.moveCurve = ease;
		bat.BatOpen = Child(bat.transform, "Open", typeof(Image)).gameObject;
		bat.BatClosed = Child(bat.transform, "Closed", typeof(Image)).gameObject;
		OctopusAnimation octopus = Child(panels[6], "Octopus", typeof(Image)).gameObject.AddComponent<OctopusAnimation>();
		// The octopus gets two tentacles, Tentacle0 and Tentacle1.
		octopus.Tentacles = Enumerable.Range(0, 2).Select(i => Child(octopus.transform, "Tentacle" + i, typeof(Image)).gameObject.AddComponent<TentacleAnimation>()).ToArray();
		Child(panels[8], "Stars", typeof(Image), typeof(BGRotator));
	}

	/// <summary>
	/// LevelPopupUI gets only startButton and overlay here. The other labels and plain objects are
	/// created at the child paths that the scripts look up.
	/// </summary>
	static void LevelPopup(Transform ui, UiController c, UnityAction close)
	{
		Transform pop = Child(ui, "LevelPopup");
		LevelPopupUI lp = pop.gameObject.AddComponent<LevelPopupUI>();
		Label(pop, "Top/Level", "");
		for (int s = 1; s <= 3; s++) Label(pop, "Center/Stars/Star" + s + "/Unlocked", "*");
		Transform linear = Child(pop, "Center/Back/Linear", typeof(VerticalLayoutGroup));
		Label(linear, "Score/Value", "");
		Label(linear, "Best/Value", "");
		// Entry 0 is empty, so "Type/0/Title" gets an empty label. Types 1 to 3 get their titles
		// by index.
		string[] types = { "", "DISTRUGGI LE GELATINE", "TROVA LA FRASE", "PORTA IL GETTONE ALLA PORTA" };
		for (int t = 0; t < 4; t++) Label(linear, "Type/" + t + "/Title", types[t]);
		Transform bottom = Child(pop, "Bottom");
		Child(bottom, "Home Button/Shadow", typeof(Image));
		Button(bottom, "Facebook Button", lp.FacebookButton);
		Child(bottom, "Back");
		LeaderboardScrollView board = Child(bottom, "Leaderboard/ScrollRect").gameObject.AddComponent<LeaderboardScrollView>();
		board.content = Child(board.transform, "Content");
		SocialParts.LeaderboardRows(board.content);
		Child(pop, "Bonus");
		lp.startButton = Button(pop, "Play", lp.PlayLevel).GetComponent<Button>();
		Button(pop, "Close", close);
		// The overlay is a child of the UI root, not of the popup, and it starts hidden.
		lp.overlay = Inactive(Child(ui, "LevelPopupOverlay", typeof(Image))).GetComponent<Image>();
		c.LevelPopup = lp;
		c.LevelPopupUI = pop.gameObject;
	}

	// The locked theme's panel: the three friend slots, the unlock timer and the coins price; the wheel and its prizes.
	static void LevelLocked(Transform ui, UiController c, PathManager path, Animator animator)
	{
		Transform locked = Child(ui, "LevelLocked");
		// One LevelLockedManager fills four fields: the UiController's LockedManager and three
		// PathManager fields.
		LevelLockedManager lm = c.LockedManager = path.levelLockPanel = path.lockedManager = locked.gameObject.AddComponent<LevelLockedManager>();
		// Popup adds a PopupManager to the same object, so the LevelLocked object carries both
		// components.
		c.LevelLockedManager = Popup(locked);
		lm.mainUIAnimator = animator;
		Transform lockPanel = Child(locked, "LockPanel", typeof(CanvasGroup));
		lm.LockPanel = lockPanel.gameObject;
		lm.Title = Label(lockPanel, "Title", "LIVELLO BLOCCATO");
		Transform time = Child(lockPanel, "Time");
		lm.Timer = Label(time, "Background/TimerText", "");
		// Play starts hidden. Like Close, it sends BackPressed, which takes the graph to
		// LevelLockedClosed, whose exit action hides the whole locked panel.
		lm.PlayButton = Inactive(Button(lockPanel, "Play", () => c.GraphicsAnimator.SetTrigger("BackPressed")));
		lm.OrText = Label(lockPanel, "Or", "OPPURE").gameObject;
		Button(lockPanel, "Close", () => c.GraphicsAnimator.SetTrigger("BackPressed"));
		lm.InviteFB = Button(lockPanel, "InviteFB", c.AskLevelToFriend).gameObject;
		Transform friends = Child(lockPanel, "Friends");
		lm.InviteFB_list = friends.gameObject;
		// There are three friend slots, named "0" to "2", and each slot object is kept in
		// LevelRequests.
		c.LevelRequests = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			Transform slot = Child(friends, i.ToString());
			Label(slot, "Frame", "+");
			Label(slot, "Mask", "OK");
			// FriendPic's parent is the Mask object, so hiding it also hides the "OK" label made
			// on Mask above.
			Inactive(Child(slot, "Mask/FriendPic", typeof(RawImage)).parent);
			Inactive(Child(slot, "Toggle/ToggleOn", typeof(Image)));
			c.LevelRequests[i] = slot.gameObject;
		}
		Transform coins = Button(lockPanel, "Coins", c.UnlockLevelWithCoins);
		coins.gameObject.AddComponent<ButtonFx>();
		Child(coins, "Icon", typeof(Image));
		lm.PriceLabel = Label(coins, "InviteText", "");
		lm.Coins = coins.gameObject;

		Transform wheel = Child(locked, "Wheel", typeof(CanvasGroup));
		wheel.gameObject.SetActive(false);
		Child(wheel, "Blocker");
		Child(wheel, "Pointer", typeof(Image));
		RuotaAnimation r = Child(wheel, "Ruota", typeof(Image)).gameObject.AddComponent<RuotaAnimation>();
		Transform stop = Button(wheel, "Button", r.StopRuota);
		Label(stop, "Text", "STOP");
		r.button = stop.GetComponent<Button>();
		r.animator = Child(wheel, "Lights").gameObject.AddComponent<Animator>();
		// This array holds two sprites. Either entry is null if Resources has no sprite of that
		// name.
		r.wheelsSprites = new[] { Resources.Load<Sprite>("wheel_unlock"), Resources.Load<Sprite>("wheel_coins") };
		// The wheel gets its own curve instance, not the shared ease curve.
		r.moveCurve = r.accelerateCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		// The three lock indicators are the lock panel's Time, Friends and Coins objects.
		r.lockIndicator_time = time.gameObject;
		r.lockIndicator_friends = friends.gameObject;
		r.lockIndicator_buy = coins.gameObject;
		r.freeFriendIcon = c.wheelFreeFriendImage;
		r.buyBounusBorder = Resources.Load<Sprite>("buy_bonus_border");
		r.particleFX = Child(locked, "WheelFx", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		lm.WheelPanel = wheel.gameObject;

		// The sixteen prizes: 0-7 on the unlock wheel, 8-15 on the daily coins wheel (as ConsumeWheelPrice reads them).
		Transform prize = Child(locked, "Prize", typeof(CanvasGroup));
		prize.gameObject.SetActive(false);
		Transform prizes = Child(prize, "Prizes");
		string[] texts = { "UN AMICO GRATIS", "SCONTO: 30 MONETE", "SBLOCCO IN 3 ORE", "TEMA SBLOCCATO!", "SCONTO: 50 MONETE",
			"SBLOCCO IN 24 ORE", "DUE AMICI GRATIS", "SBLOCCO IN 30 MINUTI", "NIENTE", "1 MONETA", "NIENTE", "5 MONETE", "NIENTE",
			"10 MONETE", "NIENTE", "20 MONETE" };
		// Prize i's Text takes texts[i], so the order of the array is the order of the prizes.
		for (int i = 0; i < 16; i++)
		{
			Transform one = Child(prizes, i.ToString());
			Label(one, "Text", texts[i]);
			Transform content = Child(one, "Content");
			// Only prizes 1, 2, 4, 5 and 7 get a Line image, with a sizeDelta of 0 by 4.
			if (i == 1 || i == 2 || i == 4 || i == 5 || i == 7) ((RectTransform)Child(content, "Line", typeof(Image))).sizeDelta = new Vector2(0f, 4f);
		}
		// OK passes ConsumeWheelPrice the inner "Prizes" container, not the outer "Prize" panel.
		Label(Button(prize, "Button", () => lm.ConsumeWheelPrice(prizes.gameObject)), "Text", "OK");
		lm.WheelPrizesPanel = prize.gameObject;
	}

	// What a state's animation clip does in the scene: shows its panel on entering, hides it on leaving.
	class Clip : StateMachineBehaviour
	{
		/// <summary>
		/// Either action may be null.
		/// </summary>
		public Action enter, exit;
		/// <summary>
		/// The null checks mean a state listed without an action does nothing on that side.
		/// </summary>
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { if (enter != null) enter(); }
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { if (exit != null) exit(); }
	}

	static void Graph(Animator animator, params (string state, Action enter, Action exit)[] clips)
	{
		var g = new AnimatorGraph();
		foreach (string s in new[] { "Idle", "Settings", "CoinsPanelAnim", "LivesPressed", "LevelPopup", "LevelPopupClosed", "LevelLockedPanel",
			"LevelLockedClosed", "RatePressed", "RequestsPressed", "QuitConfirm", "Prizes" })
		{
			// A state missing from clips gets the default tuple, with null enter and exit. That
			// applies to Idle, LevelPopup and LevelPopupClosed.
			var clip = clips.FirstOrDefault(x => x.state == s);
			// Every state is added with 0.5 and the same three behaviours: a ParticleManager, a
			// PopupSound and its Clip.
			g.AddState(s, 0.5f, new ParticleManager(), new PopupSound(), new Clip { enter = clip.enter, exit = clip.exit });
		}
		foreach ((string from, string to, string trigger) in new[]
		{
			("Idle", "Settings", "SettingsPressed"), ("Idle", "CoinsPanelAnim", "CoinsPressed"), ("Idle", "LivesPressed", "LivesPressed"),
			("Idle", "LevelPopup", "LevelPopup"), ("Idle", "LevelLockedPanel", "LevelLocked"), ("Idle", "RatePressed", "RatePressed"),
			("Idle", "RequestsPressed", "RequestsPressed"), ("Idle", "QuitConfirm", "QuitConfirm"), ("Idle", "Prizes", "PrizesPressed"),
			("Settings", "Idle", "BackPressed"), ("Settings", "Idle", "SettingsPressed"), ("Settings", "QuitConfirm", "QuitConfirm"),
			("Settings", "RatePressed", "RatePressed"), ("CoinsPanelAnim", "Idle", "BackPressed"), ("LivesPressed", "Idle", "BackPressed"),
			("LivesPressed", "CoinsPanelAnim", "CoinsPressed"), ("LevelPopup", "LevelPopupClosed", "BackPressed"),
			("LevelLockedPanel", "LevelLockedClosed", "BackPressed"), ("LevelLockedPanel", "LevelLockedClosed", "LevelLocked"),
			("RatePressed", "Idle", "BackPressed"), ("RequestsPressed", "Idle", "BackPressed"), ("QuitConfirm", "Idle", "BackPressed"),
			("Prizes", "Idle", "BackPressed"),
		})
			g.AddTransition(from, to).OnTrigger(trigger);
		// The two closed states leave for Idle by AtExit, with no trigger. The LevelLocked trigger
		// both opens the locked panel from Idle and closes it again from LevelLockedPanel.
		g.AddTransition("LevelPopupClosed", "Idle").AtExit();
		g.AddTransition("LevelLockedClosed", "Idle").AtExit();
		// The controller is assigned only after every state and transition has been added.
		animator.runtimeAnimatorController = g;
	}

	// The map as text: each level as its button shows it (on with its lit stars, now, off), then the level the
	// pointer stands at and the themed panels in view.
	public static IEnumerable<string> MapView()
	{
		// FindObjectOfType finds only active objects. The check below also requires the
		// PathManager's object to be active in the hierarchy and its levels to be present and
		// non-null, or nothing is yielded.
		PathManager path = UnityEngine.Object.FindObjectOfType<PathManager>();
		if (path == null || path.levels == null || path.levels.Any(l => l == null) || !path.gameObject.activeInHierarchy) yield break;
		var parts = new List<string>();
		// Levels whose sprite is neither LevelNow nor LevelOff count as "on", with one "*" per
		// star that is active and shows StarOn. A level with two lit stars reads "on**".
		Func<LevelManager, string> state = l => l.Body.sprite == Manager.Instance.LevelNow ? "now" : l.Body.sprite == Manager.Instance.LevelOff ? "off" :
			"on" + new string('*', new[] { l.Star1, l.Star2, l.Star3 }.Count(s => s.gameObject.activeSelf && s.sprite == Manager.Instance.StarOn));
		// Runs of neighbouring levels with the same state are merged. For example, states on***,
		// on***, now, off, off read "1-2 on***, 3 now, 4-5 off".
		for (int i = 0; i < path.levels.Length; i++)
		{
			int j = i;
			while (j + 1 < path.levels.Length && state(path.levels[j + 1]) == state(path.levels[i])) j++;
			parts.Add((j > i ? (i + 1) + "-" + (j + 1) : (i + 1).ToString()) + " " + state(path.levels[i]));
			i = j;
		}
		yield return "map: " + string.Join(", ", parts);
		Vector3 at = path.Puntatore.m_transform.localPosition - path.Offset;
		// Each level's position is its local position plus its panel's, which is the content space
		// the pointer's position is in after subtracting Offset. OrderBy keeps ties in index order
		// and First needs at least one level.
		int near = Enumerable.Range(0, path.levels.Length).OrderBy(i => (path.levels[i].m_transform.localPosition + path.levels[i].transform.parent.localPosition - at).sqrMagnitude).First();
		// The themes in view are the panels whose activeSelf is true, listed by their names "0" to
		// "8".
		yield return "pointer at level " + (near + 1) + ", in view: themes " + string.Join(" ", path.LevelsPanel.Where(g => g.activeSelf).Select(g => g.name));
	}

	/// <summary>
	/// A null panel is skipped.
	/// </summary>
	static void Show(Component panel, bool on) { if (panel != null) panel.gameObject.SetActive(on); }

	// A PopupManager's popup: it hides itself at its Start and slides in from OpenPauseMenu.
	static PopupManager Popup(Transform t)
	{
		PopupManager m = t.gameObject.AddComponent<PopupManager>();
		// Each popup gets a fresh ease curve for both opening and delay, over 0.5 s.
		m.openingCurve = m.delayCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		m.animationDuration = 0.5f;
		// disabledIfOpen is an empty array, not null.
		m.disabledIfOpen = new Button[0];
		return m;
	}

	/// <summary>
	/// Returning the GameObject lets the hidden object be assigned straight into GameObject fields.
	/// </summary>
	static GameObject Inactive(Transform t)
	{
		t.gameObject.SetActive(false);
		return t.gameObject;
	}
}
