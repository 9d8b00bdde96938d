/*
 * Show and Hide both restart from their start scale, even in mid-zoom, and activate the object so
 * Update runs. Update scales linearly over duration seconds, with passed at -1 meaning idle, and
 * deactivates the object when a hide finishes.
 */
using UnityEngine;

//a popup that grows from nothing when shown and shrinks away when hidden
public class ZoomEntrance : MonoBehaviour
{
	public float duration = 0.3f;
	float from, to, passed = -1f;

	public void Show()
	{
		Zoom(0f, 1f);
	}

	public void Hide()
	{
		Zoom(1f, 0f);
	}

	void Zoom(float from, float to)
	{
		this.from = from;
		this.to = to;
		passed = 0f;
		transform.localScale = Vector3.one * from;
		gameObject.SetActive(true);
	}

	void Update()
	{
		if (passed < 0f)
			return;
		passed += Time.deltaTime;
		float t = Mathf.Clamp01(passed / duration);
		transform.localScale = Vector3.one * Mathf.Lerp(from, to, t);
		if (t < 1f)
			return;
		passed = -1f;
		if (to == 0f)
			gameObject.SetActive(false);
	}
}
