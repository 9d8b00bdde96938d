/*
 * Drives the locked-level panel. It shows a countdown built from Manager's UnlockedSeconds and
 * switches between the lock panel and the wheel panel. It also applies the prize won on the wheel.
 * ConsumeWheelPrice works out the winning slot from which prize child is active. Its coroutine
 * fades out the prize panel and hides the section the prize affects. It then brings back the lock
 * panel with that section updated: a new unlock time, friend slots filled, or a discounted coin
 * price. Instance is set in Start and cleared in OnDestroy, so it is null before Start and after
 * destruction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;


public class LevelLockedManager : MonoBehaviour {

	public static LevelLockedManager Instance;

	public GameObject PlayButton;
	public GameObject OrText;
	public GameObject InviteFB;
	public GameObject InviteFB_list;
	public GameObject Coins;
	public GameObject LockPanel;
	public GameObject WheelPanel;
	public GameObject WheelPrizesPanel;
	public Text Title;
	public Text PriceLabel;

	public Text Timer;

	public Animator mainUIAnimator;

	public int level = -1;
	public string part1 = string.Empty;
	public string part2 = string.Empty;

	// Use this for initialization
	void Start () {
		Instance = this;
		// Hours come from TotalHours, so counts of a day or more keep growing instead of wrapping:
		// 3725 seconds gives 01:02:05 and 90000 gives 25:00:00.
		TimeSpan timeSpan = new TimeSpan (0, 0, Manager.Instance.UnlockedSeconds);
		string text = string.Format("{0:00}:{1:00}:{2:00}", 
		              (int)timeSpan.TotalHours, 
		              timeSpan.Minutes, 
		              timeSpan.Seconds);
		Timer.text = text;
	}

	/// <summary>
	/// Re-reads UnlockedSeconds on every call, so the label is only as fresh as the calls made to
	/// this method.
	/// </summary>
	public void UpdateTimer()
	{
		TimeSpan timeSpan = new TimeSpan (0, 0, Manager.Instance.UnlockedSeconds);
		string text = string.Format("{0:00}:{1:00}:{2:00}", 
		                            (int)timeSpan.TotalHours, 
		                            timeSpan.Minutes, 
		                            timeSpan.Seconds);
		Timer.text = text;

		// At zero the panel closes itself with BackPressed. This happens only while layer 0 is in
		// the LevelLockedPanel state and the lock panel, not the wheel, is active, so the trigger
		// is not sent from other screens.
		if (Manager.Instance.UnlockedSeconds <= 0) 
		{
			if (mainUIAnimator.GetCurrentAnimatorStateInfo(0).IsName("LevelLockedPanel") && LockPanel.gameObject.activeSelf)
			{
				mainUIAnimator.SetTrigger("BackPressed");
			}
		}
	}

	/// <summary>
	/// The lock, wheel and prize panels are shown one at a time; each Show method turns one on and
	/// the others off.
	/// </summary>
	public void ShowLockPanel()
	{
		LockPanel.gameObject.SetActive(true);
		WheelPanel.gameObject.SetActive(false);
		WheelPrizesPanel.gameObject.SetActive(false);
	}

	public void ShowWheelPanel(RuotaAnimation.WheelMode wheelMode)
	{
		LockPanel.gameObject.SetActive(false);
		WheelPrizesPanel.gameObject.SetActive(false);
		// Keeps the Blocker's current width and forces its height to 1000.
		WheelPanel.transform.Find("Blocker").GetComponent<RectTransform>().sizeDelta = new Vector2(WheelPanel.transform.Find("Blocker").GetComponent<RectTransform>().sizeDelta.x,1000);
		
		// The mode is assigned before SetupGraphics is called, and the panel is activated only
		// after both.
		WheelPanel.transform.Find("Ruota").GetComponent<RuotaAnimation>().wheelMode = wheelMode;
		WheelPanel.transform.Find("Ruota").GetComponent<RuotaAnimation>().SetupGraphics();
		WheelPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Lock and Unlock toggle the same four elements in opposite directions: when locked, the play
	/// button hides and the invite and coin options appear.
	/// </summary>
	public void Lock()
	{
		PlayButton.SetActive(false);
		OrText.SetActive(true);
		InviteFB.SetActive(true);
		Coins.SetActive(true);
		Title.text = "LIVELLO BLOCCATO";
	}

	public void Unlock()
	{
		PlayButton.SetActive(true);
		OrText.SetActive(false);
		InviteFB.SetActive(false);
		Coins.SetActive(false);
		Title.text = "LIVELLO SBLOCCATO";
	}

	public void SetPrice(int price)
	{
		PriceLabel.text = "" + price;
	}
	
	void OnDestroy()
	{
		// Clears the static reference so Instance does not point at a destroyed component.
		Instance = null;
	}

	/// <summary>
	/// Hides the Mask of the first three invite slots. InviteFB_list must have at least three
	/// children, each with a Mask child.
	/// </summary>
	public void Reset()
	{
		for (int i=0; i<3; i++)
		{
			InviteFB_list.transform.GetChild(i).Find("Mask").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The prize is identified by position: the index of the last active child under prizesRoot is
	/// passed on. With children 2 and 5 active the result is 5; with none active it is 0.
	/// </summary>
	public void ConsumeWheelPrice(GameObject prizesRoot)
	{
		int count = 0;
		int finalCount = 0;
		foreach (Transform child in prizesRoot.transform)
		{
			if (child.gameObject.activeSelf)
				finalCount = count;

			count ++;
		}

        StartCoroutine(ConsumeWheelPrice_(finalCount));
	}

	/// <summary>
	/// Indices 0 to 7 take the indicator path, where 3 closes the panel instead of reopening it.
	/// Higher indices only add coins. In both paths the prize panel fades out before anything else
	/// changes.
	/// </summary>
	IEnumerator ConsumeWheelPrice_(int prizeIndex)
	{
		//Se è una ruota gold
		if (prizeIndex <= 7)
		{
			//Prendo l'indicatore sulla casella del premio vinto
			GameObject indicator = WheelPrizesPanel.transform.Find("Prizes").GetChild(prizeIndex).Find("Content").GetChild(0).gameObject;
			//Lo stacco dall'attuale genitore
			indicator.transform.parent = transform;
			// Moved under this object so it is no longer scaled with the prize panel when that
			// panel shrinks to zero. The local scale is reset because the parent changed.
			indicator.transform.localScale = Vector3.one;
			//Attivo la scala in modo che l'indicatore si muova sopra il pannello
			indicator.GetComponent<sc_Lerper>().enabled = true;

            // The section matching the prize is hidden during the fades and restored in the
            // matching case of the second switch. Prize 3 hides nothing here.
            switch (prizeIndex)
            {
                //Caso del timer
                case 2:
                case 5:
                case 7:
                    //Disattivo il timer
                    Timer.transform.parent.gameObject.SetActive(false);
                    break;

                //Caso delle vite
                case 0:
                case 6:
                    //Disattivo la sezione delle vite
                    InviteFB_list.SetActive(false);
                    break;


                case 1:
                case 4:
                    //Disattivo le monete
                    foreach (Transform child in Coins.transform)
                        child.gameObject.SetActive(false);
                    Coins.GetComponent<Button>().interactable = false;

                    break;
            }

			// time falls from 1 to 0 at three units per second, so the fade takes about a third of
			// a second. The values are then forced to exactly zero because the last frame can stop
			// above it.
			float time = 1;
			//Aspetto un po' e poi scompare il pannello
			while (time > 0)
			{
				WheelPrizesPanel.transform.localScale = Vector3.one * time;
				WheelPrizesPanel.GetComponent<CanvasGroup>().alpha = time;
				time -= Time.deltaTime * 3;
				yield return 0;
			}
			
			WheelPrizesPanel.transform.localScale = Vector3.zero;
			WheelPrizesPanel.GetComponent<CanvasGroup>().alpha = 0;

			//Se non si tratta di un premio game over, allora il pannello di sblocco torna ad essere visibile
			if (prizeIndex != 3)
			{
				LockPanel.gameObject.SetActive(true);

				// Fades the lock panel back in at the same rate before the won value is applied.
				time = 0;
				while (time < 1)
				{
					time += Time.deltaTime*3;
					LockPanel.GetComponent<CanvasGroup>().alpha = time;
					yield return 0;
				}

				// Timer prizes set a fixed unlock time: prize 2 gets BONUS_SECONDS_MID, 5 gets LOW
				// and 7 gets HI. Each case also destroys the indicator.
				switch (prizeIndex)
				{
					//Caso del timer
					case 2:
					case 5:
					case 7:
						
						//Riattivo il timer
						Timer.transform.parent.gameObject.SetActive(true);

						//Distruggo l'indicatore
						Destroy(indicator.gameObject);

						//Setto il tempo di sblocco
						if (prizeIndex == 2)
							Manager.Instance.UnlockedSeconds = RuotaAnimation.BONUS_SECONDS_MID;
						else if (prizeIndex == 5)
							Manager.Instance.UnlockedSeconds = RuotaAnimation.BONUS_SECONDS_LOW;
						else
							Manager.Instance.UnlockedSeconds = RuotaAnimation.BONUS_SECONDS_HI;
						
						break;
					
					//Caso delle vite
					case 0:
					case 6:
					//Riattivo la sezione delle vite
					int friendsToUnlock = (prizeIndex == 0) ? 1 : 2;
						// Prize 0 fills one friend slot and prize 6 fills two. Each slot takes the
						// picture from the matching child of the indicator and shows its Mask.
						for (int i=0; i<friendsToUnlock; i++)
					{
						InviteFB_list.transform.GetChild(i).Find("Mask/FriendPic").GetComponent<RawImage>().texture = indicator.transform.GetChild(i).Find("Mask/FriendPic").GetComponent<RawImage>().texture;
						InviteFB_list.transform.GetChild(i).Find("Mask").gameObject.SetActive(true);
					}
					//Distruggo l'indicatore
					Destroy(indicator.gameObject);
					
					InviteFB_list.SetActive(true);

						// One lock entry is written per filled slot for the last locked panel,
						// then scores are uploaded. The key joins a prefix, the slot index and a
						// number from 0 to 999999; with rand 4242 and two slots the keys are
						// freeInvite04242 and freeInvite14242.
						int Panel = UiController.Instance.PathManager.GetLastLockedPanel();
						int rand = UnityEngine.Random.Range(0, 1000000);
						for (int i=0; i<friendsToUnlock; i++)
							SocialManager.SetLock(Panel, "freeInvite"+i+rand);

						SocialManager.UploadScores();
					
					break;
					
				//Caso delle monete
					case 1:
					case 4:
					//Distruggo l'indicatore
                    Destroy(indicator.gameObject);
					
					//Riattivo le monete
					foreach (Transform child in Coins.transform)
						child.gameObject.SetActive(true);
					
						// Prize 1 sets the HI discounted price and prize 4 the LOW one; after that
						// the coin button works again.
						SetPrice( (prizeIndex == 1) ? RuotaAnimation.BONUS_DISCOUNTEDPRICE_HI : RuotaAnimation.BONUS_DISCOUNTEDPRICE_LOW );
						Coins.GetComponent<Button>().interactable = true;
					
					break;
				}

			}
			else
			{
				

				// Prize 3: the lock panel stays hidden, the UI goes back, and three freeUnlock
				// entries are written for the last locked panel using the same key scheme as the
				// invites.
				mainUIAnimator.SetTrigger("BackPressed");
				int Panel = UiController.Instance.PathManager.GetLastLockedPanel();
				int rand = UnityEngine.Random.Range(0, 1000000);
				for (int i=0; i<3; i++)
					SocialManager.SetLock(Panel, "freeUnlock"+i+rand);
					
				SocialManager.UploadScores();
			}
			
			// Only indices up to 7 are stored here; the coin branch never updates
			// LastWheelPrizeWon.
			BetterPrefs.SetInt("LastWheelPrizeWon", prizeIndex, true);
			
		}
		else
		{
			//Se si tratta della vincita di monete
			
			float time = 1;
			//Aspetto un po' e poi scompare il pannello
			while (time > 0)
			{
				WheelPrizesPanel.transform.localScale = Vector3.one * time;
				WheelPrizesPanel.GetComponent<CanvasGroup>().alpha = time;
				time -= Time.deltaTime * 3;
				yield return 0;
			}
			
			WheelPrizesPanel.transform.localScale = Vector3.zero;
			WheelPrizesPanel.GetComponent<CanvasGroup>().alpha = 0;

			int coinsAmount = 0;
			//Prendo il numero di monete 
			switch (prizeIndex)
			{
			// Only 9, 11, 13 and 15 pay out (1, 5, 10 and 20 coins). Any other index above 7
			// leaves 0, so nothing is added and no event is sent.
			case 9: coinsAmount = 1; break;
			case 11: coinsAmount = 5; break;
			case 13: coinsAmount = 10; break;
			case 15: coinsAmount = 20; break;
			}

            // The Play Games event is sent only when logged in; the coins are added either way.
            if (coinsAmount > 0 && GooglePlayGames.IsLoggedIn)
            {
                GooglePlayGames.SubmitEvent(GooglePlayGames.COINS_IN, coinsAmount);
            }

            Manager.Instance.Coins += coinsAmount;
			UiController.Instance.GraphicsAnimator.SetTrigger("BackPressed");
		}
	}
}
