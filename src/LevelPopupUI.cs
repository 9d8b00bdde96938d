/*
 * Shows one level's details before it is played. These are its number, the points needed for the
 * first star, the best score with the stars earned, an objective panel chosen by level type, and
 * either a Facebook login button or a friends leaderboard. currentLevel doubles as the open flag:
 * -1 means closed, ShowPopup refuses to open while it holds a level, and CloseUI and PlayLevel
 * reset it. Awake caches child objects by fixed hierarchy paths, so renaming children in the
 * prefab breaks it. Login results arrive through Manager.OnFacebookLogin, and the _SetScores
 * coroutine fills the leaderboard.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Cloud.Analytics;
using System.Collections;
using System.Collections.Generic;

public class LevelPopupUI : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances destroy themselves.
    /// </summary>
    public static LevelPopupUI Instance = null;

    [HideInInspector]
    public int currentLevel = -1;

    public AnimationCurve entranceCurve;
    public AnimationCurve delayCurve;

    public float entranceDuration = 1f;

    public RectTransform[] delayedAnimations = new RectTransform[0];

    public Image overlay;

    private Text pointsText;
    private Text bestText;
    private Text levelText;

    private LeaderboardScrollView leaderboard;

    private RectTransform rT;

    private GameObject[] stars;

    private Transform centerNew;

    private Transform bottom;
    public Button startButton;

    private bool initialized = false;

    void Awake()
    {
        // Destroy takes effect at the end of the frame, so the duplicate is also deactivated at
        // once to keep it hidden in the meantime.
        if (Instance != null)
        {
            Destroy(gameObject);
            gameObject.SetActive(false);
            return;
        }

        Instance = this;

        levelText = transform.Find("Top").Find("Level").GetComponent<Text>();

        centerNew = transform.Find("Center");
        Transform starsTransform = centerNew.Find("Stars");
        stars = new GameObject[3];
        stars[0] = starsTransform.Find("Star1").Find("Unlocked").gameObject;
        stars[1] = starsTransform.Find("Star2").Find("Unlocked").gameObject;
        stars[2] = starsTransform.Find("Star3").Find("Unlocked").gameObject;

        pointsText = centerNew.Find("Back/Linear/Score/Value").GetComponent<Text>();
        bestText = centerNew.Find("Back/Linear/Best/Value").GetComponent<Text>();
        bottom = transform.Find("Bottom");
        leaderboard = bottom.Find("Leaderboard").Find("ScrollRect").GetComponent<LeaderboardScrollView>();
        leaderboard.lpu = this;
        leaderboard.geu = null;

        RectTransform bonusRT = transform.Find("Bonus").GetComponent<RectTransform>();

        // Subscribed here and removed in OnDestroy. Duplicates return before this line, and
        // removing a handler they never added does nothing.
        Manager.OnFacebookLogin += FacebookLoginDone;


        // Starts hidden; ShowLevelPopup activates it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// level is the zero-based index used by Rules and SocialManager; the popup displays it plus
    /// one.
    /// </summary>
    public static void ShowPopup(int level)
    {
        // A request while a level is already shown is ignored rather than switching levels.
        if (Instance == null || Instance.currentLevel != -1)
            return;        

        if (UiController.Instance != null)
            UiController.Instance.SetPopupOpen(UiController.LEVEL);

        Instance.currentLevel = level;
        Instance.ShowLevelPopup(level);
        ((Instance.centerNew).transform.Find("Back/Linear").GetComponent<VerticalLayoutGroup>()).childForceExpandHeight = false;
        ((Instance.centerNew).transform.Find("Back/Linear").GetComponent<VerticalLayoutGroup>()).childForceExpandHeight = true;
    }

    /// <summary>
    /// Reads the rules for currentLevel, not the level argument, and refreshes only the points text
    /// and the type 0 title.
    /// </summary>
    public void UpdateInfo(int level)
    {
        MatchManager.LevelRules? levelRules = Rules.GetLevelRules(currentLevel);

        if (!levelRules.HasValue)
        {
            Debug.LogError("Can't get level rules for level " + currentLevel);
            return;
        }

        int type = GetLevelType(levelRules.Value);


        float[] stars_thresholds = levelRules.Value.stars_thresholds;

        // Only the first star threshold is shown as the points required.
        this.pointsText.text = "PUNTI NECESSARI: " + stars_thresholds[0].ToString();

        Transform typeParent = base.transform.Find("Center/Back/Linear/Type");

        if (type == 0)
        {
			typeParent.Find(0.ToString()).Find("Title").GetComponent<Text>().text = "USA " + levelRules.Value.objective_tilesToDestroy.ToString() + " LETTERE";
        }
    }

    public static void ClosePopup()
    {
        if (Instance == null || Instance.currentLevel == -1)
            return;

        Instance.CloseUI();
    }

    public void FacebookButton()
    {
        Manager.Instance.FacebookLogin(null);

        // Logs the login attempt; the result comes back later through FacebookLoginDone.
        UnityAnalytics.CustomEvent("Facebook", new Dictionary<string, object>
            {
                { "Type", "Login" },
                { "Screen", "LevelUI" }
            });
    }

    public void FacebookLoginDone(bool success)
    {
        // The work is passed to Threader.RunOnUIThread. The checks inside skip it when the
        // component has been destroyed (Unity's overloaded null comparison) or the popup has since
        // been hidden.
        Threader.RunOnUIThread(() =>
            {
                if (this != null && gameObject != null && gameObject.activeSelf)
                {
                    if (success)
                    {
                        bottom.Find("Home Button/Shadow").GetComponent<Image>().enabled = false;
                        bottom.Find("Facebook Button").gameObject.SetActive(false);
                        bottom.Find("Leaderboard").gameObject.SetActive(true);
                        bottom.Find("Back").gameObject.SetActive(true);

                        if (leaderboard != null)
                            StartCoroutine("_SetScores");
                    }
                    else
                    {
                        bottom.Find("Home Button/Shadow").GetComponent<Image>().enabled = true;
                        bottom.Find("Facebook Button").gameObject.SetActive(true);
                        bottom.Find("Leaderboard").gameObject.SetActive(false);
                        bottom.Find("Back").gameObject.SetActive(false);
                    }
                }
            });
    }

    /// <summary>
    /// Fills every widget from the level's rules and the saved high score before activating the
    /// object, so the first visible frame already shows the right content. If no rules exist, the
    /// popup is closed and currentLevel is reset.
    /// </summary>
    public void ShowLevelPopup(int currentLevel)
    {
        Anal.LogScreen("LevelPopup");

        // Stop any running coroutine
        StopAllCoroutines();

        MatchManager.LevelRules? levelRules = Rules.GetLevelRules(currentLevel);

        if (!levelRules.HasValue)
        {
            Debug.LogError("Can't get level rules for level " + currentLevel);
            CloseUI();
            return;
        }

        int type = GetLevelType(levelRules.Value);

        int highScore = SocialManager.GetScore(currentLevel);

        // A high score of zero or less counts as never played. The best line and all stars are
        // hidden, and the objective panel gets a taller area (anchorMax 0.58 instead of 0.52).
        bool noStars = highScore <= 0;

        float[] stars_thresholds = levelRules.Value.stars_thresholds;

        Transform typeParent = base.transform.Find("Center/Back/Linear/Type");
        this.pointsText.text = "PUNTI NECESSARI: " + stars_thresholds[0].ToString();
        if (noStars)
        {
            this.bestText.transform.parent.gameObject.SetActive(false);
            this.stars[0].SetActive(false);
            this.stars[1].SetActive(false);
            this.stars[2].SetActive(false);

            typeParent.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 0.58f);
        }
        else
        {
            this.bestText.transform.parent.gameObject.SetActive(true);
            this.bestText.text = "MIGLIORE: " + highScore.ToString();

            // Each star lights when the high score reaches its threshold. With thresholds of 3250,
            // 7750 and 12250, a best of 8000 lights the first two.
            this.stars[0].SetActive(highScore >= stars_thresholds[0]);
            this.stars[1].SetActive(highScore >= stars_thresholds[1]);
            this.stars[2].SetActive(highScore >= stars_thresholds[2]);

            typeParent.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 0.52f);
        }

        levelText.text = "LIVELLO " + (currentLevel + 1).ToString();

        // Each child of Type must be named with an integer, or int.Parse throws. Only the child
        // matching GetLevelType stays active.
        foreach (Transform t in typeParent)
        {
            t.gameObject.SetActive(int.Parse(t.name) == type);
        }

        #region Type updates
        if (type == 0)
        {
			typeParent.Find(0.ToString()).Find("Title").GetComponent<Text>().text = "USA " + levelRules.Value.objective_tilesToDestroy.ToString() + " LETTERE";
        }

        #endregion

        base.gameObject.SetActive(true);

        // When not connected, the login button is shown and the leaderboard hidden; when
        // connected, the reverse, plus a fresh leaderboard load. FacebookLoginDone applies the
        // same two layouts.
        if (!SocialManager.FBook.IsConnected)
        {
            bottom.Find("Home Button/Shadow").GetComponent<Image>().enabled = true;
            bottom.Find("Facebook Button").gameObject.SetActive(true);
            bottom.Find("Leaderboard").gameObject.SetActive(false);
            bottom.Find("Back").gameObject.SetActive(false);
        }
        else
        {
            bottom.Find("Home Button/Shadow").GetComponent<Image>().enabled = false;
            bottom.Find("Facebook Button").gameObject.SetActive(false);
            bottom.Find("Leaderboard").gameObject.SetActive(true);
            bottom.Find("Back").gameObject.SetActive(true);
            if (leaderboard != null)
                StartCoroutine("_SetScores");
        }

        base.gameObject.SetActive(true);

        overlay.gameObject.SetActive(true);

		// The entrance animation is triggered on UiController's shared animator.
		UiController.Instance.GraphicsAnimator.SetTrigger("LevelPopup");
    }

    /// <summary>
    /// Started by name, so StopAllCoroutines in ShowLevelPopup and CloseUI can cancel it. It
    /// empties the leaderboard and waits one frame at a time until FBFriend.scoresLoaded. It then
    /// loads the friends' scores for currentLevel and resets the view again to show them. It exits
    /// at once when no level is open.
    /// </summary>
    IEnumerator _SetScores()
    {
        if (currentLevel < 0)
            yield break;

        if (Manager.Log) Debug.Log("called _setscores");

        // reset the data set of the leaderboard
        leaderboard.data.Clear();
        leaderboard.Reset();

        while (!FBFriend.scoresLoaded)
            yield return 0;

        // then generate the leaderboard
        leaderboard.data = SocialManager.GenerateLeaderboard(currentLevel);
        if (Manager.Log) Debug.Log("generated _setscores, reset");
        leaderboard.Reset();
    }

    /// <summary>
    /// The priority matches GridSaveStruct.FromJson: tiles give 0, jellies 1, a sentence 2, and
    /// anything else 3.
    /// </summary>
    int GetLevelType(MatchManager.LevelRules lr)
    {
        if (lr.objective_tilesToDestroy > 0)
            return 0;

        if (lr.objective_jelliesToDestroy > 0)
            return 1;

        if (lr.objective_sentenceToFind != null && lr.objective_sentenceToFind.Length > 0)
            return 2;

        return 3;
    }

    /// <summary>
    /// Slides the panel's offsets to zero along entranceCurve over entranceDuration seconds while
    /// fading the overlay in linearly. Each delayedAnimations element moves left by up to 250 units
    /// following delayCurve, sampled ahead of progress by (n - j) / (2n). With two elements,
    /// element 0 is 0.5 ahead and element 1 is 0.25 ahead.
    /// </summary>
    IEnumerator _ShowLevelPopup(int currentLevel)
    {
        float progress = 0f;
        Vector2 startMin = new Vector2(rT.offsetMin.x, rT.offsetMin.y);
        Vector2 startMax = new Vector2(rT.offsetMax.x, rT.offsetMax.y);

        overlay.color = Color.white;
        Color startColor = overlay.color;
        startColor.a = 0f;
        Color endColor = startColor;
        endColor.a = 1f;

        overlay.gameObject.SetActive(true);

        Vector2[] delayPos = new Vector2[delayedAnimations.Length];
        for (int d = 0; d < delayedAnimations.Length; d++)
            delayPos[d] = delayedAnimations[d].anchoredPosition;

        while (progress < 1f)
        {
            progress += Time.deltaTime / entranceDuration;

            float eased = entranceCurve.Evaluate(progress);
            rT.offsetMax = Vector2.Lerp(startMax, Vector2.zero, eased);
            rT.offsetMin = Vector2.Lerp(startMin, Vector2.zero, eased);

            if (overlay != null)
                overlay.color = Color.Lerp(startColor, endColor, progress);

            for (int j = 0; j < delayPos.Length; j++)
            {
                float delayed = progress + (delayPos.Length - j) / (delayPos.Length * 2f);
                Vector2 shift = new Vector2(250f * delayCurve.Evaluate(delayed), 0f);
                delayedAnimations[j].anchoredPosition = Vector2.Lerp(delayPos[j], delayPos[j] - shift, progress);
            }

            yield return 0;
        }

        // progress can pass 1 on the last frame, so the offsets are snapped to exactly zero.
        rT.offsetMax = Vector2.zero;
        rT.offsetMin = Vector2.zero;
    }

    public void EnableStartButton(bool enable)
    {
        // When disabled, the button is tinted to 75 percent grey.
        startButton.GetComponent<Image>().color = enable ? Color.white : new Color(0.75f, 0.75f, 0.75f, 1f);
        startButton.interactable = enable;
    }

    public void PlayLevel()
    {
        if (Instance == null || Instance.currentLevel == -1)
            return;


        // Copied before currentLevel is cleared so that the counter and the load use the right
        // level.
        int level = currentLevel;

        // Disable additional start level dialogs
        currentLevel = -1;

        // Counts how many times each level has been started, stored under a key ending in the
        // level index.
        int openings = BetterPrefs.GetInt("TriesLevelOpenings" + level,0);
        openings = openings + 1;
        BetterPrefs.SetInt("TriesLevelOpenings" + level, openings, true);

        LevelLoader.LoadLevel(level);
    }

    /// <summary>
    /// Stopping coroutines first keeps a pending _SetScores from filling the leaderboard after
    /// closing. The UiController is then told that no popup is open.
    /// </summary>
    public void CloseUI()
    {
        StopAllCoroutines();

        gameObject.SetActive(false);
        overlay.gameObject.SetActive(false);

        currentLevel = -1;


        if (UiController.Instance != null)
            UiController.Instance.SetPopupOpen(UiController.NONE);
    }

    void OnDestroy()
    {
        Manager.OnFacebookLogin -= FacebookLoginDone;
    }
}
