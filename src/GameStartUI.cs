/*
 * Shows a level-start popup that names the level, shows only the objective panel matching the
 * current game type, and dismisses itself after TIMEOUT seconds. Start blocks grid input, slides
 * the popup in and fills in the per-type details. Update counts toward the auto-hide and starts
 * the intro animation of the active panel. The fade coroutine lowers the canvas and overlay alpha
 * together, deactivates the object, and then gives input back to the grid unless the tutorial
 * holds it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameStartUI : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public Text titleText;
    public Transform[] gameTypesRoots;
    public const float TIMEOUT = 2.4f;
    private const float FADEOUT_SPEED = 2f;
    public Image overlayImage;
    public TutorialUI tutorialUI;
    /// <summary>
    /// Seconds since the popup appeared. -1 marks the hide as already triggered or cancelled, which
    /// stops counting and keeps the hide from firing twice.
    /// </summary>
    private float timer_hide;
    /// <summary>
    /// Remembered so the overlay can be scaled by the canvas alpha and reach zero together with it.
    /// </summary>
    private float initialOverlayAlpha;
    public sc_Grid grid;
    /// <summary>
    /// One flag per panel, so each intro coroutine starts only once. The flags are never reset.
    /// </summary>
    bool coroutineRunning_TilesAnimation;
    bool coroutineRunning_SentenceAnimation;
    bool coroutineRunning_CharacterAnimation;
    bool coroutineRunning_JellyAnimation;

    void Start()
    {
        grid.EnableInput(false);
        // Child 0 holds the popup lerper. It enters from the right here and leaves to the left in
        // Update.
        transform.GetChild(0).GetComponent<sc_PopupLerper>().Show(sc_PopupLerper.EnteringSide.Right);
        SoundsManager.PlayEffect("popup_in");
        initialOverlayAlpha = overlayImage.color.a;

        if (MatchManager.Instance != null)
        {

            // levelNumber is zero-based, so 0 is shown as "LIVELLO 1".
            titleText.text = "LIVELLO " + (MatchManager.Instance.levelNumber + 1);
            for (int i = 0; i < gameTypesRoots.Length; i++)
            {
                // Panels are matched by GameObject name against the enum name of the current type,
                // so renaming a child stops it from ever being shown.
                if (gameTypesRoots[i].name.Equals(GameUI.Instance.currentGameType.ToString()))
                {
                    gameTypesRoots[i].gameObject.SetActive(true);
                    if (GameUI.Instance.currentGameType == sc_TileData.GameType.TILES)
                        gameTypesRoots[i].Find("Title").GetComponent<Text>().text = string.Format("USA {0} LETTERE", MatchManager.Instance.levelRules.objective_tilesToDestroy);

                    if (GameUI.Instance.currentGameType == sc_TileData.GameType.CHARACTER)
                        gameTypesRoots[i].Find("Arrow/Char").GetComponent<Image>().sprite = GameUI.Instance.tokenSprites[(MatchManager.Instance.levelNumber / PathManager.LEVELS_PER_THEME)];
                }
                else
                    gameTypesRoots[i].gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
        if (timer_hide != -1)
            timer_hide += Time.deltaTime;
        if (timer_hide >= TIMEOUT)
        {
            transform.GetChild(0).GetComponent<sc_PopupLerper>().Hide(sc_PopupLerper.EnteringSide.Left);
            SoundsManager.PlayEffect("popup_out");
            FadeOut(0.2f, 1);
            timer_hide = -1;
        }

        // Uses fixed array positions, so gameTypesRoots needs at least four entries in this order:
        // tiles, jelly, sentence, character.
        if (gameTypesRoots[0].gameObject.activeSelf && !coroutineRunning_TilesAnimation)
        {
            coroutineRunning_TilesAnimation = true;
            StartCoroutine(TilesAnimation_());
        }
        else if (gameTypesRoots[2].gameObject.activeSelf && !coroutineRunning_SentenceAnimation)
        {
            coroutineRunning_SentenceAnimation = true;
            StartCoroutine(SentenceAnimation_());
        }
        else if (gameTypesRoots[3].gameObject.activeSelf && !coroutineRunning_CharacterAnimation)
        {
            coroutineRunning_CharacterAnimation = true;
            StartCoroutine(CharacterAnimation_());
        }
        else if (gameTypesRoots[1].gameObject.activeSelf && !coroutineRunning_JellyAnimation)
        {
            coroutineRunning_JellyAnimation = true;
            StartCoroutine(JellyAnimation_());
        }
    }

    /// <summary>
    /// Dismisses immediately at double fade speed and cancels the auto-hide. It does not slide the
    /// popup out.
    /// </summary>
    public void FadeOut()
    {
        FadeOut(0, 2);
        timer_hide = -1;
    }

    /// <summary>
    /// A call with no arguments resolves to the parameterless overload above, so this one is
    /// reached only with explicit arguments.
    /// </summary>
    public void FadeOut(float delay = 0, float multiplier = 1)
    {
        StartCoroutine(FadeOut_(delay, multiplier));
    }

    IEnumerator FadeOut_(float delay = 0, float multiplier = 1)
    {

        yield return new WaitForSeconds(delay);

        while (canvasGroup.alpha > 0)
        {
            // At multiplier 1 the fade lasts 0.5 s, and at multiplier 2 it lasts 0.25 s.
            canvasGroup.alpha -= Time.deltaTime * FADEOUT_SPEED * multiplier;
            // For example, an initial overlay alpha of 0.6 with a canvas alpha of 0.5 gives 0.3.
            overlayImage.color = new Color(overlayImage.color.r, overlayImage.color.g, overlayImage.color.b, initialOverlayAlpha * canvasGroup.alpha);
            yield return 0;
        }

        yield return 0;
        gameObject.SetActive(false);
        // If the tutorial has locked the grid, input stays off here and the tutorial is left to
        // enable it.
        if (!tutorialUI.lockOnGameStartGridEnable)
            grid.EnableInput(true);
    }

    IEnumerator TilesAnimation_()
    {
        // Waits until the popup has finished entering plus a short pause, then bounces the three
        // tiles 0.1 s apart.
        yield return new WaitForSeconds(transform.GetChild(0).GetComponent<sc_PopupLerper>().enteringDuration + 0.48f);
        gameTypesRoots[0].Find("Logo/Tile1").GetComponent<BouncyScale>().Go();
        yield return new WaitForSeconds(0.1f);
        gameTypesRoots[0].Find("Logo/Tile2").GetComponent<BouncyScale>().Go();
        yield return new WaitForSeconds(0.1f);
        gameTypesRoots[0].Find("Logo/Tile3").GetComponent<BouncyScale>().Go();
    }

    IEnumerator SentenceAnimation_()
    {
        yield return new WaitForSeconds(transform.GetChild(0).GetComponent<sc_PopupLerper>().enteringDuration + 0.48f);
        gameTypesRoots[2].Find("Logo/Tile1/Inside").GetComponent<BouncyScale>().Go();
        yield return new WaitForSeconds(0.1f);
        gameTypesRoots[2].Find("Logo/Tile2/Inside").GetComponent<BouncyScale>().Go();
        yield return new WaitForSeconds(0.1f);
        gameTypesRoots[2].Find("Logo/Tile3/Inside").GetComponent<BouncyScale>().Go();
    }

    IEnumerator CharacterAnimation_()
    {
        yield return new WaitForSeconds(transform.GetChild(0).GetComponent<sc_PopupLerper>().enteringDuration + 0.48f);
        float arrowAlpha = 1;
        Image arrowSprite = gameTypesRoots[3].Find("Arrow").GetComponent<Image>();
        Transform charSprite = gameTypesRoots[3].Find("Arrow/Char");
        Transform doorSprite = gameTypesRoots[3].Find("Arrow/Door");

        while (arrowAlpha > 0)
        {
            arrowSprite.color = new Color(arrowSprite.color.r, arrowSprite.color.g, arrowSprite.color.b, arrowAlpha);
            // At 1.6 per second the arrow fades out in about 0.625 s. After that the character's
            // lerper is switched on.
            arrowAlpha -= Time.deltaTime * 1.6f;
            yield return 0;
        }

        charSprite.GetComponent<sc_Lerper>().enabled = true;
    }

    IEnumerator JellyAnimation_()
    {
        // The delay is split 95/5. For example, an entering duration of 0.5 gives 1.3 s, so the
        // logo bounces at 1.235 s and the jelly is swapped for its destroy effect 0.065 s later.
        float startingTime = transform.GetChild(0).GetComponent<sc_PopupLerper>().enteringDuration + 0.8f;
        yield return new WaitForSeconds(startingTime * 0.95f);
        gameTypesRoots[1].Find("Logo").GetComponent<BouncyScale>().Go();
        yield return new WaitForSeconds(startingTime * 0.05f);
        gameTypesRoots[1].Find("Logo/Tile/Jelly_destroy_fx").gameObject.SetActive(true);
        gameTypesRoots[1].Find("Logo/Tile/Jelly").gameObject.SetActive(false);
    }
}
