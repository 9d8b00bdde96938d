/*
 * Referees a level each frame. While the grid is active and no tiles are waiting to be destroyed,
 * it checks the win conditions in turn (tiles, jellies, sentence, token at goal), then the lose
 * conditions (no moves left, bad bomb exploded). A win shows the boom effect and then calls
 * ShowGameOverPopup. The first winning call starts CalculateBonusScore, which turns every
 * remaining move into a line xploder tile, detonates them, waits for the grid to settle, plays the
 * ending animation if the score is high enough and then calls ShowGameOverPopup again to show the
 * final UI. ContinueGame reopens play after a loss.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class sc_GameReferee : MonoBehaviour
{
	#region Fields
	/// <summary>
	/// Seconds between consecutive bonus effects, one per remaining move.
	/// </summary>
	const float BONUS_SCORE_DELAY = 0.2f;

	// Singleton
	public static sc_GameReferee Instance = null;

	// Links to be assigned in editor
	public sc_Grid gameGrid;

	// Public variables
	[HideInInspector]
	public int retryCount;
	[HideInInspector]
	public bool gameHasEnded;

	// Private variables
	bool bonusScoreAlreadyAssigned;
	/// <summary>
	/// Seconds the no-moves state must last before the loss popup appears, giving the grid a moment
	/// after the last move.
	/// </summary>
	const float GAME_OVER_CHECK_DELAY = 0.8f;

	public LevelObjectivesUI levelObjectivesUI;
	#endregion
	#region MonoBehaviour
	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			// Only this component is removed; the press-mode reset below still runs for the
			// duplicate.
			Destroy(this);
		}
		sc_SlotInput.currentPressMode = sc_SlotInput.PressMode.Normal;
	}

	// Update is called once per frame
	void Update()
	{
		// Waiting for tilesWaitingToBeDestroyed to reach zero keeps the checks from judging a
		// board that is still resolving a move.
		if (gameHasEnded == false && gameGrid.currentStatus == sc_Grid.Status.Active && gameGrid.tilesWaitingToBeDestroyed <= 0)
		{
			if (Rules.CheckWinCondition_tilesDetroyed(MatchManager.Instance))
			{
				GameUI.ShowBoom(() => ShowGameOverPopup(true));
				gameHasEnded = true;
			}
			else
			{
				if (Rules.CheckWinCondition_jelliesDetroyed(MatchManager.Instance))
				{
					GameUI.ShowBoom(() => ShowGameOverPopup(true));
					gameHasEnded = true;
				}
				else
				{
					if (Rules.CheckWinCondition_sentenceFound(MatchManager.Instance))
					{
						GameUI.ShowBoom(() => ShowGameOverPopup(true));
						gameHasEnded = true;
					}
					else
					{
						// The token check runs only when the three score-based objectives are not
						// met.
						if (Rules.CheckWinCondition_tokenToGoal(token,token_goal))
						{
                            GameUI.ShowBoom(() => ShowGameOverPopup(true));
							gameHasEnded = true;
						}
                    }
				}
			}
			if (Rules.CheckLoseCondition_noMoreMoves(MatchManager.Instance))
			{
				// Input is disabled only on the first frame of the wait, when the timer is still
				// zero.
				if (timer_gameOverWait == 0f)
					gameGrid.EnableInput(false);

				// Accumulates while moves stay exhausted; ShowGameOverPopup sets gameHasEnded, so
				// the popup is requested once.
				timer_gameOverWait += Time.deltaTime;
				if (timer_gameOverWait >= GAME_OVER_CHECK_DELAY)
					ShowGameOverPopup(false);
			}
			else
			{
				if (!gameHasEnded && Rules.CheckLoseCondition_bombExploded(MatchManager.Instance))
				{
					ShowGameOverPopup(false);
				}
			}
		}
	}
	#endregion
	#region Methods
	void ShowGameOverPopup(bool won)
	{
		gameHasEnded = true;
		gameGrid.EnableInput(false);
		// The first winning call falls through to the bonus coroutine; the final UI appears only
		// once bonusScoreAlreadyAssigned is set, or immediately on a loss.
		if (bonusScoreAlreadyAssigned || won == false)
		{
			gameGrid.FreezeMap(float.MaxValue);
			GameUI.Instance.FreezeOnGameOverRotation();
			if (won)
			{
				// A win only shows the won UI when the score reaches the first star threshold;
				// otherwise the objectives panel is shown.
				bool enoughPoints = MatchManager.Instance.Scores.score >= MatchManager.Instance.levelRules.stars_thresholds[0];
				if (enoughPoints)
				{
					GameUI.ShowGameWonUI();
					if (MatchManager.Instance.startedAsTutorial)
					{
						Dictionary<string, object> ev = new Dictionary<string, object>(); 
						ev.Add("level", MatchManager.Instance.levelNumber);
						ev.Add("finalScore", MatchManager.Instance.Scores.score);
						ev.Add("remainingMoves", MatchManager.Instance.levelRules.timers_allowedMoves - MatchManager.Instance.Scores.totalMoves);
                        Anal.LogFBAppEvent(Anal.FB_EVENTS.CompletedTutorial, parameters:ev);
                    }
				}
				else
				{
					levelObjectivesUI.Show();
				}
			}
			else
			{
				// Zero bad bombs means the loss came from running out of moves, so extra moves are
				// offered for coins.
				if (MatchManager.Instance.Scores.badBombsExploded == 0)
				{
					int wordsAwayToBeCompleted = 0;
					if (string.IsNullOrEmpty(MatchManager.Instance.levelRules.objective_sentenceToFind) == false)
					{
						for (int i = 0; i < MatchManager.Instance.Scores.sentenceFound.Length; i++)
						{
							if (MatchManager.Instance.Scores.sentenceFound[i] == '0' && MatchManager.Instance.levelRules.objective_sentenceToFind[i] != '_')
								wordsAwayToBeCompleted++;
						}
					}

					MovesOverUI.PopupVariant spice = MovesOverUI.PopupVariant.None;
					// The popup is marked almost completed when any objective is within 5 of its
					// target. Example: 40 tiles to destroy with 36 destroyed leaves 4, which
					// qualifies.
					if ((MatchManager.Instance.levelRules.objective_tilesToDestroy > 0 && MatchManager.Instance.levelRules.objective_tilesToDestroy - MatchManager.Instance.Scores.tilesDestroyed <= 5)
						|| (MatchManager.Instance.levelRules.objective_jelliesToDestroy > 0 && MatchManager.Instance.levelRules.objective_jelliesToDestroy - MatchManager.Instance.Scores.tilesDestroyed_jelly <= 5)
							|| (wordsAwayToBeCompleted > 0 && wordsAwayToBeCompleted <= 5))
					spice = MovesOverUI.PopupVariant.AlmostCompleted;

					// The price scales with retries: base times (retryCount + 1), so a second
					// retry costs three times the base. Levels up to 14 use the lower base.
					if (MatchManager.Instance.levelNumber <= 14)
						GameUI.ShowMovesOverUI(IAPManager.BASE_COINS_FOR_NEW_MOVES_AFTER_GAME_OVER_LOW * (retryCount + 1), MovesOverUI.GameOverReason.MovesOver, spice);
					else
                        GameUI.ShowMovesOverUI(IAPManager.BASE_COINS_FOR_NEW_MOVES_AFTER_GAME_OVER_STANDARD * (retryCount + 1), MovesOverUI.GameOverReason.MovesOver, spice);
                }
				else
				{
					// A bomb loss passes -1 as the price.
					GameUI.ShowMovesOverUI(-1, MovesOverUI.GameOverReason.BombExploded, MovesOverUI.PopupVariant.None);
				}
			}
			// Disabling the component stops Update, so no further checks run until it is enabled
			// again.
			enabled = false;
		}
		else
		{
			StartCoroutine(CalculateBonusScore());
		}
	}

	IEnumerator CalculateBonusScore()
	{
		float spawnDelay = BONUS_SCORE_DELAY;

		List<GameObject> finalEffects = new List<GameObject>();
		List<Vector2> alreadyChosen = new List<Vector2>();

		// Each pass consumes one remaining move, incrementing totalMoves until it equals
		// timers_allowedMoves.
		while (MatchManager.Instance.levelRules.timers_allowedMoves - MatchManager.Instance.Scores.totalMoves > 0)
		{
			yield return new WaitForSeconds(spawnDelay);

			int x = 0;
			int y = 0;
			bool xploderPlaced = false;
			int trycount = 0;
			do {
				x = 0;
				y = 0;
				// Once every cell has been tried, the history is cleared so the inner loop can
				// always find an untried cell.
				if (alreadyChosen.Count == gameGrid.width * gameGrid.height) alreadyChosen.Clear();
				do
				{
					x = Random.Range(0, gameGrid.width);
					y = Random.Range(0, gameGrid.height);
				} while(alreadyChosen.Contains(new Vector2(x,y)));

				// The cell is recorded before checking eligibility, so a rejected cell is not
				// picked again until the history is cleared.
				alreadyChosen.Add(new Vector2(x,y));

				//Si jai pas un xploder
				if (gameGrid.slots[x, y].slotType != sc_Slot.SlotType.Hidden && gameGrid.slots[x, y].Tile != null && gameGrid.slots[x, y].Tile.tileType != sc_Tile.TileType.Token
						&& gameGrid.slots[x, y].Tile.tileType != sc_Tile.TileType.TokenTarget && gameGrid.slots[x, y].Tile.tileType != sc_Tile.TileType.LineXploder
					&& gameGrid.slots[x, y].Tile.tileType != sc_Tile.TileType.Token && gameGrid.slots[x, y].Tile.tileType != sc_Tile.TileType.LineXploder && gameGrid.slots[x, y].spawningType != sc_Tile.TileType.LineXploder)
				{
					// The effect starts at the moves counter and is sent towards the chosen slot;
					// it receives this referee and the slot coordinates.
					GameObject fx = (GameObject)Instantiate(FinalBounusCreatorFX_prefab);
					fx.transform.position = new Vector3(GameUI.Instance.moves.transform.position.x, GameUI.Instance.moves.transform.position.y, -4);
					fx.transform.GetComponent<sc_Lerper>().targetPosition = gameGrid.slots[x, y].transform;
					fx.transform.GetChild(0).GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Foreground";
					fx.GetComponent<FinalBonusCreator_fx>().gameReferee = this;
					fx.GetComponent<FinalBonusCreator_fx>().slotTargetCoords = new Vector2(x, y);
					finalEffects.Add(fx);

					SoundsManager.PlayEffect("movestobonus");
					xploderPlaced = true;
				}
				trycount++;
            } while (!xploderPlaced && trycount<1000);
			MatchManager.Instance.Scores.totalMoves++;
		}

		//THIS STUFF IS TO WAIT ALL THE FX ENDED
		bool stillGoing = true;
		// Loops each frame until every spawned effect is destroyed or inactive.
		while(stillGoing)
		{
			stillGoing = false;
			for (int fx = 0; fx < finalEffects.Count; fx++)
			{
				if (finalEffects [fx] != null && finalEffects [fx].activeSelf)
					stillGoing = true;
			}
			yield return 0;
		}

		//XPLODE ALL XPLODER TILES
		float xplodeDelay = 0f;
		for (int yy = 0; yy < gameGrid.height; yy++)
		{
			for (int xx = 0; xx < gameGrid.width; xx++)
			{
				if(gameGrid.slots[xx,yy].Tile != null && gameGrid.slots[xx,yy].Tile.tileType == sc_Tile.TileType.LineXploder)
				{
					// Stagger by 0.1 s each, scanning row by row. Example: three xploders explode
					// at 0.1, 0.2 and 0.3 s, and the wait below lasts 0.3 + 2.25 = 2.55 s.
					xplodeDelay += 0.1f;
					gameGrid.slots[xx, yy].ExplodeTile(xplodeDelay, 1);
				}
			}
		}

		yield return new WaitForSeconds(xplodeDelay + 1 + 1.25f);

		float failsafe_timer = 0;
		// Waits for moving, pending and entering tiles to finish, giving up after about 6 seconds.
		while ((gameGrid.movingTilesCount > 0 || gameGrid.tilesWaitingToBeDestroyed > 0 || gameGrid.tilesWaitingToEnter > 0) && failsafe_timer < 6f)
		{
			yield return new WaitForEndOfFrame();
            failsafe_timer += Time.deltaTime;
        }

        // Set before the final ShowGameOverPopup call so that call shows the UI instead of
        // restarting this coroutine.
        bonusScoreAlreadyAssigned = true;

		bool enoughPoints = MatchManager.Instance.Scores.score >= MatchManager.Instance.levelRules.stars_thresholds[0];
		if (enoughPoints)
		{
			GameUI.Instance.currentWord.gameObject.SetActive(false);
			float s = 1;
			RectTransform footer = GameUI.Instance.footerLineUI.transform.parent.GetComponent<RectTransform>();
			float footerPos = footer.anchoredPosition.y;
			RectTransform header = GameUI.Instance.objectives.transform.parent.GetComponent<RectTransform>();
			float headerPos = header.anchoredPosition.y;

			GameUI.Instance.HideShareAndHelpButton();

			foreach (GameObject go in GameObject.FindGameObjectsWithTag("Tile"))
			{
				// Tiles without a parent are hidden here because they do not shrink along with the
				// grid.
				if (go.transform.parent == null)
				{
					go.transform.localScale = Vector3.zero;
				}
			}

			// The grid shrinks from scale 1 to 0 at 3.5 per second, about 0.29 s, while the footer
			// slides down and the header slides up by 1.5 times their heights.
			while (s > 0f)
			{
				s -= (Time.deltaTime * 3.5f);
				if (s < 0f)
					s = 0f;
				GameUI.Instance.grid.transform.localScale = new Vector3(s, s, s);

				footer.anchoredPosition = new Vector2(footer.anchoredPosition.x, Mathf.Lerp(footerPos, footerPos - footer.rect.height * 1.5f, 1 - s));
				header.anchoredPosition = new Vector2(header.anchoredPosition.x, Mathf.Lerp(headerPos, headerPos + header.rect.height * 1.5f, 1 - s));
				yield return 0;
			}

			yield return new WaitForEndOfFrame();
			GameUI.Instance.finalAvatarAnimation.gameObject.SetActive(true);
			yield return new WaitForEndOfFrame();
			SoundsManager.PlayEffect("level_cleared");
            Animator anim = GameUI.Instance.finalAvatarAnimation.GetComponent<Animator>();
			// Holds the popup until the avatar animator reaches its "Finished" state.
			while(!anim.GetCurrentAnimatorStateInfo (0).IsName ("Finished"))
			{
				yield return 0;
			}
			anim = null;
		}
		yield return new WaitForSeconds(0.1f);
		ShowGameOverPopup(true);
	}

	public void CreateFinalBonusTile(int x, int y)
	{
		// A random direction from 0 to 7 is stored both in WordBuffer.lastWordInputDirection and
		// on the tile.
		WordBuffer.lastWordInputDirection = (sc_Slot.NeighbourDir)Random.Range(0, 8);
		gameGrid.slots[x, y].Tile.XploderDirection = WordBuffer.lastWordInputDirection;
		gameGrid.slots[x, y].Tile.SetTileType(sc_Tile.TileType.LineXploder);
		gameGrid.slots[x, y].Tile.AnimationSpawn(0);
		// Marking spawningType lets the bonus loop skip this slot when picking later cells.
		gameGrid.slots[x, y].spawningType = sc_Tile.TileType.LineXploder;
		gameGrid.slots[x, y].AssignTile(gameGrid.slots[x, y].Tile);
	}

    sc_Tile token = null;
	sc_Slot token_goal = null;
	/// <summary>
	/// The parameter names hide the fields, so this is needed. A null argument leaves the
	/// previously registered value in place.
	/// </summary>
	public void RegisterToken(sc_Tile token , sc_Slot target)
	{
		if (token != null)
		{
			this.token = token;
		}
		if (target != null)
		{
			this.token_goal = target;
		}
	}

	/// <summary>
	/// Resetting the timer lets the no-moves delay and its input lock run again on the next loss.
	/// </summary>
	public void ContinueGame()
	{
		gameHasEnded = false;
		timer_gameOverWait = 0;
		gameGrid.EnableInput(true);
	}

	public bool HasTokenReachedTarget ()
	{
		return Rules.CheckWinCondition_tokenToGoal(token, token_goal);
    }
	#endregion

	#region Temporary and suboptimal changes
	/// <summary>
	/// Seconds spent in the no-moves state; zero means the wait has not started.
	/// </summary>
	float timer_gameOverWait = 0;
    public GameObject FinalBounusCreatorFX_prefab;
    #endregion
}
