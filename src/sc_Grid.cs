/*
 * Runs the board of a letter-tile word game: it builds a width × height matrix of slots, fills
 * them with lettered tiles, and drives each frame's play from Update. Update maps device
 * orientation to a grid orientation and shows hints. When the pointer is released it validates the
 * selected word and, if valid, snapshots and destroys its tiles. While the destroy queue is empty
 * it refills lines from per-side respawners and asks every tile to check vertical and diagonal
 * falls. Tiles report themselves through the moving and destroy lists. A valid word moves the
 * status to WaitingAnimationEnd, and it returns to Active only after both lists stay empty for a
 * run of frames. Awake must build the slots through Initialize before Start fills them, and the
 * orientation decides which respawner side feeds tiles and which way gravity points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;


/// <summary>
/// Component placed on the grid object; width and height come from the inspector and are used by
/// Awake unless a level loader reinitializes the grid.
/// </summary>
public class sc_Grid : MonoBehaviour
{
    #region Enums
	/// <summary>
	/// The integer value of each member is used as the first index into tileRespawners_, and
	/// LoadFromSaveStruct writes sides 0 to 3 as north, east, south and west, so this order must
	/// not change.
	/// </summary>
	public enum GridOrientation
	{
		North,
		East,
		South,
		West
	}

    /// <summary>
    /// Frozen makes Update return at once. AnimationSetup is only ever a request to SwitchStatus,
    /// which stores WaitingAnimationEnd in its place.
    /// </summary>
    public enum Status
    {
        Active,
        AnimationSetup,
        WaitingAnimationEnd,
        Frozen
    }
    #endregion

    #region public_Constants
    /// <summary>
    /// Per-tile stagger inside one respawn batch: tile i starts after 0.06 × i seconds, so the
    /// third tile (i = 2) waits 0.12 s.
    /// </summary>
    public const float DELAY_NEW_TILES_RESPAWN = 0.06f;

    /// <summary>
    /// Delay before LateMoveCountUpdate adds a move, which gives WordValidator time to report the
    /// last word's result.
    /// </summary>
    public const float DELAY_LATE_MOVECOUNT_UPDATE = 0.22f;
    #endregion

    #region Constants_and_Statics
    /// <summary>
    /// Minimum seconds between two orientation changes. After a 180° flip the timer is set to its
    /// negative, so the next change needs 1.2 s.
    /// </summary>
    private const float DELAY_CHANGE_ORIENTATION = 0.6f;
    private const float DELAY_AFTER_DESTROY = 0.5f;
    /// <summary>
    /// Scaled by the number of enabled spawners: with 10 enabled, 0.01 s must pass since the last
    /// tile started entering before another batch may go.
    /// </summary>
    public const float DELAY_SECONDS_WAIT_BEFORE_ADDING_NEW_TILES = 0.001f;
    /// <summary>
    /// A respawner's line must stay free of reserved slots for this many consecutive frames before
    /// its batch is released.
    /// </summary>
    public const int DELAY_FRAMES_WAIT_BEFORE_ADDING_NEW_TILES = 8;
    /// <summary>
    /// Consecutive quiet frames, with nothing moving and nothing waiting to be destroyed, needed
    /// before a hand ends.
    /// </summary>
    private const int HAND_END_CHECK_COUNT = 18;
    /// <summary>
    /// Multiplies the slot sprite's width to give the size passed to sc_Slot.Initialize, for both
    /// real slots and border slots.
    /// </summary>
    private const float SLOT_POSITION_FINE_ADJUSTMENT = 1.0f;
    /// <summary>
    /// Seconds without a valid word or a hint before a new hint is searched.
    /// </summary>
    private const float TIME_BEFORE_HINT = 6f;

    /// <summary>
    /// Shared across all grids and never reset; taken modulo the line count to pick, round-robin, a
    /// line for tiles that cannot enter where they were queued.
    /// </summary>
    private static int staticSearchIndex = 0;
    #endregion

    #region Properties
    public Status currentStatus
    {
        get { return currentStatus_; } 
    }

    public GridOrientation currentOrientation
    {
        get { return currentOrientation_; }
    }

    /// <summary>
    /// Indexed [x, y]. Row y = 0 is the north edge, because the N neighbour of a slot is at y − 1
    /// and North respawns are placed above slots_[x, 0].
    /// </summary>
    public sc_Slot[,] slots
    {
        get { return slots_; }
    }

    /// <summary>
    /// Indexed [side, line], with side = (int)GridOrientation. The second dimension is max(width,
    /// height), so one array serves columns for North/South and rows for East/West.
    /// </summary>
    public TileRespawner[,] tileRespawners
    {
        get { return tileRespawners_; }
    }
    #endregion

    #region private_vars
    private Status currentStatus_;
    private GridOrientation currentOrientation_;

    /// <summary>
    /// matrix of tile elements in the grid
    /// </summary>
    private sc_Slot[,] slots_;

    /// <summary>
    /// tile prefab used as a model
    /// </summary>
    public sc_Slot prefab_Slot;

    /// <summary>
    /// Tile prefab used as a model
    /// </summary>
    public sc_Tile prefab_Tile;

    /// <summary>
    /// How many elements on X axes
    /// </summary>
    public int width;

	/// <summary>
    /// How many elements on Y axes
    /// </summary>
    public int height;

    /// <summary>
    /// Each TileRespawner holds a queue of inactive tiles plus an enabled flag and a waitFrameCount
    /// used to throttle refills.
    /// </summary>
    private TileRespawner[,] tileRespawners_;

    /// <summary>
    /// Snapshot taken by SaveLetters when a valid word is submitted; '0' marks an empty slot.
    /// Initialize fills every cell with 'a'.
    /// </summary>
    public  char[,] lastLetters;
    /// <summary>
    /// True for slots that were part of the submitted word when SaveLetters ran. ApplySelectionMask
    /// reads it by default.
    /// </summary>
    public bool[,]  selectionMask;
    /// <summary>
    /// Z rotation of the link graphic for each selected slot except the last one of the word; every
    /// other cell holds −1.
    /// </summary>
    public float[,] linkDirection;

    /// <summary>
    /// Counts quiet frames while waiting for the hand to end. It is reset whenever a tile registers
    /// as moving or anything is still moving or queued for destruction.
    /// </summary>
    private int animationEndCounter;

    /// <summary>
    /// Reset by a valid word, when a hint is shown, and when a hint animation finishes.
    /// </summary>
    public float timer_hint;
    /// <summary>
    /// Seconds the destroy queue has stayed non-empty; at 2 s Update clears the queue by force.
    /// </summary>
    private float timer_failsafe_destroyQueueNotCleared;

    // waiting lists
    private System.Collections.Generic.List<sc_Tile> movingTiles = new List<sc_Tile>();
    /// <summary>
    /// While this list is non-empty, Update neither refills lines nor runs fall checks.
    /// </summary>
    private System.Collections.Generic.List<sc_Tile> tilesWaitingToBeDestroyed_ = new List<sc_Tile>();

    public Canvas effectCanvas;

    public GameObject LineExploder;
    public GameObject LineExploder_Pool;
    public GameObject ScoreFX_Pool;

    /// <summary>
    /// Cached lazily by the Sounds property.
    /// </summary>
    private sc_AudioDictionary sounds_;

    private bool validWordThisFrame;

    /// <summary>
    /// Static flag. When it is set, Awake and LoadFromSaveStruct skip seeding the respawn queue and
    /// skip the level rules, so the grid is only built for display.
    /// </summary>
    public static bool thisGridIsForScreenshotOnly;

    public string lastWord = string.Empty;


    /// <summary>
    /// Starts at the full delay so the first orientation change is accepted immediately.
    /// </summary>
    private float timer_changeOrientation = DELAY_CHANGE_ORIENTATION;
    #endregion

    #region properties_getters
    /// <summary>
    /// Total of queued tiles over every respawner on all four sides, including indices beyond the
    /// current line count.
    /// </summary>
    public int tilesWaitingToEnter
    {
        get
        {
            // foreach respawner in every direction 
            //sum their tiles

            int sum = 0;

            // Iterates the whole array, 4 × max(width, height) entries.
            for (int i = 0; i < tileRespawners_.GetLength(0); i++)
                for (int j = 0; j < tileRespawners_.GetLength(1); j++)
                    sum += tileRespawners_[i, j].TilesToSpawn;

            return sum;
        }
    }

    public int movingTilesCount
    {
        get { return movingTiles.Count; }
    }

    public int tilesWaitingToBeDestroyed
    {
        get { return tilesWaitingToBeDestroyed_.Count; }
    }

    /// <summary>
    /// GetComponent runs only while the cache is null, so a missing component is looked up again on
    /// the next call.
    /// </summary>
    public sc_AudioDictionary Sounds
    {
        get
        {
            if (sounds_ == null)
                sounds_ = GetComponent<sc_AudioDictionary>();

            return sounds_;
        }
    }
    #endregion
    #region floating_waitTimers
    /// <summary>
    /// Seconds since a tile last started entering. It grows only while the destroy queue is empty
    /// and is reset by each spawn.
    /// </summary>
    private float waveWait;
    /// <summary>
    /// Set by UnFreeze so a running FreezeMap_ coroutine ends early.
    /// </summary>
    private bool unfreeze;
    /// <summary>
    /// Duration of the timed freeze now running, or −1 when none is running. A shorter request does
    /// not restart it.
    /// </summary>
    private float requestedFreezeTime = -1;
    #endregion

    #region MonoBehaviour_Callbacks
    /// <summary>
    /// Builds the slots first, then lets the level loader reconfigure them, then seeds
    /// WordsHelper.respawnQueue with the letters of the sentence to find.
    /// </summary>
    void Awake()
    {
        // Must run before anything reads slots_ or tileRespawners_. Start's FillWithTiles depends
        // on it.
        Initialize(width, height);
        // Without a MatchManager, no level is loaded and the grid keeps the inspector size.
        if(MatchManager.Instance != null)
        {
            if (GetComponent<sc_GridLevelLoader>() != null)
            {
                GetComponent<sc_GridLevelLoader>().LoadLevel(this, MatchManager.Instance.levelNumber);

                // Seeding applies only to real play grids whose level has a sentence objective.
                if(!thisGridIsForScreenshotOnly && MatchManager.Instance.levelRules.objective_sentenceToFind.Length > 0)
                {

                    // First pass: letters are taken in random order, and each gets one random
                    // queue position. It is written there only if that entry is '0' or the null
                    // character, so letters that land on an occupied entry are dropped in this
                    // pass. For the sentence "AB" with two free entries among five, each letter
                    // has a 2-in-5 chance.
                    string sentence = string.Copy(MatchManager.Instance.levelRules.objective_sentenceToFind);

                    while (sentence.Length > 0)
                    {
                        int sentenceCharIndex = UnityEngine.Random.Range(0, sentence.Length);
                        int respawnLetterIndex = UnityEngine.Random.Range(0, WordsHelper.respawnQueue.Count);

                        char character = sentence[sentenceCharIndex];

                        // Both the character '0' and the value 0 count as a free queue entry.
                        if (WordsHelper.respawnQueue[respawnLetterIndex] == '0' || WordsHelper.respawnQueue[respawnLetterIndex] == 0)
                        {
                            if (WordsHelper.validChar(character))
                                WordsHelper.respawnQueue[respawnLetterIndex] = character;
                        }
                        sentence = sentence.Remove(sentenceCharIndex, 1);
                    }

                    // Second pass: every valid, non-space letter of the sentence is appended to
                    // the end of the queue in random order, so each letter is queued at least once
                    // whatever the first pass did.
                    sentence = string.Copy(MatchManager.Instance.levelRules.objective_sentenceToFind);

                    while (sentence.Length > 0)
                    {
                        int sentenceCharIndex = UnityEngine.Random.Range(0, sentence.Length);

                        char character = sentence[sentenceCharIndex];

                        // Spaces, null characters and characters rejected by WordsHelper.validChar
                        // are never appended.
                        if (character != ' ' && character != 0 && WordsHelper.validChar(character))
                            WordsHelper.respawnQueue.Add(character);

                        sentence = sentence.Remove(sentenceCharIndex, 1);
                    }

                }
            }
        }
        // Gravity starts pointing down, matching the default North orientation that
        // ChangeOrientation also sets.
        Physics.gravity = Vector3.down * 9.81f;
        Physics2D.gravity = Vector2.up * -9.81f;
    }

    /// <summary>
    /// Creates the tiles, draws the borders and side sprites, and disables input on hidden slots.
    /// Initialize must already have run.
    /// </summary>
    void Start()
    {
        // Called on the prefab before any tile is cloned from it.
        prefab_Tile.SaveOriginalSortOrder();

        // The random matrix must be at least width × height, since FillWithTiles reads letters[x,
        // y] for every playable slot.
        FillWithTiles(WordsHelper.GetRandomCharMatrix(width, height));
        CreateBoundaryGraphics();

        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                // Side sprites follow the orientation that is current at start.
                slots_[x, y].EnableSideSprites(currentOrientation_);
                if (slots_[x, y].slotType == sc_Slot.SlotType.Hidden)
                {
                    slots_[x, y].GetComponent<sc_SlotInput>().enabled = false;
                    slots_[x, y].GetComponent<CircleCollider2D>().enabled = false;
                }
            }

    }

    /// <summary>
    /// Per-frame driver. The order is orientation, hint, word submission, refill and falls, then
    /// the hand-end check.
    /// </summary>
    void Update()
    {

		// A frozen grid skips everything below, including refill, word validation and the
		// orientation timer.
		if (currentStatus == Status.Frozen)
			return;

		// LandscapeRight maps to West and LandscapeLeft to East. Face-up, face-down and unknown
		// orientations leave the grid unchanged, and ChangeOrientation ignores requests that come
		// too soon or while the grid is not Active.
		if (Input.deviceOrientation == DeviceOrientation.Portrait)
			ChangeOrientation(GridOrientation.North);
		else if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown)
			ChangeOrientation(GridOrientation.South);
		else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
			ChangeOrientation(GridOrientation.West);
		else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
			ChangeOrientation(GridOrientation.East);

        #region Check_for_hint

        // The timer grows every non-frozen frame. It is reset after a hint attempt, a valid word,
        // or the end of a hint animation.
        timer_hint += Time.deltaTime;
        // Hints need 6 s of idle time, a GameUI with no tutorial step showing (currentIndex −1)
        // and a ready validator.
        if (timer_hint >= TIME_BEFORE_HINT && GameUI.Instance != null && GameUI.Instance.tutorialUI.currentIndex == -1 && WordValidator.IsReady)
        {
            bool no_more_moves;
            // The search runs in this frame; only the highlight animation is spread over time by
            // ShowHint.
            StartCoroutine(ShowHint(SearchHintedWord(out no_more_moves)));

            timer_hint = 0;

            // No chain of two letters was found anywhere, but the reshuffle popup is offered only
            // if no non-hidden slot is empty and unreserved, since a pending refill could still
            // create a word.
            if (no_more_moves)
            {
                // A slot counts as empty only when it has no tile and no incoming tile reserved
                // for it.
                bool thereAreEmptySlots = false;
                
                foreach (sc_Slot slot in slots_)
                    if (slot.slotType != sc_Slot.SlotType.Hidden && slot.Tile == null && slot.reservedFor == null)
                        thereAreEmptySlots = true;

                // DestroyAllTiles runs as the popup's callback.
                if (!thereAreEmptySlots)
                    GameUI.ReshufflePopup(DestroyAllTiles);

            }


        }
        #endregion


        #region tiles_destroy_and_input_checks
        // Submission fires on a mouse-button release, or on any frame where the press mode is
        // still WaitingRelease while the button is not held.
        if (Input.GetMouseButtonUp(0) || (sc_SlotInput.currentPressMode == sc_SlotInput.PressMode.WaitingRelease && !Input.GetMouseButton(0)))
		{

            // Leaving WaitingRelease returns the footer UI to its main view.
            if (sc_SlotInput.currentPressMode == sc_SlotInput.PressMode.WaitingRelease)
            {
                sc_SlotInput.currentPressMode = sc_SlotInput.PressMode.Normal;
                if(GameUI.Instance != null)
                    GameUI.Instance.footerLineUI.ShowMain();
            }

            // An empty buffer means nothing was selected, so nothing below runs.
            if (!WordBuffer.isEmpty)
			{
                // WordBuffer.currentWord is the word built by the selected slots.
                bool isCorrectWord = WordValidator.IsValid(WordBuffer.currentWord);
                
                if (isCorrectWord)
                {
                    // Must run before DestroyWordTiles so the snapshot still holds the word's
                    // letters, the selection and the link directions.
                    SaveLetters();

                    lastWord = WordBuffer.currentWord;
                    validWordThisFrame = true;

                    // Collect sentence progress:
                    if (MatchManager.Instance != null)
                    {
                        // Every letter of the word is reported, one call per character, so
                        // repeated letters are reported more than once.
                        for (int i = 0; i < WordBuffer.currentWord.Length; i++)
                            MatchManager.Instance.ElaborateSentenceToFind(WordBuffer.currentWord[i]);
                    }

                    // The argument is true once XploderPercentage_temp has reached 1, and false
                    // when there is no MatchManager.
                    WordBuffer.DestroyWordTiles(MatchManager.Instance != null? MatchManager.Instance.Scores.XploderPercentage_temp >= 1 : false);

                    // Resets respawner frame counters and leaves the grid in WaitingAnimationEnd.
                    // Orientation changes are refused until the hand ends.
                    SwitchStatus(Status.AnimationSetup);
                    // The move is counted 0.22 s later, and only if WordValidator still reports
                    // the last word as valid.
                    StartCoroutine(LateMoveCountUpdate());

                    SoundsManager.PlayEffect(SoundsDictionary.WORD_CORRECT);

                    timer_hint = 0;


                    if (MatchManager.Instance != null)
                    {
                        MatchManager.Instance.levelStats.words_correct++;
                        MatchManager.Instance.levelStats.words_tryCount++;
                    }
                }
                else
                {
                    // Wrong word: selected tiles play their deselect animation and nothing is
                    // destroyed.
                    for (int i = 0; i < sc_SlotInput.selectedSlots.Count; i++)
                    {
                        if (sc_SlotInput.selectedSlots[i].Tile != null)
                            sc_SlotInput.selectedSlots[i].Tile.AnimationDeselect();
                    }

                    SoundsManager.PlayEffect(SoundsDictionary.WORD_INCORRECT);
                    if (MatchManager.Instance != null)
                    {
                        MatchManager.Instance.levelStats.words_tryCount++;
                    }

                }
                
                // Clean-up shared by valid and invalid words: the buffer, the link graphics and
                // the selection list are cleared in that order.
                WordBuffer.Clear();

                foreach (sc_Slot slot in sc_SlotInput.selectedSlots)
                    slot.HideLink();

                sc_SlotInput.selectedSlots.Clear();
                
				// Resets every tile background: normal tiles get the normal background,
				// LineXploder tiles get the xploder background, and locked padlocks are left as
				// they are.
				for (int i = 0; i < width; i++)
					for (int j = 0; j < height; j++)
						if (slots_[i, j].Tile != null) {
                            if (slots_[i, j].Tile.tileType != sc_Tile.TileType.LineXploder && slots_[i, j].Tile.tileType != sc_Tile.TileType.Padlock_locked)
                                slots_[i, j].Tile.ChangeTileSprite(sc_Tile.SPRITENAME_TILEBACKGROUND_NORMAL);
                            else if(slots_[i, j].Tile.tileType != sc_Tile.TileType.Padlock_locked)
                                slots_[i, j].Tile.ChangeTileSprite(sc_Tile.SPRITENAME_TILEBACKGROUND_XPLODER);
                        }
            }
		}
        #endregion

        #region tiles_respawn_checks
        // Number of entry lines: columns (width) when tiles fall vertically, rows (height) when
        // they fall horizontally.
        int lineCount = (currentOrientation_ == GridOrientation.South || currentOrientation_ == GridOrientation.North) ? width : height;
        // Length of each line along the fall direction. On a 6 × 9 grid facing North, lineCount is
        // 6 and lineDepth is 9.
        int lineDepth = (currentOrientation_ == GridOrientation.South || currentOrientation_ == GridOrientation.North) ? height : width;
        // Refills and fall checks wait until every tile queued for destruction has gone.
        if (tilesWaitingToBeDestroyed <= 0)
        {
            // The failsafe timer restarts whenever the destroy queue is seen empty.
            timer_failsafe_destroyQueueNotCleared = 0;

            // Enabled respawners over all four sides, counted only up to lineCount; used to scale
            // the wave delay.
            int enabledSpawners = 0;
            for (int side = 0; side < 4; side++)
                for (int slot = 0; slot < lineCount; slot++)
                    if (tileRespawners_[side, slot].enabled)
                        enabledSpawners++;

            // Accumulates across frames and is reset only when a tile actually starts entering.
            waveWait += Time.deltaTime;
            // Every side is visited, not just the current one. Tiles queued on other sides are
            // rerouted below.
            for (int side = 0; side < 4; side++)
                for (int slotIndex = 0; slotIndex < lineCount; slotIndex++)
                {
                    TileRespawner tileRespawner = tileRespawners_[side, slotIndex];
                    if (tileRespawner.TilesToSpawn > 0)
                    {
                        // A line is blocked while any slot in it is reserved for an incoming tile.
                        // Blocking resets waitFrameCount, so the line needs 8 fresh consecutive
                        // free frames.
                        bool blocked = false;
                        // For North/South the line is column slotIndex, walked along y; for
                        // East/West it is row slotIndex, walked along x.
                        for (int y = 0; y < lineDepth && !blocked; y++)
                        {
                            if (currentOrientation_ == GridOrientation.North || currentOrientation_ == GridOrientation.South)
                            {
                                if (slots_[slotIndex, y].reservedFor != null)
                                {
                                    blocked = true;
                                    continue;
                                }
                            }
                            if (currentOrientation_ == GridOrientation.East || currentOrientation_ == GridOrientation.West)
                                if (slots_[y, slotIndex].reservedFor != null) blocked = true;
                        }

                        // Free frames count up one per frame until the batch is released.
                        if (!blocked)
                        {
                            tileRespawner.waitFrameCount++;
                        }
                        else
                        {
                            tileRespawner.waitFrameCount = 0;
                        }
                        // Both gates must hold: 8 free frames on this line and the wave delay
                        // scaled by the enabled-spawner count.
                        if (tileRespawner.waitFrameCount >= DELAY_FRAMES_WAIT_BEFORE_ADDING_NEW_TILES && waveWait >= DELAY_SECONDS_WAIT_BEFORE_ADDING_NEW_TILES * enabledSpawners)
                        {
                            // Tiles are handled in queue order; i also sets each tile's spawn
                            // stagger.
                            for (int i = 0; i < tileRespawner.TilesToSpawn; i++)
                            {
                                sc_Slot slotToRespawn = null;

                                sc_Tile tile = tileRespawner.tiles[i];

                                // First target: the first queued tile goes deepest. North with 3
                                // queued targets rows 2, 1, 0 for i = 0, 1, 2; South with height 8
                                // targets rows 5, 6, 7. East and West mirror this on x. Targets
                                // outside the grid stay null; with height 4 and 6 queued on North,
                                // i = 0 targets row 5, so it gets null.
                                switch (currentOrientation_)
                                {
                                    case GridOrientation.North:
                                        // Only the upper bound can fail here, since i <
                                        // TilesToSpawn keeps the index at 0 or above.
                                        if (tileRespawner.TilesToSpawn - 1 - i < height && tileRespawner.TilesToSpawn - 1 - i >= 0)
                                            slotToRespawn = slots_[slotIndex, tileRespawner.TilesToSpawn - 1 - i];

                                        break;
                                    case GridOrientation.South:
                                        if (height - tileRespawner.TilesToSpawn + i < height && height - tileRespawner.TilesToSpawn + i >= 0)
                                            slotToRespawn = slots_[slotIndex, height - tileRespawner.TilesToSpawn + i];
                                        break;
                                    case GridOrientation.East:
                                        if (width - tileRespawner.TilesToSpawn + i < width && width - tileRespawner.TilesToSpawn + i >= 0)
                                            slotToRespawn = slots_[width - tileRespawner.TilesToSpawn + i, slotIndex];
                                        break;
                                    case GridOrientation.West:
                                        if (tileRespawner.TilesToSpawn - 1 - i < width && tileRespawner.TilesToSpawn - 1 - i >= 0)
                                            slotToRespawn = slots_[tileRespawner.TilesToSpawn - 1 - i, slotIndex];
                                        break;
                                }
                                
                                // A tile queued on a side other than the current orientation is
                                // never placed. A tile with the same character is requested on a
                                // current-orientation line, and this one is destroyed.
                                if (side != (int)currentOrientation_)
                                {
                                    slotToRespawn = null;

                                    int searchIndex = staticSearchIndex++ % lineCount;

                                    // each line once at most: with no respawner on this side the tile is not respawned
                                    for (int tries = 1; !tileRespawners_[(int)currentOrientation_, searchIndex].enabled && tries < lineCount; tries++)
                                        searchIndex = staticSearchIndex++ % lineCount;
                                    {
                                        // This block runs unconditionally after the search; the
                                        // respawner waits 8 more frames before its next release.
                                        tileRespawner.waitFrameCount = 0;
                                        // The orientation is captured now; RespawnTileOnColumn
                                        // queues the tile only if that side's respawner at
                                        // searchIndex is enabled.
                                        StartCoroutine(LateRespawnOnColumn_(searchIndex, tile.Character, currentOrientation_));
                                        tile.DestroyTile(true);
                                    }
                                }
                                else
                                {

                                    bool continueSearching = true;
                                    // A target that is not playable, or is TemporaryUnhidden, is
                                    // examined. A hidden target is walked floorward through hidden
                                    // slots, and the tile's start position moves onto each hidden
                                    // slot passed; any other such target is discarded.
                                    if (slotToRespawn != null)
                                    {
                                        // skip slots on floor and wall tiles
                                        if (!slotToRespawn.IsPlayable || slotToRespawn.slotType == sc_Slot.SlotType.TemporaryUnhidden)
                                        {
                                            // if is on border anyway:
                                            if (slotToRespawn.slotType == sc_Slot.SlotType.Hidden)
                                            {
                                                // The walk stops at the first non-hidden slot, or
                                                // null past the edge, and that becomes the new
                                                // target.
                                                while (slotToRespawn != null && slotToRespawn.slotType == sc_Slot.SlotType.Hidden)
                                                {

                                                    if (slotToRespawn != null)
                                                        tile.transform.position = slotToRespawn.transform.position;
                                                    slotToRespawn = slotToRespawn.GetFloorSlot();
                                                }
                                            }
                                            else
                                                slotToRespawn = null;
                                        }
                                    }

                                    // If any playable slot above the target still holds a tile,
                                    // the target is dropped, since the new tile would have to pass
                                    // through it.
                                    if (slotToRespawn != null)
                                    {
                                        // don't find here an overhead.. it's better to leave it stay in the hand
                                        
                                        sc_Slot _temp = slotToRespawn.GetCeilingSlot();

                                        // Walks the whole ceiling chain to the edge; a single
                                        // occupied playable slot is enough to clear the target.
                                        while (_temp != null)
                                        {
                                            if (!_temp.isEmpty && _temp.IsPlayable)
                                            {
                                                slotToRespawn = null;
                                            }

                                            _temp = _temp.GetCeilingSlot();
                                        }
                                    }

                                    // Kept for the stuck-tile fallback below; it may already be
                                    // null.
                                    sc_Slot colFirstAvailableSlot = slotToRespawn;

                                    // keep going up
                                    while (slotToRespawn != null && (slotToRespawn.reservedFor != null ||
                                                                !slotToRespawn.isEmpty || !slotToRespawn.IsPlayable ||
                                                                slotToRespawn.slotType == sc_Slot.SlotType.TemporaryUnhidden))
                                    {
                                        slotToRespawn = slotToRespawn.GetCeilingSlot();
                                    }
                                    // No free slot was found above: walks floorward from the first
                                    // candidate to find a free, unreserved, playable slot directly
                                    // below a hidden one. A hidden ceiling slot whose four
                                    // orthogonal neighbours all exist and are non-hidden is
                                    // refused.
                                    if (slotToRespawn == null)
                                    {
                                        //tile is stuck
                                        Vector3 originalPos = tile.transform.position;
                                        // With a null first candidate the walk is skipped and the
                                        // target stays null.
                                        slotToRespawn = colFirstAvailableSlot;
                                        bool findPosition = false;
                                        // originalPos always holds the slot visited just before
                                        // stepping floorward, so on success it is the hidden slot
                                        // above the found one.
                                        while (slotToRespawn != null && !findPosition)
                                        {
                                            originalPos = slotToRespawn.transform.position;
                                            slotToRespawn = slotToRespawn.GetFloorSlot();
                                            // Candidate rule: the ceiling is hidden, and the slot
                                            // itself is unreserved, empty and playable.
                                            if(slotToRespawn != null && slotToRespawn.GetCeilingSlot() != null && slotToRespawn.GetCeilingSlot().slotType == sc_Slot.SlotType.Hidden && slotToRespawn.reservedFor == null && slotToRespawn.isEmpty && slotToRespawn.IsPlayable)
                                            {
                                                bool isSpaceZero = false;
                                                sc_Slot ceilingSlot = slotToRespawn.GetCeilingSlot();
                                                // isSpaceZero is true only when the hidden ceiling
                                                // slot has non-hidden slots on all four sides; such
                                                // a slot is not used as an entry point.
                                                if (ceilingSlot.GetNeighbour(sc_Slot.NeighbourDir.N) != null && ceilingSlot.GetNeighbour(sc_Slot.NeighbourDir.N).slotType != sc_Slot.SlotType.Hidden &&
                                                    ceilingSlot.GetNeighbour(sc_Slot.NeighbourDir.E) != null && ceilingSlot.GetNeighbour(sc_Slot.NeighbourDir.E).slotType != sc_Slot.SlotType.Hidden &&
                                                    ceilingSlot.GetNeighbour(sc_Slot.NeighbourDir.S) != null && ceilingSlot.GetNeighbour(sc_Slot.NeighbourDir.S).slotType != sc_Slot.SlotType.Hidden &&
                                                    ceilingSlot.GetNeighbour(sc_Slot.NeighbourDir.W) != null && ceilingSlot.GetNeighbour(sc_Slot.NeighbourDir.W).slotType != sc_Slot.SlotType.Hidden) isSpaceZero = true;
                                                if (!isSpaceZero)
                                                {
                                                    findPosition = true;
                                                }
                                            }
                                        }
                                        // The tile starts from the hidden slot above the found
                                        // one. If nothing was found, its position is left as it
                                        // was.
                                        if(slotToRespawn != null) tile.transform.position = originalPos;
                                    }

                                    // Direction check: a target lying behind the tile against the
                                    // fall direction is dropped, so a tile never travels backwards
                                    // to its slot.
                                    if (slotToRespawn != null) // if free space available
                                    {
                                        // North falls toward lower world y, South toward higher y,
                                        // East toward lower x and West toward higher x, matching
                                        // the gravity set in ChangeOrientation.
                                        if (currentOrientation_ == GridOrientation.North && slotToRespawn.transform.position.y > tile.transform.position.y
                                            || currentOrientation_ == GridOrientation.South && slotToRespawn.transform.position.y < tile.transform.position.y
                                            || currentOrientation_ == GridOrientation.East && slotToRespawn.transform.position.x > tile.transform.position.x
                                            || currentOrientation_ == GridOrientation.West && slotToRespawn.transform.position.x < tile.transform.position.x)
                                            slotToRespawn = null;
                                    }

                                    // Sends the tile to its slot, staggered by 0.06 × i seconds.
                                    if (slotToRespawn != null)
                                    {
                                        // The lerp ends by calling AssignTile on the target slot,
                                        // which is when the slot actually receives the tile.
                                        tile.GetComponent<sc_Lerper>().Go(slotToRespawn.transform, Vector3.zero, DELAY_NEW_TILES_RESPAWN * i, 9.6f);
                                        // OnFinished is set right after Go, and both happen before
                                        // the tile is activated.
                                        tile.GetComponent<sc_Lerper>().OnFinished = slotToRespawn.AssignTile;
                                        tile.gameObject.SetActive(true);

                                        tile.AnimationSpawn(DELAY_NEW_TILES_RESPAWN * i);
                                        // Any spawn restarts the wave delay for every respawner.
                                        waveWait = 0;
                                        tile.falling = true;
                                        // A registered moving tile keeps the hand from ending
                                        // until it deregisters.
                                        RegisterMovingTile(tile);
                                        // disponibilita della prossima riga
                                        slotToRespawn.reservedFor = tile;

                                    }
                                    else // Searching a column even if not in order ---------------------------------
                                    {
                                        // Fallback when no slot in the line is usable: a
                                        // neighbouring line's entry slot may be used instead.
                                        bool xORy;
                                        // xORy true means topRow is an x index (East/West), so the
                                        // entry slot is slots_[topRow, slotIndex]; otherwise it is
                                        // slots_[slotIndex, topRow].
                                        int topRow = GetTopRowIndex(out xORy);
                                        if (xORy)
                                            slotToRespawn = slots_[topRow, slotIndex];
                                        else
                                            slotToRespawn = slots_[slotIndex, topRow];

                                        bool sideSlotFound = false;

                                        // The right-hand neighbour of the entry slot is taken only
                                        // if it is empty, unreserved, playable, more than 24
                                        // frames past its last explosion, and its own line has no
                                        // enabled respawner on this side (or lies past the grid
                                        // edge).
                                        if (slotToRespawn.GetSideSlot_right() != null && slotToRespawn.GetSideSlot_right().isEmpty && slotToRespawn.GetSideSlot_right().reservedFor == null && slotToRespawn.GetSideSlot_right().IsPlayable && slotToRespawn.GetSideSlot_right().framesSinceLastExplode > 24)
                                            if (slotIndex + 1 >= lineCount || !tileRespawners_[side, slotIndex + 1].enabled)
                                            {
                                                slotToRespawn = slotToRespawn.GetSideSlot_right();
                                                sideSlotFound = true;
                                            }

                                        // The left-hand side is tried only when the right failed,
                                        // under the same conditions.
                                        if (!sideSlotFound && slotToRespawn.GetSideSlot_left() != null && slotToRespawn.GetSideSlot_left().isEmpty && slotToRespawn.GetSideSlot_left().reservedFor == null && slotToRespawn.GetSideSlot_left().IsPlayable && slotToRespawn.GetSideSlot_left().framesSinceLastExplode > 24)
                                            if (slotIndex - 1 < 0 || !tileRespawners_[side, slotIndex - 1].enabled)
                                            {
                                                slotToRespawn = slotToRespawn.GetSideSlot_left();
                                                sideSlotFound = true;
                                            }

                                        // With no side slot, the tile is destroyed and a
                                        // same-character replacement is requested on a round-robin
                                        // line, as in the other-side case.
                                        if (!sideSlotFound)
                                        {
                                            // Must reset timer here
                                            // No move for this group.. it's blocked
                                            slotToRespawn = null;
                                            // Same round-robin search over current-orientation
                                            // respawners, shared with the other-side case through
                                            // staticSearchIndex.
                                            int searchIndex = staticSearchIndex++ % lineCount;
                                            for (int tries = 1; !tileRespawners_[(int)currentOrientation_, searchIndex].enabled && tries < lineCount; tries++)
                                                searchIndex = staticSearchIndex++ % lineCount;

                                            // The respawner waits a fresh 8 frames before its next
                                            // release.
                                            tileRespawner.waitFrameCount = 0;
                                            // The request is made before the tile is destroyed so
                                            // its character can still be read.
                                            StartCoroutine(LateRespawnOnColumn_(searchIndex, tile.Character, currentOrientation_));
                                            tile.DestroyTile(true);
                                        }

                                        // A side slot was found; the tile enters it like a normal
                                        // spawn.
                                        if (slotToRespawn != null)
                                        {
                                            waveWait = 0;
                                            // Side entries use a fixed delay of one stagger step,
                                            // not scaled by i.
                                            tile.GetComponent<sc_Lerper>().Go(slotToRespawn.transform, Vector3.zero, DELAY_NEW_TILES_RESPAWN, 9.6f);
                                            tile.GetComponent<sc_Lerper>().OnFinished = slotToRespawn.AssignTile;
                                            tile.gameObject.SetActive(true);

                                            // Animazione
                                            tile.AnimationSpawn(DELAY_NEW_TILES_RESPAWN);
                                            tile.falling = true;
                                            RegisterMovingTile(tile);
                                            // disponibilita della prossima riga
                                            slotToRespawn.reservedFor = tile;
                                        }

                                    }

                                }

                            }
                            // Every tile in the batch has either been sent to a slot or destroyed
                            // and re-requested, so the queue is emptied.
                            tileRespawner.tiles.Clear();
                        }

                    }
                }


            #region Check_downward_for_vertical_fall
            // Double Loop for Checking falls
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    // Vertical checks run in x-then-y order for every orientation, once per frame
                    // while the destroy queue is empty.
                    if (slots_[x, y].Tile != null)
                        slots_[x, y].Tile.CheckVerticalFall();
                }
            #endregion

            #region Check_downward_for_diagonal_fall
            // Diagonal fall checks run after the vertical ones, with a scan order fixed for each
            // orientation.
            switch (currentOrientation_)
            {
                // North: columns left to right, and within each column rows from y = height − 1 up
                // to 0.
                case GridOrientation.North:
                    for (int x = 0; x < width; x++)
                        for (int y = height - 1; y >= 0; y--)
                        {
                            if (slots_[x, y].Tile != null)
                                slots_[x, y].Tile.CheckDiagonalFall();
                        }
                    break;
                case GridOrientation.South:
                    for (int x = width - 1; x >= 0; x--)
                        for (int y = 0; y < height; y++)
                        {
                            if (slots_[x, y].Tile != null)
                                slots_[x, y].Tile.CheckDiagonalFall();
                        }
                    break;
                case GridOrientation.East:
                    for (int x = 0; x < width; x++)
                        for (int y = 0; y < height; y++)
                        {
                            if (slots_[x, y].Tile != null)
                                slots_[x, y].Tile.CheckDiagonalFall();
                        }
                    break;
                case GridOrientation.West:
                    for (int x = width - 1; x >= 0; x--)
                        for (int y = height - 1; y >= 0; y--)
                        {
                            if (slots_[x, y].Tile != null)
                                slots_[x, y].Tile.CheckDiagonalFall();
                        }
                    break;
            }
            #endregion
            
        }
        else
        {
            // Failsafe: if the destroy queue stays non-empty for 2 s it is cleared with an error
            // log, which lets refills and falls resume.
            timer_failsafe_destroyQueueNotCleared += Time.deltaTime;
            // The timer is reset only on frames where the queue is seen empty.
            if(timer_failsafe_destroyQueueNotCleared >= 2f)
            {
                tilesWaitingToBeDestroyed_.Clear();
                Debug.LogError("WARNING: Destroy queue not cleared correctly!!!");
            }
        }
        #endregion

        // animation end check
        if (currentStatus_ == Status.WaitingAnimationEnd)
        {
            // Any moving or pending tile restarts the quiet-frame count.
            if (movingTiles.Count > 0 || tilesWaitingToBeDestroyed_.Count > 0)
                animationEndCounter = 0;
            else
                animationEndCounter++;

            // After 18 consecutive quiet frames the grid becomes Active again and the hand-end
            // effects run.
            if (animationEndCounter >= HAND_END_CHECK_COUNT) // counts some frames before ending the respawning things
            {
                SwitchStatus(Status.Active);
                NewGameHand();
            }


        }

        // The orientation cooldown advances only on non-frozen frames; after a 180° flip it starts
        // from −0.6.
        timer_changeOrientation += Time.deltaTime;

	}
    #endregion

    #region tiles_and_grid_operations
    /// <summary>
    /// called just once on startup
    /// </summary>
    /// <param name="letters">the matrix to assign to the grid</param>
    public void  FillWithTiles(char[,] letters)
    {
        // Creates one tile per playable slot with letters[x, y]. Slots that are not playable get
        // no tile.
        List<GameObject> grouping = new List<GameObject>();
        // cicling thanks to Grid method for spawning tiles on one slot given a specific character
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                // Playability is read from the slot; hidden cells are skipped.
                if(slots_[x,y].IsPlayable)
                {
                    GameObject newTileBObj = Instantiate(prefab_Tile.gameObject) as GameObject;
                    sc_Tile newTile = newTileBObj.GetComponent<sc_Tile>();
                    // The character is set before the tile is handed to the slot.
                    newTile.Character = letters[x, y];
                    slots_[x, y].SpawnTile(newTile);

                    grouping.Add(newTileBObj);
                }
            }

        // Static batching is applied only when Application.HasProLicense() returns true.
        if (Application.HasProLicense())
            StaticBatchingUtility.Combine(grouping.ToArray(), gameObject);

    }

    /// <summary>
    /// Builds a new inactive tile. If the respawner for (orientation, columnIndex) is enabled, the
    /// tile is queued there and placed 0.7 tile sizes outside that edge; otherwise it stays
    /// inactive and unqueued.
    /// </summary>
    public void RespawnTileOnColumn(int columnIndex, char tileCharacter, sc_Grid.GridOrientation orientation, sc_Tile.TileType tileType = sc_Tile.TileType.Normal)
    {
        // The tile is marked freshSpawn and allowed to fall diagonally.
        GameObject tileObject = Instantiate(prefab_Tile.gameObject) as GameObject;
        sc_Tile newTile = tileObject.GetComponent<sc_Tile>();
        newTile.Character = tileCharacter;
        newTile.freshSpawn = true;
        newTile.diagonalFallAllowed = true;// temporary before fix pathfind
        
        #region Rotate_Tile
        newTile.RotateTile(orientation);
        // Stays inactive until Update sends it to a slot.
        tileObject.SetActive(false);
        #endregion



        newTile.SetTileType(tileType);

        // Has to Combine
        if (Application.HasProLicense())
            StaticBatchingUtility.Combine(new GameObject[] { newTile.gameObject }, this.gameObject);

        // columnIndex must be within the second dimension of tileRespawners_ and, for the position
        // lookups below, within the grid on the relevant axis.
        if (tileRespawners_[(int)orientation, columnIndex].enabled)
        {
            tileRespawners_[(int)orientation, columnIndex].tiles.Add(newTile); // queue the creation of a new tile

            switch (orientation)
            {
                case GridOrientation.North:
                    // North spawns above row 0, South below row height − 1, East right of column
                    // width − 1, and West left of column 0.
                    newTile.transform.position = slots_[columnIndex, 0].transform.position + Vector3.up * newTile.size * .7f;
                    break;
                case GridOrientation.South:

                    newTile.transform.position = slots_[columnIndex, height - 1].transform.position + Vector3.down * newTile.size * .7f;
                    break;
                case GridOrientation.East:
                    newTile.transform.position = slots_[width - 1, columnIndex].transform.position + Vector3.right * newTile.size * .7f;
                    break;
                case GridOrientation.West:
                    newTile.transform.position = slots_[0, columnIndex].transform.position + Vector3.left * newTile.size * .7f;
                    break;
            }

        }
    }

    /// <summary>
    /// Delays RespawnTileOnColumn by DELAY_SECONDS_WAIT_BEFORE_ADDING_NEW_TILES; used when a queued
    /// tile is rerouted.
    /// </summary>
    IEnumerator LateRespawnOnColumn_(int columnIndex, char tileCharacter, GridOrientation orientation)
    {
        // The orientation argument was captured when the coroutine started, not when it resumes.
        yield return new WaitForSeconds(DELAY_SECONDS_WAIT_BEFORE_ADDING_NEW_TILES);

        RespawnTileOnColumn(columnIndex, tileCharacter, orientation);
    }
    
    /// <summary>
    /// calculates the number of tiles assigned to slots of the Gridorientation-based falling edge
    /// </summary>
    /// <param name="columnIndex">column to check</param>
    /// <returns>the number of tiles on column</returns>
    public int CountTilesOnColumn(int columnIndex)
    {
        // Counts occupied slots along y only, whatever the orientation; columnIndex must be below
        // width.
        int counter = 0;
        for (int y = 0; y < height; y++)
            if (slots_[columnIndex, y].Tile != null)
                counter++;

        return counter;
    }

    public bool IsSomethingMoving()
    {
        return false;
    }


    /// <summary>
    /// Each tile is deactivated, then destroyed; slots without a tile are skipped.
    /// </summary>
    public void ClearTiles()
    {
        foreach (sc_Slot slot in slots_)
        {
            if (slot.Tile != null)
            {
                // Deactivated first so it disappears at once.
                slot.Tile.gameObject.SetActive(false);
                slot.Tile.DestroyTile(true);
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole grid: it destroys old slots and any child carrying sc_Slot, then
    /// allocates new matrices, slots, neighbour links and respawners. Unity's Destroy takes effect
    /// at the end of the frame.
    /// </summary>
    public void Initialize(int width, int height)
    {
        // The parameters overwrite the public fields, so a level loader can resize the grid here.
        this.width = width;
        this.height = height;

        // distruzione delle slot precedenti
        if (slots_ != null)
            for (int y = 0; y < slots_.GetLength(1); y++)
                for (int x = 0; x < slots_.GetLength(0); x++)
                    Destroy(slots_[x, y].gameObject);

        // distruzione di eventuali slot child
        foreach (Transform child in transform)
            if (child.GetComponent<sc_Slot>() != null) Destroy(child.gameObject);

        // The matrices are reallocated for the new size, so any earlier snapshot is lost.
        slots_ = new sc_Slot[width, height];

        // init della matrice di battiti precedenti
        lastLetters = new char[width, height];

        selectionMask = new bool[width, height];
        linkDirection = new float[width, height];

        List<GameObject> grouping = new List<GameObject>();
        // creazione delle slot
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                // init battiti precedenti
                lastLetters[x, y] = 'a';

                // Instanziamento GameObject
                GameObject newSlotBObj = Instantiate(prefab_Slot.gameObject) as GameObject;
				

                // Inizializzazione slot
                newSlotBObj.gameObject.transform.SetParent(transform);
                // Slots are stored [x, y] and made children of the grid.
                slots_[x, y] = newSlotBObj.GetComponent<sc_Slot>();
				
                // Named "Slot(x,y)", a name without "Border", so CreateBoundaryGraphics never
                // removes them.
                newSlotBObj.gameObject.name = string.Format("Slot({0},{1})", x, y);
                
                // Slot size is the sprite's world width times the fine-adjustment factor, followed
                // by the slot's grid coordinates.
                newSlotBObj.GetComponent<sc_Slot>().Initialize(this, newSlotBObj.GetComponent<SpriteRenderer>().bounds.size.x * SLOT_POSITION_FINE_ADJUSTMENT, x, y);
                
                // Marked static before the batching call below.
                newSlotBObj.isStatic = true;

                grouping.Add(newSlotBObj.gameObject);
            }

        if (Application.HasProLicense())
            StaticBatchingUtility.Combine(grouping.ToArray(), gameObject);

        // connessione delle slot (serve a poterle navigare)
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                // Eight-way links: N is y − 1, S is y + 1, E is x + 1, W is x − 1, and the
                // diagonals combine them. Edge slots get no link in directions that leave the
                // grid.
                if (y > 0) slots_[x, y].SetNeighbour(sc_Slot.NeighbourDir.N, slots_[x, y - 1]); // y-1
                if (y > 0 && x + 1 < width) slots_[x, y].SetNeighbour(sc_Slot.NeighbourDir.NE, slots_[x + 1, y - 1]);
                if (x + 1 < width) slots_[x, y].SetNeighbour(sc_Slot.NeighbourDir.E, slots_[x + 1, y]);	// x+1
                if (x + 1 < width && y + 1 < height) slots_[x, y].SetNeighbour(sc_Slot.NeighbourDir.SE, slots_[x + 1, y + 1]);
                if (y + 1 < height) slots_[x, y].SetNeighbour(sc_Slot.NeighbourDir.S, slots_[x, y + 1]);	// y+1
                if (x - 1 >= 0 && y + 1 < height) slots_[x, y].SetNeighbour(sc_Slot.NeighbourDir.SW, slots_[x - 1, y + 1]);	// x-1
                if (x - 1 >= 0) slots_[x, y].SetNeighbour(sc_Slot.NeighbourDir.W, slots_[x - 1, y]);	// x-1
                if (x - 1 >= 0 && y - 1 >= 0) slots_[x, y].SetNeighbour(sc_Slot.NeighbourDir.NW, slots_[x - 1, y - 1]);	// x-1
            }

        // Caching respawners
        tileRespawners_ = new TileRespawner[4, Mathf.Max(width, height)];
        // A fresh TileRespawner for every side and every index up to max(width, height).
        for (int side = 0; side < 4; side++)
            for (int index = 0; index < Mathf.Max(width, height); index++)
                tileRespawners_[side, index] = new TileRespawner();
    }

    /// <summary>
    /// Reads lines until the first empty line or the end of the file. Width is the first line's
    /// length and height the line count; only Initialize runs, so slot types are not read. The file
    /// must start with a non-empty line.
    /// </summary>
    public void LoadFromTextFile(string fileName)
    {
        StreamReader sr = new StreamReader(fileName);

        if (sr != null)
        {
            // recupero numero righe e colonne
            List<string> count = new List<string>();
            string line = sr.ReadLine();
            // An empty line ends the map, so a blank line in the middle truncates it.
            while (line != null && line.Length > 0)
            {
                count.Add(line);
                line = sr.ReadLine();
            }

            sr.Close();

            // Width comes from the first row only.
            width = count[0].Length; height = count.Count;
            Initialize(width, height);
        }
    }

    /// <summary>
    /// Splitting on CR and LF with empty entries removed means "\r\n" endings and blank lines add
    /// no rows. Each row must be at least as long as the first one.
    /// </summary>
    public void LoadFromTextFile(TextAsset text)
    {
        string stringedText = text.text;

        // recupero numero righe e colonne
        string[] result = stringedText.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

        // A TextAsset with no non-empty rows leaves result empty, so result[0] needs at least one
        // row.
        width = result[0].Length; height = result.Length;
        Initialize(width, height);

        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                sc_Tile.TileType tt = sc_Tile.TileType.Normal;
                // sc_Slot.InterpretMapFile turns the character at row y, column x into a slot type
                // and outputs the tile type that slot spawns.
                slots_[x, y].ChangeSlotType(sc_Slot.InterpretMapFile(result[y][x], out tt));
                slots_[x, y].spawningType = tt;
            }
        
        CreateBoundaryGraphics();
    }

    /// <summary>
    /// Restores a saved layout: the slots, the respawner flags and, for play grids, the level rules
    /// and respawn queue, then redraws the borders.
    /// </summary>
    public void LoadFromSaveStruct(GridSaveStruct ss)
    {
        Initialize(ss.width, ss.height);

        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                // Slots are stored column-major, so the flat index is x × height + y; with height
                // 8, slot (2, 3) is entry 19.
                slots_[x, y].ChangeSlotType(ss.slots[x * height + y].slotType);
                slots_[x, y].spawningType = ss.slots[x * height + y].spawnType;
                slots_[x, y].spawningBombCountdown = ss.slots[x * height + y].bombCountdown;
            }

        // Each side is copied only when its array is non-empty, and a non-empty array must hold at
        // least max(width, height) entries, since the loop runs over the full respawner dimension.
        for (int y = 0; y < tileRespawners_.GetLength(1) && ss.respawners_north.Length > 0; y++)
            tileRespawners_[0, y].enabled = ss.respawners_north[y];
        for (int y = 0; y < tileRespawners_.GetLength(1) && ss.respawners_east.Length > 0; y++)
            tileRespawners_[1, y].enabled = ss.respawners_east[y];
        for (int y = 0; y < tileRespawners_.GetLength(1) && ss.respawners_south.Length > 0; y++)
            tileRespawners_[2, y].enabled = ss.respawners_south[y];
        for (int y = 0; y < tileRespawners_.GetLength(1) && ss.respawners_west.Length > 0; y++)
            tileRespawners_[3, y].enabled = ss.respawners_west[y];

        if (!thisGridIsForScreenshotOnly)
        {
            if (MatchManager.Instance != null)
            {
                MatchManager.Instance.levelRules = ss.levelRules;
                MatchManager.Instance.NewGame();
            }

            // The queue is rebuilt from scratch: fixed letters are appended in order, then each
            // saved queue entry is inserted at the front.
            WordsHelper.respawnQueue = new List<char>();
            for (int i = 0; i < ss.fixedLetters.Length; i++)
                WordsHelper.respawnQueue.Add(ss.fixedLetters[i]);

            // Front insertion reverses the saved entries: respawnQueue [a, b, c] with fixed [x, y]
            // gives [c, b, a, x, y].
            for (int i = 0; i < ss.respawnQueue.Length; i++)
                WordsHelper.respawnQueue.Insert(0, ss.respawnQueue[i]);

            // Forbidden letters are applied after the queue is built.
            for (int i = 0; i < ss.forbiddenLetters.Length; i++)
                WordsHelper.ForbidLetter(ss.forbiddenLetters[i]);

        }
        CreateBoundaryGraphics();
    }
    #endregion

    #region orientation_change

    /// <summary>
    /// Returns the index of the edge row that tiles enter from: North 0 and South height − 1 on y;
    /// West 0 and East width − 1 on x. xORy reports which axis, true meaning x.
    /// </summary>
    public int GetTopRowIndex(out bool xORy)
    {
        if (currentOrientation_ == GridOrientation.North || currentOrientation_ == GridOrientation.South)
        {
            xORy = false;
            if (currentOrientation_ == GridOrientation.North)
                return 0;
            else
                return height - 1;
        }
        xORy = true;
        if (currentOrientation_ == GridOrientation.West)
            return 0;
        else
            return width - 1;
    }
    /// <summary>
    /// Changes grid orientation root-transform if the given value is different than the actual
    /// </summary>
    /// <param name="orientation"></param>
    public void ChangeOrientation(GridOrientation orientation)
    {
        // Ignored when the orientation is already current or while the grid is not Active.
        if (currentOrientation_ == orientation || currentStatus_ != Status.Active)
            return;

        // A request during the cooldown is dropped, not queued; Update's next device reading
        // retries it.
        if (timer_changeOrientation >= DELAY_CHANGE_ORIENTATION)
        {
            // Restarts the cooldown. A 180° flip sets it to −0.6 instead, so the next change waits
            // 1.2 s.
            timer_changeOrientation = 0;

            // reset timer if any orientations used as triggers are not the same
            // check with Groupable Logic
            if (currentOrientation == GridOrientation.North && orientation == GridOrientation.South
             || currentOrientation == GridOrientation.East && orientation == GridOrientation.West
             || (currentOrientation == GridOrientation.South && orientation == GridOrientation.North
             || currentOrientation == GridOrientation.West && orientation == GridOrientation.East)
             )
                timer_changeOrientation = -DELAY_CHANGE_ORIENTATION;
        
            // Side sprites are switched to the new orientation before currentOrientation_ changes,
            // since RotateTile below needs both the old and the new value.
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    slots_[x, y].EnableSideSprites(orientation);
            // GameObject.FindGameObjectsWithTag returns only active objects tagged "Tile".
            foreach (GameObject tileObj in GameObject.FindGameObjectsWithTag("Tile"))
                if (tileObj.GetComponent<sc_Tile>() != null)
                    tileObj.GetComponent<sc_Tile>().RotateTile(currentOrientation_, orientation, true);
            // From here on the new orientation governs refills, falls and highlights.
            currentOrientation_ = orientation;

            // only the first row of tiles can fall down other cause sometimes tiles stack in strange ways
            EnableDiagonalFallForFirstRowTiles();

            // Every respawner restarts its 8-frame wait after a rotation.
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < tileRespawners_.GetLength(1); j++)
                    tileRespawners_[i, j].waitFrameCount = 0;

            // Highlighted xploder lines depend on the orientation, so they are recomputed.
            HighlightXploderLines();

            // Gravity points the way tiles fall: North down, East toward −x, West toward +x and
            // South up, in both the 3D and the 2D physics settings.
            switch (currentOrientation_)
            {
                case GridOrientation.North:
                    Physics.gravity = Vector3.down * 9.81f;
                    Physics2D.gravity = Vector2.up * -9.81f;
                    break;
                case GridOrientation.East:
                    Physics.gravity = Vector3.left * 9.81f;
                    Physics2D.gravity = Vector2.right * -9.81f;
                    break;

                case GridOrientation.West:
                    Physics.gravity = Vector3.right * 9.81f;
                    Physics2D.gravity = Vector2.right * 9.81f;
                    break;
                case GridOrientation.South:
                    Physics.gravity = Vector3.up * 9.81f;
                    Physics2D.gravity = Vector2.up * 9.81f;
                    break;
            }
        }
        
    }
    #endregion

    #region rotation_(old system)
    /// <summary>
    /// switches to the previous or next rotation value
    /// </summary>
    public void RotateOnFixedScreen(bool leftOrRight)
    {
        // The camera target for each case equals GetRotationFromOrientation of the new
        // orientation, modulo 360; North to East gives −90, which is 270.
        GridOrientation orientation = GridOrientation.North;
        float cameraTarget = 0;
        // leftOrRight true turns one step one way (North to West, West to South, South to East,
        // East to North), and false turns the other way.
        switch (currentOrientation_)
        {
            case GridOrientation.North:
                orientation = leftOrRight ? GridOrientation.West : GridOrientation.East;
                cameraTarget = (leftOrRight ? 90 : -90);
                break;
            case GridOrientation.South:
                orientation = leftOrRight ? GridOrientation.East : GridOrientation.West;
                cameraTarget = (leftOrRight ? -90 : 90);
                break;
            case GridOrientation.East:
                orientation = leftOrRight ? GridOrientation.North : GridOrientation.South;
                cameraTarget = (leftOrRight ? 0 : 180);
                break;
            case GridOrientation.West:
                orientation = leftOrRight ? GridOrientation.South : GridOrientation.North;
                cameraTarget = (leftOrRight ? 180 : 0);
                break;
        }

        // The tutorial advance is checked before the guard, so it happens even when the rotation
        // is then refused; GameUI.Instance must exist here.
        if (GameUI.Instance.tutorialUI.currentIndex == 3 && GameUI.Instance.tutorialUI.currentMessage == 2 && leftOrRight)
            GameUI.Instance.tutorialUI.Continue();

        // A stricter cooldown than ChangeOrientation's: 0.72 s instead of 0.6 s.
        if (currentOrientation_ == orientation || currentStatus_ != Status.Active || timer_changeOrientation < 0.72f)
            return;

        ChangeOrientation(orientation);

        StartCoroutine(CameraRotation_(cameraTarget));
    }
    /// <summary>
    /// Rotates the main camera from its current rotation to target degrees about the z axis, with
    /// progress driven by timer_changeOrientation.
    /// </summary>
    private IEnumerator CameraRotation_(float target)
    {
        Quaternion currentRot = Camera.main.transform.rotation;
        float progress = 0;
        // Runs one step per frame until progress reaches 1.
        while (progress < 1)
        {
            Camera.main.transform.rotation = Quaternion.Lerp(currentRot, Quaternion.AngleAxis(target, Vector3.forward), progress);

            // The rotation completes 0.3 s after the orientation change; 0.15 s in, progress is
            // 0.5.
            progress = timer_changeOrientation / .3f;

            if (progress >= 1)
                Camera.main.transform.rotation = Quaternion.AngleAxis(target, Vector3.forward);

            yield return 0;
        }

        yield return 0;
    }
    #endregion

    #region rotations_(new system)

    /// <summary>
    /// Degrees about the z axis for each orientation: North 0, West 90, South 180, East 270.
    /// </summary>
    public static float GetRotationFromOrientation(sc_Grid.GridOrientation orientation)
    {
        switch (orientation)
        {
            case GridOrientation.North:
                return 0;
            case GridOrientation.East:
                return 270f;
            case GridOrientation.South:
                return 180f;
            case GridOrientation.West:
                return 90f;
            default:
                return 0;
        }
    }
    /// <summary>
    /// The same angle as a rotation about Vector3.forward.
    /// </summary>
    public static Quaternion GetRotationFromOrientation_quaternion(sc_Grid.GridOrientation orientation)
    {
        return Quaternion.AngleAxis(GetRotationFromOrientation(orientation), Vector3.forward);
    }
    #endregion

    #region status_functions
    /// <summary>
    /// switches to status 
    /// </summary>
    /// <param name="newStatus"></param>
    void SwitchStatus(Status newStatus)
    {
        // Only AnimationSetup and Active change anything; WaitingAnimationEnd and Frozen requests
        // are ignored.
        switch (newStatus)
        {
            // Every respawner restarts its 8-frame wait, the status becomes WaitingAnimationEnd
            // and the quiet-frame count restarts.
            case Status.AnimationSetup:
                for (int i = 0; i < 4; i++)
            for (int j = 0; j < tileRespawners_.GetLength(1); j++)
                tileRespawners_[i, j].waitFrameCount = 0;

                currentStatus_ = Status.WaitingAnimationEnd;
                animationEndCounter = 0;
                break;
            case Status.WaitingAnimationEnd:

                break;

        // Active is stored as given.
        case Status.Active:
            currentStatus_ = Status.Active;
            break;
        }
    }
    #endregion

    #region tools
    // returns true if the pathfind evaluates a tile on the column be valid
    public bool IsRewpawnerEnabled(int columnIndex)
    {
        // Reads the respawner on the current orientation's side; columnIndex must be below
        // max(width, height).
        return tileRespawners_[(int)currentOrientation_, columnIndex].enabled;
    }

    /// <summary>
    /// given the current orientation applies a filter based on order
    /// </summary>
    void EnableDiagonalFallForFirstRowTiles()
    {
        bool xORy; // true = x ; false = y ;
        // Only tiles on the entry row get diagonal fall, and every tile gets vertical fall.
        int readFrom = GetTopRowIndex(out xORy);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                if (slots_[x, y].Tile != null)
                {
                    // Compares the slot's own gridCoords, not the loop indices; facing North, only
                    // slots with gridCoords.y == 0 qualify.
                    bool validCoords = xORy ? slots_[x, y].gridCoords.x == readFrom : slots_[x, y].gridCoords.y == readFrom;
                    slots_[x, y].Tile.diagonalFallAllowed = validCoords;
                    slots_[x, y].Tile.verticalFallAllowed = true;
                }
            }
    }

    /// <summary>
    /// Two passes: the first restores the normal background on unselected tiles other than xploders
    /// and locked padlocks; the second highlights, for each selected LineXploder tile, every
    /// unselected, unlocked tile along its line in both directions up to the grid edge.
    /// </summary>
    public void HighlightXploderLines()
    {
        // Clear
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                if (slots_[x, y].Tile != null && !sc_SlotInput.selectedSlots.Contains(slots_[x, y]) && slots_[x, y].Tile.tileType != sc_Tile.TileType.LineXploder && slots_[x, y].Tile.tileType != sc_Tile.TileType.Padlock_locked)
                {
                    slots_[x, y].Tile.ChangeTileSprite(sc_Tile.SPRITENAME_TILEBACKGROUND_NORMAL);
                }
            }
    // The second pass needs the first to have cleared old highlights, or tiles from a previous
    // line would stay highlighted.
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
        {
            if (slots_[x, y].Tile != null && sc_SlotInput.selectedSlots.Contains(slots_[x, y]) && slots_[x, y].Tile.tileType == sc_Tile.TileType.LineXploder)
            {
                sc_Slot.NeighbourDir xploderDirection = slots_[x, y].Tile.XploderDirection;
                
                // The stored direction is defined for North; other orientations map it through
                // sc_Slot.GetOrientationDependantDirection.
                if (currentOrientation_ != GridOrientation.North)
                    xploderDirection = sc_Slot.GetOrientationDependantDirection(slots_[x, y].Tile.XploderDirection, currentOrientation_);
                // The opposite direction covers the other half of the line.
                sc_Slot.NeighbourDir tempDir = sc_Slot.GetOppositeDirection(xploderDirection);
                    // The walk starts from the slot that holds the xploder tile and steps away
                    // from it until a neighbour is missing.
                    sc_Slot currentNeigh = slots_[x, y].Tile.Slot.GetNeighbour(xploderDirection);
                    while (currentNeigh != null)
                    {
                        if (currentNeigh.Tile != null && !sc_SlotInput.selectedSlots.Contains(currentNeigh) && currentNeigh.Tile.tileType != sc_Tile.TileType.Padlock_locked)
                        {
                            currentNeigh.Tile.ChangeTileColor(Color.white);
                            currentNeigh.Tile.ChangeTileSprite(sc_Tile.SPRITENAME_TILEBACKGROUND_XPLODER_HIGHLIGHTED);
                            currentNeigh.Tile.AnimationHighlight();
                        }
                        currentNeigh = currentNeigh.GetNeighbour(xploderDirection);
                    }

                    currentNeigh = slots_[x, y].Tile.Slot.GetNeighbour(tempDir);
                    while (currentNeigh != null)
                    {
                        if (currentNeigh.Tile != null && !sc_SlotInput.selectedSlots.Contains(currentNeigh) && currentNeigh.Tile.tileType != sc_Tile.TileType.Padlock_locked)
                        {
                            currentNeigh.Tile.ChangeTileColor(Color.white);
                            currentNeigh.Tile.ChangeTileSprite(sc_Tile.SPRITENAME_TILEBACKGROUND_XPLODER_HIGHLIGHTED);
                            currentNeigh.Tile.AnimationHighlight();
                        }
                        currentNeigh = currentNeigh.GetNeighbour(tempDir);
                    }
            }
        }
    }

    /// <summary>
    /// after a word is composed by the player some functions add some UI dynamics
    /// </summary>
    void NewGameHand()
    {
        // End-of-hand pass: each tile learns whether the last word was valid, and
        // TemporaryUnhidden slots revert to Hidden.
        List<GameObject> grouping = new List<GameObject>();
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                if (slots_[x, y].Tile != null)
                {
                    // WordValidator.lastWordWasValid is read once per tile at the moment the hand
                    // ends.
                    slots_[x, y].Tile.ComunicateNewGameHand(WordValidator.lastWordWasValid);
                    grouping.Add(slots_[x, y].Tile.gameObject);
                }

                // Slots opened temporarily during the hand are closed again here.
                if (slots_[x, y].slotType == sc_Slot.SlotType.TemporaryUnhidden)
                    slots_[x, y].ChangeSlotType(sc_Slot.SlotType.Hidden);

                // The batching call runs inside the loop, once per slot, each time with all tiles
                // gathered so far.
                if (Application.HasProLicense())
                    StaticBatchingUtility.Combine(grouping.ToArray(), this.gameObject);
            }
    }
    /// <summary>
    /// an effect can freeze the execution of the grid (newtiles and word validation wonT work while active)
    /// </summary>
    /// <param name="seconds"></param>
    public void FreezeMap(float seconds)
    {
        // The pre-freeze status is saved only when not already frozen, so nested freezes restore
        // the status from before the first freeze.
        if (currentStatus_ != Status.Frozen)
            savedStatus = currentStatus_;

        currentStatus_ = Status.Frozen;

        // float.MaxValue freezes with no timer until UnFreeze. A timed request restarts the timer
        // only if it is at least as long as the running one: freezing 5 s then 2 s keeps the 5 s
        // timer, while 2 s then 5 s restarts with 5 s.
        if (seconds != float.MaxValue && seconds >= requestedFreezeTime)
        {
            unfreeze = false;
            requestedFreezeTime = seconds;
            StopCoroutine("FreezeMap_");
            StartCoroutine("FreezeMap_", seconds);
        }
    }
    /// <summary>
    /// stops current freeze effect
    /// </summary>
    public void UnFreeze()
    {
        // Restores the saved status at once, and the flag makes any running FreezeMap_ exit on its
        // next frame.
        unfreeze = true;
        currentStatus_ = savedStatus;
    }

    /// <summary>
    /// Status to restore when a freeze ends.
    /// </summary>
    private Status savedStatus;

    /// <summary>
    /// helper function that can be run as coroutine, if running for a shorter timespan doesn't change the stop timer
    /// </summary>
    /// <param name="seconds">time to remain frozen</param>
    IEnumerator FreezeMap_(float seconds)
    {
        // Frames are counted against Time.timeSinceLevelLoad until the duration passes or unfreeze
        // is set.
        float t = Time.timeSinceLevelLoad;
        while (Time.timeSinceLevelLoad - t < seconds && !unfreeze)
            yield return 0;

        // Clears the running duration, so any later freeze request is accepted.
        requestedFreezeTime = -1;
        currentStatus_ = savedStatus;
        unfreeze = false;
    }
    /// <summary>
    /// Waits 0.22 s and then counts one move, if a MatchManager exists and the last word was valid.
    /// </summary>
    IEnumerator LateMoveCountUpdate()
    {
        yield return new WaitForSeconds(DELAY_LATE_MOVECOUNT_UPDATE);

        if (MatchManager.Instance != null && WordValidator.lastWordWasValid)
            MatchManager.Instance.Scores.totalMoves++;
    }

    /// <summary>
    /// Reshuffles rather than destroys: every tile gets a random character from WordsHelper and
    /// replays its spawn animation.
    /// </summary>
    void DestroyAllTiles()
    {
        foreach (sc_Slot slot in slots_)
        {
            if (slot.Tile != null)
            {
                slot.Tile.Character = WordsHelper.GetRandomChar();
                slot.Tile.AnimationSpawn(0);
            }
        }
    }

    /// <summary>
    /// Redraws all edge art: it removes earlier "Border" children, sets sprites on hidden and
    /// normal slots, and builds a ring of decorative border objects around the grid.
    /// </summary>
    public void CreateBoundaryGraphics()
    {
        //Destroy children
        foreach (Transform child in transform)
        {
            // Border objects are named "BorderSlot …", so each call removes those from the
            // previous call; Unity's Destroy takes effect at the end of the frame.
            if(child.gameObject.name.Contains("Border"))
            {
                Destroy(child.gameObject);
            }
        }


        // Hidden slots get edge and corner sprites facing their non-hidden neighbours. Non-hidden
        // slots get the plain "grid" sprite and generator arrows.
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                if (slots_[x, y].slotType == sc_Slot.SlotType.Hidden)
                {
                    // One letter is appended in the order t, r, b, l for each non-hidden N, E, S,
                    // W neighbour; non-hidden N and W give "grid_tl".
                    string contourName = "grid_";
                    sc_Slot slot = slots_[x, y];

                    if (slot.GetNeighbour(sc_Slot.NeighbourDir.N) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.N).slotType != sc_Slot.SlotType.Hidden)
                        contourName += "t";
                    if (slot.GetNeighbour(sc_Slot.NeighbourDir.E) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.E).slotType != sc_Slot.SlotType.Hidden)
                        contourName += "r";
                    if (slot.GetNeighbour(sc_Slot.NeighbourDir.S) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.S).slotType != sc_Slot.SlotType.Hidden)
                        contourName += "b";
                    if (slot.GetNeighbour(sc_Slot.NeighbourDir.W) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.W).slotType != sc_Slot.SlotType.Hidden)
                        contourName += "l";

                    // A name still ending in '_' means no neighbour qualified, so the sprite is
                    // cleared.
                    if (contourName[contourName.Length - 1] != '_')
                        slot.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite(contourName);
                    else
                        slot.GetComponent<SpriteRenderer>().sprite = null;

                    // Corner sprite: a letter is added for a non-hidden diagonal neighbour whose
                    // two orthogonal slots in between are both hidden: NW gives t, NE gives r, SE
                    // gives b and SW gives l.
                    contourName = "grid_a_";
                    if (slot.GetNeighbour(sc_Slot.NeighbourDir.NW) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.NW).slotType != sc_Slot.SlotType.Hidden &&
                        slot.GetNeighbour(sc_Slot.NeighbourDir.N) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.N).slotType == sc_Slot.SlotType.Hidden &&
                        slot.GetNeighbour(sc_Slot.NeighbourDir.W) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.W).slotType == sc_Slot.SlotType.Hidden)
                        contourName += "t";
                    if (slot.GetNeighbour(sc_Slot.NeighbourDir.NE) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.NE).slotType != sc_Slot.SlotType.Hidden &&
                        slot.GetNeighbour(sc_Slot.NeighbourDir.N) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.N).slotType == sc_Slot.SlotType.Hidden &&
                        slot.GetNeighbour(sc_Slot.NeighbourDir.E) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.E).slotType == sc_Slot.SlotType.Hidden)
                        contourName += "r";
                    if (slot.GetNeighbour(sc_Slot.NeighbourDir.SE) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.SE).slotType != sc_Slot.SlotType.Hidden &&
                        slot.GetNeighbour(sc_Slot.NeighbourDir.S) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.S).slotType == sc_Slot.SlotType.Hidden &&
                        slot.GetNeighbour(sc_Slot.NeighbourDir.E) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.E).slotType == sc_Slot.SlotType.Hidden)
                        contourName += "b";
                    if (slot.GetNeighbour(sc_Slot.NeighbourDir.SW) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.SW).slotType != sc_Slot.SlotType.Hidden &&
                        slot.GetNeighbour(sc_Slot.NeighbourDir.S) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.S).slotType == sc_Slot.SlotType.Hidden &&
                        slot.GetNeighbour(sc_Slot.NeighbourDir.W) != null && slot.GetNeighbour(sc_Slot.NeighbourDir.W).slotType == sc_Slot.SlotType.Hidden)
                        contourName += "l";

                    // The child named "AnglesRenderer" must exist on every hidden slot.
                    if (contourName[contourName.Length - 1] != '_')
                        slot.transform.Find("AnglesRenderer").GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite(contourName);
                    else
                        slot.transform.Find("AnglesRenderer").GetComponent<SpriteRenderer>().sprite = null;

                    //adjacent floors:
                    slot.ChangeSideSprite(GridOrientation.North);
                    slot.ChangeSideSprite(GridOrientation.East);
                    slot.ChangeSideSprite(GridOrientation.West);
                    slot.ChangeSideSprite(GridOrientation.South);
                }
                else
                {
                    //Generators pointing

                    sc_Slot slot = slots_[x, y];
                    // Generator arrows ("freccia_generatore") are rotated 0, 270, 180 and 90
                    // degrees for the North, East, South and West sides.
                    slot.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite("grid");

                        // First check: an arrow on top-row slots whose column has an enabled North
                        // respawner. The later check on the same side sets the sprite again, so
                        // the later one decides.
                        if (slot.gridCoords.y == 0 && tileRespawners_[(int)GridOrientation.North, (int)slot.gridCoords.x].enabled)
                            slot.ChangeSideSprite(GridOrientation.North, sc_SpriteAtlas.GetSprite("freccia_generatore"), 0);
                        else
                            slot.ChangeSideSprite(GridOrientation.North);

                       // isFree stays true only if every slot along the GetCeilingSlot chain is
                       // hidden.
                       bool isFree = true;
                       sc_Slot parseSlot = slot.GetCeilingSlot();
                       while(parseSlot != null)
                       {
                           if (parseSlot.slotType != sc_Slot.SlotType.Hidden)
                               isFree = false;
                           parseSlot = parseSlot.GetCeilingSlot();
                       }
                        // The deciding North rule is an enabled respawner on this column with
                        // every slot above hidden. The East, South and West sides repeat this with
                        // their own chains.
                        if (tileRespawners_[(int)GridOrientation.North, (int)slot.gridCoords.x].enabled && slot.slotType != sc_Slot.SlotType.Hidden && isFree)
                            slot.ChangeSideSprite(GridOrientation.North, sc_SpriteAtlas.GetSprite("freccia_generatore"), 0);
                        else
                            slot.ChangeSideSprite(GridOrientation.North);

                    // East uses the row index gridCoords.y for its respawner, while North and
                    // South use the column index gridCoords.x.
                    if (slot.gridCoords.x == width - 1 && tileRespawners_[(int)GridOrientation.East, (int)slot.gridCoords.y].enabled)
                        slot.ChangeSideSprite(GridOrientation.East, sc_SpriteAtlas.GetSprite("freccia_generatore"), 270);
                    else
                        slot.ChangeSideSprite(GridOrientation.East);

                        isFree = true;
                        parseSlot = slot.GetSideSlot_right();
                        while (parseSlot != null)
                        {
                            if (parseSlot.slotType != sc_Slot.SlotType.Hidden)
                                isFree = false;
                            parseSlot = parseSlot.GetSideSlot_right();
                        }

                        // The deciding East rule: an enabled respawner on this row and every slot
                        // to the right hidden.
                        if (tileRespawners_[(int)GridOrientation.East, (int)slot.gridCoords.y].enabled && slot.slotType != sc_Slot.SlotType.Hidden && isFree)
                            slot.ChangeSideSprite(GridOrientation.East, sc_SpriteAtlas.GetSprite("freccia_generatore"), 270);
                        else
                            slot.ChangeSideSprite(GridOrientation.East);

                        if (slot.gridCoords.y == height - 1 && tileRespawners_[(int)GridOrientation.South, (int)slot.gridCoords.x].enabled)
                            slot.ChangeSideSprite(GridOrientation.South, sc_SpriteAtlas.GetSprite("freccia_generatore"), 180);
                        else
                            slot.ChangeSideSprite(GridOrientation.South);

                        isFree = true;
                        parseSlot = slot.GetFloorSlot();
                        while (parseSlot != null)
                        {
                            if (parseSlot.slotType != sc_Slot.SlotType.Hidden)
                                isFree = false;
                            parseSlot = parseSlot.GetFloorSlot();
                        }

                        if (tileRespawners_[(int)GridOrientation.South, (int)slot.gridCoords.x].enabled && slot.slotType != sc_Slot.SlotType.Hidden && isFree)
                            slot.ChangeSideSprite(GridOrientation.South, sc_SpriteAtlas.GetSprite("freccia_generatore"), 180);
                        else
                            slot.ChangeSideSprite(GridOrientation.South);

                        if (slot.gridCoords.x == 0 && tileRespawners_[(int)GridOrientation.West, (int)slot.gridCoords.y].enabled)
                            slot.ChangeSideSprite(GridOrientation.West, sc_SpriteAtlas.GetSprite("freccia_generatore"), 90);
                        else
                            slot.ChangeSideSprite(GridOrientation.West);

                        isFree = true;
                        parseSlot = slot.GetSideSlot_left();
                        while (parseSlot != null)
                        {
                            if (parseSlot.slotType != sc_Slot.SlotType.Hidden)
                                isFree = false;
                            parseSlot = parseSlot.GetSideSlot_left();
                        }

                        if (tileRespawners_[(int)GridOrientation.West, (int)slot.gridCoords.y].enabled && slot.slotType != sc_Slot.SlotType.Hidden && isFree)
                            slot.ChangeSideSprite(GridOrientation.West, sc_SpriteAtlas.GetSprite("freccia_generatore"), 90);
                        else
                            slot.ChangeSideSprite(GridOrientation.West);

                }
            }


        // Loops over a frame one slot wider on each side and creates objects only on the ring. A 6
        // × 8 grid gets 2 × 8 + 2 × 8 = 32 border objects.
        for (int y = 0; y <= height + 1; y++)
            for (int x = -1; x <= width; x++)
            {
                // Loop y runs from 0 to height + 1 but stands for grid row y − 1, so the ring
                // covers rows −1 to height and columns −1 to width.
                if (y == 0 || y == height + 1 || x == -1 || x == width)
                {
                    GameObject newSlotBObj = Instantiate(prefab_Slot.gameObject) as GameObject;
                    newSlotBObj.gameObject.transform.SetParent(transform);

                    // The "BorderSlot" prefix contains "Border", which lets the next call remove
                    // this object.
                    newSlotBObj.gameObject.name = string.Format("BorderSlot ({0},{1})", x, y-1);
                    
                    // Position\Dimensions adjustments (temporary):
                    float _fineAdjustment_ = SLOT_POSITION_FINE_ADJUSTMENT;
                    // Initialized like a real slot to get its size and position, before its slot
                    // components are stripped below.
                    newSlotBObj.GetComponent<sc_Slot>().Initialize(this, newSlotBObj.GetComponent<SpriteRenderer>().bounds.size.x * _fineAdjustment_, x, y-1);


                    // Row above the grid: a plain "grid_b" edge over a non-hidden slot, otherwise
                    // corner pieces facing non-hidden slots beside it.
                    if (y == 0)
                    {
                        if (x != -1 && x != width)
                        {
                            if (slots_[x, 0] != null && slots_[x, 0].slotType != sc_Slot.SlotType.Hidden)
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite("grid_b");
                            else
                            {
                                // Right neighbour non-hidden adds "b" and left adds "l"; with
                                // neither, the sprite is cleared.
                                string contourName = "grid_a_";

                                if (x + 1 < width && slots_[x + 1, 0] != null && slots_[x + 1, 0].slotType != sc_Slot.SlotType.Hidden)
                                    contourName += "b";


                                if (x - 1 >= 0 && slots_[x - 1, 0] != null && slots_[x - 1, 0].slotType != sc_Slot.SlotType.Hidden)
                                    contourName += "l";

                                if (contourName[contourName.Length - 1] != '_')
                                    newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite(contourName);
                                else
                                    newSlotBObj.GetComponent<SpriteRenderer>().sprite = null;
                            }
                        }
                        else if (x == -1)
                        {
                            // Top-left corner: a corner piece only when slot (0, 0) is not hidden.
                            if (slots_[0, 0].slotType != sc_Slot.SlotType.Hidden)
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite("grid_a_b");
                            else
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = null;
                        }
                        else if (x == width)
                        {
                            if (slots_[width - 1, 0].slotType != sc_Slot.SlotType.Hidden)
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite("grid_a_l");
                            else
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = null;
                        }
                    }
                    else if (y == height + 1)
                    {
                        if (x != -1 && x != width)
                        {
                            if (slots_[x, height - 1] != null && slots_[x, height - 1].slotType != sc_Slot.SlotType.Hidden)
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite("grid_t");
                            else
                            {

                                string contourName = "grid_a_";

                                if (x - 1 >= 0 && slots_[x - 1, height - 1] != null && slots_[x - 1, height - 1].slotType != sc_Slot.SlotType.Hidden)
                                    contourName += "t";
                                

                                if (x + 1 < width && slots_[x + 1, height - 1] != null && slots_[x + 1, height - 1].slotType != sc_Slot.SlotType.Hidden)
                                    contourName += "r";

                                if (contourName[contourName.Length - 1] != '_')
                                    newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite(contourName);
                                else
                                    newSlotBObj.GetComponent<SpriteRenderer>().sprite = null;
                            }
                        }
                        else if (x == -1)
                        {
                            if (slots_[0, height - 1].slotType != sc_Slot.SlotType.Hidden)
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite("grid_a_r");
                            else
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = null;
                        }
                        else if (x == width)
                        {
                            if (slots_[width - 1, height - 1].slotType != sc_Slot.SlotType.Hidden)
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite("grid_a_t");
                            else
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = null;
                        }
                    }
                    else if (y <= height)
                    {
                        if (x == -1)
                        {
                            if (slots_[0, y - 1] != null && slots_[0, y - 1].slotType != sc_Slot.SlotType.Hidden)
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite("grid_r");
                            else
                            {
                                string contourName = "grid_a_";

                                if (y - 2 >= 0 && slots_[0, y - 2] != null && slots_[0, y - 2].slotType != sc_Slot.SlotType.Hidden)
                                    contourName += "r";


                                if (y < height && slots_[0, y] != null && slots_[0, y].slotType != sc_Slot.SlotType.Hidden)
                                    contourName += "b";

                                if (contourName[contourName.Length - 1] != '_')
                                    newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite(contourName);
                                else
                                    newSlotBObj.GetComponent<SpriteRenderer>().sprite = null;
                            }
                        }
                        else if (x == width)
                        {
                            if (slots_[width - 1, y - 1] != null && slots_[width - 1, y - 1].slotType != sc_Slot.SlotType.Hidden)
                                newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite("grid_l");
                            else
                            {
                                string contourName = "grid_a_";

                                if (y - 2>= 0 && slots_[width - 1, y - 2] != null && slots_[width - 1, y - 2].slotType != sc_Slot.SlotType.Hidden)
                                    contourName += "t";


                                if (y < height && slots_[width - 1, y] != null && slots_[width - 1, y].slotType != sc_Slot.SlotType.Hidden)
                                    contourName += "l";

                                if (contourName[contourName.Length - 1] != '_')
                                    newSlotBObj.GetComponent<SpriteRenderer>().sprite = sc_SpriteAtlas.GetSprite(contourName);
                                else
                                    newSlotBObj.GetComponent<SpriteRenderer>().sprite = null;
                            }
                        }
                    }

                    //get rid of useless pointers
                    Destroy(newSlotBObj.GetComponent<sc_Slot>());
                    // Border objects keep only their transform and sprite; Destroy takes effect at
                    // the end of the frame, after Initialize has already placed them.
                    Destroy(newSlotBObj.GetComponent<sc_SlotInput>());
                    Destroy(newSlotBObj.GetComponent<CircleCollider2D>());
                    Destroy(newSlotBObj.GetComponent<AudioSource>());
                    for (int i = newSlotBObj.transform.childCount - 1; i >= 0; i--)
                        Destroy(newSlotBObj.transform.GetChild(i).gameObject);
                }
            }
    }

   #endregion

    #region public_utilities
   /// <summary>
   /// Column-major order: x in the outer loop and y in the inner one, so index x × height + y
   /// matches the save-struct layout.
   /// </summary>
   public System.Collections.Generic.List<sc_Slot> SlotList()
   {
       System.Collections.Generic.List<sc_Slot> Map = new System.Collections.Generic.List<sc_Slot>();
       for (int i = 0; i < width; i++)
           for (int j = 0; j < height; j++)
               Map.Add(slots_[i, j]);

       return Map;
   }

   /// <summary>
   /// adds tile to the list of "entering" tiles
   /// </summary>
   /// <param name="tile">the tile to register</param>
   public void RegisterMovingTile(sc_Tile tile)
   {
       // Duplicates are ignored. Each new registration restarts the quiet-frame count that ends a
       // hand.
       if (!movingTiles.Contains(tile))
       {
           animationEndCounter = 0;
           movingTiles.Add(tile);
       }
   }
   /// <summary>
   /// removes tile from the list of moving tiles
   /// </summary>
   /// <param name="tile">the tile to unregister</param>
   public void DeRegisterMovingTile(sc_Tile tile)
   {
       movingTiles.Remove(tile);
   }

   /// <summary>
   /// Null tiles and duplicates are ignored; any entry pauses refills and falls until it is
   /// deregistered.
   /// </summary>
   public void RegisterDestroyTile(sc_Tile tile)
   {
       // Removing a tile absent from the list has no effect.
       if (tile != null && !tilesWaitingToBeDestroyed_.Contains(tile))
           tilesWaitingToBeDestroyed_.Add(tile);
   }

   public void DeRegisterDestroyTile(sc_Tile tile)
   {
       if (tile != null)
           tilesWaitingToBeDestroyed_.Remove(tile);
   }

   /// <summary>
   /// toggles clickability on chosen slot
   /// </summary>
   public void EnableInput(int coordX, int coordY, bool enable)
   {
       slots_[coordX, coordY].gameObject.GetComponent<sc_SlotInput>().enabled = enable;
   }
   /// <summary>
   /// Applies to every slot, including hidden ones that Start disabled.
   /// </summary>
   public void EnableInput(bool enable)
   {
       foreach (sc_Slot slot in slots_) slot.gameObject.GetComponent<sc_SlotInput>().enabled = enable;
   }

   /// <summary>
   /// Moves every slot and its tile, along with their direct children, to the "UI" layer; deeper
   /// descendants keep their layer.
   /// </summary>
   public void MoveAllToUILayer()
   {
       foreach (sc_Slot slot in slots_)
           MoveTileToUILayer((int)slot.gridCoords.x, (int)slot.gridCoords.y);
   }
   public void MoveTileToUILayer(int coordX, int coordY)
   {

       if (slots_[coordX, coordY].Tile != null)
       {
           // The tile's layer and its direct children's layers are changed together.
           slots_[coordX, coordY].Tile.gameObject.layer = LayerMask.NameToLayer("UI");

           foreach (Transform child in slots_[coordX, coordY].Tile.transform)
               child.gameObject.layer = LayerMask.NameToLayer("UI");
       }

       slots_[coordX, coordY].gameObject.layer = LayerMask.NameToLayer("UI");
       foreach (Transform child in slots_[coordX, coordY].transform)
           child.gameObject.layer = LayerMask.NameToLayer("UI");
   }
   /// <summary>
   /// Moves the tile found at one position and the slot at another. If the first slot is empty, the
   /// tile reserved to arrive there is moved instead.
   /// </summary>
   public void MoveTileToUILayer(int tileX, int tileY, int slotX, int slotY)
   {

       if (slots_[tileX, tileY].Tile != null)
       {
           slots_[tileX, tileY].Tile.gameObject.layer = LayerMask.NameToLayer("UI");

           foreach (Transform child in slots_[tileX, tileY].Tile.transform)
               child.gameObject.layer = LayerMask.NameToLayer("UI");
       }
       else if (slots_[tileX, tileY].reservedFor != null)
       {
           // The reserved tile may still be inactive in flight; its layer changes all the same.
           slots_[tileX, tileY].reservedFor.gameObject.layer = LayerMask.NameToLayer("UI");

           foreach (Transform child in slots_[tileX, tileY].reservedFor.transform)
               child.gameObject.layer = LayerMask.NameToLayer("UI");
       }

       slots_[slotX, slotY].gameObject.layer = LayerMask.NameToLayer("UI");
       foreach (Transform child in slots_[slotX, slotY].transform)
           child.gameObject.layer = LayerMask.NameToLayer("UI");
   }
   public void MoveAllToGameLayer()
   {
       foreach (sc_Slot slot in slots_)
           MoveTileToGameLayer((int)slot.gridCoords.x, (int)slot.gridCoords.y);
   }
   public void MoveTileToGameLayer(int coordX, int coordY)
   {
       if (slots_[coordX, coordY].Tile != null)
       {
           slots_[coordX, coordY].Tile.gameObject.layer = LayerMask.NameToLayer("Default");

           foreach (Transform child in slots_[coordX, coordY].Tile.transform)
               child.gameObject.layer = LayerMask.NameToLayer("Default");
       }

       slots_[coordX, coordY].gameObject.layer = LayerMask.NameToLayer("Default");
       foreach (Transform child in slots_[coordX, coordY].transform)
           child.gameObject.layer = LayerMask.NameToLayer("Default");
   }

    #endregion
    #region hint_and_letter_methods
   /// <summary>
   /// used to provide player with words he can try
   /// </summary>
   /// <returns>the slots of a word for the current tiles configuration, empty if none is available</returns>
   private System.Collections.Generic.List<sc_Slot> SearchHintedWord(out bool noMoreMoves, int minLength = 2, int maxLength = 10)
   {
       

       // Finds a chain of adjacent selectable tiles whose extensions all pass
       // WordValidator.IsValid and returns their slots. noMoreMoves reports whether any chain of
       // two letters exists.
       sc_Slot T = null;
       List<sc_Slot> tiles = new List<sc_Slot>();
       string word = "";
       // Starts at a random column of row 0, and the modulo indexing wraps, so every slot is tried
       // once.
       int x = UnityEngine.Random.Range(0, width);
       int y = 0;

       noMoreMoves = true;
       
       // Rows are the outer loop and columns the inner one, both offset and wrapped.
       for (int j = y; j < height + y; j++)
           for (int i = x; i < width + x; i++)
           {
               // i and j run past the grid size, and the modulo brings them back inside.
               T = slots_[i % width, j % height];

               // Only slots holding a tile that Rules.IsSelectable accepts can start a chain.
               if (T.Tile != null && Rules.IsSelectable(T.Tile))
               {
                   tiles.Clear();
                   tiles.Add(T);
                   word = T.Tile.Character.ToString();
                   bool mathched = false;
                   bool end = false;
                   int n = 0;
                   sc_Slot next = null;
                   while (!end)
                   {
                       mathched = false;
                       // Tries neighbour directions in order, appending the first neighbour that
                       // is selectable, not already in the chain, and makes a valid word. n is not
                       // reset after a match, so a whole chain tries at most 8 directions in
                       // total.
                       while (!mathched && n < 8) // number of values of the enum of slot so number of theoretically tile neighbours
                       {
                           // Each step extends from the last slot added.
                           next = tiles[tiles.Count - 1].GetNeighbour((sc_Slot.NeighbourDir)n);
                           n++;

                           // Every extension must itself be a valid word, so a hinted chain is
                           // built one valid prefix at a time.
                           if (next != null && next.Tile != null && Rules.IsSelectable(next.Tile) && !tiles.Contains(next))
                               if (WordValidator.IsValid(word + next.Tile.Character))
                               {
                                   mathched = true;
                                   tiles.Add(next);
                                   word += next.Tile.Character;
                               }
                       }

                       // The chain ends once all 8 direction values are used up.
                       if (n == 8)
                           end = true;
                   }

                   // Any chain of two or more tiles means a move exists, even if its length is
                   // outside the requested range.
                   if (tiles.Count >= 2)
                       noMoreMoves = false;

                   // With the defaults, any chain of 2 to 10 tiles is returned at once.
                   if (tiles.Count >= 2 && tiles.Count >= minLength && tiles.Count <= maxLength)
                       return tiles; // success
               }
           }

       tiles.Clear();

       // The failure path always reports noMoreMoves as true.
       noMoreMoves = true;

       return tiles; // failure
   }

   /// <summary>
   /// Plays the hint animation on each slot's tile 0.14 s apart; slots that have lost their tile
   /// are skipped.
   /// </summary>
   private System.Collections.IEnumerator ShowHint(System.Collections.Generic.List<sc_Slot> tiles)
   {
       for (int i = 0; i < tiles.Count; i++)
       {
           if (tiles[i].Tile != null)
           {
               // The tile is checked again after the wait, since it may have been destroyed
               // meanwhile.
               yield return new WaitForSeconds(0.14f);
               if (tiles[i].Tile != null)
                   tiles[i].Tile.AnimationHint();
           }
       }

       // The next hint waits a full 6 s after this animation ends.
       timer_hint = 0;
   }

   /// <summary>
   /// Snapshots letters, the selection and the link angles for the whole grid; it must run while
   /// sc_SlotInput.selectedSlots still holds the submitted word.
   /// </summary>
   private void SaveLetters()
   {
       for (int y = 0; y < height; y++)
           for (int x = 0; x < width; x++)
           {
               if (slots_[x, y].Tile != null)
                   lastLetters[x, y] = slots_[x, y].Tile.Character;
               else
                   lastLetters[x, y] = '0';

               if (sc_SlotInput.selectedSlots.Contains(slots_[x, y]))
               {
                   selectionMask[x, y] = true;

                   // The last selected slot has no outgoing link, so it gets −1; the others store
                   // the z angle of their link renderer's parent.
                   if (sc_SlotInput.selectedSlots[sc_SlotInput.selectedSlots.Count - 1] != slots_[x, y])
                       linkDirection[x, y] = slots_[x, y].linkRenderer.transform.parent.rotation.eulerAngles.z;
                   else
                       linkDirection[x, y] = -1;
               }
               else
               {
                   selectionMask[x, y] = false;
                   linkDirection[x, y] = -1;
               }

           }


   }

   /// <summary>
   /// (called by Flyer while traveling) highlights tile on slot (visual feedback, runs just one time)
   /// </summary>
   /// <param name="selectionMask">the word buffer mask to apply</param>
   public void ApplySelectionMask(bool[,] selectionMask = null)
   {
       // Uses the stored snapshot mask unless a mask is passed; a passed mask must be at least
       // width × height.
       bool[,] auxMask = this.selectionMask;
       if (selectionMask != null)
           auxMask = selectionMask;

       for (int x = 0; x < width; x++)
           for (int y = 0; y < height; y++)
           {
               // Slots without a tile are skipped even when masked.
               if (auxMask[x, y] && slots_[x, y].Tile != null)
               {
                   slots_[x, y].Tile.ChangeTileSprite(sc_Tile.SPRITENAME_TILEBACKGROUND_PRESSED);
                   // Each tile must have children named "OverlayEffect" and "Letter", since
                   // Transform.Find results are used without a null check.
                   slots_[x, y].Tile.transform.Find("OverlayEffect").gameObject.SetActive(false);
                   slots_[x, y].Tile.transform.Find("Letter").gameObject.GetComponent<SpriteRenderer>().enabled = true;
                   slots_[x, y].Tile.GetComponent<SpriteRenderer>().enabled = true;
               }
           }
   }
   #endregion

}
