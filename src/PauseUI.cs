/*
 * Slides a pause card up from the bottom by animating its height while fading in a dark overlay,
 * and moves a set of child elements in a staggered domino motion; closing runs the same steps in
 * reverse. Awake grows the card by the banner height, sizes the inner menu panel, hides it and
 * copies the music and effects settings into its toggles. Opening saves the card's height in
 * closedPos and closing animates back to it, so a close only makes sense after an open. Grid input
 * is turned off while the card is open and on again when it closes. The footer back button runs
 * whichever action ChangeBackButtonFunctionality last chose.
 */
using UnityEngine;
using System.Collections;

public class PauseUI : MonoBehaviour
{
    /// <summary>
    /// Maps normalized time to the blend factor for the card height, used by both opening and
    /// closing.
    /// </summary>
    public AnimationCurve openingCurve;
    /// <summary>
    /// Gap in pixels left above the card when fully open; the open height is maxHeight - openedTop.
    /// </summary>
    public float openedTop = 150;

    public float animationDuration = 1;
    /// <summary>
    /// Moved 250 units down while opening and up while closing, each on its own delay.
    /// </summary>
    public RectTransform[] delayedAnimations = { };
    public AnimationCurve delayCurve;

	/// <summary>
	/// This object's RectTransform; its sizeDelta.y is the animated card height.
	/// </summary>
	RectTransform r;
	public UnityEngine.UI.Image overlay;
    public Sprite buttonGraphics_red;
    public Sprite buttonGraphics_orange;

    [HideInInspector]
    public bool paused;

    /// <summary>
    /// True while either coroutine runs; HomeButton ignores presses until it clears.
    /// </summary>
    bool animating;
    float maxHeight;

    RectTransform menuRect;
    GameObject pauseMenu;

    /// <summary>
    /// Height captured when opening starts, used as the closing target.
    /// </summary>
    Vector2 closedPos = Vector2.zero;

    public SettingsManager settingsManager;
    /// <summary>
    /// Whether any grid slot had input enabled when settings were opened; QuitConfirmUI reads it to
    /// decide whether to re-enable input.
    /// </summary>
    public bool gridInput;

    public enum BackButtonFunctionality
    {
        Disabled,
        OpenSettings,
        NextGameOverScreen,
        ReturnToMap
    }
    /// <summary>
    /// Stays OpenSettings until ChangeBackButtonFunctionality is called.
    /// </summary>
    private BackButtonFunctionality backButtonFunctionality_ = BackButtonFunctionality.OpenSettings;

    void Awake()
    {
        r = GetComponent<RectTransform>();

        float banner = ScreenHelper.GetBannerHeight();

        // Makes the card tall enough to also cover the banner area.
        r.sizeDelta += new Vector2(0, banner);    //aggiunge il banner alla grandezza totale del menu

        //listing componenti

        Transform pauseMenu_F = transform.Find("Pause Menu");

        // Transform.Find returns null when no child is named "Pause Menu", and reading .gameObject
        // then throws.
        pauseMenu = pauseMenu_F.gameObject;
        menuRect = pauseMenu_F.GetComponent<RectTransform>();

        //Aggiorna le componenti per il resize del banner

        menuRect.anchoredPosition -= new Vector2(0, banner);				//shifta il menu in basso dell'altezza del banner anche quando è chiuso

        maxHeight = ScreenHelper.ScreenHeight;
        // Example with maxHeight 1920, openedTop 150, banner 100 and a starting y of 0 (now -100):
        // 1920 - 150 - 100 - 100 = 1570.
        menuRect.sizeDelta = new Vector2(menuRect.sizeDelta.x, maxHeight - openedTop + menuRect.anchoredPosition.y - banner); //sposta il limite di allargamento del panello in alto, in modo che copra il mardgine inferiore

        pauseMenu.gameObject.SetActive(false);

        //Update Toggles

        if(Manager.Instance != null)
        {
            Transform toggles = pauseMenu_F.Find("Toggles");

            // Runs only when a Manager exists; otherwise the toggles keep their scene values.
            toggles.Find("Music Button").Find("Button").GetComponent<UnityEngine.UI.Toggle>().isOn = Manager.Instance.Music;
            toggles.Find("Effects Button").Find("Button").GetComponent<UnityEngine.UI.Toggle>().isOn = Manager.Instance.Effects;
        }
    }

