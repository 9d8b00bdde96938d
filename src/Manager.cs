/*
 * Persistent singleton that keeps the player's coins, lives, timers and settings in BetterPrefs,
 * loads the shared sprites and music, and starts the social, dictionary and purchase services. It
 * runs a one-second Tick that counts down the life and unlock timers and refreshes the UI. It also
 * wraps Facebook and Google login, coin purchases and rewarded videos behind callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Manager : MonoBehaviour
{
	public static Manager Instance;
	public static bool Log = false;
	public static int FinishedLevel = -1;
	public static readonly string[] PRIZES_FULL = new string[]
	{
		"Il premio di oggi è cambiato: vieni a prenderlo!",
		"Un nuovo premio giornaliero ti aspetta!",
		"AAA, oggi c'è un premio tutto per te!"
	};
	public static event Action<bool> OnFacebookLogin;
	public static event Action OnFacebookLogout;

	public const int MAX_LIFES = 5;
	/// <summary>
	/// One life is earned for every 1800 seconds.
	/// </summary>
	public const int LIFE_SECONDS = 30 * 60;

	AudioSource music;

	public Texture DefaultImage;
	public Sprite Life, LevelOn, LevelOff, LevelNow, StarOn, AddEnabled, AddDisabled, ButtonVerde, ButtonRosso;
	public Color[] themesBackgrounds = new Color[]
	{
		new Color(0.33f, 0.55f, 0.27f), new Color(0.93f, 0.77f, 0.45f), new Color(0.75f, 0.9f, 0.97f),
		new Color(0.55f, 0.78f, 0.35f), new Color(0.47f, 0.58f, 0.7f), new Color(0.33f, 0.24f, 0.43f),
		new Color(0.28f, 0.73f, 0.84f), new Color(0.18f, 0.43f, 0.68f), new Color(0.1f, 0.1f, 0.25f)
	};

	/// <summary>
	/// On a first run there is no stored value, so this reads 100 coins.
	/// </summary>
	public int Coins { get { return BetterPrefs.GetInt("Coins", 100); } set { BetterPrefs.SetInt("Coins", value); } }
	/// <summary>
	/// The setter clamps the value, so storing 7 saves 5 and storing -1 saves 0.
	/// </summary>
	public int Lifes { get { return BetterPrefs.GetInt("Lifes", MAX_LIFES); } set { BetterPrefs.SetInt("Lifes", Mathf.Clamp(value, 0, MAX_LIFES)); } }
	/// <summary>
	/// This is the countdown to the next life, and it can go negative after a long time away.
	/// </summary>
	public int Seconds { get { return BetterPrefs.GetInt("Seconds", LIFE_SECONDS); } set { BetterPrefs.SetInt("Seconds", value); } }
	public int UnlockedSeconds { get { return BetterPrefs.GetInt("UnlockedSeconds", 0); } set { BetterPrefs.SetInt("UnlockedSeconds", value); } }
	public int InterstitialCounter { get { return BetterPrefs.GetInt("InterstitialCounter", 0); } set { BetterPrefs.SetInt("InterstitialCounter", value); } }
	public bool Music { get { return BetterPrefs.GetBool("Music", true); } set { BetterPrefs.SetBool("Music", value); if (value) music.Play(); else music.Stop(); } }
	public bool Effects { get { return BetterPrefs.GetBool("Effects", true); } set { BetterPrefs.SetBool("Effects", value); } }
	public bool NotificationsEnabled { get { return BetterPrefs.GetBool("NotificationsEnabled", true); } set { BetterPrefs.SetBool("NotificationsEnabled", value); } }
	public bool HasEverConnectedFacebook { get { return BetterPrefs.GetBool("HasEverConnectedFacebook", false); } set { BetterPrefs.SetBool("HasEverConnectedFacebook", value); } }
	// "first" is when the rate popup is due: three days after the first run, postponed once shown, ten years on once rated.
	public bool ToShowRate { get { return BetterPrefs.GetDateTime("first", DateTime.Now.AddDays(3)) < DateTime.Now; } set { BetterPrefs.SetDateTime("first", value ? DateTime.Now : DateTime.Now.AddDays(3)); } }

	void Awake()
	{
		// A second Manager destroys its own GameObject, so the first one, kept with
		// DontDestroyOnLoad, stays the only instance.
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);

		DefaultImage = Resources.Load<Texture>("DefaultImage");
		Life = Resources.Load<Sprite>("Life");
		LevelOn = Resources.Load<Sprite>("LevelOn");
		LevelOff = Resources.Load<Sprite>("LevelOff");
		LevelNow = Resources.Load<Sprite>("LevelNow");
		StarOn = Resources.Load<Sprite>("StarOn");
		AddEnabled = Resources.Load<Sprite>("AddEnabled");
		AddDisabled = Resources.Load<Sprite>("AddDisabled");
		ButtonVerde = Resources.Load<Sprite>("ButtonVerde");
		ButtonRosso = Resources.Load<Sprite>("ButtonRosso");

		// The music loops on Manager's own source, kept across scenes, while Music is on
		music = gameObject.AddComponent<AudioSource>();
		music.clip = Resources.Load<AudioClip>("Music");
		music.loop = true;
		if (Music)
			music.Play();

		// Adds a BannerManager to this object when no scene has provided one.
		if (BannerManager.Instance == null)
			gameObject.AddComponent<BannerManager>();
		InvokeRepeating("Tick", 1f, 1f);
		// Applies the time that passed since the last saved tick, as a return from pause would.
		OnApplicationPause(false);

		Threader.Init();
		SocialManager.Init();
		WordValidator.Init(this, "dictionary");
		IAPManager.Init(null);
		GooglePlayGames.Init();
		SocialManager.notificationData = SocialManager.GetNotificationData();
	}

	// At the start and back from pause, the time away since the last tick ("LastTick") is taken off both timers:
	// they run on the clock. A Seconds below 0 is settled in lives, one per 30 minutes, by Tick and UpdateTime.
	void OnApplicationPause(bool paused)
	{
		if (paused)
			return;
		// With no LastTick saved, the default is now, so zero time is taken off.
		int away = (int)(DateTime.Now - BetterPrefs.GetDateTime("LastTick", DateTime.Now)).TotalSeconds;
		Seconds -= away;
		UnlockedSeconds = Mathf.Max(0, UnlockedSeconds - away);
	}

	void Tick()
	{
		BetterPrefs.SetDateTime("LastTick", DateTime.Now);
		// While lives are full the timer stays at 1800. Otherwise, for example, Lifes 3 and
		// Seconds 1 become Lifes 4 and Seconds 1800; a Seconds of -2200 earns a life each tick
		// until it becomes positive.
		if (Lifes >= MAX_LIFES)
			Seconds = LIFE_SECONDS;
		else if (--Seconds <= 0)
		{
			Lifes++;
			Seconds += LIFE_SECONDS;
		}
		if (UnlockedSeconds > 0)
			UnlockedSeconds--;

		// Each UI refresh runs only when that instance exists.
		if (UiController.Instance != null)
		{
			UiController.Instance.UpdateTime();
			UiController.Instance.UpdateHeader();
		}
		if (LevelLockedManager.Instance != null)
			LevelLockedManager.Instance.UpdateTimer();
	}

	public static int CoinsToUnlockLevel()
	{
		int prize = BetterPrefs.GetInt("LastWheelPrizeWon", -1);
		// Wheel prize 1 or 4 gives a discounted price; any other prize, or none, costs 70 coins.
		return prize == 1 ? RuotaAnimation.BONUS_DISCOUNTEDPRICE_HI : prize == 4 ? RuotaAnimation.BONUS_DISCOUNTEDPRICE_LOW : 70;
	}

	public void DoFacebookLogin()
	{
		if (SocialManager.FBook.IsConnected)
			FacebookLogin(null);
	}

	public void FacebookLogin(Action<bool> callback)
	{
		SocialManager.FBook.Login(true, () => FacebookLoginDone(true, callback), error => FacebookLoginDone(false, callback));
	}

	void FacebookLoginDone(bool success, Action<bool> callback)
	{
		// Listeners of OnFacebookLogin hear the result before the caller's callback does.
		if (OnFacebookLogin != null)
			OnFacebookLogin(success);
		if (callback != null)
			callback(success);
	}

	/// <summary>
	/// When connected, this logs out, raises OnFacebookLogout and calls onDisconnect; otherwise it
	/// logs in and calls onConnect whether or not the login succeeded.
	/// </summary>
	public void Button_FacebookConnectDisconnect(Action onConnect, Action onDisconnect)
	{
		if (SocialManager.FBook.IsConnected)
		{
			SocialManager.FBook.Logout();
			if (OnFacebookLogout != null)
				OnFacebookLogout();
			onDisconnect();
		}
		else
			FacebookLogin(success => onConnect());
	}

	public void DoGooglePlusLogin()
	{
		if (SocialManager.GPG.IsConnected)
			GooglePlusLogin(null);
	}

	public void GooglePlusLogin(Action callback)
	{
		SocialManager.GPG.Login(callback);
	}

	public void BuyCoins(int index, Action<bool> callback)
	{
		bool discounted;
		int coins = IAPManager.GetCoinsFromIndex(index, out discounted);
		string sku = IAPManager.GetSKUFromIndex(index, new List<int> { IAPManager.IAP_ITEM_TAG_NORMAL_COINS, IAPManager.IAP_ITEM_TAG_DISCOUNTED_COINS });
		// With no matching SKU, the callback gets false and no purchase is made.
		if (sku == null)
		{
			callback(false);
			return;
		}
		IAPManager.Purchase(sku, success =>
		{
			// Coins are credited only after a successful purchase, before the callback runs.
			if (success)
				Coins += coins;
			callback(success);
		});
	}

	public void PlayIncentivizedVideo(Action<bool> callback)
	{
		AdNetwork.ShowRewardedVideo(callback);
	}

	public int GetOrderFromSku(string sku)
	{
		return IAPManager.GetSortOrderFromSKU(sku);
	}
}
