/*
 * Slides a settings or pause panel in and out with curve-driven coroutines, dims a backdrop behind
 * it, and lets the player flip the music, effects and notification flags on Manager.Instance,
 * swapping each toggle's sprite to match. SettingsButton is the entry point: it ignores presses
 * while a slide runs and otherwise opens or closes according to the open flag. Opening records the
 * panel's current anchored position as closedPos, and closing slides back to it, so a close relies
 * on an earlier open. The Facebook button's label and layout are refreshed on open and after each
 * connect or disconnect request, with lockFBButton blocking repeat requests in between.
 */
using UnityEngine;
using System.Collections;

public class SettingsManager : MonoBehaviour {

	public GameObject Background;
	public GameObject CloseButton;
	public GameObject GoToHomeButtom;
	public GameObject FacebookButton;
	public GameObject ContactUsButton;
	private UnityEngine.UI.Image BackgroundImg;
	public GameObject GooglePlusButton;
	/// <summary>
	/// When false, the backdrop appears at once at alpha 220/255 and is cleared at once on close;
	/// when true, it fades in to 0.5 and fades out on close.
	/// </summary>
	public bool inGame = false;

	/// <summary>
	/// Set while a Facebook request is pending; RefreshFBButton, passed as both result callbacks,
	/// clears it.
	/// </summary>
	public bool lockFBButton = false;

	public AnimationCurve openingCurve;
	public AnimationCurve delayCurve;
	public float animationDuration = 1f;
	/// <summary>
	/// These elements drift vertically by up to 220 units while the panel slides, staggered by
	/// their index.
	/// </summary>
	public RectTransform[] delayedAnimations = new RectTransform[]{};
	/// <summary>
	/// Holds the panel's position when opening starts; closing lerps back to it.
	/// </summary>
	private Vector2 closedPos = Vector2.zero;
	private RectTransform r;
	private bool open = false;
	/// <summary>
	/// True while either slide coroutine runs, so SettingsButton ignores presses meanwhile.
	/// </summary>
	private bool animating = false;

	public UnityEngine.UI.Image Music, Effects, Notifications;

	void Awake () {
		r = GetComponent<RectTransform> ();
		float banner = ScreenHelper.GetBannerHeight();
		if (Manager.Instance != null) {
			Music.sprite = Manager.Instance.Music ? Manager.Instance.ButtonVerde : Manager.Instance.ButtonRosso;
			Effects.sprite = Manager.Instance.Effects ? Manager.Instance.ButtonVerde : Manager.Instance.ButtonRosso;
			Notifications.sprite = Manager.Instance.NotificationsEnabled ? Manager.Instance.ButtonVerde : Manager.Instance.ButtonRosso;
		}
		BackgroundImg = Background.GetComponent<UnityEngine.UI.Image> ();
		if (Application.loadedLevelName == "Game") {
			// The home button is hidden only for an early tutorial level (levelNumber at most 1
			// and startedAsTutorial).
			if (MatchManager.Instance != null && MatchManager.Instance.levelNumber <= 1 && MatchManager.Instance.startedAsTutorial) {
				GoToHomeButtom.SetActive(false);
			} else {
				GoToHomeButtom.SetActive(true);
			}
		}
	}

	public void OpenPauseMenu(){
		// Unity will not start a coroutine on an inactive object, so it is activated first.
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		StartCoroutine (_OpenPauseMenu ());

		RefreshFBButton();
	}

