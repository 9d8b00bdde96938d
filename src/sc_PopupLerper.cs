/*
 * Awake takes the current anchored position as the rest point, and Show and Hide slide between it
 * and a point 1000 units to the chosen side. Update eases out with 1-(1-t)², so at t = 0.5 three
 * quarters of the way is covered; passed at -1 means idle. Hide leaves the object active.
 */
using UnityEngine;

//slides a popup in from a side of the screen to where it rests, and out to a side
public class sc_PopupLerper : MonoBehaviour
{
	public enum EnteringSide { Left, Right }
	static readonly Vector2[] OUTSIDE = { new Vector2(-1000f, 0f), new Vector2(1000f, 0f) };

	public float enteringDuration = 0.4f;
	public float exitingDuration = 0.3f;
	RectTransform rect;
	Vector2 restPosition, from, to;
	float duration, passed = -1f;

	void Awake()
	{
		rect = GetComponent<RectTransform>();
		restPosition = rect.anchoredPosition;
	}

	public void Show(EnteringSide side)
	{
		Slide(restPosition + OUTSIDE[(int)side], restPosition, enteringDuration);
	}

	public void Hide(EnteringSide side)
	{
		Slide(restPosition, restPosition + OUTSIDE[(int)side], exitingDuration);
	}

	void Slide(Vector2 from, Vector2 to, float duration)
	{
		this.from = from;
		this.to = to;
		this.duration = duration;
		passed = 0f;
		rect.anchoredPosition = from;
	}

	void Update()
	{
		if (passed < 0f)
			return;
		passed += Time.deltaTime;
		float t = Mathf.Clamp01(passed / duration);
		//eases out
		rect.anchoredPosition = Vector2.Lerp(from, to, 1f - (1f - t) * (1f - t));
		if (t >= 1f)
			passed = -1f;
	}
}
