/*
 * Holds the rules, running scores and stats of the current level in a singleton that survives
 * scene loads. NewGame clears the per-game scores, decides which power-ups the level number
 * unlocks and rebuilds the sentence mask. Update also builds that mask whenever it is missing. The
 * mask has one char per sentence character: '0' for a letter not yet found, '_' for a space, and
 * the found letter itself once ElaborateSentenceToFind fills that position.
 */
using UnityEngine;

public class MatchManager : MonoBehaviour
{
    public struct LevelRules
    {
        public float[] stars_thresholds;
        public float[] stars_threshold_modifier;
        public int objective_tilesToDestroy;
        public string objective_sentenceToFind;
        public int objective_jelliesToDestroy;
        public int token_min;
        public int timers_allowedMoves;
        public bool powerup_xploder;
        public bool powerup_buyable_hammer;
        public bool powerup_buyable_x2;
        public bool powerup_buyable_bomb;
    }

    public struct LevelScores
    {
        public int tilesDestroyed;
        public int tilesDestroyed_jelly;
        public int totalMoves;
        public int score;
        /// <summary>
        /// Mask kept parallel to objective_sentenceToFind and of the same length;
        /// ElaborateSentenceToFind indexes both with the same position.
        /// </summary>
        public char[] sentenceFound;
        public float XploderPercentage;
        public float XploderPercentage_temp;
        public int badBombsExploded;
    }

    public struct LevelStats
    {
        public int words_correct;
        public int words_tryCount;
        public int powerup_used_hammer;
        public int powerup_used_x2;
        public int powerup_used_bomb;
        public int bonus_created;
        public int bonus_used;
    }

    public static MatchManager Instance;

    [HideInInspector]
    public int levelNumber;
    public LevelRules levelRules;
    public LevelScores Scores;
    public LevelStats levelStats;

    public bool startedAsTutorial;

    void Awake()
    {
        // A later copy removes only its own component, not its GameObject, so the first instance
        // keeps the shared state.
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        levelRules.objective_sentenceToFind = string.Empty;
    }

    void Update()
    {
        // Builds the mask once when it is absent, for example before NewGame has run; once it
        // exists this does nothing until the mask is set back to null.
        if (Scores.sentenceFound == null && levelRules.objective_sentenceToFind != null)
        {
            Scores.sentenceFound = new char[levelRules.objective_sentenceToFind.Length];

            for (int i = 0; i < Scores.sentenceFound.Length; i++)
            {
                if (levelRules.objective_sentenceToFind[i] != ' ')
                {
                    Scores.sentenceFound[i] = '0';
                }
                else
                {
                    Scores.sentenceFound[i] = '_';
                }
            }
        }
    }

    void OnApplicationQuit()
    {
        Instance = null;
    }

    public void NewGame()
    {
        Scores.tilesDestroyed = 0;
        Scores.tilesDestroyed_jelly = 0;
        Scores.totalMoves = 0;
        Scores.XploderPercentage = 0f;
        Scores.XploderPercentage_temp = 0f;
        Scores.score = 0;
        Scores.badBombsExploded = 0;

        // The xploder power-up is withheld only on level 0 while both T_4 and T_0 are unset; any
        // other level, or either flag set, enables it.
        if (levelNumber == 0 && (!BetterPrefs.GetBool("T_4", false) && !BetterPrefs.GetBool("T_0", false)))
        {
            levelRules.powerup_xploder = false;
        }
        else
        {
            levelRules.powerup_xploder = true;
        }

        // Buyable power-ups unlock by level: hammer from 6, x2 from 9, bomb from 17, so level 10
        // gets the hammer and x2 but not the bomb.
        levelRules.powerup_buyable_hammer = levelNumber >= 6;
        levelRules.powerup_buyable_x2 = levelNumber >= 9;
        levelRules.powerup_buyable_bomb = levelNumber >= 17;

        if (levelRules.objective_sentenceToFind != null)
        {
            Scores.sentenceFound = new char[levelRules.objective_sentenceToFind.Length];

            for (int i = 0; i < Scores.sentenceFound.Length; i++)
            {
                if (levelRules.objective_sentenceToFind[i] != ' ')
                {
                    Scores.sentenceFound[i] = '0';
                }
                else
                {
                    Scores.sentenceFound[i] = '_';
                }
            }
        }

        startedAsTutorial = false;
    }
    /// <summary>
    /// Fills the first still-unfound position whose character matches the letter, ignoring case,
    /// and stores the letter with its original case; returns false when no such position remains.
    /// Example: sentence "ab a" with mask "00_0": 'A' fills index 0, a second 'a' fills index 3, a
    /// third 'a' returns false. The mask must already exist and be as long as the sentence.
    /// </summary>
    public bool ElaborateSentenceToFind(char letter)
    {
        bool found = false;
        for (int i = 0; i < MatchManager.Instance.levelRules.objective_sentenceToFind.Length && !found; i++)
        {
            if (char.ToLowerInvariant(letter) == char.ToLowerInvariant(MatchManager.Instance.levelRules.objective_sentenceToFind[i]) &&
                MatchManager.Instance.Scores.sentenceFound[i] == '0')
            {
                found = true;
                MatchManager.Instance.Scores.sentenceFound[i] = letter;
            }
        }

        return found;
    }
}
