/*
 * Shows the game-over pop-up in two layouts and lets the player buy more moves with coins, retry
 * or close it. The plain layout covers moves running out or a bomb exploding; the almost-completed
 * layout adds a progress counter. ShowMovesOverUI sets the layout and price, then _ShowMovesOverUI
 * fades in the overlay and scales the panel open. HideMovesOverUI reverses this through
 * _HideMovesOverUI. The price is stored only as moreCostText, which BuyMoves parses back, so
 * ShowMovesOverUI must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Cloud.Analytics;
using System;

public class MovesOverUI : MonoBehaviour 
{

	public const int ALMOST_THRESHOLD = 5;

	/// <summary>
	/// Timing and curves work as in the objectives pop-up: progress grows by Time.deltaTime /
	/// animationDuration, openingCurve drives panel scale, and delayCurve squashes the delayed
	/// elements' height.
	/// </summary>
	public float animationDuration = 1;
	public AnimationCurve openingCurve;
	public AnimationCurve delayCurve;

	public Image overlay = null;
	
	/// <summary>
	/// Objects switched off while open; only those that were active go into toReenable to be
	/// restored.
	/// </summary>
	public GameObject[] hideIfOpen;
	List<GameObject> toReenable = new List<GameObject>();
	
	public RectTransform[] delayedAnimations = new RectTransform[0];
	
	/// <summary>
	/// Selects the plain layout: MovesOver shows the buy button and coins, while BombExploded hides
	/// them and shows the bomb graphics.
	/// </summary>
	public enum GameOverReason
	{
		MovesOver,
		BombExploded
	}
	
	/// <summary>
	/// AlmostCompleted swaps the plain layout for a counter of one tracked objective.
	/// </summary>
	public enum PopupVariant
	{
		None,
		AlmostCompleted
	}

	/// <summary>
	/// Its child "2" is cloned into the almost counter each time the sentence case opens.
	/// </summary>
	public Transform ObjectivesBar;

	Text moreCostText = null;
	Text subTitle = null;
	Text title = null;
    Text currentCoins = null;
	Button retryB = null;

    GameObject buyMoreButton = null;
    GameObject retryButton = null;

    GameObject almostCounter = null;

    GameObject bombsGraphics = null;

    int currentPowerUp = -1;

	Transform t = null;
	/// <summary>
	/// Finds children by fixed hierarchy paths, so those names must match. The panel and delayed
	/// elements start at zero scale and the object switched off.
	/// </summary>
	void Awake() 
	{
		t = transform;
		moreCostText = t.Find("Back/Buy Moves Button/Text_Cost").GetComponent<Text>();
		currentCoins = t.Find("Top/Container_right/Box/Text").GetComponent<Text>();
		subTitle = t.Find("Text").GetComponent<Text>();
		title = t.Find("Back/Title").GetComponent<Text>();
        buyMoreButton = t.Find("Back/Buy Moves Button").gameObject;
        retryButton = t.Find("Retry Button").gameObject;
		retryB = retryButton.GetComponent<Button>();
		

		t.localScale = Vector3.zero;

        almostCounter = t.Find("Back/AlmostCounter").gameObject;

        bombsGraphics = t.Find("Back/BombsGraphics").gameObject;


		foreach (Transform anim in delayedAnimations)
		{
			anim.localScale = Vector3.zero;
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Caps the shown coins at 9999 every frame; the uncapped value written in ShowMovesOverUI
	/// holds only until the next Update.
	/// </summary>
	void Update()
	{
		if(Manager.Instance != null)
		{
			currentCoins.text = Mathf.Min(9999, Manager.Instance.Coins).ToString();
		}
	}

	
	/// <summary>
	/// Set while an open or close animation runs; ShowMovesOverUI returns at once while it is true.
	/// </summary>
	bool animating = false;
	public void ShowMovesOverUI(int moreMovesCost, GameOverReason reason, PopupVariant variant)
	{
		if(animating)
			return;
		
		toReenable.Clear();
		foreach(GameObject go in hideIfOpen)
		{
			if(go.activeSelf)
			{
				toReenable.Add(go);
			}
			go.SetActive(false);
		}

        // The bounce is removed before opening and added back only after the panel is fully open.
        Destroy(retryButton.GetComponent<Bouncy>());
        Destroy(buyMoreButton.GetComponent<Bouncy>());

		currentCoins.text = Manager.Instance.Coins.ToString();

		switch(variant)
		{
		case PopupVariant.None:
            // The plain layout sets the panel's top anchor to 0.772 and its bottom anchor by
            // reason: 0.439 when moves run out, 0.52 for a bomb, so the bomb panel is shorter.
            t.Find("Back").GetComponent<RectTransform>().anchorMax = new Vector2(t.Find("Back").GetComponent<RectTransform>().anchorMax.x, 0.772f);
            almostCounter.SetActive(false);
            switch(reason)
            {
                case GameOverReason.MovesOver:
                    t.Find("Back").GetComponent<RectTransform>().anchorMin = new Vector2(t.Find("Back").GetComponent<RectTransform>().anchorMin.x, 0.439f);
                    title.text = "TI SERVONO ALTRE MOSSE?";
                    subTitle.gameObject.SetActive(true);
                    buyMoreButton.SetActive(true);
                    bombsGraphics.SetActive(false);
                    t.Find("Coins").gameObject.SetActive(true);
                    // The panel background is non-interactable here and interactable in the bomb
                    // layout.
                    t.Find("Back").GetComponent<Button>().interactable = false;
                    break;
                case GameOverReason.BombExploded:
                    t.Find("Back").GetComponent<RectTransform>().anchorMin = new Vector2(t.Find("Back").GetComponent<RectTransform>().anchorMin.x, 0.52f);
                    title.text = "BOMBA ESPLOSA!";
                    subTitle.gameObject.SetActive(false);
                    buyMoreButton.gameObject.SetActive(false);
                    bombsGraphics.SetActive(true);
                    t.Find("Coins").gameObject.SetActive(false);
                    t.Find("Back").GetComponent<Button>().interactable = true;
                    break;
            }

			break;
		case PopupVariant.AlmostCompleted:
            // The almost layout raises the top anchor to 0.854 and keeps the anchorMin left by the
            // last plain layout. One counter child is shown, chosen in order: tiles, then jellies,
            // then the sentence. Tiles and jellies show current/target, e.g. "18/20".
            t.Find("Back").GetComponent<RectTransform>().anchorMax = new Vector2(t.Find("Back").GetComponent<RectTransform>().anchorMax.x, 0.854f);
            title.text = "PER POCO!";
            almostCounter.SetActive(true);
            if(MatchManager.Instance.levelRules.objective_tilesToDestroy > 0)
            {
                almostCounter.transform.Find("0").gameObject.SetActive(true);
                almostCounter.transform.Find("1").gameObject.SetActive(false);
                almostCounter.transform.Find("2").gameObject.SetActive(false);
                almostCounter.transform.Find("0/Text").GetComponent<Text>().text = MatchManager.Instance.Scores.tilesDestroyed.ToString() + "/" + MatchManager.Instance.levelRules.objective_tilesToDestroy.ToString();
            }
            else if(MatchManager.Instance.levelRules.objective_jelliesToDestroy > 0)
            {
                almostCounter.transform.Find("0").gameObject.SetActive(false);
                almostCounter.transform.Find("1").gameObject.SetActive(true);
                almostCounter.transform.Find("2").gameObject.SetActive(false);
                almostCounter.transform.Find("1/Text").GetComponent<Text>().text = MatchManager.Instance.Scores.tilesDestroyed_jelly.ToString() + "/" + MatchManager.Instance.levelRules.objective_jelliesToDestroy.ToString();
            }
            else if(!string.IsNullOrEmpty(MatchManager.Instance.levelRules.objective_sentenceToFind))
            {
                almostCounter.transform.Find("0").gameObject.SetActive(false);
                almostCounter.transform.Find("1").gameObject.SetActive(false);
                almostCounter.transform.Find("2").gameObject.SetActive(true);
                // Each opening adds a fresh copy of the bar's sentence piece; _HideMovesOverUI
                // destroys child 0 of that slot, so each show and hide pair adds and removes one
                // copy.
                GameObject sentencePieceRef = GameObject.Instantiate(ObjectivesBar.Find("2").gameObject) as GameObject;
                sentencePieceRef.transform.parent = almostCounter.transform.Find("2").transform;
                sentencePieceRef.transform.localScale = Vector3.one;
            }
            bombsGraphics.SetActive(false);
			break;
		}

		// A negative cost means moves cannot be bought: the button is disabled and the text
		// becomes "-", which BuyMoves refuses. The opening then waits 0.4 seconds instead of 0.2.
		if (moreMovesCost >= 0)
		{
			buyMoreButton.GetComponent<Button>().interactable = true;
			moreCostText.text = moreMovesCost.ToString();
		}
		else
		{
			buyMoreButton.GetComponent<Button>().interactable = false;
			moreCostText.text = "-";
		}

		// Retry is interactable only with more than one life left.
		if (Manager.Instance != null && Manager.Instance.Lifes > 1)
		{
			retryB.interactable = true;
		}
		else
		{
			retryB.interactable = false;
		}

		// While open, back moves on to the next game-over screen; hiding sets it back to settings.
		GameUI.Instance.pauseUI.ChangeBackButtonFunctionality(PauseUI.BackButtonFunctionality.NextGameOverScreen);


		gameObject.SetActive(true);
		StartCoroutine(_ShowMovesOverUI(moreMovesCost >= 0? 0.2f : 0.4f));

        SoundsManager.PlayEffect("popup_in");
	}

	IEnumerator _ShowMovesOverUI(float delay)
	{
		if (GameUI.Instance != null && GameUI.Instance.grid != null)
		{
			GameUI.Instance.grid.EnableInput(false);
		}

		yield return new WaitForSeconds(delay);
		animating = true;
		Color startColor = new Color(0,0,0,0);
		Color endColor = new Color(0,0,0,0.75f);

		overlay.enabled = true;
		float f = 0;
		while (f < 1)
		{
			f += Time.deltaTime/animationDuration;
			overlay.color = Color.Lerp(startColor,endColor,f);
			t.localScale = Vector3.one * openingCurve.Evaluate(f);

			for (int i = 0; i < delayedAnimations.Length; i++)
			{
				// Element i samples the delay curve (N - i)/(2N) ahead of f. With N = 2, the
				// offsets are 0.5 and 0.25.
				float df = f + (float)(delayedAnimations.Length - i)/ (delayedAnimations.Length * 2f);
				delayedAnimations[i].localScale = Vector3.Lerp(Vector3.zero, Vector3.one - new Vector3(0, 0.1f * delayCurve.Evaluate(df)), f);
			}

			yield return 0;
		}

		// Exact end scales are set, then the buttons start bouncing once the panel is fully open.
		t.localScale = Vector3.one;
		for (int i = 0; i < delayedAnimations.Length; i++)
		{
			delayedAnimations[i].localScale = Vector3.one;
		}
		
		buyMoreButton.AddComponent<Bouncy>();
		retryButton.AddComponent<Bouncy>();
		
		animating = false;
	}

	
	/// <summary>
	/// With hideOverlay false, the overlay component stays enabled after the fade, though its
	/// colour has still faded to clear.
	/// </summary>
	public void HideMovesOverUI(bool hideOverlay = true)
	{
		foreach (GameObject go in toReenable)
		{
			go.SetActive(true);
		}

        GameUI.Instance.pauseUI.ChangeBackButtonFunctionality(PauseUI.BackButtonFunctionality.OpenSettings);
		StartCoroutine(_HideMovesOverUI(hideOverlay));
	}
	
	IEnumerator _HideMovesOverUI(bool hideOverlay = true)
	{
		if (GameUI.Instance != null && GameUI.Instance.grid != null)
		{
			GameUI.Instance.grid.EnableInput(true);
		}

		animating = true;
		// The buttons stop bouncing before the panel shrinks.
		Destroy(buyMoreButton.GetComponent<Bouncy>());
		Destroy(retryButton.GetComponent<Bouncy>());

		Color startColor = new Color(0,0,0,0.75f);
		Color endColor = new Color(0,0,0,0);


		float f = 0;
		while (f < 1)
		{
			f += Time.deltaTime/animationDuration;
			overlay.color = Color.Lerp(startColor,endColor,f);
			t.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, openingCurve.Evaluate(f));
			yield return 0;
		}
		
		t.localScale = Vector3.zero;

		for (int i = 0; i < delayedAnimations.Length; i++)
		{
			delayedAnimations[i].localScale = Vector3.zero;
		}

		if (hideOverlay)
		{
			overlay.enabled = false;
		}
		
		gameObject.SetActive(false);

		
		currentPowerUp = -1;
		
		animating = false;

        // Removes the sentence copy added by the almost layout, if there is one; only child 0 is
        // destroyed, and Destroy takes effect at the end of the frame.
        if(almostCounter.transform.Find("2").transform.childCount != 0)
        {
            Destroy(almostCounter.transform.Find("2").GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Subtracts livesLost without checking the count here, since ShowMovesOverUI makes retry
    /// interactable only with more than one life. It then reloads the current scene and sends the
    /// same "Retry" analytics event.
    /// </summary>
    public void Retry(int livesLost)
	{
		Manager.Instance.Lifes -= livesLost;
		Application.LoadLevel(Application.loadedLevel);

        string c = "Retry";
        Dictionary<string, object> d = new Dictionary<string, object>();
        d.Add("level", MatchManager.Instance.levelNumber);
        d.Add("type", GameUI.Instance.GetGameTypeString(GameUI.Instance.currentGameType));
        d.Add("coins", Manager.Instance.Coins);
        d.Add("lives", Manager.Instance.Lifes);
        d.Add("points", MatchManager.Instance.Scores.score.ToString());
        d.Add("letters", new string(MatchManager.Instance.Scores.sentenceFound));
        d.Add("tiles", MatchManager.Instance.Scores.tilesDestroyed);
        d.Add("jelly", MatchManager.Instance.Scores.tilesDestroyed_jelly);
        UnityAnalytics.CustomEvent(c, d);
	}

    /// <summary>
    /// Buys count moves at the price shown in moreCostText. Nothing happens if the text is "-" or
    /// not a number, or if Manager, MatchManager, GameUI or its grid is missing. The "BuyMoves"
    /// analytics event is sent before the coin check, so it is logged whether or not the purchase
    /// succeeds.
    /// </summary>
    public void BuyMoves(int count)
    {
        // The 10000 default is never used as a price: when the condition passes, TryParse has
        // overwritten it.
        int coins = 10000;
	    if (!moreCostText.text.Equals("-") && int.TryParse(moreCostText.text, out coins))
	    {
            if(Manager.Instance != null && MatchManager.Instance != null && GameUI.Instance != null && GameUI.Instance.grid != null)
            {
                string c = "BuyMoves";
                Dictionary<string, object> d = new Dictionary<string, object>();
                d.Add("level", MatchManager.Instance.levelNumber);
                d.Add("type", GameUI.Instance.GetGameTypeString(GameUI.Instance.currentGameType));
                d.Add("coins", Manager.Instance.Coins);
                d.Add("lives", Manager.Instance.Lifes);
                d.Add("points", MatchManager.Instance.Scores.score.ToString());
                d.Add("letters", new string(MatchManager.Instance.Scores.sentenceFound));
                d.Add("tiles", MatchManager.Instance.Scores.tilesDestroyed);
                d.Add("jelly", MatchManager.Instance.Scores.tilesDestroyed_jelly);
                UnityAnalytics.CustomEvent(c, d);

                // Example: with a price of 50 and 120 coins, 70 coins remain and allowed moves
                // grow by count. The grid and rotation are unfrozen, and the referee's retryCount
                // rises before the game continues.
                if (Manager.Instance.Coins >= coins)
                {
                    Manager.Instance.Coins -= coins;
                    MatchManager.Instance.levelRules.timers_allowedMoves += count;

                    GameUI.Instance.grid.UnFreeze();
                    GameUI.Instance.UnFreezeRotation();
                    
                    if (sc_GameReferee.Instance != null)
                    {
                        sc_GameReferee.Instance.retryCount++;
                        sc_GameReferee.Instance.ContinueGame();

                        sc_GameReferee.Instance.enabled = true;
                    }

                    // The coin spend is reported to GooglePlayGames only when logged in, and to
                    // Anal as a spent-credits event whose level is levelNumber + 1.
                    if(GooglePlayGames.IsLoggedIn)
                    {
                        GooglePlayGames.SubmitEvent(GooglePlayGames.COINS_OUT, coins);
                    }

                    Dictionary<string, object> e = new Dictionary<string, object> ();
                    e.Add ("fb_content_type", "Moves");
                    e.Add ("fb_level", (MatchManager.Instance != null) ? MatchManager.Instance.levelNumber + 1 : -1);
                    Anal.LogFBAppEvent (Anal.FB_EVENTS.SpentCredits, (float)coins, e);

                    // Closing also hides the overlay and restores grid input through
                    // _HideMovesOverUI.
                    HideMovesOverUI(true);
                }
                else if(GameUI.Instance != null && GameUI.Instance.buyCoinsPopup != null)
                {
                    // With too few coins, the buy coins popup opens and this pop-up stays open.
                    GameUI.Instance.buyCoinsPopup.OpenPauseMenu();
                }
            }   
	    }
    }
}
