using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Runs the daily login streak. Awake collects the tiles, which must be named SinglePrize 0 onward.
/// Start works out today's index from the saved date and index, then sets earlier tiles to money,
/// later tiles to locked, and today's tile to claimable or already paid. GetPrize claims today's
/// tile, saves the date and index, and schedules a reminder with a random prize text. Without score
/// entry 15 or the debug flag the button is hidden and lastPrize stays -1.
/// </summary>
public class PrizeManager : MonoBehaviour {
	
	public PrizeItem[] prizes;
    
	public Sprite locked;
	public Sprite unlocked;
	public Sprite money;

	public Text ComeBackText;
	public Text CurrentCoinsText;

	public GameObject prizesButton;

	private DateTime lastChecked;
	private int lastPrize = -1;

	public Animator ComeBackAnimator;

	// Use this for initialization
	void Awake () {
		Transform t = transform.Find("PrizesPanel");
		prizes = new PrizeItem[t.childCount];

		for (int i = 0; i < t.childCount; i++)
		{
			prizes[i] = t.Find("SinglePrize " + i).GetComponent<PrizeItem>();
		}
	}

	void Start()
	{
		if (SocialManager.GetScore(15) > 0 || (DebugMode.instance != null && DebugMode.instance.unlockAllDailyPrizes))
        {
            // Defaults to now when nothing was saved, which makes the date look like the same day.
            lastChecked = BetterPrefs.GetDateTime("last_prize_check", DateTime.Now);			
			
            bool firstTime = UiController.IsTheNextDay(DateTime.Now, lastChecked) || UiController.isFirstTime(lastChecked) || (DebugMode.instance != null && DebugMode.instance.unlockAllDailyPrizes);

            // Neither the next day nor a first run and not the same day: the streak restarts at
            // -1, and that is saved with today's date.
            if (!firstTime && !UiController.IsSameDay(DateTime.Now, lastChecked))
            {
                lastPrize = -1;
                firstTime = true;

                BetterPrefs.SetDateTime("last_prize_check", DateTime.Now, true);
                BetterPrefs.SetInt ("last_prize", lastPrize, true);
            }
            else
            {
                lastPrize = BetterPrefs.GetInt("last_prize", -1);
            }
            
			// Any other day moves the streak on. A reset -1 becomes 0, and a saved 2 becomes 3. On
			// the same day a saved 2 stays 2 and shows as already paid.
			if (!UiController.IsSameDay(DateTime.Now, lastChecked) || (DebugMode.instance != null && DebugMode.instance.unlockAllDailyPrizes))
				lastPrize++;

			// Past the last tile, or still negative, the streak wraps to the first day.
			if (lastPrize >= prizes.Length || lastPrize < 0)
				lastPrize = 0;

			ComeBackText.gameObject.SetActive(false);

			// Stays true unless today's tile becomes claimable; true shows the come-back message
			// instead.
			bool comeback = true;
		
			for (int i = 0; i < prizes.Length; i++)
			{
				prizes[i].Init(this, i);

				if (i == lastPrize)
				{
					if (firstTime)
					{
						comeback = false;
						prizes[i].InstantUnlock();
					}
					else
					{
						prizes[i].InstantMoney();
					}
				}
				else if (i < lastPrize)
				{
					prizes[i].InstantMoney();
				}
				else
				{
					prizes[i].InstantLock();
				}
			}

			prizesButton.gameObject.SetActive(true);

            // Restarts the button animation if it was left in its Pause state.
            if (prizesButton.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Pause"))
                prizesButton.GetComponent<Animator>().SetTrigger("Restart");

			if (comeback)
			{
				ComeBackText.gameObject.SetActive(true);
				ComeBackAnimator.SetTrigger("Appear");
				prizesButton.GetComponent<Animator>().SetTrigger("Reset");
			}

		}		
		else
			prizesButton.gameObject.SetActive(false);
	}

	public void GetPrize()
	{
		ComeBackText.gameObject.SetActive(true);
		// lastPrize is -1 when Start hid the prizes, so then only the text is shown.
		if (lastPrize >= 0 && lastPrize < prizes.Length)
		{
			ComeBackAnimator.SetTrigger("Appear");
			bool gotFreePrize = prizes[lastPrize].GetPrize();

			if (gotFreePrize)
			{
				//Attivo l'animazione della somma dei coins
				BouncyScale b = CurrentCoinsText.gameObject.AddComponent<BouncyScale>();
				b.loop = BouncyScale.Loop.OneShotAndDestroy;
				b.initialScale = 0.8f;
				b.Go();

				//Salvo
				BetterPrefs.SetDateTime ("last_prize_check", DateTime.Now, true);
				BetterPrefs.SetInt ("last_prize", lastPrize, true);
				Debug.Log("Save lastchecked: " + DateTime.Now + " lastPrize: " + lastPrize);
				
				SoundsManager.PlayEffect("wheel_win", -1, false);
			}

			prizesButton.GetComponent<Animator>().SetTrigger("Reset");
		

			// A name placeholder is filled with the Facebook first name when one exists. Otherwise
			// the text is drawn again from every entry except the last.
			int indexPrize = UnityEngine.Random.Range(0, Manager.PRIZES_FULL.Length);
			string lastPrizeDescription = Manager.PRIZES_FULL[indexPrize];

			if (lastPrizeDescription.Contains("AAA") && !SocialManager.FBook.FirstName.Equals("-") 
				&& !String.IsNullOrEmpty(SocialManager.FBook.FirstName))
				lastPrizeDescription = lastPrizeDescription.Replace("AAA", SocialManager.FBook.FirstName);
			else if(lastPrizeDescription.Contains("AAA") )
			{
				indexPrize = UnityEngine.Random.Range(0, Manager.PRIZES_FULL.Length-1);
				lastPrizeDescription = Manager.PRIZES_FULL[indexPrize];
			}

			if (gotFreePrize)
			{
				//Setto una notifica per il giorno dopo per dire che il premio è cambiato
				NotificationData n = new NotificationData("VerBoom", lastPrizeDescription, "-", 0);
				
				//Sceduliamo la notifica
				Notifications.ScheduleNotification(n.ToJSON().ToString(), DateTime.Now.AddDays(1).AddMinutes(-20), 7, false);
			}

		}

	}

	/// <summary>
	/// Only the first tile counts as to-unlock.
	/// </summary>
	public bool ToUnlock(int id)
	{
		return id == 0;
	}
}
