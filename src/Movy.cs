/*
 * Moves a UI element back and forth between its anchored position plus and minus delta, easing in
 * and out over bounceDuration seconds per pass. step climbs to 1 and falls back to 0, and dir
 * flips at each end.
 */
using UnityEngine;

public class Movy : MonoBehaviour
{
	public Vector2 delta = new Vector2(0.1f, 0);

	public float bounceDuration = 1.5f;

	private float step = 0;

	private RectTransform r;

	private float dir = 1;

	private AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

	private Vector2 start = Vector2.zero;
	private Vector2 end = Vector2.zero;

	private void Awake()
	{
		r = GetComponent<RectTransform>();

		// Without a RectTransform the component destroys itself instead of moving anything.
		if( r == null )
		{
			Destroy( this );
			return;
		}

		start = r.anchoredPosition + delta;
		end = r.anchoredPosition - delta;
	}

	

	private void Update()
	{	
		step += (Time.deltaTime / bounceDuration) * dir;
		r.anchoredPosition = Vector2.Lerp( start, end, curve.Evaluate(step) );

		if( step >= 1 )
		{
			dir = -1;
		}else if( step <= 0 )
		{
			dir = 1;
		}
	}
}
