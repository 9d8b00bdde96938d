using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
	// The Game scene's coins panel, opened as MovesOverUI and BuyPopupUI open it, after the store has answered.
	static BuyCoinsPopupManager OpenShop(Action saved = null)
	{
		TestGame.Level(1, true, saved);
		GameUI.Instance.buyCoinsPopup.OpenPauseMenu();
		Engine.RunSeconds(1f);
		return GameUI.Instance.buyCoinsPopup;
	}

	static Transform Pack(BuyCoinsPopupManager shop, int i, string child) { return shop.transform.Find("Packs/" + i + "/" + child); }

	static Action Offer(double hoursAgo)
	{
		return () =>
		{
			PlayerPrefs.SetString("IAP_specialOffer_ID", "special_2");
			PlayerPrefs.SetString("IAP_specialOffer_Amount", "400");
			PlayerPrefs.SetString("IAP_specialOffer_Date", DateTime.Now.AddHours(-hoursAgo).ToString());
		};
	}

	[Fact]
	public void ShopPrices_FromTheStore_SpecialOfferUntilItExpires()
	{
		BuyCoinsPopupManager shop = OpenShop();
		Assert.Equal(new[] { "0,99 €", "4,99 €", "9,99 €", "14,99 €" }, Array.ConvertAll(shop.prices[..4], t => t.text));
		Assert.Equal("300", Pack(shop, 1, "CoinsCounter").GetComponent<Text>().text);

		shop = OpenShop(Offer(23));
		Assert.Equal("3,99 €", shop.prices[1].text);
		Assert.Equal("400", Pack(shop, 1, "CoinsCounter").GetComponent<Text>().text);
		Assert.True(Pack(shop, 1, "DiscountMarker").gameObject.activeSelf);
		Assert.Equal("4,99 €", Pack(shop, 1, "Price/StrokedPrice").GetComponent<Text>().text);

		shop = OpenShop(Offer(25));
		Assert.Equal("4,99 €", shop.prices[1].text);
		Assert.Equal("300", Pack(shop, 1, "CoinsCounter").GetComponent<Text>().text);
		Assert.False(Pack(shop, 1, "DiscountMarker").gameObject.activeSelf);
	}

	[Fact]
	public void BuyCoins_UnpaidAddsNothing_PaidAddsThePackAfterTheConsume()
	{
		BuyCoinsPopupManager shop = OpenShop();
		int coins = Manager.Instance.Coins;
		Assert.True(EventSystem.Click(Pack(shop, 2, "Price").gameObject));
		Assert.False(Pack(shop, 2, "Price").GetComponent<Button>().interactable);
		Engine.RunFrames(3);
		Assert.Equal(coins, Manager.Instance.Coins);
		Assert.True(Pack(shop, 2, "Price").GetComponent<Button>().interactable);

		GoogleIAB.TestPaid = true;
		try
		{
			Assert.True(EventSystem.Click(Pack(shop, 2, "Price").gameObject));
			Engine.RunFrames(1);
			Assert.Equal(coins, Manager.Instance.Coins);
			Engine.RunFrames(2);
			Assert.Equal(coins + 750, Manager.Instance.Coins);
			Assert.Equal((coins + 750).ToString(), shop.playerCoins.text);
			Assert.True(Pack(shop, 2, "Price").GetComponent<Button>().interactable);
		}
		finally { GoogleIAB.TestPaid = false; }
	}

	[Fact]
	public void RewardedVideo_NoneToShow_NoCoins()
	{
		BuyCoinsPopupManager shop = OpenShop();
		int coins = Manager.Instance.Coins, asked = AdNetwork.RewardedVideosAsked;
		Assert.True(EventSystem.Click(shop.transform.Find("Video").gameObject));
		Engine.RunSeconds(1f);
		Assert.Equal(asked + 1, AdNetwork.RewardedVideosAsked);
		Assert.Equal(coins, Manager.Instance.Coins);
	}
}
