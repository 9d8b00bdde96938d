using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One daily-prize tile. Init labels it as day id+1 with a multiplier and a reward of 8 × (id+1)
/// coins, so id 2 shows 24. The Instant methods set its look through animator triggers and whether
/// it can be claimed. GetPrize pays the reward once and then refuses.
/// </summary>
public class PrizeItem : MonoBehaviour
{
	public const int PRIZE_MONEY_BASE = 8;

	private bool allowPrize;

	public Image Background;
	public Image multiplayerBackground;

	public Text title;
	public Text multiplier;
	public Text MoneyWon;

	public int id;
	public PrizeManager pManager;

	public GameObject PrizeToUnlock;
	public Animator PrizeAnimator;

	public void Init(PrizeManager pManager, int id)
	{
		Background = transform.Find("Background").GetComponent<Image>();
		this.id = id;
		this.pManager = pManager;

		// The first day has no multiplier, so its badge is hidden.
		if (id == 0)
        {
			multiplier.gameObject.SetActive(false);
			multiplayerBackground.enabled = false;
		}

        title.text = "GIORNO " + (id + 1);
        multiplier.text = "X" + (id + 1);
        MoneyWon.text = (PRIZE_MONEY_BASE * (id + 1)) + "";
	}

	public void InstantLock()
	{
		PrizeAnimator.SetTrigger("Lock");
		allowPrize = false;
	}

	public void InstantUnlock()
	{
		PrizeAnimator.SetTrigger("Unlock");
		allowPrize = true;
	}

	public void InstantMoney()
	{
		PrizeAnimator.SetTrigger("Money");
		multiplier.gameObject.SetActive(false);
		allowPrize = false;
	}

	public bool GetPrize()
	{
		// Claiming is allowed only after InstantUnlock and only once; Lock and Money both forbid
		// it.
		if (!allowPrize)
			return false;

		int prize = PRIZE_MONEY_BASE * (id + 1);
		Manager.Instance.Coins += prize;

        if (prize > 0 && GooglePlayGames.IsLoggedIn)
        {
            GooglePlayGames.SubmitEvent(GooglePlayGames.COINS_IN, prize);
        }
        
		allowPrize = false;

		return true;
	}
}
