/*
 * Scrolls a vertical content transform by dragging with the mouse or a touch, then lets it coast
 * after release. While a drag is under way it disables the EventSystem object so buttons under the
 * finger don't fire, and it sets the static IsDragging flag for other code to read. Every frame,
 * Clamp keeps the content between a bottom limit and a top limit. Awake derives those limits from
 * two reference transforms, and SetLastLevel can later move the top limit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Scroller : MonoBehaviour
{
	public Transform content;

	public static bool IsDragging = false;

	private bool inerting;

	private float inertingDirection;

	private float inertingValue;

	private Vector2 lastPos = Vector2.zero;

	private Vector2 startPos = Vector2.zero;

	public float threshold = 0.01f;

	public float decelerationRate = 0.1f;

	private float firstY;

	private float lastY;

	private float adjustY;

	public Transform ReferenceTransformBottom;

	public Transform ReferenceTransformTop;

	public GameObject EventSystem;

	private void Awake()
	{
		if (this.content == null)
		{
			return;
		}
		// This is the offset between the content's local y and its pivot-adjusted edge. For
		// example, a reference height of 1280 and a pivot y of 0 give 640, and a pivot y of 0.5
		// gives 320.
		this.adjustY = this.transform.root.GetComponent<CanvasScaler>().referenceResolution.y / 2f * (1f - this.content.GetComponent<RectTransform>().pivot.y);
		this.firstY = this.ReferenceTransformBottom.localPosition.y;
		// The top limit puts the top reference at the top of the 1280-unit virtual screen,
		// allowing for that object's own height.
		this.lastY = this.ReferenceTransformTop.localPosition.y - ScreenHelper.ScreenHeight + this.ReferenceTransformTop.GetComponent<RectTransform>().sizeDelta.y;
	}

	private void Update()
	{
		// All input is ignored while a pop-up is open, and coasting stops too, because this early
		// return also skips the inertia step.
		if (this.content == null || UiController.Instance == null || UiController.Instance.IsPopUpOpen())
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			this.inerting = false;
			this.lastPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			this.startPos = this.lastPos;
		}
		else if (Input.GetMouseButton(0))
		{
			Vector2 pointerPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Movement is measured in world units, so threshold is in world units as well.
			float deltaY = pointerPos.y - this.lastPos.y;
			this.lastPos = pointerPos;
			if (Mathf.Abs(deltaY) > this.threshold)
			{
				this.EventSystem.SetActive(false);
				Scroller.IsDragging = true;
				// Only the direction of the last drag step above the threshold is kept; the
				// coasting speed is worked out on release.
				this.inertingDirection = ((deltaY <= 0f) ? -1f : 1f);
				this.content.Translate(new Vector3(0f, deltaY, 0f));
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			this.EventSystem.SetActive(true);
			Scroller.IsDragging = false;
			if (this.decelerationRate > 0f)
			{
				Vector2 endPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// The coasting speed grows with the total drag distance and is capped at 1. For
				// example, a drag of 5 units with a rate of 0.1 gives 5 × 0.01 = 0.05 units per
				// frame.
				this.inertingValue = Mathf.Clamp01(Mathf.Abs(this.startPos.y - endPos.y) * this.decelerationRate * this.decelerationRate);
				this.inerting = true;
			}
		}
		if (this.inerting && this.decelerationRate > 0f)
		{
			this.content.Translate(new Vector3(0f, this.inertingValue * this.inertingDirection, 0f));
			// The speed shrinks geometrically each frame, by a factor of 1.1 when the rate is 0.1.
			this.inertingValue /= 1f + this.decelerationRate;
			// Coasting stops once the speed rounds to 0.00, that is, when it falls below about
			// 0.005.
			if (Math.Round((double)this.inertingValue, 2) <= 0.0)
			{
				this.inerting = false;
			}
		}
		this.Clamp();
	}

	private void Clamp()
	{
		if (this.content == null)
		{
			return;
		}
		// Hitting either limit snaps the content onto that limit and cancels any coasting.
		float edgeY = this.content.localPosition.y + this.adjustY;
		if (edgeY > this.firstY)
		{
			this.content.localPosition = new Vector3(0f, this.firstY - this.adjustY, 0f);
			this.inerting = false;
		}
		else if (edgeY < -this.lastY)
		{
			this.content.localPosition = new Vector3(0f, -this.lastY - this.adjustY, 0f);
			this.inerting = false;
		}
	}

	public void SetLastLevel(Transform LevelTransform)
	{
		this.lastY = LevelTransform.localPosition.y - ScreenHelper.ScreenHeight + LevelTransform.GetComponent<RectTransform>().sizeDelta.y;
	}
}
