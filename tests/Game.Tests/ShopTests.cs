using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The coins shop, billing and ads, driven as the player does: on the map (levels 1-18 played) and in a level.
public class ShopTests
{
	static void Click(string path) { Assert.True(EventSystem.Click(Player.FindActive(path)), "click " + path); Engine.RunSeconds(1f); }

	// A later run on the map; saved is what the run finds saved.
	static void Map(Action saved = null)
	{
		string dir = TestGame.Fresh();
		if (saved != null) saved();
		PlayerPrefs.Save();
		TestGame.Start(dir);
		for (int i = 0; i < 18; i++) SocialManager.SetScore(i, 1);
		SocialManager.SetScore(18, 0);
		Engine.LoadSceneNow("Home");
		Engine.RunSeconds(2f);
	}

	static Transform Pack(BuyCoinsPopupManager shop, int i, string child) { return shop.transform.Find("Packs/" + i + "/" + child); }
	static string Coins(BuyCoinsPopupManager shop, int i) { return Pack(shop, i, "CoinsCounter").GetComponent<Text>().text; }

	static Action Offer(double hoursAgo)
	{
		return () =>
		{
			PlayerPrefs.SetString("IAP_specialOffer_ID", "special_2");
			PlayerPrefs.SetString("IAP_specialOffer_Amount", "400");
			PlayerPrefs.SetString("IAP_specialOffer_Date", DateTime.Now.AddHours(-hoursAgo).ToString());
		};
	}

	// Shop prices: the map's coins button opens the shop with each pack's price from the store; a saved special offer
	// takes its pack's place (its price, its amount, the regular price struck through) until 24 hours have passed.
	[Fact]
	public void ShopPrices_FromTheStore_SpecialOfferUntilItExpires()
	{
		Map();
		Click("Header/Coins");
		BuyCoinsPopupManager shop = UiController.Instance.BuyCoinsManager;
		Assert.True(shop.gameObject.activeInHierarchy);
		Assert.Equal(new[] { "0,99 €", "4,99 €", "9,99 €", "14,99 €" }, Array.ConvertAll(shop.prices[..4], t => t.text));
		Assert.Equal(new[] { "50", "300", "750", "1250" }, new[] { Coins(shop, 0), Coins(shop, 1), Coins(shop, 2), Coins(shop, 3) });

		Map(Offer(23));
		Click("Header/Coins");
		shop = UiController.Instance.BuyCoinsManager;
		Assert.Equal(("3,99 €", "400", true), (shop.prices[1].text, Coins(shop, 1), Pack(shop, 1, "DiscountMarker").gameObject.activeSelf));
		Assert.Equal("4,99 €", Pack(shop, 1, "Price/StrokedPrice").GetComponent<Text>().text);
		Array.Reverse(GoogleIAB.Products); // a store that lists its products in another order
		try { Map(Offer(23)); Click("Header/Coins"); }
		finally { Array.Reverse(GoogleIAB.Products); }
		Assert.Equal("4,99 €", Pack(UiController.Instance.BuyCoinsManager, 1, "Price/StrokedPrice").GetComponent<Text>().text);

		Map(Offer(25));
		Click("Header/Coins");
		shop = UiController.Instance.BuyCoinsManager;
		Assert.Equal(("4,99 €", "300", false), (shop.prices[1].text, Coins(shop, 1), Pack(shop, 1, "DiscountMarker").gameObject.activeSelf));
	}

	// Buy coins: out of moves with too few coins for 5 more, the shop opens in the level; a pack asks the store, which
	// answers unpaid: no coins, the buttons come back. Set paid by the test, the pack's coins come after the consume.
	[Fact]
	public void BuyCoins_UnpaidAddsNothing_PaidAddsThePackAfterTheConsume()
	{
		sc_Grid grid = TestGame.Level(1, played: true);
		Manager.Instance.Coins = 5;
		MatchManager.Instance.levelRules.timers_allowedMoves = 1;
		Assert.True(Player.Drag(GameTests.FindPath(grid, true, 4)));
		Engine.RunSeconds(5f);
		Click("Game Over/Back/Buy Moves Button");
		BuyCoinsPopupManager shop = GameUI.Instance.buyCoinsPopup;
		Assert.True(shop.gameObject.activeInHierarchy);
		Assert.Equal("9,99 €", shop.prices[2].text);

		Button pack = Pack(shop, 2, "Price").GetComponent<Button>();
		Assert.True(EventSystem.Click(pack.gameObject));
		Assert.False(pack.interactable);
		Engine.RunFrames(3);
		Assert.Equal((5, true), (Manager.Instance.Coins, pack.interactable));

		GoogleIAB.TestPaid = true;
		try
		{
			Assert.True(EventSystem.Click(pack.gameObject));
			Engine.RunFrames(1);
			Assert.Equal(5, Manager.Instance.Coins);
			Engine.RunFrames(2);
			Assert.Equal((755, "755", true), (Manager.Instance.Coins, shop.playerCoins.text, pack.interactable));
		}
		finally { GoogleIAB.TestPaid = false; }
	}

	// Ads: a level started from the map shows the banner and loads an interstitial; leaving the level hides the banner;
	// back on the map the interstitial shows.
	[Fact]
	public void Ads_BannerInLevels_InterstitialBackOnTheMap()
	{
		Map();
		int shown = AdNetwork.InterstitialsShown;
		Click("1/Level4");
		Click("LevelPopup/Play");
		Assert.Equal(("Game", true, true), (Engine.LoadedScene, AdNetwork.BannerShown, AdNetwork.InterstitialLoaded));
		Assert.Equal(shown, AdNetwork.InterstitialsShown);

		Click("Home/Home Button");
		Click("Settings/Quit");
		Click("QuitConfirm/Yes");
		Engine.RunSeconds(2f);
		Assert.Equal(("Home", false, shown + 1), (Engine.LoadedScene, AdNetwork.BannerShown, AdNetwork.InterstitialsShown));
	}
}
