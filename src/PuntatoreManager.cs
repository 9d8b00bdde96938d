/*
 * Marker that moves to a destination along moveCurve and calls an optional callback on arrival.
 * When not moving it bobs around its rest point by Offset × bounceCurve, repeating every
 * BounceDuration seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PuntatoreManager : MonoBehaviour {

	public static PuntatoreManager Instance;
	public RectTransform m_transform;

	private Vector3 destination = Vector3.zero;
	private Vector3 start = Vector3.zero;
	private Vector3 difference = Vector3.zero;

	private bool started;
	private float duration;
	public AnimationCurve moveCurve;
	public AnimationCurve bounceCurve;
	private Action Callback;
	public Vector3 Offset = new Vector3(0, 20, 0);
	public float BounceDuration = 5;

	private float passed;

	public RawImage image;

	void Awake()
	{
		m_transform = GetComponent<RectTransform>();
		Instance = this;

		start = m_transform.localPosition;
	}

	public void StartAnimation( Vector3 destination, float duration = 0, Action Callback = null )
	{
		// A call made while a move is running is ignored, callback included.
		if (!started)
		{
			passed = 0;
			start = m_transform.localPosition;
			this.duration = duration;
			this.destination = destination;
			difference = destination - start;
			started = true;
			this.Callback = Callback;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (started)
		{
			passed += Time.deltaTime;

			// A duration of 0 skips straight to arrival on the next frame.
			if (passed < duration)
			{
				m_transform.localPosition = start + difference * moveCurve.Evaluate(passed / duration);
			}
			else
			{
				m_transform.localPosition = destination;
				started = false;
				passed = 0;
				// The destination becomes the new rest point for bobbing.
				start = m_transform.localPosition;

				if (Callback != null)
					Callback();

				Callback = null;
			}
		}
		else 
		{
			passed += Time.deltaTime;

			if (passed < BounceDuration)
			{
				m_transform.localPosition = start + Offset * bounceCurve.Evaluate(passed / BounceDuration);
			}
			else
			{
				passed = 0;
				m_transform.localPosition = start;
			}
		}

	}
}
