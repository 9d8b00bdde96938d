/*
 * Slides a popup to a target height while fading a shared dark background in, then reverses on
 * close. The child transforms in delayedAnimations are staggered along a curve. Buttons listed in
 * disabledIfOpen are disabled while the popup is open. Only the ones that were enabled are
 * remembered and re-enabled on close. If the background was already fully dark when opening, it is
 * left untouched, so closing this popup keeps it on for whatever else darkened it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour
{
	public RectTransform[] delayedAnimations = new RectTransform[0];
	public float animationDuration = 1;
	public AnimationCurve openingCurve;
	public AnimationCurve delayCurve;

	public Button[] disabledIfOpen;

	private Image bgImage;

	private List<Button> toReenable = new List<Button>();

	private RectTransform r;
	private Vector2 closedPos = Vector2.zero;

	private bool overlayWasAlreadyOn;
	
	// Use this for initialization
	void Start()
	{
		if (r != null) return; // opened before its Start: it stays open
		r = GetComponent<RectTransform>();

		// The background Image belongs to UiController and is shared by every popup.
		bgImage = UiController.Instance.PopUpBackground.GetComponent<Image>();

		// Starts hidden; the Open and Close methods activate it again.
		gameObject.SetActive(false);
	}

	public void BuyIAPCoins(int coins)
	{
		if (Manager.Instance != null)
		{
			Manager.Instance.BuyCoins(coins, delegate(bool success) { Debug.Log("BuyIAPCoins end: " + success); });
		}


	}

	public void WatchVideo()
	{
		if (Manager.Instance != null)
		{
			Manager.Instance.PlayIncentivizedVideo(
				delegate(bool success) { });
		}
	}

	public void OpenPauseMenu(int yPosition = 0)
	{
		// Activated first because a coroutine cannot be started on an inactive GameObject.
		gameObject.SetActive(true);
		StartCoroutine(_OpenPauseMenu(yPosition));
	}

	//Apre il menù delle opzioni
	IEnumerator _OpenPauseMenu(int yPosition = 0)
	{
		//Disabilito tutti i tasti che possono fare bug
		toReenable.Clear();
		// Buttons already disabled are not recorded, so closing does not enable them.
		foreach (Button b in disabledIfOpen)
		{
			if (b.enabled)
			{
				toReenable.Add(b);
			}
			b.enabled = false;

		}

		//Attivo subito lo sfondo
		UiController.Instance.PopUpBackground.SetActive(true);

		//Setto i colori
		Color startColor = new Color(0, 0, 0, 0);
		Color endColor = new Color(0, 0, 0, 220f / 255f);


		// Covers an open that happens before Start has cached these references.
		if (bgImage == null || r == null)
		{
			r = GetComponent<RectTransform>();
			bgImage = UiController.Instance.PopUpBackground.GetComponent<Image>();
		}

		// An overlay at exactly the target color means another popup is already holding it, so no
		// fade is run and close will leave it alone.
		if (bgImage.color != endColor)
		{
			overlayWasAlreadyOn = false;
			bgImage.color = startColor;
		}
		else
		{
			startColor = endColor;
			overlayWasAlreadyOn = true;
		}

		// The current position is taken as the closed position on every open and is where
		// ClosePauseMenu returns.
		closedPos = r.anchoredPosition;

		Vector2 startPos = closedPos;
		Vector2 endPos = new Vector2(r.anchoredPosition.x, yPosition);


		//Salvo le posizioni dei figli prima dell'apertura
		Vector2[] delayPos = new Vector2[delayedAnimations.Length];
		for (int i = 0; i < delayedAnimations.Length; i++)
		{
			delayPos[i] = delayedAnimations[i].anchoredPosition;
		}

		float t = 0;
		while (t < 1)
		{
			// With an animationDuration of 0 the division gives infinity, and the animation
			// completes in one frame.
			t += Time.deltaTime / animationDuration;

			bgImage.color = Color.Lerp(startColor, endColor, t);
			r.anchoredPosition = Vector2.Lerp(startPos, endPos, openingCurve.Evaluate(t));

			//Eseguo l'apertura con un delay sui figli
			for (int i = 0; i < delayPos.Length; i++)
			{
				// Adds (n - i) / (2n) to t so earlier children run ahead on delayCurve. With 4
				// children, child 0 is 0.5 ahead and child 3 is 0.125 ahead.
				float f = t + (delayPos.Length - i) / ((float)delayPos.Length * 2);

				// Vector2.Lerp clamps t to 1, so each child ends at its start minus 220 times its
				// delayCurve value.
				delayedAnimations[i].anchoredPosition = Vector2.Lerp(delayPos[i], delayPos[i] - new Vector2(0, 220 * delayCurve.Evaluate(f)), t);
			}


			yield return 0;
		}

		// Snapped explicitly because the last openingCurve value need not be exactly 1.
		r.anchoredPosition = endPos;

		if (UiController.Instance != null)
		{
			UiController.Instance.OnPanelOpened();
		}
	}

	//CHIUDE IL MENU DELLE OPZIONI
	public void ClosePauseMenu()
	{
		gameObject.SetActive(true);
		StartCoroutine(_ClosePauseMenu());
	}

	IEnumerator _ClosePauseMenu()
	{
		foreach (Button b in toReenable)
		{
			b.enabled = true;
		}


		Vector2 startPos = r.anchoredPosition;
		Vector2 endPos = closedPos;

		Color startColor = new Color(0, 0, 0, 220f / 255f);
		Color endColor = new Color(0, 0, 0, 0);

		// The overlay fades only if this popup turned it on; otherwise it stays as it was.
		if (!overlayWasAlreadyOn)
			bgImage.color = startColor;


		//Salvo le posizioni dei figli prima della chiusura
		Vector2[] delayPos = new Vector2[delayedAnimations.Length];
		for (int i = 0; i < delayedAnimations.Length; i++)
		{
			delayPos[i] = delayedAnimations[i].anchoredPosition;
		}

		float t = 0;
		while (t < 1)
		{
			t += Time.deltaTime / animationDuration;

			if (!overlayWasAlreadyOn)
				bgImage.color = Color.Lerp(startColor, endColor, t);

			r.anchoredPosition = Vector2.Lerp(startPos, endPos, openingCurve.Evaluate(t));

			//Eseguo la chiusura con un delay sui figli
			for (int i = 0; i < delayPos.Length; i++)
			{
				float f = t + (delayPos.Length - i) / ((float)delayPos.Length * 2);

				// Mirrors the opening stagger, moving children up instead of down.
				delayedAnimations[i].anchoredPosition = Vector2.Lerp(delayPos[i], delayPos[i] + new Vector2(0, 220 * delayCurve.Evaluate(f)), t);
			}

			yield return 0;
		}

		r.anchoredPosition = endPos;

		if (!overlayWasAlreadyOn)
		{
			UiController.Instance.PopUpBackground.SetActive(false);
		}

		// Hidden and reported closed only after the slide finishes.
		gameObject.SetActive(false);

		if (UiController.Instance != null)
		{
			UiController.Instance.OnPopupClosed();
		}

	}
}