	private IEnumerator _OpenPauseMenu(){
		animating = true;
		// The close button stays hidden during the slide and is shown again once the panel has
		// arrived.
		CloseButton.gameObject.SetActive (false);
		if (BackgroundImg != null) {
			if (!inGame) {
				BackgroundImg.color = new Color (0f, 0f, 0f, 220f / 255f);
				Background.SetActive (true);
			} else {
				float d = 0f;
				BackgroundImg.color = new Color (0f, 0f, 0f, 0f);
				Background.SetActive (true);
				while (d < 1f) {
					// d grows by 3 per second, so the fade takes about a third of a second; at 60
					// fps each frame adds 0.05 to d and 0.025 to alpha.
					d += Time.deltaTime * 3f;
					BackgroundImg.color = new Color (0f, 0f, 0f, 0.5f * d);
					yield return 0;
				}
			}
		}

		if (Manager.Instance != null) {
			Music.sprite = Manager.Instance.Music ? Manager.Instance.ButtonVerde : Manager.Instance.ButtonRosso;
			Effects.sprite = Manager.Instance.Effects ? Manager.Instance.ButtonVerde : Manager.Instance.ButtonRosso;
			Notifications.sprite = Manager.Instance.NotificationsEnabled ? Manager.Instance.ButtonVerde : Manager.Instance.ButtonRosso;
		}

		closedPos = r.anchoredPosition;
		Vector2 startPos = closedPos;
		// The target keeps x and moves y to 0, so the panel slides only vertically.
		Vector2 endPos = new Vector2(r.anchoredPosition.x, 0 );

		Vector2[] delayPos = new Vector2[delayedAnimations.Length];
		for (int i=0; i<delayedAnimations.Length; i++) {
			delayPos[i] = delayedAnimations[i].anchoredPosition;
		}

		float p = 0f;
		while (p < 1f) {
			p += Time.deltaTime / animationDuration;
			r.anchoredPosition = Vector2.Lerp(startPos, endPos, openingCurve.Evaluate(p));
			for (int i=0; i<delayPos.Length; i++) {
				// Earlier indices sample delayCurve further ahead: with 4 elements, index 0 uses
				// p+0.5 and index 3 uses p+0.125.
				float f = p + (delayPos.Length - i)/(delayPos.Length * 2f);
				// The lerp weight is the raw p, so the blend grows linearly while delayCurve
				// shapes the size of the offset; opening moves elements down, closing moves them
				// up.
				delayedAnimations[i].anchoredPosition = Vector2.Lerp(delayPos[i], delayPos[i] - new Vector2(0f, 220f*delayCurve.Evaluate(f)), p);
			}
			yield return 0;
		}
		// p can pass 1 on the last frame, so the panel is snapped exactly to its target.
		r.anchoredPosition = endPos;

		animating = false;

		// Bouncy is removed before the move and added again after it, so a fresh component sits on
		// the button at its new position.
		Destroy (CloseButton.GetComponent<Bouncy> ());
		CloseButton.gameObject.SetActive (true);
		// In game scenes the close button is placed where the footer's "Home" child sits.
		if (GameUI.Instance != null) CloseButton.transform.position = GameUI.Instance.footerLineUI.transform.Find ("Home").transform.position;
		CloseButton.AddComponent<Bouncy> ();
		open = true;
		if (UiController.Instance != null) {
			UiController.Instance.OnPanelOpened();
		}

	}

	public void ClosePauseMenu(bool hideOverlay = true){
		StartCoroutine(_ClosePauseMenu(hideOverlay));
	}

	/// <summary>
	/// With hideOverlay false, the backdrop fade is skipped and the backdrop is left active.
	/// </summary>
	private IEnumerator _ClosePauseMenu(bool hideOverlay = true){

		animating = true;
		CloseButton.gameObject.SetActive (false);

		Vector2 startPos = r.anchoredPosition;
		Vector2 endPos = closedPos;
		
		Vector2[] delayPos = new Vector2[delayedAnimations.Length];
		for (int i=0; i<delayedAnimations.Length; i++) {
			delayPos[i] = delayedAnimations[i].anchoredPosition;
		}

		float p = 0f;
		while (p < 1f) {
			p += Time.deltaTime / animationDuration;
			r.anchoredPosition = Vector2.Lerp(startPos, endPos, openingCurve.Evaluate(p));
			for (int i=0; i<delayPos.Length; i++) {
				float f = p + (delayPos.Length - i)/(delayPos.Length * 2f);
				delayedAnimations[i].anchoredPosition = Vector2.Lerp(delayPos[i], delayPos[i] + new Vector2(0f, 220f*delayCurve.Evaluate(f)), p);
			}
			yield return 0;
		}

		// In game with hideOverlay, alpha falls from 0.5 to 0 over about half a second, because d
		// drops by 2 per second.
		if (!inGame) {
			BackgroundImg.color = new Color(0f, 0f, 0f, 0f);
		} else if (hideOverlay) {
			float d = 1f;
			BackgroundImg.color = new Color (0f, 0f, 0f, 0.5f);
			while (d > 0f) {
				d -= Time.deltaTime * 2f;
				BackgroundImg.color = new Color (0f, 0f, 0f, 0.5f * d);
				yield return 0;
			}

		}

		r.anchoredPosition = endPos;

		animating = false;
		open = false;
		// Grid input is re-enabled only in game, when the overlay is hidden and pauseUI.gridInput
		// is set.
		if (inGame && hideOverlay && GameUI.Instance.pauseUI.gridInput) GameUI.Instance.grid.EnableInput(true);
		Background.SetActive (!hideOverlay);
		gameObject.SetActive(false);
		if (UiController.Instance != null) {
			UiController.Instance.OnPopupClosed();
		}
	}

