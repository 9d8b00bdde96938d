/*
 * Runs the in-game HUD for a word-tile level: Awake caches child widgets on the single Instance,
 * then each Update reads MatchManager rules and scores and WordBuffer's word to animate the moves
 * and bonus bars, word tiles, share button, the objective header for the level's game type and UI
 * rotation that follows the grid. Static entry points (ReshufflePopup, ShowBoom, ShowGameWonUI,
 * ShowMovesOverUI) run popups and end-of-game steps through Instance, mostly as coroutines that
 * lock grid input and then call a callback. Achievements, analytics and per-level help data from a
 * remote, cached or bundled file are handled alongside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using SimpleJSON;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
	/// <summary>
	/// Game type codes; they are also the child names under objectives, which Awake parses with
	/// int.Parse to show only the header of the current type.
	/// </summary>
	public const int GAME_TILES_COUNT = 0;
	public const int GAME_JELLIES = 1;
	public const int GAME_PHRASE = 2;
	public const int GAME_TOKEN = 3;
	/// <summary>
	/// Set by the first GameUI to run Awake; later copies destroy themselves, so static methods
	/// always act on this object or do nothing when it is null.
	/// </summary>
	public static GameUI Instance = null;

	//children scene objects:
	public Transform 				moves;
	public Transform 				bonus;
	public Transform 				objectives;
	public Transform					finalAvatarAnimation;
	public TutorialUI				tutorialUI;
	public GameStartUI			gameStartUI;
	public GameEndUI				gameEndUI;
	public MovesOverUI			movesOverUI;
	public BuyCoinsPopupManager	buyCoinsPopup;
	public ZoomEntrance			reshuffle;
	public FooterLineUI			footerLineUI;
	public Sprite[]				letterSprites;
	public Sprite[]				tokenSprites;

	public Image					overlay;
	public AnimationCurve	boomFallCurve, boolScaleCurve;
	public Color					wordLetterColorNormal, wordLetterColorOK;
	public Transform[]			rotatingElements;
	public SettingsManager 	settingsManager;
	
	//level informations:
	[HideInInspector]public sc_Grid			grid;
	public sc_GameReferee	gameReferee;
	GameObject				shareButton;
	GameObject				helpButton;
	//cached refs to some scene objects (in Awake)
	Image						movesBar;
	Image						bonusBar;
	Text                	movesText;
	sc_ScreenshotTaker	screenshotTaker;
	Text						objectiveTilesCount, objectiveJelliesCount;
	Transform				bonusIcon;
	//ref to pause ui (exists only when visible):
	[HideInInspector]public PauseUI		pauseUI;
	//boom settings:
	Transform line1, line2, b, o1, o2, m;
	RectTransform flare1, flare2;
	//phrase objective ui:
	Transform[]				phraseLetterTiles = new Transform[0];
	/// <summary>
	/// The phrase tiles actually filled by ComposeObjectivePhrase, in reading order, including
	/// space tiles, so index i matches character i of the trimmed found sentence in Update.
	/// </summary>
	List<Transform>		usedPhraseLetterTiles = new List<Transform>();
	//current word area:
	[HideInInspector]public Transform				currentWord;
	GameObject[]				wordTiles = new GameObject[0];
	Image[]						wordTilesLetters = new Image[0];
	//runtime buffers:
	int							lastDoneMoves = -2;
	string						lastWord = string.Empty;
	/// <summary>
	/// Both start at -1 so the first Update always writes the objective text and moves text, since
	/// real counts are never negative.
	/// </summary>
	int							lastObjectiveValue = -1;
	int							lastRemainingMoves = -1;
	//special cases:
	List<int>					phraseRemovedSpaces = new List<int>();
	/// <summary>
	/// -1 means no override; any other value replaces the orientation-based rotation in
	/// UIOrientation.
	/// </summary>
	float						fixedRotation = -1f;
	/// <summary>
	/// Set when focus is lost if any slot still accepted input, so input is re-enabled only in that
	/// case when focus returns.
	/// </summary>
	bool						gridEnableBeforeLossOfFocus = false;
	//UI orientation
	sc_Grid.GridOrientation currentOrientation;

	/// <summary>
	/// Picks the type by priority: a non-empty sentence wins, then jellies, then tiles, and token
	/// when none of those objectives is set; -1 when there is no MatchManager.
	/// </summary>
	public int currentGameType
	{
		get
		{
			if (MatchManager.Instance == null)
				return -1;
			else if (MatchManager.Instance.levelRules.objective_sentenceToFind != null &&
				MatchManager.Instance.levelRules.objective_sentenceToFind.Length > 0)
				return GAME_PHRASE;
			else if (MatchManager.Instance.levelRules.objective_jelliesToDestroy > 0)
				return GAME_JELLIES;
			else if (MatchManager.Instance.levelRules.objective_tilesToDestroy > 0)
				return GAME_TILES_COUNT;
			else
				return GAME_TOKEN;
		}
	}
	/// <summary>
	/// Reports paused while the overlay image is enabled; Awake disables it, and _ShowBoom only
	/// changes its color, not its enabled flag.
	/// </summary>
	public static bool isPaused {
		get {
			if (Instance == null || Instance.overlay == null)
				return false;
			return Instance.overlay.enabled;
		}
	}

	void Awake()
	{
		// A second GameUI destroys itself but first has the surviving instance refresh its powerup
		// icons for the current level rules.
		if (Instance != null)
		{
			Destroy(gameObject);
			Instance.UpdatePowerupIcons();
			return;
		}
		overlay.enabled = false;
		//determine initial ui orientation
		GameObject grid = GameObject.FindGameObjectWithTag("Grid");
		if (grid != null) {
			this.grid = grid.GetComponent<sc_Grid>();
			currentOrientation = this.grid.currentOrientation;
		} else {
			this.grid = null;
			currentOrientation = sc_Grid.GridOrientation.North;
		}

		Instance = this;
		movesBar = moves.GetComponent<Image>();
		bonusBar = bonus.GetComponent<Image>();
		pauseUI = transform.Find("Bottom").GetComponent<PauseUI>();
		Transform boomTransform = transform.Find("Boom");
		Camera renderingCamera = Utils.GetRenderingCamera(gameObject);
		if(renderingCamera != null) {
			screenshotTaker = renderingCamera.GetComponent<sc_ScreenshotTaker>();
		}
		//adjust boom rect for banner height
		boomTransform.GetComponent<RectTransform>().offsetMin += new Vector2(0, ScreenHelper.GetBannerHeight());

		b = boomTransform.Find("B");
		o1 = boomTransform.Find("O1");
		o2 = boomTransform.Find("O2");
		m = boomTransform.Find("M");
		//hide and move letters
		b.localPosition = new Vector3(
			b.localPosition.x,
			ScreenHelper.ScreenHeight * 0.6f,
			0f
			);
		o1.localPosition = new Vector3(
			o1.localPosition.x,
			ScreenHelper.ScreenHeight * 0.6f,
			0f
			);
		o2.localPosition = new Vector3(
			o2.localPosition.x,
			ScreenHelper.ScreenHeight * 0.6f,
			0f
			);
		m.localPosition = new Vector3(
			m.localPosition.x,
			ScreenHelper.ScreenHeight * 0.6f,
			0f
			);
		b.gameObject.SetActive(false);
		o1.gameObject.SetActive(false);
		o2.gameObject.SetActive(false);
		m.gameObject.SetActive(false);
		flare1 = boomTransform.Find("Flare1").GetComponent<RectTransform>();
		flare2 = boomTransform.Find("Flare2").GetComponent<RectTransform>();
		movesText = moves.Find("Dark").Find("Light").Find("Text").GetComponent<Text>();
		bonusIcon = bonus.Find("Dark").Find("Light").Find("Icon").Find("Inside");

		shareButton = transform.Find("Share").gameObject;
		shareButton.SetActive(false);
		
		helpButton = transform.Find("Help").gameObject;
		helpButton.SetActive(false);
		
		//find objective phrase tiles
		Transform tiles = objectives.Find("2").Find("Tiles");
		line1 = tiles.Find("Line 1");
		line2 = tiles.Find("Line 2");
		phraseLetterTiles = new Transform[line1.childCount + line2.childCount];
		for (int i = 0; i < phraseLetterTiles.Length; i++)
		{
			if (i < phraseLetterTiles.Length / 2)
				phraseLetterTiles[i] = line1.Find(i.ToString());
			else
				phraseLetterTiles[i] = line2.Find(i.ToString());
		}

		//find current word tiles
		currentWord = transform.Find("Word");
		// Word tiles are read in child order, and the letter image is always the first child of
		// each tile.
		wordTiles = new GameObject[currentWord.childCount];
		wordTilesLetters = new Image[currentWord.childCount];
		for (int i = 0; i < currentWord.childCount; i++) {
			wordTiles[i] = currentWord.GetChild(i).gameObject;
			wordTilesLetters[i] = currentWord.GetChild(i).GetChild(0).GetComponent<Image>();
		}

		objectiveTilesCount = objectives.Find(GAME_TILES_COUNT.ToString()).Find("Title")
			.GetComponent<Text>();
		objectiveJelliesCount = objectives.Find(GAME_JELLIES.ToString()).Find("Title")
			.GetComponent<Text>();
		
		// Without a MatchManager the objective header, help check and powerup icons are skipped;
		// the cached references above are still set.
		if (MatchManager.Instance == null)
			return;

		if (currentGameType == GAME_PHRASE)
			ComposeObjectivePhrase(MatchManager.Instance.levelRules.objective_sentenceToFind);
		else if (currentGameType == GAME_TOKEN)
		{
			Image charImg = objectives.Find(GAME_TOKEN.ToString())
				.Find("Arrow").Find("Char").GetComponent<Image>();

			// Integer division, so each run of LEVELS_PER_THEME consecutive levels shares one
			// token sprite.
			charImg.sprite = tokenSprites[MatchManager.Instance.levelNumber / PathManager.LEVELS_PER_THEME];
			charImg.SetNativeSize();
			charImg.preserveAspect = true;
			// SetNativeSize is overridden by the fixed 80 by 80 box, inside which preserveAspect
			// keeps the sprite's proportions.
			charImg.GetComponent<RectTransform>().sizeDelta = new Vector2(80f, 80f);
		}
		// Seeds the move counter so the tutorial check in Update fires only after a new move.
		lastDoneMoves = MatchManager.Instance.Scores.totalMoves;
		
		//show the game type UI header:
		foreach (Transform t in objectives)
			t.gameObject.SetActive(int.Parse(t.name) == currentGameType);

		//show video feedback button if available
		try {
			// StartCoroutine runs the coroutine up to its first yield at once, so only exceptions
			// thrown before then reach this catch.
			StartCoroutine(CheckIfVideoHelpIsAvailable_());
		} catch {
			helpButton.SetActive(false);
		}

		//powerup shop icons:
		UpdatePowerupIcons();
	}

	/// <summary>
	/// Slots 0, 1 and 2 of the footer shop map to the three buyable powerups of the level rules.
	/// </summary>
	void UpdatePowerupIcons()
	{
		SetPowerupIcon(0, MatchManager.Instance.levelRules.powerup_buyable_hammer, "powerup_martello");
		SetPowerupIcon(1, MatchManager.Instance.levelRules.powerup_buyable_x2, "powerup_raddoppio");
		SetPowerupIcon(2, MatchManager.Instance.levelRules.powerup_buyable_bomb, "powerup_bomba");
	}

	void SetPowerupIcon(int index, bool buyable, string spriteName)
	{
		// Locked icons get the "lucchetto" sprite and lose their outline; buyable ones get their
		// own sprite and a white tint, and neither branch undoes the other's changes.
		Transform icon = footerLineUI.transform.Find("Buy/" + index + "/Button/Icon");
		if (buyable)
		{
			icon.GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite(spriteName);
			icon.GetComponent<Image>().color = Color.white;
		}
		else
		{
			//locked powerup
			icon.GetComponent<Image>().sprite = sc_SpriteAtlas.GetSprite("lucchetto");
			icon.GetComponent<Outline>().enabled = false;
		}
	}
	
	/// <summary>
	/// Tutorials are started only while the level has no saved score (zero or less), so they appear
	/// on a level's first plays until it is scored.
	/// </summary>
	void Start()
	{
		if (MatchManager.Instance == null)
			return;

		//check for gameplay tutorial:
		if (SocialManager.GetScore(MatchManager.Instance.levelNumber) <= 0)
		{
			// Each game type has one level whose first play starts that type's tutorial, with
			// tutorial index equal to the game type code.
			if ((currentGameType == GAME_TILES_COUNT && MatchManager.Instance.levelNumber == 0) ||
				(currentGameType == GAME_JELLIES && MatchManager.Instance.levelNumber == 19) ||
				(currentGameType == GAME_PHRASE && MatchManager.Instance.levelNumber == 3) ||
				(currentGameType == GAME_TOKEN && MatchManager.Instance.levelNumber == 11))
				StartCoroutine(ShowDelayedTutorial_(currentGameType));
		}

		//others:
		if (SocialManager.GetScore(MatchManager.Instance.levelNumber) <= 0)
		{
			// The level numbers in this chain don't overlap with those above, so at most one
			// delayed tutorial starts per level.
			if (MatchManager.Instance.levelNumber == 1)
				StartCoroutine(ShowDelayedTutorial_(4));
			else if (MatchManager.Instance.levelNumber == 50)
				StartCoroutine(ShowDelayedTutorial_(5));
			else if (MatchManager.Instance.levelNumber == 6)
				StartCoroutine(ShowDelayedTutorial_(7));
			else if (MatchManager.Instance.levelNumber == 9)
				StartCoroutine(ShowDelayedTutorial_(8));
			else if (MatchManager.Instance.levelNumber == 17)
				StartCoroutine(ShowDelayedTutorial_(9));
			else if (MatchManager.Instance.levelNumber == 14)
				StartCoroutine(ShowDelayedTutorial_(10));
			else if (MatchManager.Instance.levelNumber == 35)
				StartCoroutine(ShowDelayedTutorial_(11));
		}
		//achievements:
		if (SocialManager.GPG.IsConnected) {
			if (SocialManager.GPG.IsLoggedIn) {
				IncrementAchievementsStart();
			} else {
				SocialManager.GPG.Login(() => {
					IncrementAchievementsStart();
				});
			}
		}
		//analytics:
		Anal.LogScreen("Game");
	}

	void OnApplicationFocus(bool focusStatus)
	{
		// Without a grid there is no input to track or restore.
		if (grid == null)
			return;
		if (!focusStatus)
		{
			//pause:
			gridEnableBeforeLossOfFocus = false;
			sc_Slot s;
			sc_Slot[,] gridSlots = grid.slots;
			int c = gridSlots.GetLength(0);
			int r = gridSlots.GetLength(1);
			// Any slot whose sc_SlotInput is enabled marks the flag; break only ends the inner
			// loop, but the flag stays true once set.
			for (int y = 0; y < c; y++)
			{
				for (int x = 0; x < r; x++)
				{
					s = gridSlots[y, x];
					if (s.GetComponent<sc_SlotInput>().enabled)
					{
						gridEnableBeforeLossOfFocus = true;
						break;
					}
				}
			}
		}
		else
		{
			//restore previous status:
			if (gridEnableBeforeLossOfFocus)
				grid.EnableInput(true);
		}
	}

	void IncrementAchievementsStart()
	{
		// Each listed play-count achievement gets 1 added per level start.
		for (int i = 0; i < Achievement.GIOCA_X_VOLTE.Length; i++)
			SocialManager.GPG.IncrementAchievement(Achievement.GIOCA_X_VOLTE[i], 1, 3);
	}

	void Update()
	{
		// Runs before the MatchManager check, so rotation still follows the grid on screens
		// without a match.
		UIOrientation();
		
		if (MatchManager.Instance == null)
			return;
		
		// Fraction of moves left, e.g. 20 allowed and 5 made gives 0.75.
		float movesRatio = (float)(MatchManager.Instance.levelRules.timers_allowedMoves -
			MatchManager.Instance.Scores.totalMoves) / (float)MatchManager.Instance.levelRules.timers_allowedMoves;
		if (movesBar != null)
		{
			//smooth movesBar changes by subtracting fractions
			if (movesBar.fillAmount != movesRatio)
				movesBar.fillAmount -= (movesBar.fillAmount - movesRatio) / 10f;
		}
		
		if (movesText != null)
		{
			// Remaining moves can go below zero, so the text is clamped to 0 while the raw value
			// is cached to avoid rewriting the same text every frame.
			if (MatchManager.Instance.levelRules.timers_allowedMoves -
				MatchManager.Instance.Scores.totalMoves != lastRemainingMoves)
			{
				movesText.text = Mathf.Clamp(MatchManager.Instance.levelRules.timers_allowedMoves -
					MatchManager.Instance.Scores.totalMoves, 0, int.MaxValue).ToString();
				lastRemainingMoves = MatchManager.Instance.levelRules.timers_allowedMoves -
					MatchManager.Instance.Scores.totalMoves;
			}
		}
		
		if (bonusBar != null)
		{
			//smooth bonusBar changes by subtracting fractions
			if (bonusBar.fillAmount != MatchManager.Instance.Scores.XploderPercentage_temp)
				bonusBar.fillAmount -= (bonusBar.fillAmount -
					MatchManager.Instance.Scores.XploderPercentage_temp) / 10f;
		}

		//update bonus icon rotation
		if (bonusIcon != null)
			bonusIcon.localEulerAngles = new Vector3(bonusIcon.localEulerAngles.x, bonusIcon.localEulerAngles.y,
				GetBonusRotation(WordBuffer.lastWordInputDirection));

		//check for word updates
		if (!string.IsNullOrEmpty(WordBuffer.currentWord) && WordBuffer.currentWord.CompareTo(lastWord) != 0 ||
			tutorialUI.currentIndex >= 0) {
			lastWord = WordBuffer.currentWord;
			for (int i = 0; i < wordTiles.Length; i++) {
				// Tiles past the word's length are hidden; each shown tile gets the sprite of its
				// letter.
				if (lastWord.Length > i) {
					wordTilesLetters[i].sprite = GetLetterSprite(lastWord[i]);
					if(!wordTiles[i].activeSelf)
						wordTiles[i].SetActive(true);
				} else {
					wordTiles[i].SetActive(false);
				}
				// A valid word colors every tile and shows the share button, except during a
				// tutorial; an invalid word resets the color and hides the button.
				if (WordValidator.IsReady && !WordBuffer.isEmpty) {
					if (WordValidator.IsValid(lastWord)) {
						wordTilesLetters[i].color = wordLetterColorOK;
						shareButton.GetComponent<Button>().interactable = true;
						if (tutorialUI.currentIndex < 0)
							shareButton.SetActive(true);
					} else {
						wordTilesLetters[i].color = wordLetterColorNormal;
						shareButton.GetComponent<Button>().interactable = true;
						shareButton.SetActive(false);
					}
				}
			}
		}

		//check interactive tutorial state
		if (tutorialUI.currentIndex >= 0 && lastDoneMoves != MatchManager.Instance.Scores.totalMoves) {
			if (tutorialUI.currentIndex == 0 && (tutorialUI.currentMessage == 1 ||
				tutorialUI.currentMessage == 5))
				tutorialUI.Continue();
			if (tutorialUI.currentIndex == 1 && tutorialUI.currentMessage == 0)
				tutorialUI.Continue();
			if (tutorialUI.currentIndex == 2 && (tutorialUI.currentMessage == 1 ||
				tutorialUI.currentMessage == 3))
				tutorialUI.Continue();
			if (tutorialUI.currentIndex == 3 && (tutorialUI.currentMessage == 1 ||
				tutorialUI.currentMessage == 3 || tutorialUI.currentMessage == 4))
				tutorialUI.Continue();
			if (tutorialUI.currentIndex == 4 && (tutorialUI.currentMessage == 1 ||
				tutorialUI.currentMessage == 2 || tutorialUI.currentMessage == 4))
				tutorialUI.Continue();
			if (tutorialUI.currentIndex == 5 && tutorialUI.currentMessage == 2)
				tutorialUI.Continue();
			if (tutorialUI.currentIndex == 7 && tutorialUI.currentMessage == 4)
				tutorialUI.Continue();
			if (tutorialUI.currentIndex == 8 && tutorialUI.currentMessage == 5)
				tutorialUI.Continue();
			if (tutorialUI.currentIndex == 9 && tutorialUI.currentMessage == 4)
				tutorialUI.Continue();
			if (tutorialUI.currentIndex == 10 && tutorialUI.currentMessage == 1)
				tutorialUI.Continue();
			if (tutorialUI.currentIndex == 11 && (tutorialUI.currentMessage == 1 ||
				tutorialUI.currentMessage == 3))
				tutorialUI.Continue();
			lastDoneMoves = MatchManager.Instance.Scores.totalMoves;
		}
		
		//update objectives
		if (currentGameType == GAME_PHRASE)
		{
			// sentenceFound holds one char per phrase position; in the loop below '0' shows the
			// lock, '_' leaves the tile as it is, and any other char clears it.
			string currentSentence = new string(MatchManager.Instance.Scores.sentenceFound);
			// Removes the trimmed line-edge spaces at their recorded positions, in the order
			// recorded, so the rest can be matched to usedPhraseLetterTiles by index.
			foreach (int r in phraseRemovedSpaces)
				currentSentence = currentSentence.Remove(r, 1);
			for (int i = 0; i < usedPhraseLetterTiles.Count; i++)
			{
				if (currentSentence.Length > i)
				{
					//update used letter tiles
					Transform t = usedPhraseLetterTiles[i].Find("Locked");
					if (currentSentence[i].Equals('0'))
						t.GetComponent<Image>().enabled = true;
					else if (!currentSentence[i].Equals('_'))
					{
						//using || cause an image to be disabled before lerping it to zero
						if (Math.Round(t.localScale.x, 2) > 0)
							t.localScale = Vector3.Lerp(t.localScale, Vector3.zero, 0.1f);
						else
							t.GetComponent<Image>().enabled = false;
					}
				}
			}
		}
		else if (currentGameType == GAME_TILES_COUNT)
		{
			// Rewrites the header only when the count changes, e.g. "12/30" for 12 of 30 tiles
			// destroyed.
			if (MatchManager.Instance.Scores.tilesDestroyed != lastObjectiveValue)
			{
				objectiveTilesCount.text = MatchManager.Instance.Scores.tilesDestroyed.ToString() +
					"/" + MatchManager.Instance.levelRules.objective_tilesToDestroy.ToString();
				lastObjectiveValue = MatchManager.Instance.Scores.tilesDestroyed;
			}
		}
		else if (currentGameType == GAME_JELLIES)
		{
			if (MatchManager.Instance.Scores.tilesDestroyed_jelly != lastObjectiveValue)
			{
				objectiveJelliesCount.text = MatchManager.Instance.Scores.tilesDestroyed_jelly.ToString() +
					"/" + MatchManager.Instance.levelRules.objective_jelliesToDestroy.ToString();
				lastObjectiveValue = MatchManager.Instance.Scores.tilesDestroyed_jelly;
			}
		}
	}

	void UIOrientation()
	{
		// Needs a grid to read the orientation from and at least one element to rotate.
		if (rotatingElements == null || rotatingElements.Length == 0 || grid == null)
			return;
		
		//check grid rotation
		if (grid.currentOrientation != currentOrientation) {
			//update UI roation
			currentOrientation = grid.currentOrientation;
		}

		//update UI rotation
		float target = GetUIRotation(currentOrientation);
		// A frozen rotation from FreezeOnGameOverRotation takes precedence over the grid's
		// orientation until UnFreezeRotation.
		if (fixedRotation != -1f)
			target = fixedRotation;
		for (int i = 0; i < rotatingElements.Length; i++)
			UpdateRotation(rotatingElements[i], target);

		//special cases:
		//tutorial
		if (target == 90f && tutorialUI.currentIndex == 3 &&
			tutorialUI.currentMessage == 2)
			tutorialUI.Continue();
	}

	void UpdateRotation(Transform p, float target)
	{
		// Moves a quarter of the remaining angle per frame and stops once z rounds to the target
		// at three decimals.
		if (Math.Round(p.localEulerAngles.z, 3) != target)
			p.localEulerAngles = Vector3.Lerp(p.localEulerAngles, new Vector3(p.localEulerAngles.x, p.localEulerAngles.y, target), 0.25f);
	}
	public void FreezeOnGameOverRotation()
	{
		fixedRotation = GetUIRotation(sc_Grid.GridOrientation.North);
	}
	public void UnFreezeRotation()
	{
		fixedRotation = -1f;
	}

	/// <summary>
	/// Maps grid orientation to UI z rotation; North and any unlisted value give 0.
	/// </summary>
	public static float GetUIRotation(sc_Grid.GridOrientation orientation)
	{
		switch (orientation)
		{
			case sc_Grid.GridOrientation.South:
				return 180f; 
			case sc_Grid.GridOrientation.East:
				return 270f;
			case sc_Grid.GridOrientation.West:
				return 90f;
			default:
				return 0f;
		}
	}

	/// <summary>
	/// Opposite directions share a value, so the icon follows the axis of the word: horizontal 0,
	/// vertical 90, diagonals 45 or -45.
	/// </summary>
	public static float GetBonusRotation(sc_Slot.NeighbourDir dir)
	{
		switch (dir)
		{
			case sc_Slot.NeighbourDir.E:
			case sc_Slot.NeighbourDir.W:
				return 0f;
			case sc_Slot.NeighbourDir.N:
			case sc_Slot.NeighbourDir.S:
				return 90f;
			case sc_Slot.NeighbourDir.NE:
			case sc_Slot.NeighbourDir.SW:
				return 45f;
			case sc_Slot.NeighbourDir.SE:
			case sc_Slot.NeighbourDir.NW:
				return -45f;
			default:
				return 0f;
		}
	}

	/// <summary>
	/// Resets state from any previous phrase, then hides the whole phrase area until
	/// _UpdateAlignments shows it after the layout has settled.
	/// </summary>
	public void ComposeObjectivePhrase(string phrase)
	{
		usedPhraseLetterTiles.Clear();
		phraseRemovedSpaces.Clear();
		//init phrase UI
		GridLayoutGroup gl0 = line1.parent.GetComponent<GridLayoutGroup>();
		gl0.gameObject.SetActive(false);
		GridLayoutGroup gl1 = line1.GetComponent<GridLayoutGroup>();
		GridLayoutGroup gl2 = line2.GetComponent<GridLayoutGroup>();
		line1.gameObject.SetActive(true);
		// One row when the whole phrase fits in the first line's tiles, else two.
		if (phrase.Length <= line1.childCount)
		{
			line2.gameObject.SetActive(false);
			gl0.constraintCount = 1;
		}
		else
		{
			line2.gameObject.SetActive(true);
			gl0.constraintCount = 2;
		}

		//split phrase into two lines
		string[] lines = new string[]{ string.Empty, string.Empty };
		int l = 0;
		int p = 0;
		int half = phraseLetterTiles.Length / 2;
		while (p < phrase.Length)
		{
			int e = phrase.Length;
			for (int n = p; n < phrase.Length; n++)
			{
				if (phrase[n].Equals(' '))
				{
					e = n;
					break;
				}
			}
			if (p <= half && e > half || p > half)
				l = 1;
			// Copies up to and including the space at e, so each line keeps its words' trailing
			// spaces until trimmed below.
			for (; p <= e && p < phrase.Length; p++)
				lines[l] += phrase[p];
		}

		//remove start and end spaces
		if(lines[0].StartsWith(" "))
			phraseRemovedSpaces.Add(0);
		if(lines[0].EndsWith(" "))
			phraseRemovedSpaces.Add(lines[0].Length - 1);
		if(lines[1].StartsWith(" "))
			phraseRemovedSpaces.Add(lines[0].Length);
		if(lines[1].EndsWith(" "))
			phraseRemovedSpaces.Add(lines[0].Length + lines[1].Length - 1);
		
		lines[0] = lines[0].Trim(new char[]{' '});
		lines[1] = lines[1].Trim(new char[]{' '});

		//set maximum letters x line
		gl1.constraintCount = lines[0].Length;
		gl2.constraintCount = lines[1].Length;

		//hack for grid layout group to align correctly the tiles
		StartCoroutine(_UpdateAlignments(gl1, gl2, gl0.gameObject));

		//update letters
		for (int i = 0; i < line1.childCount; i++)
		{
			Transform t = line1.GetChild(i);
			if (lines[0].Length > i)
			{
				char c = lines[0][i];
				t.gameObject.SetActive(true);
				// A space tile stays active but has its own and its children's images disabled,
				// leaving a gap that still counts in usedPhraseLetterTiles.
				if (c.Equals(' '))
				{
					t.GetComponent<Image>().enabled = false;
					for (int k = 0; k < t.childCount; k++)
					{
						Image img = t.GetChild(k).GetComponent<Image>();
						if (img != null)
							img.enabled = false;
					}
				}
				else
					t.Find("Letter").GetComponent<Image>().sprite = GetLetterSprite(c);
				usedPhraseLetterTiles.Add(t);
			}
			else
				t.gameObject.SetActive(false);
		}
		for (int i = 0; i < line2.childCount; i++)
		{
			Transform t = line2.GetChild(i);
			if (lines[1].Length > i)
			{
				char c = lines[1][i];
				t.gameObject.SetActive(true);
				if (c.Equals(' '))
				{
					t.GetComponent<Image>().enabled = false;
					for (int k = 0; k < t.childCount; k++)
					{
						Image img = t.GetChild(k).GetComponent<Image>();
						if (img != null)
							img.enabled = false;
					}
				}
				else
					t.Find("Letter").GetComponent<Image>().sprite = GetLetterSprite(c);
				usedPhraseLetterTiles.Add(t);
			}
			else
				t.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Assumes its caller hid parent; the grid layouts are laid out left-aligned for one frame,
	/// switched to centered, and only then is the phrase area shown.
	/// </summary>
	IEnumerator _UpdateAlignments(GridLayoutGroup l1, GridLayoutGroup l2, GameObject parent)
	{
		l1.childAlignment = TextAnchor.MiddleLeft;
		l2.childAlignment = TextAnchor.MiddleLeft;
		yield return new WaitForEndOfFrame();
		l1.childAlignment = TextAnchor.MiddleCenter;
		l2.childAlignment = TextAnchor.MiddleCenter;
		parent.SetActive(true);
	}

	/// <summary>
	/// Linear, case-sensitive search by name, e.g. 'A' matches a sprite named "letter_A"; null when
	/// none matches or no sprites are set.
	/// </summary>
	public Sprite GetLetterSprite(char letter)
	{
		if (letterSprites == null)
			return null;
		foreach (Sprite s in letterSprites)
		{
			if (s.name.Equals("letter_" + letter))
				return s;
		}
		return null;
	}

	public static void ReshufflePopup(Action callback)
	{
		// Without a GameUI the callback runs right away, so callers still continue.
		if (Instance == null) {
			if(callback != null)
				callback();
			return;
		}
		Instance.StartCoroutine(Instance._ReshufflePopup(callback));
	}

	/// <summary>
	/// Grid input stays off for the whole popup: e.g. with a 0.3 s duration it shows for 1.3 s,
	/// then takes 0.3 s to hide before input and the callback resume.
	/// </summary>
	IEnumerator _ReshufflePopup(Action callback)
	{
		if(grid != null)
			grid.EnableInput(false);
		reshuffle.Show();
		yield return new WaitForSeconds(1f + reshuffle.duration);
		reshuffle.Hide();
		yield return new WaitForSeconds(reshuffle.duration);
		if(grid != null)
			grid.EnableInput(true);
		if(callback != null)
			callback();
	}

	public static void ShowGameWonUI()
	{
		if (MatchManager.Instance == null || Instance == null)
			return;
		//analytics:
		Anal.LogScreen("Result");
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("level",
			MatchManager.Instance.levelNumber);
		parameters.Add("type",
			Instance.GetGameTypeString(Instance.currentGameType));
		parameters.Add("coins",
			Manager.Instance.Coins);
		parameters.Add("lives",
			Manager.Instance.Lifes);
		parameters.Add("points",
			MatchManager.Instance.Scores.score.ToString());
		parameters.Add("stars",
			System.Linq.Enumerable.Count(MatchManager.Instance.levelRules.stars_thresholds, t => MatchManager.Instance.Scores.score >= t));
		parameters.Add("letters",
			new string(MatchManager.Instance.Scores.sentenceFound));
		parameters.Add("tiles",
			MatchManager.Instance.Scores.tilesDestroyed);
		parameters.Add("jelly",
			MatchManager.Instance.Scores.tilesDestroyed_jelly);

		UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("GameWon", parameters);
		if (Instance.footerLineUI != null)
			Instance.footerLineUI.SetEnabledButtons(false);
		if (SocialManager.GPG.IsConnected) {
			//update stars achievements:
			int newStars = 0;
			int newScore = MatchManager.Instance.Scores.score;
			float[] thresholds = MatchManager.Instance.levelRules.stars_thresholds;
			int prevScore = SocialManager.GetScore(MatchManager.Instance.levelNumber);
			if (newScore >= thresholds[0] && prevScore < thresholds[0])
				newStars ++;
			if (newScore >= thresholds[1] && prevScore < thresholds[1])
				newStars ++;
			if (newScore >= thresholds[2] && prevScore < thresholds[2])
				newStars ++;
			if (SocialManager.GPG.IsLoggedIn) {
				Instance.IncrementAchievementsEnd(newStars);
			} else {
				SocialManager.GPG.Login(() => {
					Instance.IncrementAchievementsEnd(newStars);
				});
			}
		}
		// Hides the HUD before the end screen appears; ShowBoom reactivates it when it needs to
		// run its own coroutine.
		Instance.gameObject.SetActive(false);
		if (Instance.gameEndUI != null)
			Instance.gameEndUI.ShowGameWon(Instance.currentGameType, MatchManager.Instance.levelNumber);
	}

	public static void ShowBoom(Action callback)
	{
		// Returns without calling the callback when there is no GameUI.
		if (Instance == null)
			return;

		// Unity can't start coroutines on an inactive object, and ShowGameWonUI may have
		// deactivated this one.
		Instance.gameObject.SetActive(true);
		if(Instance != null && Instance.grid != null)
			Instance.grid.EnableInput(false);
		if (Instance.footerLineUI != null)
			Instance.footerLineUI.SetEnabledButtons(false);

		//start boom sequence:
		Instance.StartCoroutine(Instance._ShowBoom(callback));
		SoundsManager.PlayEffect("boom");
	}

	void IncrementAchievementsEnd(int newStars) {
		//update stars achievements:
		if (newStars > 0) {
			for (int i = 0; i < Achievement.RACCOGLI_X_STELLE.Length; i++)
				SocialManager.GPG.IncrementAchievement(Achievement.RACCOGLI_X_STELLE[i], newStars, 3);
		}
		if (MatchManager.Instance == null)
			return;
		MatchManager.LevelScores s = MatchManager.Instance.Scores;
		MatchManager.LevelStats ls = MatchManager.Instance.levelStats;
		if (ls.bonus_used > 0) {
			for (int i = 0; i < Achievement.USA_X_BONUS.Length; i++)
				SocialManager.GPG.IncrementAchievement(Achievement.USA_X_BONUS[i], ls.bonus_used, 3);
		}
		if (ls.words_correct > 0) {
			for (int i = 0; i < Achievement.COMPONI_X_PAROLE.Length; i++)
				SocialManager.GPG.IncrementAchievement(Achievement.COMPONI_X_PAROLE[i], ls.words_correct, 3);
		}
		if (s.tilesDestroyed > 0) {
			for (int i = 0; i < Achievement.USA_X_LETTERE.Length; i++)
				SocialManager.GPG.IncrementAchievement(Achievement.USA_X_LETTERE[i], s.tilesDestroyed, 3);
		}
		if (s.tilesDestroyed_jelly > 0) {
			for (int i = 0; i < Achievement.SCOPPIA_X_GELATINE.Length; i++)
				SocialManager.GPG.IncrementAchievement(Achievement.SCOPPIA_X_GELATINE[i], s.tilesDestroyed_jelly, 3);
		}
		// All three powerup uses are added into one increment of a single achievement.
		int consumedPowerups = ls.powerup_used_x2 + ls.powerup_used_hammer + ls.powerup_used_bomb;
		if (consumedPowerups > 0)
			SocialManager.GPG.IncrementAchievement("YOUR_ACHIEVEMENT_ID", consumedPowerups, 3);
	}

	/// <summary>
	/// Timeline: 0.2 s fade to 75% black, letters dropping 0.1 s apart, 0.5 s after the last
	/// starts, flares, a 1 s hold, then a 0.2 s fade that shrinks the letters to zero before the
	/// callback runs.
	/// </summary>
	IEnumerator _ShowBoom(Action callback)
	{
		//time it takes for a letter to fall
		float letterFallDuration = 0.5f;

		//darken screen
		float perc = 0f;
		Color startC = new Color(0f, 0f, 0f, 0f);
		Color endC = new Color(0f, 0f, 0f, 0.75f);
		while (perc < 1f)
		{
			perc += Time.deltaTime / 0.2f;
			//lerp overlay opacity
			overlay.color = Color.Lerp(startC, endC, perc);
			yield return 0;
		}

		//boom letters:
		b.gameObject.SetActive(true);
		o1.gameObject.SetActive(true);
		o2.gameObject.SetActive(true);
		m.gameObject.SetActive(true);
		b.localScale = Vector3.one;
		o1.localScale = Vector3.one;
		o2.localScale = Vector3.one;
		m.localScale = Vector3.one;
		StartCoroutine(_LetterFall(b, letterFallDuration));
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(_LetterFall(o1, letterFallDuration));
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(_LetterFall(o2, letterFallDuration));
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(_LetterFall(m, letterFallDuration));

		//wait letters finish their falling
		yield return new WaitForSeconds(letterFallDuration);
		//start flares:
		StartCoroutine(_Flare(flare1, 1200f, 0.4f));
		StartCoroutine(_Flare(flare2, 2000f, 0.4f));

		yield return new WaitForSeconds(1f);
		
		//bye boomers:
		perc = 0f;
		while (perc < 1f)
		{
			perc += Time.deltaTime / 0.2f;
			//lerp overlay opacity
			overlay.color = Color.Lerp(endC, startC, perc);
			//lerp boomers sizes (scale)
			Vector3 s = Vector3.Lerp(Vector3.one, Vector3.zero, perc);
			b.localScale = s;
			o1.localScale = s;
			o2.localScale = s;
			m.localScale = s;
			yield return 0;
		}
		b.gameObject.SetActive(false);
		o1.gameObject.SetActive(false);
		o2.gameObject.SetActive(false);
		m.gameObject.SetActive(false);
		if (callback != null)
			callback();
	}

	/// <summary>
	/// Moves from the letter's current position to y 0 along boomFallCurve; once the curve reaches
	/// 1 the letter is squashed to 1/value in height, e.g. 1.1 gives about 0.91, and values below 1
	/// later stretch it.
	/// </summary>
	IEnumerator _LetterFall(Transform t, float duration)
	{
		float perc = 0f;
		Vector3 start = t.localPosition;
		Vector3 end = new Vector3(start.x, 0f, 0f);
		bool bounced = false;
		while (perc < 1f)
		{
			perc += Time.deltaTime / duration;
			float step = boomFallCurve.Evaluate(perc);
			t.localPosition = start - (start - end) * step;
			if (step >= 1f)
				bounced = true;
			if (bounced)
				t.localScale = new Vector3(1f, 1f / boomFallCurve.Evaluate(perc), 1f);
			yield return 0;
		}
		t.localPosition = end;
	}

	/// <summary>
	/// Grows the height (the y of sizeDelta) by maxWidth over duration; after the halfway point the
	/// alpha fades at double speed, so it drops from 1 to 0 over roughly the second half.
	/// </summary>
	IEnumerator _Flare(RectTransform r, float maxWidth, float duration)
	{
		float perc = 0f;
		Vector2 startSize = r.sizeDelta;
		Vector2 endSize = r.sizeDelta + new Vector2(0f, maxWidth);
		Image im = r.GetComponent<Image>();
		Color startColor = new Color(1f, 1f, 1f, 1f);
		Color endColor = new Color(1f, 1f, 1f, 0f);
		float p2 = 0f;
		while (perc < 1f)
		{
			perc += Time.deltaTime / duration;
			r.sizeDelta = Vector2.Lerp(startSize, endSize, perc);
			if (perc >= 0.5f && p2 < 1f)
			{
				p2 += Time.deltaTime / (duration * 0.5f);
				im.color = Color.Lerp(startColor, endColor, p2);
			}
			yield return 0;
		}
		r.sizeDelta = endSize;
	}

	/// <summary>
	/// Waits until the start popup closes or 2.4 s plus twice its entering time has passed,
	/// whichever comes first.
	/// </summary>
	IEnumerator ShowDelayedTutorial_(int gameType)
	{
		float timer = 0f;
		//wait for game start UI timeout to be completed
		while (timer <= 2.4f +
			gameStartUI.transform.GetChild(0).GetComponent<sc_PopupLerper>().enteringDuration * 2f &&
			gameStartUI.gameObject.activeSelf)
		{
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		tutorialUI.ShowTutorial(gameType, this);
		// Marks the match as started in tutorial mode once the tutorial is shown.
		MatchManager.Instance.startedAsTutorial = true;
	}

	public static void ShowMovesOverUI(int cost, MovesOverUI.GameOverReason reason, MovesOverUI.PopupVariant variant)
	{
		if (Instance == null || Instance.movesOverUI == null)
			return;
		// Adds one to a per-level try counter stored under "TriesLevel" plus the level number,
		// e.g. "TriesLevel7".
		BetterPrefs.SetInt("TriesLevel" + MatchManager.Instance.levelNumber,
			BetterPrefs.GetInt("TriesLevel" + MatchManager.Instance.levelNumber, 0) + 1, true);
		
		//analytics:
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("level",
			MatchManager.Instance.levelNumber);
		parameters.Add("type",
			Instance.GetGameTypeString(Instance.currentGameType));
		parameters.Add("points",
			MatchManager.Instance.Scores.score.ToString());
		parameters.Add("letters",
			new string(MatchManager.Instance.Scores.sentenceFound));
		parameters.Add("tiles",
			MatchManager.Instance.Scores.tilesDestroyed);
		parameters.Add("jelly",
			MatchManager.Instance.Scores.tilesDestroyed_jelly);
		UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("GameOver", parameters);
		
		Instance.movesOverUI.ShowMovesOverUI(cost, reason, variant);
	}

	/// <summary>
	/// Names the game types for the analytics events; other codes give "UNKNOWN".
	/// </summary>
	public string GetGameTypeString(int gameType)
	{
		switch (gameType)
		{
			case GAME_TILES_COUNT:
				return "GAME_TILES_COUNT";
			case GAME_JELLIES:
				return "GAME_JELLIES";
			case GAME_PHRASE:
				return "GAME_PHRASE";
			case GAME_TOKEN:
				return "GAME_TOKEN";
			default:
				return "UNKNOWN";
		}
	}

	public void Share()
	{
		// The button stays non-interactable until Update re-enables it on the next word change.
		shareButton.GetComponent<Button>().interactable = false;

		if (VerboomScreenshot.Instance != null)
			VerboomScreenshot.Instance.TakeScreenshot();
	}

	public void GoToHome()
	{
		// Loads the scene named Home by name.
		Application.LoadLevel("Home");
	}

	public void HideShareAndHelpButton()
	{
		if (shareButton != null)
			shareButton.gameObject.SetActive(false);
		if (helpButton != null)
			helpButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Help data is tried in order: the remote file when the network is reachable, else the cached
	/// copy in persistentDataPath, else the bundled helpURLs resource.
	/// </summary>
	IEnumerator CheckIfVideoHelpIsAvailable_()
	{
		helpButton.SetActive(false);
		tutorialUI.helpVideoURL = string.Empty;

		WWW www = null;
		JSONNode node = null;
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			www = new WWW("https://storage.example/helpURLs.txt");
			yield return www;
		}

		if (www != null && string.IsNullOrEmpty(www.error)) {
			try {
				node = JSON.Parse(www.text);
			} catch {
				node = null;
			}
			if (!string.IsNullOrEmpty(Application.persistentDataPath)) {
				// A successful download is cached locally so the help data can still be read
				// offline.
				StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/helpURLs.txt");
				if (writer != null) {
					writer.Write(www.text);
					try {
						writer.Close();
					} catch {}
				}
			}
		} else {
			if (File.Exists(Application.persistentDataPath + "/helpURLs.txt")) {
				StreamReader reader = new StreamReader(Application.persistentDataPath + "/helpURLs.txt");
				if (reader != null) {
					try {
						node = JSON.Parse(reader.ReadToEnd());
						// An unparsable cache falls back to the bundled resource.
						if (node == null)
							node = JSON.Parse(Resources.Load<TextAsset>("helpURLs").text);
					} catch {
						node = null;
					}
					reader.Close();
				}
			} else {
				try {
					node = JSON.Parse(Resources.Load<TextAsset>("helpURLs").text);
				} catch {
					node = null;
				}
			}
		}

		if (node != null) {
			JSONArray levelURLs = node["levelURLs"].AsArray;
			for (int i = 0; i < levelURLs.Count; i++) {
				// Entries in the help data count levels from 1, so levelNumber 0 matches "level"
				// 1; if several entries match, the last one wins.
				if (levelURLs[i]["level"].AsInt == MatchManager.Instance.levelNumber + 1) {
					// A video is kept only when its ToString form is longer than five characters;
					// the message is copied either way and the help button is shown.
					if (levelURLs[i]["video"].ToString ().Length > 5) {
						tutorialUI.helpVideoURL = levelURLs[i]["video"];
					} else {
						tutorialUI.helpVideoURL = string.Empty;
					}
					tutorialUI.levelHelpMessage = levelURLs[i]["message"];
					helpButton.SetActive(true);
				}
			}
		}
		yield return 0;
	}
	
	public void OpenLevelHelpPopup ()
	{
		//check that the grid is not busy
		if (grid.currentStatus == sc_Grid.Status.Frozen)
			return;
		//show help popup:
		tutorialUI.ShowTutorial(TutorialUI.LEVEL_HELP, this);
	}
}
