/*
 * Swings this object's local z rotation back and forth between min and max degrees, shaped by an
 * animation curve over duration seconds per sweep. The swing only advances while the local scale
 * equals StartValue.
 */
using UnityEngine;

public class Routy : MonoBehaviour
{
	private Transform t;

	public AnimationCurve curve;

	public float min = -1f;

	public float max = 1f;

	public float duration = 0.5f;

	private Vector3 _min = Vector3.zero;

	private Vector3 _max = Vector3.zero;

	private float i;

	private float dir = 1f;

	public Vector3 StartValue = Vector3.one;

	private void Awake()
	{
		this.t = base.transform;
		// Only z is set, so the Lerp below rotates around the z axis alone.
		this._min.z = this.min;
		this._max.z = this.max;
	}

	private void Update()
	{
		if (this.t.localScale == this.StartValue)
		{
			this.t.localEulerAngles = Vector3.Lerp(this._min, this._max, this.curve.Evaluate(this.i));
			// i can step slightly past 0 or 1 before the direction flips on the next check.
			this.i += this.dir * Time.deltaTime / this.duration;
			if (this.i >= 1f)
			{
				this.dir = -1f;
			}
			else if (this.i <= 0f)
			{
				this.dir = 1f;
			}
		}
	}

	public void StopAnimation()
	{
		// The transform is fetched again so this works even if Awake has not run yet.
		this.t = base.transform;
		this.t.localEulerAngles = Vector3.zero;
		base.enabled = false;
	}

	public void StartAnimation()
	{
		base.enabled = true;
	}
}
