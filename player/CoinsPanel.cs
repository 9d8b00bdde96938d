// The shop panels of the Home and Game scenes, built in code: the coins panel (pack prices and buttons, the special
// offer's marks, the video and wheel entries) and the lives panel, each a BuyCoinsPopupManager, with the child paths
// that BuyCoinsPopupManager and ParticleManager look up. Called with one line from a scene builder, after the scene's
// scripts are made: the panels are linked into the scripts that hold them (GameUI, UiController, BuyPopupUI,
// sc_DeviceHardwareControls, LevelObjectivesUI).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static GameScene;

public static class CoinsPanel
{
	public static void Build(Transform parent)
	{
		bool home = Application.loadedLevelName != "Game"; // Home, or Home loaded under the Splash
		GameObject background = Child(parent, "PopupBackground", typeof(Image)).gameObject;
		background.SetActive(false);
		// The video entry's handler: PopupManager.WatchVideo, on a popup that stays closed.
		GameObject video = Child(parent, "VideoPopup").gameObject;
		video.SetActive(false);
		PopupManager videoPopup = video.AddComponent<PopupManager>();

		BuyCoinsPopupManager coins = Panel(parent, "CoinsPanel", background);
		Transform c = coins.transform;
		coins.prices = new Text[5];
		for (int i = 0; i < 4; i++)
		{
			int pack = i;
			Transform p = Button(c, "Packs/" + i, () => coins.BuyIAPCoins(pack));
			Child(p, "CoinsCounter", typeof(Text));
			Child(p, "DiscountMarker", typeof(Image)).gameObject.SetActive(false);
			Transform price = Button(p, "Price", () => coins.BuyIAPCoins(pack));
			coins.prices[i] = Label(price, "Text", "-");
			Child(price, "StrokedPrice", typeof(Text)).gameObject.SetActive(false);
			if (i == 1) Child(price, "Popular", typeof(Image));
			if (i == 3) Child(price, "Deal", typeof(Image));
		}
		Label(Button(c, "Video", videoPopup.WatchVideo), "Text", "Guarda un video");
		coins.prices[4] = Label(Button(c, "Wheel", () => { if (home) coins.WatchVideo(); }), "Text", "-");

		BuyCoinsPopupManager lives = Panel(parent, "LivesPanel", background);
		Transform l = lives.transform;
		Label(l, "Top/Container_left/Box/Text", "");
		Label(l, "Top/Container_left/Box/Icon/LifesCounter", "");
		lives.prices = new Text[3];
		for (int i = 0; i < 3; i++)
		{
			int pack = i;
			Label(l, "Lifes/" + i + "/Count", "+" + IAPManager.GetLifesFromIndex(i));
			Transform price = Button(l, "Lifes/" + i + "/Price", () => { if (home) UiController.Instance.BuyLifes(pack); else lives.BuyLifes(pack); });
			lives.prices[i] = Label(price, "Text", IAPManager.GetLifesPricesFromIndex(i).ToString());
		}
		Label(Button(l, "AskFriend", () => { if (home) UiController.Instance.AskFriend(); else lives.AskFriend(); }), "Text", "Chiedi a un amico");

		foreach (GameObject go in Engine.AllObjects().ToList())
		{
			foreach (GameUI g in go.GetComponents<GameUI>()) g.buyCoinsPopup = coins;
			foreach (BuyPopupUI b in go.GetComponents<BuyPopupUI>()) b.coinsPanel = coins;
			foreach (LevelObjectivesUI o in go.GetComponents<LevelObjectivesUI>()) o.lifesBuyPanel = lives;
			foreach (sc_DeviceHardwareControls d in go.GetComponents<sc_DeviceHardwareControls>()) { d.coinsPanel = coins; d.lifesPanel = lives; }
			foreach (UiController u in go.GetComponents<UiController>())
			{
				u.BuyCoinsManager = coins;
				u.LifeManager = lives;
				u.Prices = coins.prices.Take(4).ToArray();
			}
		}
		// In game each panel hides itself on Awake; on the map the Animator's states show them.
		if (home)
		{
			coins.gameObject.SetActive(false);
			lives.gameObject.SetActive(false);
		}
	}

	// A panel waiting above the screen, with the player's coins at the top and a close button: in game it slides
	// back up; on the map the Animator takes it back.
	static BuyCoinsPopupManager Panel(Transform parent, string name, GameObject background)
	{
		Transform t = Child(parent, name, typeof(Image));
		((RectTransform)t).anchoredPosition = new Vector2(0f, 1400f);
		BuyCoinsPopupManager m = t.gameObject.AddComponent<BuyCoinsPopupManager>();
		m.Background = background;
		m.openingCurve = m.delayCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		m.animationDuration = 0.5f;
		m.disabledIfOpen = new Button[0];
		m.playerCoins = Label(t, "Top/Coins/Text", "");
		Button(t, "Close", () => { if (UiController.Instance != null) UiController.Instance.GraphicsAnimator.SetTrigger("BackPressed"); else m.ClosePauseMenu(); });
		return m;
	}
}
