/*
 * Runs a modal popup for buying one of three power-ups, numbered 0 to 2, during a match.
 * PowerUpButton opens it through OpenPowerUpWindow, or closes it through ClosePowerUpWindow when
 * the same index is pressed again. Opening and closing each run a coroutine that fades the overlay
 * and scales the popup, and the animating flag rejects button presses while one runs. While the
 * popup is open, Update refreshes the coin count and loops a demo animation for power-ups 1 and 2.
 * Buy charges PowerUpPrice, sets the slot press mode and asks the footer to show the power-up.
 * During tutorial steps 7 to 9 the popup is shown as free and presses advance the tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuyPopupUI : MonoBehaviour
{
	public AnimationCurve buyOpeningCurve;

	public Image overlay;

	/// <summary>
	/// Buttons switched off while the popup is open; only the ones that were enabled at opening are
	/// stored in toReenable and turned back on at close.
	/// </summary>
	public Button[] disabledIfOpen;

	public AnimationCurve delayCurve;

	public Sprite[] icons;

	public PauseUI pauseUI;

	public TutorialUI tutorialUI;

	public BuyCoinsPopupManager coinsPanel;

	private Text buyPowerUpText;

	private Text buyPowerUpPrice;

	private Text currentCoins;

	private GameObject buyButton;

	private GameObject animationsRoot;

	private GameObject hand;

	public BouncyScale bombIcon;

	private Transform t;

	private bool animating;

	/// <summary>
	/// Step of the hand demo for power-up 1; Update cycles it 0, 1, 2, 3, -1 and then back to 0.
	/// </summary>
	private int handProgress;

	/// <summary>
	/// Seconds accumulated by the bomb demo; a value of exactly 0 makes Update spawn a new effect.
	/// </summary>
	private float timer_animation;

	public float animationDuration = 1f;

	private List<Button> toReenable = new List<Button>();

	/// <summary>
	/// Elements that grow from zero scale with a staggered offset while the popup opens.
	/// </summary>
	public RectTransform[] delayedAnimations = new RectTransform[0];

	/// <summary>
	/// Index of the open window, or -1 when closed; it is reset only when the close coroutine
	/// finishes.
	/// </summary>
	private int currentPowerUp = -1;

	/// <summary>
	/// Index that drives the demo loops in Update; ClosePowerUpWindow clears it at once, before the
	/// close animation runs.
	/// </summary>
	private int currentPowerup = -1;

	/// <summary>
	/// Caches children by fixed hierarchy paths and hides the popup at zero scale, so the first
	/// OpenPowerUpWindow takes the full opening path.
	/// </summary>
	private void Awake()
	{
		t = base.transform;
		animationsRoot = t.Find("Back/Animation").gameObject;
		buyPowerUpPrice = t.Find("Back/Buy Button/Text_Cost").GetComponent<Text>();
		buyPowerUpText = t.Find("Back/Text").GetComponent<Text>();
		buyButton = t.Find("Back/Buy Button").gameObject;
		t.localScale = Vector3.zero;
		foreach (RectTransform rectTransform in delayedAnimations)
		{
			rectTransform.localScale = Vector3.zero;
		}
		base.gameObject.SetActive(value: false);
		currentCoins = t.Find("Top/Container_right/Box/Text").GetComponent<Text>();
	}

	private void Update()
	{
		if (Manager.Instance != null)
		{
			currentCoins.text = Manager.Instance.Coins.ToString();
		}
		// Hides the demo animations once the coin panel is active and has slid up to within -100
		// of its anchor, and shows them again otherwise.
		if (coinsPanel.gameObject.activeSelf && coinsPanel.gameObject.GetComponent<RectTransform>().anchoredPosition.y >= -100f)
		{
			animationsRoot.gameObject.SetActive(value: false);
		}
		else if (!animationsRoot.gameObject.activeSelf)
		{
			animationsRoot.gameObject.SetActive(value: true);
		}
		// Starts a new hand step only after the previous lerp has ended. Step 0 moves the hand to
		// cell 1 and bounces cell 0, and so on up to step 2. Step 3 sends the hand to cell 1 and
		// bounces cell 3. Step -1 moves the hand to cell 0 over 1s instead of 1.8s and bounces
		// cell 1.
		if (currentPowerup == 1 && !animating && !hand.GetComponent<sc_Lerper>().enabled)
		{
			if (handProgress != 3)
			{
				if (handProgress != -1)
				{
					hand.GetComponent<sc_Lerper>().Go(animationsRoot.transform.Find("1/Container/" + (handProgress + 1)), Vector3.zero, 0f, 1.8f);
					animationsRoot.transform.Find("1/Container/" + handProgress).GetComponent<BouncyScale>().Go();
				}
				else
				{
					hand.GetComponent<sc_Lerper>().Go(animationsRoot.transform.Find("1/Container/" + (handProgress + 1)), Vector3.zero, 0f, 1f);
					animationsRoot.transform.Find("1/Container/1").GetComponent<BouncyScale>().Go();
				}
			}
			else
			{
				hand.GetComponent<sc_Lerper>().Go(animationsRoot.transform.Find("1/Container/1"), Vector3.zero, 0f, 1.8f);
				animationsRoot.transform.Find("1/Container/3").GetComponent<BouncyScale>().Go();
			}
			// Shows letters of the word up to the current step: step 0 shows child 0 and step 3
			// shows children 0 to 3. The fifth letter appears only at step -1, when all five are
			// shown.
			for (int i = 0; i < 5; i++)
			{
				animationsRoot.transform.Find("1/Word").transform.GetChild(i).gameObject.SetActive(handProgress >= i || handProgress == -1);
			}
			// Going past 3 reaches 4, which wraps to -1, so the cycle is 0, 1, 2, 3, -1.
			handProgress++;
			if (handProgress >= 4)
			{
				handProgress = -1;
			}
		}
		// Runs only while the bomb icon is not bouncing. When the timer is 0 it spawns an effect.
		// After one accumulated second it bounces the icon and resets the timer to 0, so the next
		// run spawns again.
		if (currentPowerup == 2 && !animating && !bombIcon.going)
		{
			if (timer_animation == 0f)
			{
				GameObject bombFx = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Game Elements/Effects/Powerup_bomb_fx"), base.transform.position, Quaternion.identity);
				bombFx.transform.SetParent(animationsRoot.transform);
				// The effect is parented to the animation root, scaled 40 times and centred on the
				// root.
				bombFx.transform.localScale = Vector3.one * 40f;
				bombFx.transform.position = animationsRoot.transform.position;
			}
			timer_animation += Time.deltaTime;
			if (timer_animation >= 1f)
			{
				bombIcon.Go();
				timer_animation = 0f;
			}
		}
	}

	/// <summary>
	/// Ignores indices outside 0 to 2 and presses made during an animation. In tutorial steps 7 to
	/// 9 with message 2 showing, the tutorial is advanced first.
	/// </summary>
	public void PowerUpButton(int powerup)
	{
		if (powerup < 0 || powerup > 2 || animating)
		{
			return;
		}
		if (tutorialUI != null && (tutorialUI.currentIndex == 7 || tutorialUI.currentIndex == 8 || tutorialUI.currentIndex == 9))
		{
			switch (tutorialUI.currentIndex)
			{
			case 7:
				if (tutorialUI.currentMessage == 2)
				{
					tutorialUI.Continue();
				}
				break;
			case 8:
				if (tutorialUI.currentMessage == 2)
				{
					tutorialUI.Continue();
				}
				break;
			case 9:
				if (tutorialUI.currentMessage == 2)
				{
					tutorialUI.Continue();
				}
				break;
			}
		}
		// Each clause blocks one index when the level does not allow buying it. For example, index
		// 2 passes only if powerup_buyable_bomb is set.
		if ((powerup != 0 || MatchManager.Instance.levelRules.powerup_buyable_hammer) && (powerup != 1 || MatchManager.Instance.levelRules.powerup_buyable_x2) && (powerup != 2 || MatchManager.Instance.levelRules.powerup_buyable_bomb))
		{
			if (currentPowerUp != powerup)
			{
				OpenPowerUpWindow(powerup);
			}
			else
			{
				ClosePowerUpWindow();
			}
		}
	}

	/// <summary>
	/// Disables grid input and fills in the text and price. The popup is activated and buttons
	/// disabled only when no window is open (currentPowerUp -1); otherwise only the content is
	/// switched in place.
	/// </summary>
	public void OpenPowerUpWindow(int powerup)
	{
		if (GameUI.Instance != null && GameUI.Instance.grid != null)
		{
			GameUI.Instance.grid.EnableInput(enable: false);
		}
		buyPowerUpText.text = PowerUpText(powerup);
		currentPowerup = powerup;
		buyPowerUpPrice.text = PowerUpPrice(powerup).ToString();
		if (currentPowerUp == -1)
		{
			t.localScale = Vector3.zero;
			base.gameObject.SetActive(value: true);
			toReenable.Clear();
			// Only buttons that were enabled are remembered, so closing does not enable buttons
			// that were off before.
			foreach (Button button in disabledIfOpen)
			{
				if (button.enabled)
				{
					toReenable.Add(button);
				}
				button.enabled = false;
			}
			StartCoroutine(_OpenPowerUpWindow());
		}
		currentPowerUp = powerup;
		switch (powerup)
		{
		case 0:
			animationsRoot.transform.Find("0").gameObject.SetActive(value: true);
			animationsRoot.transform.Find("1").gameObject.SetActive(value: false);
			animationsRoot.transform.Find("2").gameObject.SetActive(value: false);
			// Removing the handlers before adding them keeps exactly one subscription of each,
			// however often the hammer window is opened; removing a delegate that is not
			// subscribed does nothing.
			animationsRoot.transform.Find("0/Hammer").GetComponent<Powerup_hammer_fx>().Onhit -= animationsRoot.transform.Find("0/Tile").GetComponent<BouncyScale>().Go;
			animationsRoot.transform.Find("0/Hammer").GetComponent<Powerup_hammer_fx>().Onhit -= animationsRoot.transform.Find("0/Tile/Particle System").GetComponent<ParticleSystem>().Play;
			animationsRoot.transform.Find("0/Hammer").GetComponent<Powerup_hammer_fx>().Onhit += animationsRoot.transform.Find("0/Tile").GetComponent<BouncyScale>().Go;
			animationsRoot.transform.Find("0/Hammer").GetComponent<Powerup_hammer_fx>().Onhit += animationsRoot.transform.Find("0/Tile/Particle System").GetComponent<ParticleSystem>().Play;
			break;
		case 1:
			animationsRoot.transform.Find("0").gameObject.SetActive(value: false);
			animationsRoot.transform.Find("1").gameObject.SetActive(value: true);
			animationsRoot.transform.Find("2").gameObject.SetActive(value: false);
			// hand is assigned only here, so the hand demo in Update depends on index 1 having
			// been opened.
			hand = animationsRoot.transform.Find("1/Hand").gameObject;
			handProgress = 0;
			break;
		case 2:
			animationsRoot.transform.Find("0").gameObject.SetActive(value: false);
			animationsRoot.transform.Find("1").gameObject.SetActive(value: false);
			animationsRoot.transform.Find("2").gameObject.SetActive(value: true);
			// Starting at 10 means the first Update tick passes one second, so the bomb bounces at
			// once and the effect spawns on the next run.
			timer_animation = 10f;
			break;
		}
	}

	/// <summary>
	/// If the pause menu is open, closes it and waits for its animation. It then sets up tutorial
	/// or normal mode, fades the overlay to 75% black and scales the popup along buyOpeningCurve
	/// over animationDuration seconds.
	/// </summary>
	private IEnumerator _OpenPowerUpWindow()
	{
		animating = true;
		if (pauseUI != null && pauseUI.paused)
		{
			pauseUI.ClosePauseMenu();
			yield return new WaitForSeconds(pauseUI.animationDuration);
		}
		if (tutorialUI != null && (tutorialUI.currentIndex == 7 || tutorialUI.currentIndex == 8 || tutorialUI.currentIndex == 9))
		{
			// In tutorial mode the price becomes a free label, the coin icon, top bar and close
			// button are hidden, and the buy button is relabelled.
			buyPowerUpPrice.text = "GRATIS!";
			buyPowerUpPrice.transform.parent.Find("Icon").gameObject.SetActive(value: false);
			base.transform.Find("Top").gameObject.SetActive(value: false);
			base.transform.Find("Back/CloseButton").gameObject.SetActive(value: false);
			buyButton.transform.Find("Text").GetComponent<Text>().text = "UTILIZZA";
		}
		else
		{
			// In normal mode the coin icon, top bar and close button are shown again.
			buyPowerUpPrice.transform.parent.Find("Icon").gameObject.SetActive(value: true);
			base.transform.Find("Top").gameObject.SetActive(value: true);
			base.transform.Find("Back/CloseButton").gameObject.SetActive(value: true);
		}
		overlay.enabled = true;
		Color startColor = new Color(0f, 0f, 0f, 0f);
		Color endColor = new Color(0f, 0f, 0f, 0.75f);
		float i = 0f;
		while (i < 1f)
		{
			i += Time.deltaTime / animationDuration;
			overlay.color = Color.Lerp(startColor, endColor, i);
			t.localScale = Vector3.one * buyOpeningCurve.Evaluate(i);
			for (int j = 0; j < delayedAnimations.Length; j++)
			{
				// Staggers each element by (n-j)/(2n) along delayCurve. With n = 2, element 0 is
				// 0.5 ahead and element 1 is 0.25 ahead. Scale grows from zero toward one, minus a
				// vertical squash of 0.1 times the curve.
				float time = i + (float)(delayedAnimations.Length - j) / ((float)delayedAnimations.Length * 2f);
				delayedAnimations[j].localScale = Vector3.Lerp(Vector3.zero, Vector3.one - new Vector3(0f, 0.1f * delayCurve.Evaluate(time)), i);
			}
			yield return 0;
		}
		// The last step can overshoot 1, so the final scales are set exactly.
		t.localScale = Vector3.one;
		for (int j = 0; j < delayedAnimations.Length; j++)
		{
			delayedAnimations[j].localScale = Vector3.one;
		}
		// Added here and destroyed when closing starts, so each open and close pair adds one
		// Bouncy.
		buyButton.AddComponent<Bouncy>();
		if (hand != null)
		{
			hand.transform.position = animationsRoot.transform.Find("1/Container/0").transform.position;
		}
		animating = false;
	}

	/// <summary>
	/// Re-enables grid input except in tutorial steps 7 to 9, and turns the remembered buttons back
	/// on. If a window is open, it starts the close animation, unhooks the hammer handlers and
	/// clears currentPowerup so the demos stop.
	/// </summary>
	public void ClosePowerUpWindow()
	{
		if (GameUI.Instance != null && GameUI.Instance.grid != null)
		{
			bool keepInputDisabled = false;
			if (tutorialUI != null && (tutorialUI.currentIndex == 7 || tutorialUI.currentIndex == 8 || tutorialUI.currentIndex == 9))
			{
				keepInputDisabled = true;
			}
			if (!keepInputDisabled)
			{
				GameUI.Instance.grid.EnableInput(enable: true);
			}
		}
		foreach (Button item in toReenable)
		{
			item.enabled = true;
		}
		if (currentPowerUp != -1)
		{
			StartCoroutine(_ClosePowerUpWindow());
			animationsRoot.transform.Find("0/Hammer").GetComponent<Powerup_hammer_fx>().Onhit -= animationsRoot.transform.Find("0/Tile").GetComponent<BouncyScale>().Go;
			animationsRoot.transform.Find("0/Hammer").GetComponent<Powerup_hammer_fx>().Onhit -= animationsRoot.transform.Find("0/Tile/Particle System").GetComponent<ParticleSystem>().Play;
			currentPowerup = -1;
		}
	}

	/// <summary>
	/// Reverses the opening: the overlay fades out and the popup shrinks. At the end the object is
	/// deactivated and currentPowerUp becomes -1.
	/// </summary>
	private IEnumerator _ClosePowerUpWindow()
	{
		animating = true;
		UnityEngine.Object.Destroy(buyButton.GetComponent<Bouncy>());
		Color startColor = new Color(0f, 0f, 0f, 0.75f);
		Color endColor = new Color(0f, 0f, 0f, 0f);
		float i = 0f;
		while (i < 1f)
		{
			i += Time.deltaTime / animationDuration;
			overlay.color = Color.Lerp(startColor, endColor, i);
			// Here the curve shapes the lerp parameter, and scale goes from one to zero.
			t.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, buyOpeningCurve.Evaluate(i));
			yield return 0;
		}
		t.localScale = Vector3.zero;
		foreach (RectTransform rectTransform in delayedAnimations)
		{
			rectTransform.localScale = Vector3.zero;
		}
		overlay.enabled = false;
		base.gameObject.SetActive(value: false);
		currentPowerUp = -1;
		animating = false;
	}

	/// <summary>
	/// Does nothing unless the managers exist and a window for index 0 to 2 is open. It logs an
	/// analytics event, then either charges and applies the power-up or opens the coin purchase
	/// popup.
	/// </summary>
	public void Buy()
	{
		if (!(Manager.Instance == null) && !(GameUI.Instance == null) && !(GameUI.Instance.footerLineUI == null) && !(GameUI.Instance.buyCoinsPopup == null) && currentPowerUp >= 0 && currentPowerUp <= 2)
		{
			UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("Powerup", new Dictionary<string, object>
			{
				{
					"Action",
					"Buy"
				},
				{
					"Type",
					GetPowerUpString(currentPowerUp)
				},
				{
					"level",
					MatchManager.Instance.levelNumber
				},
				{
					"lives",
					Manager.Instance.Lifes
				},
				{
					"coins",
					Manager.Instance.Coins
				}
			});
			bool flag = false;
			if (tutorialUI != null && (tutorialUI.currentIndex == 7 || tutorialUI.currentIndex == 8 || tutorialUI.currentIndex == 9))
			{
				// With message 3 showing, step 7 makes the purchase free and advances the
				// tutorial. Steps 8 and 9 make it free with message 3 but advance the tutorial in
				// every case.
				switch (tutorialUI.currentIndex)
				{
				case 7:
					if (tutorialUI.currentMessage == 3)
					{
						flag = true;
						tutorialUI.Continue();
					}
					break;
				case 8:
					if (tutorialUI.currentMessage == 3)
					{
						flag = true;
					}
					tutorialUI.Continue();
					break;
				case 9:
					if (tutorialUI.currentMessage == 3)
					{
						flag = true;
					}
					tutorialUI.Continue();
					break;
				}
			}
			int num = PowerUpPrice(currentPowerUp);
			// A free tutorial purchase skips both the coin check and the charge. With 60 coins,
			// the hammer (50) leaves 10 coins, while the bomb (150) opens the coin popup.
			if (Manager.Instance.Coins >= num || flag)
			{
				if (!flag)
				{
					Manager.Instance.Coins -= num;
					if (GooglePlayGames.IsLoggedIn)
					{
						GooglePlayGames.SubmitEvent(GooglePlayGames.COINS_OUT, num);
					}
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary.Add("fb_content_type", "PowerUp_" + currentPowerup);
					// Reports FinishedLevel + 1, or -1 when no level has been finished.
					int value = (Manager.FinishedLevel != -1) ? (Manager.FinishedLevel + 1) : (-1);
					dictionary.Add("fb_level", value);
					Anal.LogFBAppEvent(Anal.FB_EVENTS.SpentCredits, num, dictionary);
				}
				// Sets the global press mode so slot presses apply the power-up; the footer then
				// shows its icon and the popup closes.
				if (currentPowerUp == 0)
				{
					sc_SlotInput.currentPressMode = sc_SlotInput.PressMode.Powerup_Hammer;
				}
				else if (currentPowerUp == 1)
				{
					sc_SlotInput.currentPressMode = sc_SlotInput.PressMode.PowerUp_X2;
				}
				else if (currentPowerUp == 2)
				{
					sc_SlotInput.currentPressMode = sc_SlotInput.PressMode.PowerUp_Bomb;
				}
				GameUI.Instance.footerLineUI.ShowPowerUp(currentPowerUp);
				ClosePowerUpWindow();
			}
			else
			{
				GameUI.Instance.buyCoinsPopup.OpenPauseMenu();
			}
		}
	}

	/// <summary>
	/// Analytics label per index; any other value gives "unknown".
	/// </summary>
	private string GetPowerUpString(int type)
	{
		switch (type)
		{
		case 0:
			return "martello";
		case 1:
			return "doppia";
		case 2:
			return "bomba";
		default:
			return "unknown";
		}
	}

	public string PowerUpText(int powerup)
	{
		switch (powerup)
		{
		case 0:
			return "IL MARTELLO PERMETTE DI ELIMINARE UNA CASELLA A SCELTA.";
		case 1:
			return "IL RADDOPPIO PERMETTE DI UTILIZZARE LA STESSA CASELLA 2 VOLTE NELLA STESSA PAROLA.";
		case 2:
			return "LA BOMBA PERMETTE DI ELIMINARE UNA CASELLA A SCELTA E TUTTE QUELLE ADIACENTI.";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Coin price per index; any other value costs 0.
	/// </summary>
	public int PowerUpPrice(int powerup)
	{
		switch (powerup)
		{
		case 0:
			return 50;
		case 1:
			return 80;
		case 2:
			return 150;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Indexes icons directly, so powerup must be within the array.
	/// </summary>
	public Sprite PowerUpIcon(int powerup)
	{
		return icons[powerup];
	}
}