    public void HomeButton()
    {
        // Rejects presses mid-animation so two coroutines never drive the card at once.
        if (animating || r == null || overlay == null) return;

        //Open or Close Pause Menu

        if (!paused)
        {
            OpenPauseMenu();
        }
        else
        {
            ClosePauseMenu();
        }
    }

    public void OpenPauseMenu()
    {
        StartCoroutine(_OpenPauseMenu());
    }

    IEnumerator _OpenPauseMenu()
    {
        animating = true;

        pauseMenu.gameObject.SetActive(true);
        if(GameUI.Instance != null && GameUI.Instance.grid != null)
        {
            GameUI.Instance.grid.EnableInput(false);
        }

        closedPos = r.sizeDelta;

        Vector2 startPos = closedPos;
        // Keeps the current width and raises only the height.
        Vector2 endPos = new Vector2(r.sizeDelta.x, maxHeight - openedTop);
        Vector2[] delayPos = new Vector2[delayedAnimations.Length];
        for (int i = 0; i < delayedAnimations.Length; i++)
        {
            delayPos[i] = delayedAnimations[i].anchoredPosition;
        }

        Color startColor = new Color(0, 0, 0, 0);
        Color endColor = new Color(0, 0, 0, 0.75f);

        overlay.enabled = true;

        float time = 0;

        while (time < 1)						//se time è <1
        {
            // At 60 fps with animationDuration 0.5, time grows about 0.033 per frame, so the loop
            // runs about 30 frames; time can end slightly above 1.
            time += Time.deltaTime / animationDuration;         //incrementa time a seconda di animationDuration

            // Color.Lerp clamps time, so alpha stops at 0.75 even when time passes 1.
            overlay.color = Color.Lerp(startColor, endColor, time);     // animate the pause menu transparency
            r.sizeDelta = Vector2.Lerp(startPos, endPos, openingCurve.Evaluate(time));	//sposta in alto la pause card in base alla animtion curve

            for (int i = 0; i < delayPos.Length; i++)
            {
                // Earlier elements sample the delay curve further ahead; with 4 elements the
                // offsets are 0.5, 0.375, 0.25 and 0.125 for i = 0 to 3.
                float t = time + (delayPos.Length - i) / (delayPos.Length * 2.0f); //animates the text falling in a domino effect, accelerating

                // Blending by time keeps every element at its saved position on the first frame.
                delayedAnimations[i].anchoredPosition = Vector2.Lerp(delayPos[i], delayPos[i] - new Vector2(0, 250 * delayCurve.Evaluate(t)), time);
            }

            yield return 0;
        }
        // Sets the exact open height, wherever the last frame's curve value landed.
        r.sizeDelta = endPos;

        animating = false;

        // paused flips only after the animation, so HomeButton's choice depends on the finished
        // state.
        paused = true;
    }

    public void ClosePauseMenu()
    {
        StartCoroutine(_ClosePauseMenu());
    }

    IEnumerator _ClosePauseMenu()
    {
        animating = true;

        if(GameUI.Instance != null && GameUI.Instance.grid != null)
        {
            // Input comes back at the start of closing, not after it.
            GameUI.Instance.grid.EnableInput(true);
        }

        // Starts from the current height, whatever the open animation left.
        Vector2 startPos = r.sizeDelta;
        Vector2 endPos = closedPos;
        Vector2[] delayPos = new Vector2[delayedAnimations.Length];
        for (int i = 0; i < delayedAnimations.Length; i++)
        {
            delayPos[i] = delayedAnimations[i].anchoredPosition;
        }

        Color startColor = new Color(0, 0, 0, 0.75f);
        Color endColor = new Color(0, 0, 0, 0);

        float time = 0;

        while (time < 1)
        {
            time += Time.deltaTime / animationDuration;

            overlay.color = Color.Lerp(startColor, endColor, time);
            r.sizeDelta = Vector2.Lerp(startPos, endPos, openingCurve.Evaluate(time));

            for (int i = 0; i < delayPos.Length; i++)
            {
                float t = time + (delayPos.Length - i) / (delayPos.Length * 2.0f);

                delayedAnimations[i].anchoredPosition = Vector2.Lerp(delayPos[i], delayPos[i] + new Vector2(0, 250 * delayCurve.Evaluate(t)), time);
            }

            yield return 0;
        }

        // The menu and overlay are hidden only once the fade and slide are done.
        pauseMenu.gameObject.SetActive(false);
        overlay.enabled = false;
        r.sizeDelta = endPos;

        animating = false;

        paused = false;
    }

