/*
 * Animates a uniform scale from initialScale to finalScale with a bounce at the end, re-reading
 * its public fields into a BouncyFloat on every frame.
 */
using UnityEngine;
using GigaTools.DataTypes;

public class BouncyScale : MonoBehaviour {

	public enum Loop {
		Loop = 0,
		OneShot,
		OneShotAndDestroy,
	}
	/// <summary>
	/// Loop restarts on landing, OneShot stops, OneShotAndDestroy removes this component after
	/// landing.
	/// </summary>
	public Loop loop = Loop.OneShot;
	public float initialScale = 0f;
	public float finalScale = 1f;
	public float bounceSize = 0.2f;
	public float reboundDecay = 0.3f;
	public float speed = 10f;
	public bool rebound = false;
	//the axes that follow the animation (0 keeps the axis as it is)
	public Vector3 scaleFactor = Vector3.one;
	public bool going;
	BouncyFloat bouncyFloat = new BouncyFloat(0, 1, 10, 0.2f, 0.2f, 22, 22, false);

	/// <summary>
	/// Enabling the component replays the animation.
	/// </summary>
	void OnEnable () {
		Go();
	}

	//the fields are read on every frame, so they may be set after Go
	public void Go () {
		bouncyFloat.Reset();
		bouncyFloat.Go();
		going = true;
	}

	void Update () {
		if (!going)
			return;
		bouncyFloat.Speed = speed;
		bouncyFloat.InitialBounceSize = bouncyFloat.FinalBounceSize = bounceSize;
		// The bounce runs 2.2 times as fast as the travel: with speed 10, the travel takes 0.1 s
		// and each bounce swing lasts 1/22 s.
		bouncyFloat.InitialBounceSpeed = bouncyFloat.FinalBounceSpeed = speed * 2.2f;
		bouncyFloat.ReboundDecay = reboundDecay;
		bouncyFloat.rebound = rebound;
		bouncyFloat.Update(Time.deltaTime);
		// LerpUnclamped lets the overshoot pass finalScale: with a bounce of 0.2, going from 0 to
		// 1 peaks at 1.2.
		float s = Mathf.LerpUnclamped(initialScale, finalScale, bouncyFloat.Value);
		Vector3 l = transform.localScale;
		// Each axis moves toward s by its scaleFactor every frame: 1 follows exactly, 0.5 closes
		// half the gap.
		transform.localScale = new Vector3(Mathf.Lerp(l.x, s, scaleFactor.x), Mathf.Lerp(l.y, s, scaleFactor.y), Mathf.Lerp(l.z, s, scaleFactor.z));
		if (bouncyFloat.currentStatus != BouncyFloat.Status.Right)
			return;
		going = false;
		if (loop == Loop.Loop)
			Go();
		else if (loop == Loop.OneShotAndDestroy)
			Destroy(this);
	}
}
