/*
 * Shows a pop-up that lists the level's objectives, each with a reached or failed mark, over a
 * dark overlay that stops below the header, and lets the player retry. Show fills the objective
 * rows and starts _Show, which fades the overlay in and scales the panel open. HideMovesOverUI
 * restores what Show hid and starts _HideMovesOverUI to reverse the animation. These paths share
 * the animating flag, the toReenable list and the children cached in Awake, so Awake must run
 * before any of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Cloud.Analytics;

public class LevelObjectivesUI : MonoBehaviour 
{
	/// <summary>
	/// Seconds per open or close animation: progress f grows by Time.deltaTime divided by this
	/// value each frame, so 0.5 makes the animation twice as fast as 1.
	/// </summary>
	public float animationDuration = 1;
	/// <summary>
	/// When opening, this curve maps progress 0..1 to panel scale; when closing, it gives the blend
	/// factor from full scale to zero.
	/// </summary>
	public AnimationCurve openingCurve;
	/// <summary>
	/// Each delayed element samples this curve at a shifted progress value, and the result squashes
	/// that element's height by up to a tenth of the curve value.
	/// </summary>
	public AnimationCurve delayCurve;

	public Image overlay = null;

	/// <summary>
	/// Objects switched off while the pop-up is open; toReenable keeps only those that were active,
	/// so closing does not turn on objects that were already off.
	/// </summary>
	public GameObject[] hideIfOpen;
	List<GameObject> toReenable = new List<GameObject>();

	/// <summary>
	/// Extra elements that grow in step with the panel; they start at zero scale and are reset to
	/// zero when the pop-up closes.
	/// </summary>
	public RectTransform[] delayedAnimations = new RectTransform[0];

	Text subTitle = null;
    Text currentCoins = null;

    GameObject retryButton = null;
    GameObject objectivesContainer = null;
    int currentPowerUp = -1;

    public BuyCoinsPopupManager lifesBuyPanel = null;
    public sc_GameReferee gameReferee = null;


    Transform t = null;
	/// <summary>
	/// Finds children by fixed hierarchy paths, so renaming or moving one makes Find return null
	/// and the following GetComponent throw. The panel and delayed elements start at zero scale and
	/// the object is switched off, so the first Show animates from nothing.
	/// </summary>
	void Awake() 
	{
		t = transform;
		currentCoins = t.Find("Top/Container_right/Box/Text").GetComponent<Text>();
		subTitle = t.Find("Text").GetComponent<Text>();
        retryButton = t.Find("Back/Retry Button").gameObject;

		t.localScale = Vector3.zero;
        


        objectivesContainer = t.Find("Back/ObjectivesDisplay").gameObject;

		foreach (Transform anim in delayedAnimations)
		{
			anim.localScale = Vector3.zero;
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Refreshes the coin total every frame while the object is active; Show also sets it once
	/// before the first Update.
	/// </summary>
	void Update()
	{
		currentCoins.text = Manager.Instance.Coins.ToString();
	}

	/// <summary>
	/// Set while an open or close animation runs; Show returns at once while it is true.
	/// </summary>
	bool animating = false;
	public void Show()
	{
		if(animating)
			return;

        // Each Show that passes the animating check takes one life from the shared counter.
        Manager.Instance.Lifes--;

		// Cleared first, so only the objects hidden by this call are restored on close.
		toReenable.Clear();
        foreach(GameObject go in hideIfOpen)
        {
            if(go.activeSelf)
            {
                toReenable.Add(go);
            }
            go.SetActive(false);
        }

		currentCoins.text = Manager.Instance.Coins.ToString();

        // While open, the footer buttons are enabled and back returns to the map; HideMovesOverUI
        // sets back to open settings again.
        GameUI.Instance.footerLineUI.SetEnabledButtons(true);
        GameUI.Instance.pauseUI.ChangeBackButtonFunctionality(PauseUI.BackButtonFunctionality.ReturnToMap);
        // Child i is a fixed slot for one objective kind, but text is written into child curIndex,
        // so shown rows are packed at the top. Example: on a jelly level, i=0 writes the score
        // into child 0, i=1 is skipped, i=2 writes the jelly row into child 1, and the loop after
        // this one hides children 2 onward.
        int curIndex = 0;
        for(int i = 0; i < objectivesContainer.transform.childCount; i++)
        {
            if(i == 0)
            {
                // The score row is filled whenever the container has a child; it compares the
                // score with the first star threshold and hides its icon.
                objectivesContainer.transform.GetChild(curIndex).gameObject.SetActive(true);
                objectivesContainer.transform.GetChild(curIndex).Find("Text").GetComponent<Text>().text = "PUNTI NECESSARI: " + MatchManager.Instance.Scores.score.ToString() + "/" + MatchManager.Instance.levelRules.stars_thresholds[0].ToString();
                objectivesContainer.transform.GetChild(curIndex).Find("Image").gameObject.SetActive(false);
                if(MatchManager.Instance.Scores.score >= MatchManager.Instance.levelRules.stars_thresholds[0])
                {
                    objectivesContainer.transform.GetChild(curIndex).Find("Check/Mark").GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite("obiettivo_raggiunto");
                }
                else
                {
                    objectivesContainer.transform.GetChild(curIndex).Find("Check/Mark").GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite("obiettivo_fallito");
                }
                curIndex++;
            }
            else if(i == 1 && MatchManager.Instance.levelRules.objective_jelliesToDestroy == 0 && string.IsNullOrEmpty(MatchManager.Instance.levelRules.objective_sentenceToFind) && MatchManager.Instance.levelRules.objective_tilesToDestroy > 0)
            {
                // Filled only when the level has tiles to destroy and neither jellies nor a
                // sentence; otherwise this slot is skipped and curIndex stays put.
                objectivesContainer.transform.GetChild(curIndex).gameObject.SetActive(true);
                objectivesContainer.transform.GetChild(curIndex).Find("Text").GetComponent<Text>().text = "SCOPPIA " + MatchManager.Instance.levelRules.objective_tilesToDestroy.ToString() + " LETTERE";
                objectivesContainer.transform.GetChild(curIndex).Find("Image").gameObject.SetActive(true);
                if(MatchManager.Instance.Scores.tilesDestroyed >= MatchManager.Instance.levelRules.objective_tilesToDestroy)
                {
                    objectivesContainer.transform.GetChild(curIndex).Find("Check/Mark").GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite("obiettivo_raggiunto");
                }
                else
                {
                    objectivesContainer.transform.GetChild(curIndex).Find("Check/Mark").GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite("obiettivo_fallito");
                }
                curIndex++;
            }
            else if(i == 2 && MatchManager.Instance.levelRules.objective_jelliesToDestroy > 0)
            {
                // Counted as reached once tilesDestroyed_jelly is at least
                // objective_jelliesToDestroy.
                objectivesContainer.transform.GetChild(curIndex).gameObject.SetActive(true);
                objectivesContainer.transform.GetChild(curIndex).Find("Text").GetComponent<Text>().text = "SCOPPIA LE GELATINE";
                objectivesContainer.transform.GetChild(curIndex).Find("Image").gameObject.SetActive(true);
                if(MatchManager.Instance.Scores.tilesDestroyed_jelly >= MatchManager.Instance.levelRules.objective_jelliesToDestroy)
                {
                    objectivesContainer.transform.GetChild(curIndex).Find("Check/Mark").GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite("obiettivo_raggiunto");
                }
                else
                {
                    objectivesContainer.transform.GetChild(curIndex).Find("Check/Mark").GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite("obiettivo_fallito");
                }
                curIndex++;
            }
            else if(i == 3 && !string.IsNullOrEmpty(MatchManager.Instance.levelRules.objective_sentenceToFind))
            {
                objectivesContainer.transform.GetChild(curIndex).gameObject.SetActive(true);
                objectivesContainer.transform.GetChild(curIndex).Find("Text").GetComponent<Text>().text = "TROVA LA FRASE";
                objectivesContainer.transform.GetChild(curIndex).Find("Image").gameObject.SetActive(true);
                // Failed if any sentence position other than '_' still has '0' in sentenceFound;
                // '_' positions can never fail it. Example: sentence "AB_C" with flags "1100"
                // fails on C at index 3. sentenceFound is read at the sentence's indices, so it
                // must be at least as long.
                bool sentenceFailed = false;
                for(int c = 0; c < MatchManager.Instance.levelRules.objective_sentenceToFind.Length; c++)
                {
                    if(MatchManager.Instance.Scores.sentenceFound[c] == '0' && MatchManager.Instance.levelRules.objective_sentenceToFind[c] != '_')
                    {
                        sentenceFailed = true;
                    }
                }
                if(sentenceFailed)
                {
                    objectivesContainer.transform.GetChild(curIndex).Find("Check/Mark").GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite("obiettivo_fallito");
                }
                else
                {
                    objectivesContainer.transform.GetChild(curIndex).Find("Check/Mark").GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite("obiettivo_raggiunto");
                }
                curIndex++;
            }
            else if(i == 4 
                && string.IsNullOrEmpty(MatchManager.Instance.levelRules.objective_sentenceToFind) 
                && MatchManager.Instance.levelRules.objective_jelliesToDestroy == 0 
                && MatchManager.Instance.levelRules.objective_tilesToDestroy == 0)
            {
                // Fallback row, shown only when the level has no sentence, no jellies and no tiles
                // to destroy; its mark depends on gameReferee, which must be assigned.
                objectivesContainer.transform.GetChild(curIndex).gameObject.SetActive(true);
                objectivesContainer.transform.GetChild(curIndex).Find("Text").GetComponent<Text>().text = "RAGGIUNGI LA PORTA";
                objectivesContainer.transform.GetChild(curIndex).Find("Image").gameObject.SetActive(true);
                if(gameReferee.HasTokenReachedTarget())
                {
                    objectivesContainer.transform.GetChild(curIndex).Find("Check/Mark").GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite("obiettivo_raggiunto");
                }
                else
                {
                    objectivesContainer.transform.GetChild(curIndex).Find("Check/Mark").GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite("obiettivo_fallito");
                }
                curIndex++;
            }
        }
        // Hides the slots left over after packing, so rows from an earlier Show do not stay
        // visible.
        for(int i = curIndex; i < objectivesContainer.transform.childCount; i++)
        {
            objectivesContainer.transform.GetChild(i).gameObject.SetActive(false);
        }

        gameObject.SetActive(true);
		// Grid input is turned off as soon as _Show starts, but the opening waits 0.3 seconds.
		StartCoroutine(_Show(0.3f));
	}

	IEnumerator _Show(float delay)
	{
		if (GameUI.Instance != null && GameUI.Instance.grid != null)
		{
			GameUI.Instance.grid.EnableInput(false);
		}

		yield return new WaitForSeconds(delay);
		animating = true;

		Color startColor = new Color(0,0,0,0);
		Color endColor = new Color(0,0,0,0.75f);


        // The header is the parent of GameUI's objectives object; it is switched on, and the
        // overlay's top edge is lowered by its height plus 4 units so the overlay ends below it.
        RectTransform header = GameUI.Instance.objectives.transform.parent.GetComponent<RectTransform>();
        float headerPos = header.anchoredPosition.y;
        header.gameObject.SetActive(true);
        overlay.rectTransform.offsetMax = new Vector2(overlay.rectTransform.offsetMax.x, -header.rect.height - 4);

		overlay.enabled = true;
		// f runs from 0 to just past 1. Color.Lerp and Vector3.Lerp clamp t to 0..1, so the last
		// frame does not overshoot, and exact end scales are set after the loop.
		float f = 0;
		while (f < 1)
		{
			f += Time.deltaTime/animationDuration;
			overlay.color = Color.Lerp(startColor,endColor,f);
			t.localScale = Vector3.one * openingCurve.Evaluate(f);

			for (int i = 0; i < delayedAnimations.Length; i++)
			{
				// Element i samples the delay curve (N - i)/(2N) ahead of f. With N = 2, element 0
				// samples at f + 0.5 and element 1 at f + 0.25. Width and depth lerp to 1 with f,
				// while height lerps to 1 minus a tenth of the curve value.
				float df = f + (float)(delayedAnimations.Length - i)/(delayedAnimations.Length * 2f);
				delayedAnimations[i].localScale = Vector3.Lerp(Vector3.zero, Vector3.one - new Vector3(0, 0.1f * delayCurve.Evaluate(df)), f);
			}

			yield return 0;
		}

        // After opening, each active row's check mark gets BouncyScale.Go, one row per frame, so
        // the marks pop in order; inactive rows still use up a frame.
        for(int i = 0; i < objectivesContainer.transform.childCount; i++)
        {
            if(objectivesContainer.transform.GetChild(i).gameObject.activeSelf)
            {
                objectivesContainer.transform.GetChild(i).Find("Check/Mark").GetComponent<BouncyScale>().Go();
            }
            yield return new WaitForEndOfFrame();
        }

        // Snaps to full scale in case the curve's last sampled value was not exactly 1.
        t.localScale = Vector3.one;
		for (int i = 0; i < delayedAnimations.Length; i++)
		{
			delayedAnimations[i].localScale = Vector3.one;
		}
		
		animating = false;
	}

	/// <summary>
	/// Closes the objectives pop-up: first the hidden objects come back, then the back button is
	/// reset and the closing animation starts.
	/// </summary>
	public void HideMovesOverUI()
	{
       
			foreach (GameObject go in toReenable)
			{
				go.SetActive(true);
			}
        

        GameUI.Instance.pauseUI.ChangeBackButtonFunctionality(PauseUI.BackButtonFunctionality.OpenSettings);
		StartCoroutine(_HideMovesOverUI());
	}

	IEnumerator _HideMovesOverUI()
	{
        
		// Grid input is restored at the start of closing, not after the fade.
		if (GameUI.Instance != null && GameUI.Instance.grid != null)
		{
			GameUI.Instance.grid.EnableInput(true);
		}

		animating = true;
		Color startColor = new Color(0,0,0,0.75f);
		Color endColor = new Color(0,0,0,0);


		float f = 0;
		while (f < 1)
		{
			f += Time.deltaTime/animationDuration;
			overlay.color = Color.Lerp(startColor,endColor,f);
			// Here the curve value blends full scale toward zero, so a curve that ends at 1 leaves
			// the panel at zero size.
			t.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, openingCurve.Evaluate(f));
			yield return 0;
		}

		t.localScale = Vector3.zero;

		for (int i = 0; i < delayedAnimations.Length; i++)
		{
			delayedAnimations[i].localScale = Vector3.zero;
		}

		// The overlay is disabled and the object switched off only after the fade, leaving the
		// same hidden state Awake sets up.
		overlay.enabled = false;
		gameObject.SetActive(false);

		
		currentPowerUp = -1;
		
		animating = false;
	}

	/// <summary>
	/// Retries only while at least one life is left. It subtracts livesLost, reloads the current
	/// scene and sends a "Retry" analytics event with level, game type, coins, lives, score, found
	/// letters, tiles and jellies. With no lives left it opens the lives purchase panel instead.
	/// </summary>
	public void Retry(int livesLost)
	{
        if(Manager.Instance.Lifes >= 1)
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
        else
        {
            lifesBuyPanel.OpenLifesMenu();
        }
	}

   
}
