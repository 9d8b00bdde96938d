/*
 * Slides the footer sideways by one screen width to switch between its main buttons and a helper
 * panel showing the chosen power-up's icon. ShowPowerUp slides it left and ShowMain slides it back
 * right. Each runs a coroutine that waits up to animationDuration for a running slide, then lerps
 * the offsets along an ease-in-out curve while shifting delayedAnimations horizontally.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FooterLineUI : MonoBehaviour
{
	public AnimationCurve delayCurve;

	public BuyPopupUI buyPopupUI;

	private RectTransform r;

	private Image icon;

	private bool powerUpShown;

	private bool animating;

	private GameObject powerUpHelper;

	/// <summary>
	/// The home button followed by the three buy buttons found under Buy/0, Buy/1 and Buy/2.
	/// </summary>
	private Button[] buttons;

	public float animationDuration = 1f;

	private AnimationCurve openingCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	public RectTransform[] delayedAnimations = new RectTransform[0];

	private void Awake()
	{
		r = GetComponent<RectTransform>();
		Transform helperTransform = base.transform.Find("PowerUp Helper");
		powerUpHelper = helperTransform.gameObject;
		RectTransform helperRect = helperTransform.GetComponent<RectTransform>();
		// Moves the helper one screen width to the right, off screen until the footer slides left.
		helperRect.offsetMin = new Vector2(ScreenHelper.ScreenWidth, helperRect.offsetMin.y);
		helperRect.offsetMax = new Vector2(ScreenHelper.ScreenWidth, helperRect.offsetMax.y);
		icon = helperTransform.Find("Icon Container").GetChild(0).GetChild(0)
			.GetComponent<Image>();
		buttons = new Button[4];
		buttons[0] = base.transform.Find("Home").GetChild(0).GetComponent<Button>();
		Transform buyTransform = base.transform.Find("Buy");
		buttons[1] = buyTransform.Find("0").GetChild(0).GetComponent<Button>();
		buttons[2] = buyTransform.Find("1").GetChild(0).GetComponent<Button>();
		buttons[3] = buyTransform.Find("2").GetChild(0).GetComponent<Button>();
		powerUpHelper.SetActive(value: false);
	}

	/// <summary>
	/// Does nothing before Awake has filled buttons, and skips any missing entry.
	/// </summary>
	public void SetEnabledButtons(bool enable)
	{
		if (buttons != null)
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				if (buttons[i] != null)
				{
					buttons[i].enabled = enable;
				}
			}
		}
	}

	/// <summary>
	/// StartCoroutine cannot run on an inactive object, so the request is dropped while the footer
	/// is inactive.
	/// </summary>
	public void ShowPowerUp(int powerup)
	{
		if (base.gameObject.activeSelf)
		{
			StartCoroutine(_ShowPowerUp(powerup));
		}
	}

	private IEnumerator _ShowPowerUp(int powerup)
	{
		float waitStart = Time.timeSinceLevelLoad;
		// Waits for a running slide, but for at most animationDuration seconds, then goes ahead
		// anyway.
		while (animating && Time.timeSinceLevelLoad - waitStart < animationDuration)
		{
			yield return 0;
		}
		animating = true;
		powerUpHelper.SetActive(value: true);
		icon.sprite = buyPopupUI.PowerUpIcon(powerup);
		icon.SetNativeSize();
		Vector2 startMin = r.offsetMin;
		Vector2 startMax = r.offsetMax;
		// Targets are relative to the current offsets, so each call moves the footer a further
		// screen width.
		Vector2 endMin = startMin - new Vector2(ScreenHelper.ScreenWidth, 0f);
		Vector2 endMax = startMax - new Vector2(ScreenHelper.ScreenWidth, 0f);
		Vector2[] delayPos = new Vector2[delayedAnimations.Length];
		for (int j = 0; j < delayedAnimations.Length; j++)
		{
			delayPos[j] = delayedAnimations[j].anchoredPosition;
		}
		float i = 0f;
		while (i < 1f)
		{
			i += Time.deltaTime / animationDuration;
			r.offsetMax = Vector2.Lerp(startMax, endMax, openingCurve.Evaluate(i));
			r.offsetMin = Vector2.Lerp(startMin, endMin, openingCurve.Evaluate(i));
			for (int j = 0; j < delayPos.Length; j++)
			{
				// Shifts each element right by up to 250 times delayCurve, staggered as in the
				// popup. These positions are not snapped at the end and keep their last lerped
				// value.
				float time = i + (float)(delayPos.Length - j) / ((float)delayPos.Length * 2f);
				delayedAnimations[j].anchoredPosition = Vector2.Lerp(delayPos[j], delayPos[j] + new Vector2(250f * delayCurve.Evaluate(time), 0f), i);
			}
			yield return 0;
		}
		r.offsetMax = endMax;
		r.offsetMin = endMin;
		animating = false;
		powerUpShown = true;
	}

	public void ShowMain()
	{
		if (base.gameObject.activeSelf)
		{
			StartCoroutine(_ShowMain());
		}
	}

	private IEnumerator _ShowMain()
	{
		float waitStart = Time.timeSinceLevelLoad;
		while (animating && Time.timeSinceLevelLoad - waitStart < animationDuration)
		{
			yield return 0;
		}
		animating = true;
		Vector2 startMin = r.offsetMin;
		Vector2 startMax = r.offsetMax;
		Vector2 endMin = startMin + new Vector2(ScreenHelper.ScreenWidth, 0f);
		Vector2 endMax = startMax + new Vector2(ScreenHelper.ScreenWidth, 0f);
		Vector2[] delayPos = new Vector2[delayedAnimations.Length];
		for (int j = 0; j < delayedAnimations.Length; j++)
		{
			delayPos[j] = delayedAnimations[j].anchoredPosition;
		}
		float i = 0f;
		while (i < 1f)
		{
			i += Time.deltaTime / animationDuration;
			r.offsetMax = Vector2.Lerp(startMax, endMax, openingCurve.Evaluate(i));
			r.offsetMin = Vector2.Lerp(startMin, endMin, openingCurve.Evaluate(i));
			for (int j = 0; j < delayPos.Length; j++)
			{
				float time = i + (float)(delayPos.Length - j) / ((float)delayPos.Length * 2f);
				// Moves the elements left, the reverse of the power-up slide.
				delayedAnimations[j].anchoredPosition = Vector2.Lerp(delayPos[j], delayPos[j] - new Vector2(250f * delayCurve.Evaluate(time), 0f), i);
			}
			yield return 0;
		}
		// The helper is hidden only after the slide ends, so it stays visible while it slides out.
		powerUpHelper.SetActive(value: false);
		r.offsetMax = endMax;
		r.offsetMin = endMin;
		animating = false;
		powerUpShown = false;
	}
}
