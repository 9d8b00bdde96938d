/*
 * Spins a UI prize wheel and reveals the prize it lands on. Go starts the Animate coroutine, which
 * moves through phase values: 0 speeds the wheel up, 1 spins it at a steady speed, and 2 brakes
 * it. StopRuota moves phase 1 to phase 2. It picks a weighted slot and an angle, then computes the
 * braking length and the coefficients a and b that Animate reads. When the wheel stops,
 * SwitchToPrizes fades the wheel out, shows the matching prize child and animates the prize's
 * indicator. It then deactivates the wheel's parent, which triggers OnDisable to stop the
 * coroutines and the spin sound.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RuotaAnimation : MonoBehaviour
{
	/// <summary>
	/// Looked up in both Start and OnEnable. OnEnable runs before Start on first activation, and
	/// Animate begins rotating in its first synchronous step.
	/// </summary>
	private UnityEngine.RectTransform m_transform;

	public Sprite[] wheelsSprites;

	/// <summary>
	/// moveCurve shapes the final 1-degree settle. accelerateCurve scales StepRef during the first
	/// 3 seconds of the spin.
	/// </summary>
	public AnimationCurve moveCurve, accelerateCurve;
	
	/// <summary>
	/// duration is first a random 3 to 6 seconds. StopRuota overwrites it with the braking time,
	/// and Animate then sets it to 0.3 for the settle. passed is the time accumulated in the
	/// current phase.
	/// </summary>
	private float duration, passed;
	
	public UnityEngine.UI.Button button;
	public UnityEngine.Animator animator;

    public enum WheelMode
    {
        LevelUnlock,
        DailyCoins
    }
    /// <summary>
    /// Its integer value picks the sprite in SetupGraphics. DailyCoins also shifts the prize index
    /// by 8.
    /// </summary>
    public WheelMode wheelMode = WheelMode.LevelUnlock;
    public GameObject lockIndicator_time;
    public GameObject lockIndicator_friends;
    public GameObject lockIndicator_buy;

    public Texture2D freeFriendIcon;
    public Sprite buyBounusBorder;
    public ParticleSystem particleFX;

    /// <summary>
    /// Bonus timer targets in seconds: 24 hours, 3 hours and 30 minutes. They go to prize slots 5,
    /// 2 and 7 respectively.
    /// </summary>
    public const int BONUS_SECONDS_LOW = 86400;
    public const int BONUS_SECONDS_MID = 10800;
    public const int BONUS_SECONDS_HI = 1800;

    /// <summary>
    /// Discounted prices shown in place of the base cost of 70: 30 for prize slot 1 and 50 for slot
    /// 4.
    /// </summary>
    public const int BONUS_DISCOUNTEDPRICE_HI = 30;
    public const int BONUS_DISCOUNTEDPRICE_LOW = 50;

    /// <summary>
    /// -1 means the slot is chosen at random. Any other value makes StopRuota land on that slot. Go
    /// resets it on every spin.
    /// </summary>
    public int fixedTarget = -1;
	
	void Start()
	{
		m_transform = GetComponent<UnityEngine.RectTransform>();
	}
	
	void OnEnable()
	{
		// Needed because Go runs right away and Animate rotates m_transform within this same call,
		// before Start has run.
		if (m_transform == null)
		{
			m_transform = GetComponent<UnityEngine.RectTransform>();
		}
		
		duration = UnityEngine.Random.Range(3.0f, 6.0f);
		
		Go();
	}
	
	/// <summary>
	/// Any deactivation, including the one SwitchToPrizes ends with, halts the spin and the looping
	/// sound.
	/// </summary>
	void OnDisable()
	{
		StopAllCoroutines();
        SoundsManager.Stop(spinSoundID);
    }
	
	/// <summary>
	/// Length of the speed-up phase in seconds, which also normalises the curve, volume and pitch
	/// during that phase.
	/// </summary>
	private float accelerate_duration = 3f;
	/// <summary>
	/// -1 before the first Go, 0 while speeding up, 1 while spinning freely (the button is usable),
	/// 2 after a stop is requested.
	/// </summary>
	public int phase = -1;
     int spinSoundID;
    public void Go()
	{	
		phase = 0;
		passed = 0;
		// Looping sound. Its handle is kept so Animate can change its pitch and volume and
		// OnDisable can stop it.
		spinSoundID = SoundsManager.PlayEffect("wheel_spin", 0, true);
		StartCoroutine(Animate());
        // A level-unlock spin is forced to slot 3 while SocialManager.GetScore(15) is 0 or less. A
        // daily spin is forced to slot 7 until free_wheel_showed has been saved as true.
        if (SocialManager.GetScore(15) <= 0 && wheelMode == WheelMode.LevelUnlock)
        {
            fixedTarget = 3;
        }
        else if (wheelMode == WheelMode.DailyCoins && !BetterPrefs.GetBool("free_wheel_showed", false))
        {
            fixedTarget = 7;
        }
        else
        {
            fixedTarget = -1;
        }
    }

    private IEnumerator Animate()
	{	
		animator.SetTrigger("LightsOn");
		
		button.interactable = false;
		button.GetComponent<Image>().color = Color.white * 0.75f;
		
		// The button stays disabled and dimmed to 75% during this phase. Volume rises to 0.6 and
		// pitch rises to 1 in step with passed.
		while (passed < accelerate_duration)
		{
			passed += UnityEngine.Time.deltaTime;
			// Rotates by the previous frame's Step before recomputing it. The spin speed at the
			// end of this loop is StepRef times the curve's last sampled value.
			m_transform.Rotate(Step * UnityEngine.Time.deltaTime);
			
			Step = StepRef * accelerateCurve.Evaluate(passed / accelerate_duration);
			SoundsManager.SetVolume(spinSoundID, passed / accelerate_duration * 0.6f);
			SoundsManager.SetPitch(spinSoundID, passed / accelerate_duration);
			// If the UiController's GraphicsAnimator reports this state, the wheel's parent is
			// deactivated, and OnDisable then ends this coroutine.
			if (UiController.Instance.GraphicsAnimator.IsCurrentState("LevelLockedClosed"))
			{
				transform.parent.gameObject.SetActive(false);
			}
			
			yield return null;
		}
		
		// passed is reset here, but StopRuota resets it again when it sets phase 2.
		passed = 0;
		
		phase = 1;
		
		SoundsManager.SetPitch(spinSoundID, 1);
		
		button.interactable = true;
		button.GetComponent<Image>().color = Color.white;
		
		// Keeps spinning at the last Step until StopRuota moves phase to 2.
		while (phase != 2)
		{			
			m_transform.Rotate(Step * UnityEngine.Time.deltaTime);
			
			if (UiController.Instance.GraphicsAnimator.IsCurrentState("LevelLockedClosed"))
			{
				transform.parent.gameObject.SetActive(false);
            }
			
			yield return null;
		}

        // Keeps the Blocker's width and sets its height to 1280 once the stop is requested.
        transform.parent.Find("Blocker").GetComponent<UnityEngine.RectTransform>().sizeDelta = new Vector2(transform.parent.Find("Blocker").GetComponent<UnityEngine.RectTransform>().sizeDelta.x, 1280f);
        button.interactable = false;
		button.GetComponent<Image>().color = Color.white * 0.75f;

        // duration now holds the braking time computed in StopRuota.
        while (passed < duration)
		{
			passed += UnityEngine.Time.deltaTime;
            x = a * passed * passed + b * passed;
		
			m_transform.localEulerAngles = Now + new Vector3(0, 0, x);
			
			// Pitch falls from 1 to 0.5 and volume falls from 1 to 0 over the braking time.
			SoundsManager.SetPitch(spinSoundID, 1 - passed / 2 / duration);
			SoundsManager.SetVolume(spinSoundID, 1 - passed / duration);
			yield return null;
            
        }
		
		
		

        // final position
        m_transform.localEulerAngles = Now + ToDo;
		// The line above snaps to the exact planned angle to remove frame overshoot. The settle
		// below then turns a further extra degrees over 0.3 seconds, ending on the angle c that
		// StopRuota drew.
		Now = m_transform.localEulerAngles;
        
		duration = 0.3f;
		// lerper was reset to 0 in StopRuota, so this loop runs once for each stop.
		while (lerper < 1)
		{
			lerper += UnityEngine.Time.deltaTime / duration;
			m_transform.localEulerAngles = UnityEngine.Vector3.Lerp(Now, Now + new UnityEngine.Vector3(0, 0, extra), moveCurve.Evaluate(lerper));
			yield return null;
		}
        // Prize children 0 to 7 belong to level-unlock spins and 8 to 15 to daily spins.
        if (wheelMode == WheelMode.LevelUnlock)
        {
            StartCoroutine(SwitchToPrizes(dest));
        }
        else
        {
            StartCoroutine(SwitchToPrizes(8 + dest));
        }
        SoundsManager.Stop(spinSoundID);
    }
    /// <summary>
    /// Fades the wheel out, shows the one prize child matching prizeIndex, and plays that prize's
    /// reveal. It then grows the prize button and deactivates the wheel's parent. At 3 units per
    /// second each fade takes about a third of a second.
    /// </summary>
    private IEnumerator SwitchToPrizes(int prizeIndex)
    {
        float a = 1.0f;
        while (a > 0)
        {            
            transform.localScale = Vector3.one * a;
            transform.parent.Find("Pointer").localScale = Vector3.one * a;
            transform.parent.Find("Button").localScale = Vector3.one * a;
            transform.parent.GetComponent<CanvasGroup>().alpha = a;
            a -= UnityEngine.Time.deltaTime * 3;
            yield return 0;
        }
        transform.localScale = Vector3.zero;
        transform.parent.Find("Pointer").localScale = Vector3.zero;
        transform.parent.Find("Button").localScale = Vector3.zero;
        transform.parent.GetComponent<CanvasGroup>().alpha = 0;
        UnityEngine.Transform prizesRoot = transform.parent.parent.Find("Prize");
        prizesRoot.GetComponent<CanvasGroup>().alpha = 0;
        prizesRoot.gameObject.SetActive(true);
        prizesRoot.transform.localScale = Vector3.one;
        prizesRoot.Find("Button").localScale = Vector3.zero;
        // Daily slots 0, 2, 4 and 6 (indices 8, 10, 12 and 14) play no win sound.
        if (prizeIndex != 8 && prizeIndex != 10 && prizeIndex != 12 && prizeIndex != 14)
        {
            SoundsManager.PlayEffect("wheel_win", -1);
        }

        // Counts the children in hierarchy order, so child order under Prizes must match the prize
        // indices.
        int c = 0;
        foreach (UnityEngine.Transform prize in prizesRoot.Find("Prizes"))
        {
            prize.gameObject.SetActive(c == prizeIndex);
            c++;
        }
        a = 0;
        while (a < 1)
        {
            a += UnityEngine.Time.deltaTime * 3;
            prizesRoot.GetComponent<CanvasGroup>().alpha = a;
            yield return 0;
        }
        // The wheel's scale and alpha are restored here while its parent is still active, so it
        // shows normally when reopened.
        transform.localScale = Vector3.one;
        transform.parent.Find("Pointer").localScale = Vector3.one;
        transform.parent.Find("Button").localScale = Vector3.one;
        transform.parent.GetComponent<CanvasGroup>().alpha = 1;

        // Each reveal clones a lock indicator under the prize's Content. It then adds a disabled
        // sc_Lerper whose target is the original indicator's transform.
        if (prizeIndex == 2 || prizeIndex == 5 || prizeIndex == 7)//TIMER
        {
            GameObject timerClone = Instantiate(lockIndicator_time);
            timerClone.transform.SetParent(prizesRoot.Find("Prizes").GetChild(prizeIndex).Find("Content"));
            timerClone.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            timerClone.transform.localScale = Vector3.one;
            sc_Lerper lerper = timerClone.AddComponent<sc_Lerper>();
            lerper.enabled = false;
            lerper.speed = 2;
            lerper.targetPosition = lockIndicator_time.transform;
            timerClone.transform.SetAsFirstSibling();
            int targetSeconds = 0;
            // Starts from 3 days (259200 s), which the formatter below shows as 72:00:00 because
            // it prints total hours.
            int startingSeconds = 86400 * 3;
            int delta = 10;

            if (prizeIndex == 2)
            {
                targetSeconds = BONUS_SECONDS_MID;
            }
            else if (prizeIndex == 5)
            {
                targetSeconds = BONUS_SECONDS_LOW;
            }
            else
            {
                targetSeconds = BONUS_SECONDS_HI;
            }
            float transition = 0;
            System.TimeSpan span = new System.TimeSpan(0, 0, startingSeconds);
            string text;
            text = string.Format("{0:00}:{1:00}:{2:00}", span.TotalHours, span.Minutes, span.Seconds);
            timerClone.transform.Find("Background/TimerText").GetComponent<Text>().text = text;

            yield return new WaitForSeconds(0.9f);
            GameObject line = Instantiate(prizesRoot.Find("Prizes").GetChild(prizeIndex).Find("Content/Line").gameObject);
            line.transform.parent = timerClone.transform.Find("Background/TimerText").transform;
            line.transform.localScale = Vector3.one;
            line.GetComponent<RectTransform>().anchoredPosition = new Vector2(16, 16);
            float w = 0;
            // Grows a strike-through line at 450 units per second until it covers 90% of the timer
            // text's width.
            while (line.GetComponent<RectTransform>().sizeDelta.x < timerClone.transform.Find("Background/TimerText").GetComponent<RectTransform>().sizeDelta.x * 0.9f)
            {
                w += UnityEngine.Time.deltaTime * 450;
                line.GetComponent<RectTransform>().sizeDelta = new Vector2(w, line.GetComponent<RectTransform>().sizeDelta.y);
                yield return 0;
            }
            yield return new WaitForSeconds(0.2f);
            Destroy(line.gameObject);

            // Counts down over about 1.67 seconds (0.6 per second). transition is clamped so the
            // last value equals targetSeconds exactly.
            while (transition < 1)
            {
                transition += UnityEngine.Time.deltaTime * 0.6f;
                if (transition > 1)
                {
                    transition = 1;
                }
                // Example for slot 2: halfway through, s = (int)Mathf.Lerp(259200, 10800, 0.5) =
                // 135000, which is shown as 37:30:00.
                int s = (int)Mathf.Lerp(startingSeconds, targetSeconds, transition);
                span = new System.TimeSpan(0, 0, s);
                text = string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
                timerClone.transform.Find("Background/TimerText").GetComponent<Text>().text = text;
                yield return 0;
            }
            BouncyScale bs = timerClone.transform.Find("Background/TimerText").gameObject.AddComponent<BouncyScale>();
            bs.initialScale = 0.9f;
            bs.Go();

            for (int k = 0; k < 3; k++)
            {
                GameObject fx = Instantiate(particleFX.gameObject);
                fx.transform.parent = timerClone.transform.Find("Background/TimerText").transform;
                // Offset unit is the text width / 300. For k = 0, 1 and 2 the burst sits one unit
                // to the right of the text, at its centre, and one unit to the left, 0.1 seconds
                // apart.
                fx.transform.position = timerClone.transform.Find("Background/TimerText").transform.position - UnityEngine.Vector3.left * (timerClone.transform.Find("Background/TimerText").GetComponent<RectTransform>().rect.width / 300) + UnityEngine.Vector3.left * ((timerClone.transform.Find("Background/TimerText").GetComponent<RectTransform>().rect.width / 300)) * k;
                fx.transform.localScale = Vector3.one;
                yield return new WaitForSeconds(0.1f);
            }
        }
        else if (prizeIndex == 0 || prizeIndex == 6)
        {
            GameObject friendsClone = Instantiate(lockIndicator_friends);
            friendsClone.transform.SetParent(prizesRoot.Find("Prizes").GetChild(prizeIndex).Find("Content"));
            friendsClone.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            friendsClone.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            friendsClone.transform.localScale = Vector3.one;
            sc_Lerper lerper = friendsClone.AddComponent<sc_Lerper>();
            lerper.enabled = false;
            lerper.speed = 2;
            lerper.targetPosition = lockIndicator_friends.transform;
            // Slot 0 fills one friend slot with freeFriendIcon and slot 6 fills two. Each pops in
            // from scale 0 with a particle burst at its Frame.
            int friendsToUnlock = prizeIndex == 0 ? 1 : 2;
            for (int k = 0; k < friendsToUnlock; k++)
            {
                friendsClone.transform.GetChild(k).Find("Mask/FriendPic").GetComponent<RawImage>().texture = freeFriendIcon;
                friendsClone.transform.GetChild(k).Find("Mask").gameObject.SetActive(true);
                BouncyScale bs = friendsClone.transform.GetChild(k).Find("Mask/FriendPic").gameObject.AddComponent<BouncyScale>();
                friendsClone.transform.GetChild(k).Find("Mask/FriendPic").transform.localScale = Vector3.zero;
                bs.initialScale = 0;
                bs.Go();
                GameObject fx = Instantiate(particleFX.gameObject);
                fx.transform.parent = friendsClone.transform.GetChild(k).Find("Frame").transform;
                fx.transform.position = friendsClone.transform.GetChild(k).Find("Frame").transform.position;
                fx.transform.localScale = Vector3.one;
            }
        }
        else if (prizeIndex == 1 || prizeIndex == 4)
        {
            GameObject buyClone = Instantiate(lockIndicator_buy);
            buyClone.transform.SetParent(prizesRoot.Find("Prizes").GetChild(prizeIndex).Find("Content"));
            buyClone.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            buyClone.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            buyClone.transform.localScale = Vector3.one;
            sc_Lerper lerper = buyClone.AddComponent<sc_Lerper>();
            lerper.enabled = false;
            lerper.speed = 2;
            lerper.targetPosition = lockIndicator_buy.transform;
            buyClone.transform.SetAsFirstSibling();
            // Removing the Button and ButtonFx leaves the clone as a display that cannot be
            // clicked.
            Destroy(buyClone.GetComponent<Button>());
            Destroy(buyClone.GetComponent<ButtonFx>());
            buyClone.GetComponent<Image>().sprite = buyBounusBorder;
            buyClone.GetComponent<Image>().SetNativeSize();
            int baseCost = 70;
            int targetCost = prizeIndex == 1 ? BONUS_DISCOUNTEDPRICE_HI : BONUS_DISCOUNTEDPRICE_LOW;
            buyClone.transform.Find("InviteText").GetComponent<Text>().text = baseCost.ToString();
            yield return new WaitForSeconds(0.3f);
            GameObject line = Instantiate(prizesRoot.Find("Prizes").GetChild(prizeIndex).Find("Content/Line").gameObject);
            line.transform.parent = buyClone.transform.Find("InviteText").transform;
            line.transform.localScale = Vector3.one;
            line.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 16);
            float w = 0;
            while (line.GetComponent<RectTransform>().sizeDelta.x < buyClone.transform.Find("InviteText").GetComponent<RectTransform>().sizeDelta.x * 1.3f)
            {
                w += UnityEngine.Time.deltaTime * 300;
                line.GetComponent<RectTransform>().sizeDelta = new Vector2(w, line.GetComponent<RectTransform>().sizeDelta.y);
                yield return 0;
            }
            yield return new WaitForSeconds(0.2f);
            Destroy(line.gameObject);
            buyClone.transform.Find("InviteText").GetComponent<Text>().text = targetCost.ToString();
            BouncyScale bs = buyClone.transform.Find("InviteText").gameObject.AddComponent<BouncyScale>();
            bs.initialScale = 0.95f;
            bs.rebound = true;
            bs.reboundDecay = 0.25f;
            bs.Go();
            GameObject fx = Instantiate(particleFX.gameObject);
            fx.transform.parent = buyClone.transform.Find("InviteText").transform;
            fx.transform.position = buyClone.transform.Find("InviteText").transform.position;
            fx.transform.localScale = Vector3.one;
            yield return new WaitForSeconds(0.4f);
        }
        else if (prizeIndex == 3)
        {
            // An empty object at zero scale gets a disabled sc_Lerper targeting itself, and
            // Content bounces.
            GameObject nullClone = new GameObject();
            nullClone.transform.SetParent(prizesRoot.Find("Prizes").GetChild(prizeIndex).Find("Content"));
            nullClone.transform.localScale = Vector3.zero;
            sc_Lerper lerper = nullClone.AddComponent<sc_Lerper>();
            lerper.enabled = false;
            lerper.targetPosition = nullClone.transform;
            nullClone.transform.SetAsFirstSibling();
            BouncyScale bs = prizesRoot.Find("Prizes").GetChild(prizeIndex).Find("Content").gameObject.AddComponent<BouncyScale>();
            bs.initialScale = 0.95f;
            bs.rebound = true;
            bs.reboundDecay = 0.25f;
            bs.Go();
            yield return new WaitForSeconds(0.1f);
        }
        else if (prizeIndex == 8)//Loss
        {

        }
        // Every branch, including slot 8 and indices 9 to 15 which have no reveal, ends by growing
        // the prize Button.
        a = 0;
        a = 0;
        while (a < 1)
        {
            a += UnityEngine.Time.deltaTime * 3;
            prizesRoot.Find("Button").localScale = Vector3.one * a;
            yield return 0;
        }
        // Deactivating the parent triggers OnDisable, which stops every coroutine on this
        // component.
        transform.parent.gameObject.SetActive(false);
    }
	
	/// <summary>
	/// Step is the current spin speed in degrees per second around Z. StepRef is the full speed
	/// that accelerateCurve scales.
	/// </summary>
	public Vector3 Step = new Vector3(0, 0, - 360f), StepRef = new Vector3(0, 0, - 360f);
	/// <summary>
	/// Saves the daily or level-unlock preferences on every call. Only phase 1 plans the stop, and
	/// phase -1 restarts the spin. In phases 0 and 2 the call changes nothing else.
	/// </summary>
	public void StopRuota()
	{
        if (wheelMode == WheelMode.DailyCoins)
        {
            BetterPrefs.SetDateTime("dailyWheel", System.DateTime.Now, true);
            BetterPrefs.SetBool("free_wheel_showed", true);
        }
        else
        {
            BetterPrefs.SetInt("LastWheelPrizeWon", -2);
        }
        if (phase == 1)
		{
            // Rejection sampling: draw a slot uniformly and keep it with probability
            // acceptance[mode, slot]. With a fixed target the loop ends after one draw. Daily
            // weights sum to 5.075, so slot 7 comes up about 1% of the time.
            do
            {
                dest = UnityEngine.Random.Range(0, min.Length);
            } while (fixedTarget == -1 && UnityEngine.Random.Range(0.0f, 1.0f) > acceptance[(int)wheelMode, dest]);
            if(fixedTarget != -1)
            {
                dest = fixedTarget;
            }
            else
            {
                Anal.LogEvent("Coins", "LuckyWheel", wheelMode.ToString(), dest);
            }
            // Angle inside the chosen slice, for example 5 to 40 degrees for slot 0.
            float c = UnityEngine.Random.Range(min[dest], max[dest]);
			
			Now = m_transform.localEulerAngles;
            
            c -= Now.z + extra;
			ToDo = new UnityEngine.Vector3(0, 0, -720f + c);
			
            duration = 2f * ToDo.z / Step.z;
			
			lerper = 0f;
			passed = 0f;

            a = -Step.z / (2 * duration);
            b = Step.z;

            phase = 2;
		}
        else if (phase == -1)
        {
            // Resets the timers and runs the speed-up again without replaying the sound or
            // recomputing fixedTarget.
            lerper = 0;
			passed = 0;
            duration = UnityEngine.Random.Range(3.0f, 6.0f);
            phase = 0;

            StopAllCoroutines();
            StartCoroutine(Animate());
        }
	}
	
	/// <summary>
	/// Braking coefficients set by StopRuota. x is the rotation since braking began.
	/// </summary>
	private float a = 1f, b = 1f, x = 1f;
	
	private UnityEngine.Vector3 ToDo = UnityEngine.Vector3.zero, Now = UnityEngine.Vector3.zero;
	
	private float lerper;
	
	/// <summary>
	/// Eight 45-degree slices with a 5-degree margin at each edge, so the pointer never lands on a
	/// border.
	/// </summary>
	private float[] min = {     5f,    50f,    95f,   140f,   185f,   230f,   275f,   320f  };
	private float[] max = {    40f,    85f,   130f,   175f,   220f,   265f,   310f,   355f  };
	
	/// <summary>
	/// Row per WheelMode, column per slot. For level unlock, slot 3 weighs 0.5 against 1 for each
	/// other slot, giving about 6.7%.
	/// </summary>
	private float[,]  acceptance = new float[,] {{ 1, 1, 1, 0.5f, 1, 1, 1, 1}, { 1, 0.45f, 1, 0.325f, 1, 0.25f, 1, 0.05f } };
	
	/// <summary>
	/// Degrees added by the final eased settle. StopRuota subtracts it beforehand so the end angle
	/// still equals c.
	/// </summary>
	private float extra = 1f;
    private int dest;

    /// <summary>
    /// Uses the WheelMode value as an index, so wheelsSprites needs an entry for each mode in enum
    /// order.
    /// </summary>
    public void SetupGraphics()
    {
        GetComponent<Image>().sprite = wheelsSprites[(int)wheelMode];
    }
}