    public void GoToHome(int livesLost)
    {
        if(Manager.Instance != null)
        {
            // Callers pass 0 for a finished level, 1 when quitting through QuitConfirmUI.
            Manager.Instance.Lifes -= livesLost;

            if (livesLost == 0 && MatchManager.Instance != null)
            {
                Manager.FinishedLevel = MatchManager.Instance.levelNumber;
            }
        }

        // Sends the player to level 1 instead of Home when leaving level 0 without losing a life
        // and SocialManager's score for 1 is not positive.
        if (MatchManager.Instance != null && MatchManager.Instance.levelNumber == 0 && SocialManager.GetScore(1) <= 0 && livesLost == 0)
        {
            LevelLoader.LoadLevel(1);
        }else
        {

            if (BannerManager.Instance != null)
            {
                BannerManager.Instance.HideBanner();
            }

            // Unlike the earlier assignment, this one runs even when Manager.Instance is null,
            // since FinishedLevel is read off the type.
            if (livesLost == 0 && MatchManager.Instance != null)
            {
                Manager.FinishedLevel = MatchManager.Instance.levelNumber;
            }
            Application.LoadLevel("Home");
        }

    }

    public void EffectsPressed(bool val)
    {
        if (Manager.Instance != null)
        {
            // Without a Manager the toggle change is dropped.
            Manager.Instance.Effects = val;
        }
    }

    public void MusicPressed(bool val)
    {
        if (Manager.Instance != null)
        {
            Manager.Instance.Music = val;
        }
    }

    public void ChangeBackButtonFunctionality(BackButtonFunctionality mode)
    {
        backButtonFunctionality_ = mode;

        // Disabled has no case here, so the footer graphics stay as they were.
        switch(mode)
        {
            case BackButtonFunctionality.OpenSettings:

                transform.Find("Footer Line/Home/Home Button").GetComponent<UnityEngine.UI.Image>().sprite = buttonGraphics_red;
                transform.Find("Footer Line/Home/Home Button/Icon").GetComponent<UnityEngine.UI.Image>().sprite = sc_SpriteAtlas.GetSprite("icona_impostazioni");

                break;

            case BackButtonFunctionality.NextGameOverScreen:

                transform.Find("Footer Line/Home/Home Button").GetComponent<UnityEngine.UI.Image>().sprite = buttonGraphics_red;
                transform.Find("Footer Line/Home/Home Button/Icon").GetComponent<UnityEngine.UI.Image>().sprite = sc_SpriteAtlas.GetSprite("icona_uscita");

                break;

            case BackButtonFunctionality.ReturnToMap:

                transform.Find("Footer Line/Home/Home Button").GetComponent<UnityEngine.UI.Image>().sprite = buttonGraphics_orange;
                transform.Find("Footer Line/Home/Home Button/Icon").GetComponent<UnityEngine.UI.Image>().sprite = sc_SpriteAtlas.GetSprite("icona_mappa");

                break;
        }
    }

    public void Button_Back()
    {
        switch(backButtonFunctionality_)
        {
            case BackButtonFunctionality.OpenSettings:
                // Records whether any slot's sc_SlotInput is enabled before input is switched off,
                // so closing settings can restore it.
                gridInput = GameUI.Instance.grid.SlotList().Exists(s => s.GetComponent<sc_SlotInput>().enabled);
                GameUI.Instance.grid.EnableInput(false);
                settingsManager.OpenPauseMenu();
                SoundsManager.PlayEffect("popup_in");
                break;

            case BackButtonFunctionality.NextGameOverScreen:
                // The false argument is passed through to MovesOverUI.HideMovesOverUI.
                transform.parent.Find("Game Over").GetComponent<MovesOverUI>().HideMovesOverUI(false);
                transform.parent.Find("Game Over_2").GetComponent<LevelObjectivesUI>().Show();
                SoundsManager.PlayEffect("popup_in");
                break;

            case BackButtonFunctionality.ReturnToMap:
                // Leaving through the map counts as finishing the level with no lives lost.
                GoToHome(0);
                break;
        }
    }
}