	public void SettingsButton(){
		if (animating) {
			return;
		}
		// r is assigned in Awake, so a null r means Awake has not run and the press is ignored.
		if (r == null) {
			return;
		}
		if (!open) {
			gameObject.SetActive (true);
			OpenPauseMenu ();
		} else {
			ClosePauseMenu (true);
		}
	}

	public void MusicPressed(){
		// The flag is flipped first, then the sprite shows ButtonVerde when it is on and
		// ButtonRosso when off, and an Anal event is logged with 1 for on and 0 for off.
		Manager.Instance.Music = !Manager.Instance.Music;
		Music.sprite = Manager.Instance.Music ? Manager.Instance.ButtonVerde : Manager.Instance.ButtonRosso;
		if (Manager.Instance.Music) {
			Anal.LogEvent("Music", "TurnOn", "Button in settings", 1);
		} else {
			Anal.LogEvent("Music", "TurnOff", "Button in settings", 0);
		}
	}

	public void EffectsPressed(){
		Manager.Instance.Effects = !Manager.Instance.Effects;
		Effects.sprite = Manager.Instance.Effects ? Manager.Instance.ButtonVerde : Manager.Instance.ButtonRosso;
		if (Manager.Instance.Effects) {
			Anal.LogEvent("Effects", "TurnOn", "Button in settings", 1);
		} else {
			Anal.LogEvent("Effects", "TurnOff", "Button in settings", 0);
		}
	}

	public void NotificationsPressed(){
		Manager.Instance.NotificationsEnabled = !Manager.Instance.NotificationsEnabled;
		Notifications.sprite = Manager.Instance.NotificationsEnabled ? Manager.Instance.ButtonVerde : Manager.Instance.ButtonRosso;
		if (Manager.Instance.NotificationsEnabled) {
			Anal.LogEvent("Notifications", "TurnOn", "Button in settings", 1);
		} else {
			Anal.LogEvent("Notifications", "TurnOff", "Button in settings", 0);
		}
	}

	public void RefreshFBButton(){
		// Not connected shows the "Image" child, sets the text's anchorMax.x to 0.76 and its label
		// to "CONNETTI"; connected hides the image and uses 0.86 with "DISCONNETTI", keeping
		// anchorMax.y in both cases.
		bool connected = SocialManager.FBook.IsConnected;
		if (!connected) {
			FacebookButton.transform.Find("Image").gameObject.SetActive(true);
			FacebookButton.transform.Find("Text").GetComponent<RectTransform>().anchorMax = 
				new Vector2(0.76f, FacebookButton.transform.Find("Text").GetComponent<RectTransform>().anchorMax.y);
			FacebookButton.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "CONNETTI";
		} else {
			FacebookButton.transform.Find("Image").gameObject.SetActive(false);
			FacebookButton.transform.Find("Text").GetComponent<RectTransform>().anchorMax = 
				new Vector2(0.86f, FacebookButton.transform.Find("Text").GetComponent<RectTransform>().anchorMax.y);
			FacebookButton.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "DISCONNETTI";
		}

		this.lockFBButton = false;
	}
	public void Button_FacebookConnectDisconnect() {
		if (Manager.Instance != null && !lockFBButton) {
			// The lock is set before the request, so further presses do nothing until a callback
			// runs RefreshFBButton.
			this.lockFBButton = true;
			Manager.Instance.Button_FacebookConnectDisconnect(RefreshFBButton, RefreshFBButton);
		}	
	}
}
