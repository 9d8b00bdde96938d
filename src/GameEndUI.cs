/*
 * Runs the end-of-level panel that slides in after a won level. Awake caches the child widgets,
 * parks the panel one screen width to the left and deactivates it. ShowGameWon works out the stars
 * and the first-time coin rewards by comparing the current score, the stored best and the level's
 * star thresholds, and lays out the bottom area according to the social login state. It then
 * starts _ShowGameWon, which slides the panel in, unlocks stars one by one through _UnlockStar,
 * stamps the coin total, saves scores and finally re-enables the buttons. The leaderboard is
 * refilled by _SetScores, which waits until FBFriend.scoresLoaded is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Cloud.Analytics;
using System.Collections.Generic;
using System.Collections;

public class GameEndUI : MonoBehaviour {

	public AnimationCurve entranceCurve;
	public AnimationCurve starCurve;
	public AnimationCurve delayCurve;
	/// <summary>
	/// Slide-in length in seconds, because each frame adds Time.deltaTime / entranceDuration to the
	/// progress; with 1 the panel arrives in about one second.
	/// </summary>
	public float entranceDuration = 1;

	/// <summary>
	/// Rects nudged left during the entrance, each by up to 250 units scaled by delayCurve; earlier
	/// entries are evaluated further along that curve.
	/// </summary>
	public RectTransform[] delayedAnimations = new RectTransform[0];

	Button retryButton;
	Button continueButton;
	Transform homeButton;
	public GameObject back;

	Text pointsText;
	Text coinsText;
	Text bestText;
	Text levelText;
	Text continueButtonText;

	LeaderboardScrollView leaderboard;
	GameObject coinsObj;
	GameObject bestObj;

	RectTransform rT;

	/// <summary>
	/// Stays -1 until ShowGameWon stores a level; _SetScores does nothing while it is negative.
	/// </summary>
	[HideInInspector] public int currentLevel = -1;

	Transform[] stars;
	Transform bottom;
	public Image arrowImage;
	public RectTransform Bottom;

	/// <summary>
	/// Both offsets are moved by the same amount, so the panel shifts one screen left without
	/// resizing; _ShowGameWon later lerps them back to zero. Deactivating at the end keeps the
	/// panel hidden until ShowGameWon turns it on.
	/// </summary>
	void Awake()  {
		rT = GetComponent<RectTransform>();
		
		rT.offsetMin -= new Vector2( ScreenHelper.ScreenWidth, 0);
		rT.offsetMax -= new Vector2( ScreenHelper.ScreenWidth, 0);

		float banner_height = ScreenHelper.GetBannerHeight();

		Transform center = transform.Find("Center");
		levelText = transform.Find("Top").Find("Level").GetComponent<Text>();
		center.GetComponent<RectTransform>().offsetMin += new Vector2(0,banner_height);
		retryButton = center.Find("Retry Button").GetComponent<Button>();
		continueButton = center.Find("Continue Button").GetComponent<Button>();
		continueButtonText = continueButton.transform.GetChild(0).GetComponent<Text>();
		pointsText = center.Find("Back/Scores/Score/Value").GetComponent<Text>();
		coinsText = center.Find("Coins/Back").Find("Value").Find("Text").GetComponent<Text>();
		coinsObj = center.Find("Coins").gameObject;
		bestText = center.Find("Back/Scores/Best/Value").GetComponent<Text>();
		bestObj = center.Find("Back/Scores/Best").gameObject;
		stars = new Transform[3];
		Transform starsTf = center.Find("Stars");
		stars[0] = starsTf.Find("Star1").Find("Unlocked");
		stars[1] = starsTf.Find("Star2").Find("Unlocked");
		stars[2] = starsTf.Find("Star3").Find("Unlocked");
		bottom = transform.Find("Bottom");
		homeButton = bottom.Find("Home Button");

		Transform backRect = bottom.Find("Back");
		// The back strip is stretched to twice the screen width on its right edge.
		backRect.GetComponent<RectTransform>().offsetMax = new Vector2(ScreenHelper.ScreenWidth*2,0);
		bottom.GetComponent<RectTransform>().anchoredPosition += new Vector2(0,banner_height);

		leaderboard = bottom.Find("Leaderboard").Find("ScrollRect").GetComponent<LeaderboardScrollView>();
		leaderboard.lpu = null;
		// The leaderboard gets this panel as geu, and lpu is cleared.
		leaderboard.geu = this;

		gameObject.SetActive(false);
	}

	/// <summary>
	/// On a successful login the leaderboard layout is shown and scores are reloaded. On failure
	/// the home image and Facebook button come back, and the back strip gets a height of the banner
	/// height plus 115.
	/// </summary>
	public void FacebookButton() {
		SocialManager.FBook.Login( true, delegate(){
			if(bottom != null) {
				EnableLeaderboard();
			}
			
			if(leaderboard != null) {
				StartCoroutine("_SetScores");
			}
		}, delegate(string s){
			if(bottom != null) {
				try {
					bottom.Find("Home Button").GetComponent<Image>().enabled = true;
					bottom.Find("Facebook Button").gameObject.SetActive(true);
					bottom.Find("Leaderboard").gameObject.SetActive(false);
					RectTransform t = bottom.Find("Back").GetComponent<RectTransform>();
					t.anchoredPosition = new Vector2(t.anchoredPosition.x, -ScreenHelper.GetBannerHeight());
					t.sizeDelta = new Vector2(t.sizeDelta.x, ScreenHelper.GetBannerHeight()+105+10);
				} catch(System.Exception) {
					Debug.LogError("ERR");
				}
			}
		});
	}
	
	/// <summary>
	/// Empties and resets the view first so stale rows disappear, then polls once per frame until
	/// FBFriend.scoresLoaded before filling the data for currentLevel. It is started by name from
	/// both callers.
	/// </summary>
	IEnumerator _SetScores() {
		if(currentLevel < 0) {
			yield break;
		}
		if(Manager.Log) {
			Debug.Log("called _setscores");
		}
		leaderboard.data.Clear();
		leaderboard.Reset();
		while(!FBFriend.scoresLoaded) {
			yield return 0;
		}
		leaderboard.data = SocialManager.GenerateLeaderboard(currentLevel);
		if(Manager.Log) {
			Debug.Log("generated _setscores, reset");
		}
		leaderboard.Reset();
	}

	/// <summary>
	/// Returns without showing anything if there is no MatchManager. It stops earlier coroutines,
	/// locks all buttons and grid input, and hides the buttons at zero scale. Their Bouncy
	/// components are removed here and added back at the end of _ShowGameWon.
	/// </summary>
	public void ShowGameWon(int currentType, int currentLevel) {

		if(MatchManager.Instance == null) {
			return;
		}
		StopAllCoroutines();
		continueButton.interactable = false;
		continueButton.transform.localScale = Vector3.zero;
		retryButton.interactable = false;
		homeButton.Find("Button").GetComponent<Button>().interactable = false;
		if(GameUI.Instance != null && GameUI.Instance.grid != null) {
			GameUI.Instance.grid.EnableInput(false);
		}

		this.currentLevel = currentLevel;
		retryButton.transform.localScale = Vector3.zero;
		Destroy(homeButton.GetChild(0).GetComponent<Bouncy>());
		homeButton.localScale = Vector3.zero;

		Destroy(bottom.Find("Facebook Button").GetComponent<Bouncy>());
		bottom.Find("Facebook Button").transform.localScale = Vector3.zero;

		int currentScore = MatchManager.Instance.Scores.score;
		int prevScore = SocialManager.GetScore(currentLevel);
		// A stored -1, which _ShowGameWon treats as a locked level, counts as 0 here.
		prevScore = Mathf.Clamp(prevScore, 0, int.MaxValue);
		MatchManager.LevelRules? lr = Rules.GetLevelRules(currentLevel);

		float[] thresholds = MatchManager.Instance.levelRules.stars_thresholds;

		// The best row appears only if either score reaches the first star. It shows the larger
		// score: with a previous 1200 and a current 900 it shows 1200; with a previous 0 it shows
		// 900.
		if(prevScore >= thresholds[0] || currentScore >= thresholds[0]) {
			bestObj.SetActive(true);
			if(prevScore > 0 &&currentScore <= prevScore) {
				bestText.text = prevScore.ToString();
			} else {
				bestText.text = currentScore.ToString();
			}
		} else {
			bestObj.SetActive(false);
		}

		levelText.text = "LIVELLO "+(currentLevel+1).ToString();

		pointsText.text = "0";
		coinsText.transform.parent.gameObject.SetActive(false);
		int unlockedstars = 0;
		// A star pays coins only when it is reached for the first time, meaning the current score
		// meets its threshold and the previous best did not. With thresholds 1000/2000/3000, a
		// previous best of 1500 and a current score of 3200, this gives three stars and flags
		// false/true/true, which becomes 6 coins later.
		bool[] coinsOnStar = new bool[3];

		if(currentScore >= thresholds[0]) {
			coinsObj.SetActive(true);
			unlockedstars++;
			if(prevScore < thresholds[0]) {
				coinsOnStar[0] = true;
			}
		} else {
			coinsObj.SetActive(false);
		}
		if(currentScore >= thresholds[1]) {
			unlockedstars++;
			if(prevScore < thresholds[1]) {
				coinsOnStar[1] = true;
			}
		}
		if(currentScore >= thresholds[2]) {
			unlockedstars++;
			if(prevScore < thresholds[2]) {
				coinsOnStar[2] = true;
			}
		}

		coinsText.text = "+0";
		gameObject.SetActive(true);
		// Logged out: show the Facebook button with its heart icon off, and hide the leaderboard
		// and back strip.
		if(!SocialManager.FBook.IsConnected) {
			bottom.Find("Home Button").GetComponent<Image>().enabled = true;
			bottom.Find("Facebook Button").gameObject.SetActive(true);
			bottom.Find("Facebook Button/Icon_hearth").gameObject.SetActive(false);
			bottom.Find("Leaderboard").gameObject.SetActive(false);
			bottom.Find("Back").gameObject.SetActive(false);
		} else {
			EnableLeaderboard();
		}
		
		StartCoroutine(_ShowGameWon(currentLevel, currentScore, unlockedstars, coinsOnStar));
	}

	/// <summary>
	/// Swaps the home image and Facebook button for the leaderboard and hides the arrow hint. It
	/// places the back strip 32 units below the banner offset with a height of the banner height
	/// plus 60.
	/// </summary>
	private void EnableLeaderboard() {
		bottom.Find("Home Button").GetComponent<Image>().enabled = false;
		bottom.Find("Facebook Button").gameObject.SetActive(false);
		bottom.Find("Leaderboard").gameObject.SetActive(true);
		bottom.Find("Back").gameObject.SetActive(true);
		arrowImage.transform.parent.gameObject.SetActive(false);
		RectTransform t = bottom.Find("Back").GetComponent<RectTransform>();
		
		t.anchoredPosition = new Vector2(t.anchoredPosition.x, -ScreenHelper.GetBannerHeight()-32);
		t.sizeDelta = new Vector2(t.sizeDelta.x, ScreenHelper.GetBannerHeight()+60);
		
		if(leaderboard != null) {
			StartCoroutine("_SetScores");
		}
	}

	/// <summary>
	/// Progress can overshoot 1 on the last frame, which is why the offsets are snapped to zero
	/// after the loop.
	/// </summary>
	IEnumerator _ShowGameWon(int currentLevel, int score, int starsUnlocked, bool[] coins) {
		float progress = 0;
		Vector2 startMin = new Vector2(rT.offsetMin.x, rT.offsetMin.y);
		Vector2 startMax = new Vector2(rT.offsetMax.x, rT.offsetMax.y);
		float startSize = rT.sizeDelta.x;
		Vector2[] delayPos = new Vector2[delayedAnimations.Length];
		for(int jj = 0; jj<delayedAnimations.Length; jj++) {
			delayPos[jj] = delayedAnimations[jj].anchoredPosition;
		}
		
		while(progress < 1) {
			progress += Time.deltaTime/entranceDuration;
			rT.offsetMax = Vector2.Lerp(startMax, Vector2.zero, entranceCurve.Evaluate(progress));
			rT.offsetMin = Vector2.Lerp(startMin, Vector2.zero, entranceCurve.Evaluate(progress));
			for(int jj = 0; jj<delayPos.Length; jj++) {
				// Per-element lead on delayCurve: with 4 rects, index 0 gets +0.5 and index 3 gets
				// +0.125.
				float v = progress+((delayPos.Length - jj)/(delayPos.Length*2f));
				delayedAnimations[jj].anchoredPosition = Vector2.Lerp(delayPos[jj], delayPos[jj]-new Vector2(250 * delayCurve.Evaluate(v),0), progress);
			}
			// The background image fades in, with alpha following progress.
			back.GetComponent<Image>().color = new Color(1,1,1,progress);
			yield return 0;
		}
		rT.offsetMax = Vector2.zero;
		rT.offsetMin = Vector2.zero;

		// Coins and stars
		int coinsV = 0;

		// Each star runs in its own coroutine, so waiting 0.65 s against its 0.6 s animation lets
		// consecutive stars barely overlap. Every newly earned star adds 3 coins.
		for(int s = 0; s < starsUnlocked; s++) {
			UnlockStar(s, coins[s]);
			if(coins[s]) {
				coinsV+=3;
			}
			yield return new WaitForSeconds(.65f+(0*s));
		}
		if(coinsV > 0) {
			StartCoroutine(stampAnimation(coinsV));
		}
		
		// Writes the exact score after the count-up that _UnlockStar shows.
		pointsText.text = score.ToString();
		
		Manager.Instance.Coins += coinsV;
		if(coinsV > 0 && GooglePlayGames.IsLoggedIn) {
			GooglePlayGames.SubmitEvent(GooglePlayGames.COINS_IN, coinsV);
		}
		
		int min = (int)MatchManager.Instance.levelRules.stars_thresholds[0];
		int prevMax = SocialManager.GetScore(currentLevel);



		// Reaching the first threshold unlocks the next level by changing its stored score from -1
		// to 0.
		if(SocialManager.GetScore(currentLevel+1) == -1 && score >= min) {
			SocialManager.SetScore(currentLevel+1, 0);
		}
		// A best is saved and uploaded only when it beats the stored one and reaches the first
		// star.
		if(score > prevMax && score >= min) {
			SocialManager.SetScore(currentLevel, score);
			SocialManager.UploadScores();
		}
		
		if(BetterPrefs.instance != null) {
			BetterPrefs.instance.ForceSave();
		}
		
		// With no star now and none before, the continue button becomes a retry: its listeners are
		// replaced by a call to the retry button's listeners, and the retry button is hidden.
		if(starsUnlocked >= 1 || prevMax >= min) {
			continueButtonText.text = "AVANTI";
		} else {
			continueButtonText.text = "RIPROVA";
			continueButton.onClick.RemoveAllListeners();
			continueButton.onClick.AddListener(delegate(){ retryButton.onClick.Invoke();});
			retryButton.gameObject.SetActive(false);
		}
		
		//Final animations
		progress = 0;
		// 0.2 s scale-in of the retry, Facebook and home buttons together.
		while(progress < 1) {
			progress+=Time.deltaTime/0.2f;
			retryButton.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, progress);
			bottom.Find("Facebook Button").transform.localScale = retryButton.transform.localScale;
			homeButton.localScale = retryButton.transform.localScale;
			yield return 0;
		}

		// When logged out, the arrow hint plays at double speed instead of a leaderboard refresh.
		if(SocialManager.FBook.IsConnected && FBFriend.scoresLoaded && leaderboard != null) {
			leaderboard.data = SocialManager.GenerateLeaderboard(currentLevel);
			leaderboard.Reset();
		} else {
			if(!SocialManager.FBook.IsConnected) {
				StartCoroutine(ArrowAnimation_(2));
			}
		}

		retryButton.transform.localScale = Vector3.one;
		bottom.Find("Facebook Button").transform.localScale = retryButton.transform.localScale = Vector3.one;

		// The animator is off while the script scales the button up over about a quarter second,
		// then switched back on.
		continueButton.animator.enabled = false;
		progress = 0;
		while(progress < 1) {
			continueButton.transform.localScale = Vector3.one*progress;
			progress+=Time.deltaTime*4;
			yield return 0;
		}

		continueButton.animator.enabled = true;
		continueButton.transform.localScale = Vector3.one;
		homeButton.localScale = Vector3.one;

		// The Bouncy components removed in ShowGameWon are restored, and only after that does any
		// button become clickable.
		homeButton.GetChild(0).gameObject.AddComponent<Bouncy>();
		retryButton.gameObject.AddComponent<Bouncy>();
		continueButton.gameObject.AddComponent<Bouncy>();
		bottom.Find("Facebook Button").gameObject.AddComponent<Bouncy>();

		continueButton.interactable = true;
		retryButton.interactable = true;
		homeButton.Find("Button").GetComponent<Button>().interactable = true;
	}

	void UnlockStar(int s, bool coins) {
		StartCoroutine(_UnlockStar(s, coins));
	}

	/// <summary>
	/// The coin label shrinks from 3x to 1x in about 0.18 s while its shadow distance moves from
	/// -12 to -2. The Center panel then gets a one-shot BouncyScale and a sound plays. Last, the
	/// nine coin images hop in turn.
	/// </summary>
	IEnumerator stampAnimation(int bonusCoins) {
		float progress = 0;

		coinsText.transform.parent.localScale = Vector3.one*3;
		coinsText.transform.parent.gameObject.SetActive(true);
		// The caller passes only positive values, so the label always gets the "!".
		coinsText.text = "+"+bonusCoins+(bonusCoins>0?"!":string.Empty);

		while(progress < 1) {
			progress += Time.deltaTime*5.5f;
			coinsText.transform.parent.localScale = Vector3.Lerp(Vector3.one*3, Vector3.one, progress);
			coinsText.GetComponent<Shadow>().effectDistance = new Vector2(2,Mathf.Lerp(-12,-2,progress));
			yield return 0;
		}

		coinsText.transform.parent.localScale = Vector3.one;

		Transform center = transform.Find("Center");
		BouncyScale bs = center.gameObject.AddComponent<BouncyScale>();
		bs.loop = BouncyScale.Loop.OneShotAndDestroy;
		bs.initialScale = 0.95f;
		bs.rebound = true;
		bs.speed = 20;
		bs.reboundDecay = 0.2f;
		bs.bounceSize = 0.4f;

		SoundsManager.PlayEffect("stamp_money", -1, false);


		GameObject[] coins = new GameObject[9];
		float[] coinsHeight = new float[9];
		for(int i = 0; i<3; i++) {
			for(int j = 0; j< 3; j++) {
				coins[(i*3)+j] = coinsObj.transform.Find("Back").GetChild(i).GetChild(j).gameObject;
				coinsHeight[(i*3)+j] = coins[(i*3)+j].transform.localPosition.y;
			}
		}
		progress = 0;
		// Lasts 9π/4, about 7 s. Each coin's phase is progress times (1 - i/(9π)), clamped to [0,
		// π], so it makes one sine hop of 0.6 of its height and settles back. Coin 8 lags: its
		// phase reaches π only when progress is about 4.38.
		while(progress < 9*Mathf.PI) {
			progress += Time.deltaTime*4;
			for(int i = 0; i < coins.Length; i++) {
				float localProgress = Mathf.Clamp(
					progress-(i*(progress/(9*Mathf.PI))),
				    0,Mathf.PI
				);
				coins[i].transform.localPosition = new Vector3(0, coinsHeight[i]+
				   	Mathf.Sin(localProgress)*coins[i].GetComponent<RectTransform>().rect.height*.6f,0
				);
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Pitch rises by star (1, 1.2, 1.5) and the star pops along starCurve over 0.6 s. When coins
	/// are earned, that star's row of three coins flies out from the star to its saved positions
	/// while fading in.
	/// </summary>
	IEnumerator _UnlockStar(int s, bool showCoins) {
		float progress = 0;
		float pitch = 0;
		if(s == 0) { pitch = 1; } else if(s == 1) { pitch = 1.2f; } else if(s == 2) { pitch = 1.5f; }
		SoundsManager.PlayEffect("star_cleared", pitch);
		
		GameObject[] coins = new GameObject[3];
		Vector3[] coinsPosition = new Vector3[coins.Length];
		for(int i = 0; i < coins.Length; i++) {
			coins[i] = coinsObj.transform.Find("Back").GetChild(s).GetChild(i).gameObject;
			coinsPosition[i] = coins[i].transform.position;
			if(showCoins) {
				coins[i].transform.position = stars[s].transform.position;
			}
		}
		
		while(progress < 1) {
			progress += Time.deltaTime/.6f;
			stars[s].localScale = Vector3.one*starCurve.Evaluate(progress);
			for(int i = 0; i < coins.Length; i++) {

				if(showCoins) {
					// Coin i starts at i·(0.31 - 0.05i) of progress (0, 0.26, 0.42) and takes
					// 0.333 of it to arrive; coin 2 lands at about 0.75.
					float sp = Mathf.Clamp( (progress-(i*(0.31f-(0.05f*i)))) / 0.333f  ,0,1);
					// sp is clamped at 0 or above, so every coin is activated on the first frame,
					// still at alpha 0.
					if(sp >= 0 && !coins[i].activeSelf) {
						coins[i].SetActive(true);
					}
					coins[i].GetComponent<Image>().color = new Color(
						coins[i].GetComponent<Image>().color.r,			
						coins[i].GetComponent<Image>().color.g,					    
						coins[i].GetComponent<Image>().color.b,
						sp*1.02f
					);
					coins[i].transform.position = Vector3.Lerp(
						stars[s].transform.position,
						coinsPosition[i],
						sp
					);
					// Counts the score up within this star's band: from 0 to min(t0, score) for
					// star 0, from t0 to min(t1, score) for star 1, and from t1 to the lower of
					// the score and t2 for star 2. With t0 1000, a score of 1500 and progress 0.5,
					// star 0 shows Lerp(0, 500, 0.5) = 250. This runs only for stars that pay
					// coins.
					switch(s) {
					case 0:
						pointsText.text = 
						((int)Mathf.Lerp(
						0,
						Mathf.Min(MatchManager.Instance.levelRules.stars_thresholds[0],MatchManager.Instance.Scores.score)*progress,
						progress)).ToString();
						break;
					case 1:
						pointsText.text = 
						((int)Mathf.Lerp(
						MatchManager.Instance.levelRules.stars_thresholds[0],
						Mathf.Min(MatchManager.Instance.levelRules.stars_thresholds[1],MatchManager.Instance.Scores.score)*progress,
						progress)).ToString();
						break;
					case 2:
						if(MatchManager.Instance.Scores.score<MatchManager.Instance.levelRules.stars_thresholds[2]) {
							pointsText.text = 
							((int)Mathf.Lerp(
							MatchManager.Instance.levelRules.stars_thresholds[1],
							MatchManager.Instance.Scores.score*progress,
							progress)).ToString();
						} else {
							pointsText.text = 
							((int)Mathf.Lerp(
							MatchManager.Instance.levelRules.stars_thresholds[1],
							MatchManager.Instance.levelRules.stars_thresholds[2]*progress,
							progress)).ToString();
						}
						break;
					}
				} else if (i == 1) { //Holder
					coins[i].SetActive(true);
					coins[i].GetComponent<Image>().color = new Color(.5f,.5f,.5f);
					coins[i].transform.localScale = stars[s].transform.localScale;
				}
			}
			yield return 0;
		}
		stars[s].localScale = Vector3.one;
	}

	/// <summary>
	/// Sends a "GoToHome" analytics event with the level, type, coins, lives, score (as text),
	/// found letters and destroyed tile counts, hides the banner and loads the Home scene.
	/// </summary>
	public void GoToHomeNoNumber() {
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("level", MatchManager.Instance.levelNumber);
		eventData.Add("type", GameUI.Instance.GetGameTypeString(GameUI.Instance.currentGameType));
		eventData.Add("coins", Manager.Instance.Coins);
		eventData.Add("lives", Manager.Instance.Lifes);
		eventData.Add("points", MatchManager.Instance.Scores.score.ToString());
		eventData.Add("letters", new string(MatchManager.Instance.Scores.sentenceFound));
		eventData.Add("tiles", MatchManager.Instance.Scores.tilesDestroyed);
		eventData.Add("jelly", MatchManager.Instance.Scores.tilesDestroyed_jelly);
		UnityAnalytics.CustomEvent("GoToHome", eventData);
		if(BannerManager.Instance != null) {
			BannerManager.Instance.HideBanner();
		}
		Application.LoadLevel("Home");
	}

	/// <summary>
	/// Checks run in a fixed order, so a level with both tiles and jellies counts as 0. Type 3
	/// means none of these objectives is set.
	/// </summary>
	private int GetLevelType(MatchManager.LevelRules lr) {
		if(lr.objective_tilesToDestroy > 0) {
			return 0;
		}
		if(lr.objective_jelliesToDestroy > 0) {
			return 1;
		}
		if(lr.objective_sentenceToFind != null && lr.objective_sentenceToFind.Length > 0) {
			return 2;
		}
		return 3;
	}

	/// <summary>
	/// The arrow fills radially from the top for the first half and horizontally from the right for
	/// the rest; at speed 2 this takes 0.5 s. A random message is activated with its text hidden
	/// for one frame.
	/// </summary>
	IEnumerator ArrowAnimation_(float speedMultiplier = 1) {
		float progress = 0;
		while (progress < 1) {
			progress += Time.deltaTime * speedMultiplier;
			if(progress <= 0.5f) {
				arrowImage.fillMethod = Image.FillMethod.Radial360;
				arrowImage.fillOrigin = (int)Image.Origin360.Top;
			} else {
				arrowImage.fillMethod = Image.FillMethod.Horizontal;
				arrowImage.fillOrigin = (int)Image.OriginHorizontal.Right;
			}
			arrowImage.fillAmount = progress;
			yield return 0;
		}
		int randomMsg = Random.Range(0,arrowImage.transform.parent.Find("Messages").childCount);
		GameObject textObj = arrowImage.transform.parent.Find("Messages").GetChild(randomMsg).gameObject;
		textObj.GetComponent<Text>().enabled = false;
		textObj.SetActive(true);
		yield return new WaitForEndOfFrame();
		textObj.GetComponent<Text>().enabled = true;
		float bbalpha = 0;
		// The parent's backdrop fades toward alpha 0.6 for as long as the message carries a
		// BouncyScale. Once that component is gone, or if it was never there, the heart icon on
		// the Facebook button is shown.
		while(textObj.GetComponent<BouncyScale>() != null) {
			bbalpha += Time.deltaTime*speedMultiplier;
			if(bbalpha > 0.6f) {
				bbalpha = 0.6f;
			}
			textObj.transform.parent.GetComponent<Image>().color = new Color(1,1,1,bbalpha);
			yield return 0;
		}
		bottom.Find("Facebook Button/Icon_hearth").gameObject.SetActive(true);
	}
}
