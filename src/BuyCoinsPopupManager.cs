/*
 * Drives the coins and lives popup. Awake hides it outside the Home and Splash scenes, and Update
 * refreshes the coin, life and refill labels and counts down the daily wheel. SetPrices fills the
 * coin packs from IAPManager and unlocks the last slot, the daily wheel, from a saved timestamp;
 * EnableLifeButtons instead enables buttons by current lives. The open and close coroutines slide
 * the panel and its staggered children and fade the shared background. They remember which buttons
 * were disabled and whether the overlay was already on, so closing restores both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Cloud.Analytics;
using System.Collections.Generic;
using System.Collections;
using SimpleJSON;
using System;

public class BuyCoinsPopupManager : MonoBehaviour
{
	#region Serialized fields

	public float animationDuration = 1;
	public AnimationCurve openingCurve;
	public AnimationCurve delayCurve;
	/// <summary>
	/// ex facebook login
	/// </summary>
	public Button[] disabledIfOpen;
	/// <summary>
	/// Extra panels that move 220 units with a stagger while the popup opens and closes.
	/// </summary>
	public RectTransform[] delayedAnimations = new RectTransform[0];
	public GameObject Background;
	/// <summary>
	/// One label per pack; the last one belongs to the daily wheel and is excluded from the pack
	/// loops.
	/// </summary>
	public Text[] prices;
	Image bgImage;

	/// <summary>
	/// Hours between daily wheel uses, measured from the time saved under "dailyWheel".
	/// </summary>
	const int DAILY_WHEEL_INTERVAL_HOURS = 6;
	const string INVITE_ACHIEVEMENT_ID = "YOUR_INVITE_ACHIEVEMENT_ID";

	#endregion

	/// <summary>
	/// Buttons this popup disabled on open; buttons that were already disabled are left out, so
	/// closing keeps them off.
	/// </summary>
	List<Button> toReenable = new List<Button>();
	RectTransform r;
	/// <summary>
	/// Anchored position captured at each opening and used as the target when closing.
	/// </summary>
	Vector2 closedPos = Vector2.zero;

	#region Methods

	void Awake()
	{
		r = GetComponent<RectTransform>();
		bgImage = Background.GetComponent<Image>();
		// In Home and Splash the popup stays active and skips the label lookup.
		if(Application.loadedLevelName == "Home" || Application.loadedLevelName == "Splash") return;
		gameObject.SetActive(false);

		// Missing paths leave the fields null, and Update then skips them.
		if (transform.Find("Top/Container_left/Box/Text"))
			playerLives_timeout = transform.Find("Top/Container_left/Box/Text").GetComponent<Text>();
		if (transform.Find("Top/Container_left/Box/Icon/LifesCounter"))
			playerLives = transform.Find("Top/Container_left/Box/Icon/LifesCounter").GetComponent<Text>();
	}

	Text playerLives;
	Text playerLives_timeout;
	public Text playerCoins;
	System.TimeSpan dailyWheelElapsedTime;
	System.TimeSpan dailyWheelRemainingTime;
	/// <summary>
	/// True when the background was already fully dimmed on open, so closing leaves it untouched.
	/// </summary>
	bool overlayWasAlreadyOn;

	void Update ()
	{
		if (playerCoins!=null && Manager.Instance!=null)
			playerCoins.text = Mathf.Min(9999, Manager.Instance.Coins).ToString();
		if (playerLives!=null && Manager.Instance!=null)
			playerLives.text = Manager.Instance.Lifes.ToString();
		if (playerLives_timeout!=null && Manager.Instance!=null)
		{
			// Below the maximum, shows Manager.Instance.Seconds as zero-padded mm:ss (75 becomes
			// "01:15"); at full lives it shows "PIENO".
			if (Manager.Instance.Lifes < Manager.MAX_LIFES)
				playerLives_timeout.text = string.Format("{0}{1}:{2}{3}",
				                                         Manager.Instance.Seconds/60 < 10 ? "0" : string.Empty, Manager.Instance.Seconds/60,
				                                         Manager.Instance.Seconds%60 < 10 ? "0" : string.Empty, Manager.Instance.Seconds%60);
			else
			{
				playerLives_timeout.text = "PIENO";
			}

		}
		if (UiController.Instance != null)
		{

			// Counts down only while the coins panel state is current, subtracting each frame's
			// time in whole milliseconds.
			if (dailyWheelRemainingTime.TotalSeconds>0 && UiController.Instance.GraphicsAnimator.IsCurrentState("CoinsPanelAnim"))
			{
				dailyWheelRemainingTime = dailyWheelRemainingTime.Subtract(new System.TimeSpan(0,0,0,0, (int)(Time.deltaTime*1000)));
				prices[prices.Length-1].text = "Riprova tra " + string.Format("{0}:{1}:{2}{3}",
				                                                     dailyWheelRemainingTime.Hours,
				                                                     dailyWheelRemainingTime.Minutes,
				                                                     dailyWheelRemainingTime.Seconds < 10 ? "0" : string.Empty, dailyWheelRemainingTime.Seconds);
				// At zero, SetPrices runs again to unlock the wheel.
				if (dailyWheelRemainingTime.TotalSeconds <= 0)
					SetPrices();
			}
		}
	}

	public void SetPrices()
	{
		bool isDeal;
		// Coin amounts and discount markers are set for every pack, whether or not the store is
		// ready.
		for (int i = 0; i < prices.Length-1; i++)
		{
			prices[i].transform.parent.parent.Find("CoinsCounter").GetComponent<Text>().text = IAPManager.GetCoinsFromIndex(i, out isDeal).ToString();
			prices[i].transform.parent.parent.Find("DiscountMarker").gameObject.SetActive(isDeal);
		}

		// Store prices are used only when IAP is supported and ready, Manager exists and items are
		// listed; otherwise every pack shows "No connessione" and is disabled.
		if (IAPManager.IsSupported && IAPManager.IsReady && Manager.Instance!=null && IAPManager.AvailableItems.Count>0)
		{
			for (int i = 0; i < IAPManager.AvailableItems.Count; i++) 
			{
				// An item's inGameSortOrder picks the label it fills, and items whose order falls
				// outside the array are skipped.
				if (IAPManager.AvailableItems[i].active && IAPManager.AvailableItems[i].inGameSortOrder>=0 && IAPManager.AvailableItems[i].inGameSortOrder<prices.Length)
				{
					IAPManager.GetCoinsFromIndex(IAPManager.AvailableItems[i].inGameSortOrder, out isDeal);
					// Symbols and codes are stripped, the item currency is appended, and codes
					// become symbols, so "€0.99" with "EUR" ends as "0.99 €".
					prices[IAPManager.AvailableItems[i].inGameSortOrder].text = IAPManager.AvailableItems[i].price.Replace("$","").Replace("€","").Replace("EUR","").Replace("USD", "") + " " + IAPManager.AvailableItems[i].currency;
					prices[IAPManager.AvailableItems[i].inGameSortOrder].text = prices[IAPManager.AvailableItems[i].inGameSortOrder].text.Replace("EUR", "€").Replace("USD", "$");
					prices[IAPManager.AvailableItems[i].inGameSortOrder].transform.parent.localScale = isDeal ? Vector3.one * 1.05f : Vector3.one;

					bool deal = false;
					// A deal shows the price of the item matching the saved special offer ID as
					// struck through; if several items match, the last one wins.
					if (isDeal)
					{
						string price = "";
						for (int k = 0; k < IAPManager.AvailableItems.Count; k++)
							if (IAPManager.SpecialOfferEquivalent(IAPManager.AvailableItems[k].sku, BetterPrefs.GetString("IAP_specialOffer_ID", "")))
						{
							price = IAPManager.AvailableItems[k].price.Replace("$", "").Replace("€", "").Replace("EUR", "").Replace("USD", "") + " " + IAPManager.AvailableItems[k].currency;
							price = price.Replace("EUR", "€").Replace("USD", "$");
						}

						prices[IAPManager.AvailableItems[i].inGameSortOrder].transform.parent.Find("StrokedPrice").GetComponent<Text>().text = price;
						string pricePlain = IAPManager.AvailableItems[i].price.Replace("$", "").Replace("€", "").Replace("EUR", "").Replace("USD", "").Replace(".", "");
						string pricePlain2 = IAPManager.AvailableItems[IAPManager.AvailableItems[i].inGameSortOrder].price.Replace("$", "").Replace("€", "").Replace("EUR", "").Replace("USD", "").Replace(".", "");

						try
						{
							// The struck price shows only when the deal price parses lower, or
							// when either value fails to parse.
							if (Convert.ToDouble(prices[IAPManager.AvailableItems[i].inGameSortOrder].text.Split(' ')[0]) < Convert.ToDouble(price.Split(' ')[0]))
								deal = true;
						}
						catch
						{
							deal = true;
						}
					}
					prices[IAPManager.AvailableItems[i].inGameSortOrder].transform.parent.Find("StrokedPrice").gameObject.SetActive(isDeal && deal);
					
					// The Popular and Deal tags are shown only on packs that are not deals.
					if (prices[IAPManager.AvailableItems[i].inGameSortOrder].transform.parent.Find("Popular")!=null)
						prices[IAPManager.AvailableItems[i].inGameSortOrder].transform.parent.Find("Popular").gameObject.SetActive(!isDeal);
					if (prices[IAPManager.AvailableItems[i].inGameSortOrder].transform.parent.Find("Deal")!=null)
						prices[IAPManager.AvailableItems[i].inGameSortOrder].transform.parent.Find("Deal").gameObject.SetActive(!isDeal);


				}
			}
		}
		else
		{
			for (int i = 0; i < prices.Length-1; i++) 
			{
				prices[i].text = "No connessione";
				prices[i].transform.parent.GetComponent<Button>().interactable = false;
				if (prices[i].transform.parent.Find("Popular")!=null)
					prices[i].transform.parent.Find("Popular").gameObject.SetActive(false);
				if (prices[i].transform.parent.Find("Deal")!=null)
					prices[i].transform.parent.Find("Deal").gameObject.SetActive(false);
			}
		}
		prices[prices.Length-1].transform.parent.gameObject.GetComponent<Button>().interactable = false;
		// Utils.GetDate supplies a time and a safe flag. The wheel unlocks only when safe is true
		// and six hours have passed since the saved spin. A spin 4 hours ago leaves 2:00:00, and
		// no saved spin defaults to 1900, which unlocks it.
		Utils.GetDate((now, safe) =>
			{
			dailyWheelElapsedTime = now - BetterPrefs.GetDateTime("dailyWheel", new DateTime(1900,1,1));
			if ( dailyWheelElapsedTime.TotalHours >= DAILY_WHEEL_INTERVAL_HOURS && safe)
			{
				prices[prices.Length-1].transform.parent.GetComponent<Button>().interactable = true;
				prices[prices.Length-1].text = "Gioca!";
				dailyWheelRemainingTime = new System.TimeSpan(0,0,0);
			}
			else if (safe)
			{
				dailyWheelRemainingTime = new System.TimeSpan(DAILY_WHEEL_INTERVAL_HOURS, 0,0) - dailyWheelElapsedTime;
				prices[prices.Length-1].text = "Riprova tra " + dailyWheelRemainingTime.ToString();
			}
			else
				prices[prices.Length-1].text = "No connessione";
		}, this, true);
	}

	public void EnableLifeButtons()
	{
		for (int i = 0; i < prices.Length; i++) 
		{
			// Buttons 0, 1 and 2 are enabled below 5, 3 and 1 lives; any other index stays
			// enabled.
			bool en = true;
			switch(i)
			{
			case 0:
				en = Manager.Instance.Lifes < 5;
				break;
			case 1:
				en = Manager.Instance.Lifes < 3;
				break;
			case 2:
				en = Manager.Instance.Lifes < 1;
				break;
			}
			prices[i].transform.parent.GetComponent<Button>().interactable = en;
		}
	}

	public void BuyIAPCoins(int coins)
	{
		if (Manager.Instance != null)
		{
			// Saves each pack button's state and disables it and its grandparent button until
			// BuyCoins calls back, then restores both to the saved state.
			bool[] exStatus= new bool[prices.Length-1];
			for (int i = 0; i < prices.Length-1; i++) 
			{
				exStatus[i] = prices[i].transform.parent.GetComponent<Button>().interactable;
				prices[i].transform.parent.GetComponent<Button>().interactable = false;
				prices[i].transform.parent.parent.GetComponent<Button>().interactable = false;

			}
			Manager.Instance.BuyCoins (coins, s =>
			{
				playerCoins.text = Manager.Instance.Coins.ToString();
				for (int i = 0; i < prices.Length-1; i++) 
				{
					prices[i].transform.parent.GetComponent<Button>().interactable = exStatus[i];
					prices[i].transform.parent.parent.GetComponent<Button>().interactable = exStatus[i];
				}
			});
		}
	}

	public void WatchVideo()
	{
		// Leaves this popup through animator triggers and opens the wheel in daily coins mode.
		UiController.Instance.GraphicsAnimator.SetTrigger("BackPressed");
		UiController.Instance.GraphicsAnimator.SetTrigger("LevelLocked");
		UiController.Instance.LockedManager.ShowWheelPanel(RuotaAnimation.WheelMode.DailyCoins);
	}

	public void OpenPauseMenu()
	{
		gameObject.SetActive(true);
		// Only this coins path refreshes prices and plays the open sound; OpenLifesMenu sets the
		// life buttons instead.
		SetPrices();
		StartCoroutine(_OpenPauseMenu());
		SoundsManager.PlayEffect("popup_in");
	}

	public void OpenLifesMenu()
	{
		gameObject.SetActive(true);
		EnableLifeButtons();
		StartCoroutine(_OpenPauseMenu());
	}

	IEnumerator _OpenPauseMenu()
	{
		if (playerCoins!=null)
		{
			if (Manager.Instance!=null)
				playerCoins.text = Manager.Instance.Coins.ToString();
			else
				playerCoins.text = "-";
		}
		toReenable.Clear();
		foreach (Button o in disabledIfOpen)
		{
			if (o.enabled)
				toReenable.Add(o);
			o.enabled = false;
		}
		
		Background.SetActive(true);

		Color startColor = new Color(0, 0 ,0, 0);
		Color endColor = new Color(0, 0 ,0, 0.75f);

		// If the background is already fully dimmed, the fade stays at full dim and this is
		// recorded for closing.
		if (bgImage.color != endColor)
		{
			overlayWasAlreadyOn = false;
			bgImage.color = startColor;
		}
		else
		{
			startColor = endColor;
			overlayWasAlreadyOn = true;
		}

		// The current position becomes the closed position, and the panel slides to y = 0.
		closedPos = r.anchoredPosition;
		Vector2 startPos = closedPos;
		Vector2 endPos = new Vector2(r.anchoredPosition.x, 0);

		Vector2[] delayPos = new Vector2[delayedAnimations.Length];
		for (int i = 0; i < delayedAnimations.Length; i++)
		{
			delayPos[i] = delayedAnimations[i].anchoredPosition;
		}

		float t = 0;
		while (t < 1)
		{
			t += Time.deltaTime / animationDuration;
			bgImage.color = Color.Lerp(startColor, endColor, t);
			r.anchoredPosition = Vector2.Lerp(startPos, endPos, openingCurve.Evaluate(t));
			for (int i = 0; i < delayPos.Length; i++)
			{
				// Each staggered panel reads delayCurve ahead of t by (n - i) / 2n, so with 2
				// panels the first leads by 0.5 and the second by 0.25.
				float delayedT = t + ((delayPos.Length - i)) / (delayPos.Length * 2f);
				delayedAnimations[i].anchoredPosition = Vector2.Lerp(delayPos[i], delayPos[i] - new Vector2(0, 220) * delayCurve.Evaluate(delayedT), t
				                                                    );
			}
			
			yield return 0;
		}
		
		// Snaps to the end, because openingCurve at the last step need not give exactly 1.
		r.anchoredPosition = endPos;
	}

	public void ClosePauseMenu()
	{
		// The object is activated first, since a coroutine cannot start on an inactive object.
		gameObject.SetActive(true);
		StartCoroutine(_ClosePauseMenu());
		SoundsManager.PlayEffect("popup_out");
	}

	IEnumerator _ClosePauseMenu()
	{
		// Buttons come back at the start of closing, not after the slide.
		foreach (Button o in toReenable)
		{
			o.enabled = true;
		}

		Vector2 startPos = GetComponent<RectTransform>().anchoredPosition;
		Vector2 endPos = closedPos;
		
		Color startColor = new Color(0, 0 ,0, 0.75f);
		Color endColor = new Color(0, 0 ,0, 0);

		// Only a background this popup dimmed is faded out and later hidden.
		if (!overlayWasAlreadyOn)
			bgImage.color = startColor;

		Vector2[] delayPos = new Vector2[delayedAnimations.Length];
		for (int i = 0; i < delayedAnimations.Length; i++)
		{
			delayPos[i] = delayedAnimations[i].anchoredPosition;
		}
		
		float t = 0;
		while (t < 1)
		{
			t += Time.deltaTime / animationDuration;
			if (!overlayWasAlreadyOn)
				bgImage.color = Color.Lerp(startColor, endColor, t);
			r.anchoredPosition = Vector2.Lerp(startPos, endPos, openingCurve.Evaluate(t));
			for (int i = 0; i < delayPos.Length; i++)
			{
				float delayedT = t + ((delayPos.Length - i)) / (delayPos.Length * 2f);
				// Moves the staggered panels the opposite way, by +220.
				delayedAnimations[i].anchoredPosition = Vector2.Lerp(delayPos[i], delayPos[i] + new Vector2(0, 220) * delayCurve.Evaluate(delayedT), t);
			}
			
			yield return 0;
		}
		
		r.anchoredPosition = endPos;
		if (!overlayWasAlreadyOn)
			Background.SetActive(false);
		gameObject.SetActive(false);
	}

	public void BuyLifes(int LifesIndex)
	{
		// Price and life count come from IAPManager by index, and the analytics event records
		// lives and coins before they change.
		if (Manager.Instance.Coins >= IAPManager.GetLifesPricesFromIndex(LifesIndex))
		{
			

			string eventName = "Lives";
			var eventData = new Dictionary<string, object>();
			eventData.Add("Type", "Buy");
			eventData.Add("Num", IAPManager.GetLifesFromIndex(LifesIndex));
			eventData.Add("lives", Manager.Instance.Lifes);
			eventData.Add("coins", Manager.Instance.Coins);
			
			UnityAnalytics.CustomEvent(eventName, eventData);


			Manager.Instance.Coins -= IAPManager.GetLifesPricesFromIndex(LifesIndex);
			Manager.Instance.Lifes += IAPManager.GetLifesFromIndex(LifesIndex);
			Toast.ShowToast("Vite aggiunte", 1, 0.25f);
			
			Anal.LogEvent("Life", "Buy " + IAPManager.GetLifesFromIndex(LifesIndex), "Button in map", IAPManager.GetLifesFromIndex(LifesIndex));
			
			
			if (GooglePlayGames.IsLoggedIn)
			{
				GooglePlayGames.SubmitEvent(GooglePlayGames.COINS_OUT, IAPManager.GetLifesPricesFromIndex(LifesIndex));
			}

			var parameters = new Dictionary<string, object>();
			parameters.Add("fb_content_type", "Lives");
			// The level after the last finished one, or -1 when none is finished.
			int level = Manager.FinishedLevel != -1 ? Manager.FinishedLevel+1 : -1;
			parameters.Add("fb_level", level);
			Anal.LogFBAppEvent(Anal.FB_EVENTS.SpentCredits, IAPManager.GetLifesPricesFromIndex(LifesIndex), parameters);
		}
		else
		{
			Toast.ShowToast("Non hai abbastanza monete", 1, 0.25f);
			// Without enough coins, the popup closes after the toast.
			ClosePauseMenu();
		}
	}
	

	public void AskFriend()
	{
		// When SocialManager.FBook is connected a life request is sent; otherwise a login starts
		// and is logged.
		if (SocialManager.FBook.IsConnected)
		{
				SocialManager.FBook.SendRequest("LIFE_REQUEST", (success, response) =>
				{
				if (Manager.Log)
					Debug.Log("Apprequest: SendRequest " + success);
				Anal.LogEvent("Life", "AskFriend ", "Button in map", 1);
				if (SocialManager.GPG.IsConnected)
				{
					// The number of entries in the response's "to" array is added to the invite
					// achievement, logging in to GPG first if needed.
					var node = JSON.Parse(response);
					if (node["to"] != null)
					{
						int invited = node["to"].AsArray.Count;
						if (SocialManager.GPG.IsLoggedIn)
							SocialManager.GPG.IncrementAchievement(INVITE_ACHIEVEMENT_ID, invited, 3, null);
						else SocialManager.GPG.Login(() => SocialManager.GPG.IncrementAchievement(INVITE_ACHIEVEMENT_ID, invited, 3, null), null);
					}
				}
			}, null, "Mandami una vita per giocare!", "Ho bisogno del tuo aiuto");
		}
		else
		{
			Manager.Instance.FacebookLogin(null);
			string eventName = "Facebook";
			var eventData = new Dictionary<string, object>();
			eventData.Add("Type", "Login");
			eventData.Add("Screen", "LivesPopup");
			
			UnityAnalytics.CustomEvent(eventName, eventData);
		}
	}
	
	public void FacebookPressed()
	{
		Manager.Instance.FacebookLogin(null);

		Anal.LogEvent("Facebook", "Login", "Map", 0);

		string eventName = "Facebook";
		var eventData = new Dictionary<string, object>();
		eventData.Add("Type", "Login");
		eventData.Add("Screen", "Map");
		
		UnityAnalytics.CustomEvent(eventName, eventData);
	}

	#endregion
}
