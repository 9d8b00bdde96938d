/*
 * Grows a UI element from startScale to finalScale over Duration seconds along moveCurve, again
 * and again. The first run waits 60 frames and each later run waits 300. Each run begins by
 * setting the scale to startScale, so the element jumps back down before it grows again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Scale : MonoBehaviour
{
    private RectTransform m_transform;

    private bool started;
	private float duration;

	public AnimationCurve moveCurve;

	private Action callback;

	public Vector3 finalScale = new Vector3(0.9f, 0.9f, 0.9f);

	public Vector3 startScale = new Vector3(0.5f, 0.5f, 0.5f);
	public float Duration = 2f;

	private Vector3 destination = Vector3.zero;
	private Vector3 start = Vector3.zero;
	private Vector3 difference = Vector3.zero;
	private float passed;

	private int wait = 60;

	void Start()
	{
        m_transform = this.GetComponent<RectTransform>();
		StartAnimation( finalScale, startScale,  Duration, null);
	}

	public void StartAnimation(Vector3 destination, Vector3 start, float duration = 0, Action callback = null)
	{
		this.start = start;
		this.duration = duration;
		this.destination = destination;
		difference = destination - start;
		this.callback = callback;

		started = true;
	}

	void Update()
	{
		if(started)
		{
			while( wait-- > 0 ) return;

			// passed is 0 only on the first growing frame, which is when the scale is reset to
			// start.
			if( passed == 0 )
			{
				m_transform.localScale = start;
			}

			passed += Time.deltaTime;
			if(passed < duration)
			{
				m_transform.localScale = start + difference * moveCurve.Evaluate(passed/duration);
			}
			else
			{
				m_transform.localScale = destination;
				started = false;
				passed = 0;
				wait = 300;
				// The callback is saved before StartAnimation replaces it with null, so the
				// finished run's callback still fires after the next run is queued.
				Action done = callback;
				StartAnimation( finalScale, startScale,  Duration, null);
				if( done != null ) done();
			}
		}
	}
}
