/*
 * Turns the transform by rotationAmount_degrees with a bounce at the end, driven by a BouncyFloat
 * from 0 to 1.
 */
using UnityEngine;
using GigaTools.DataTypes;

public class BouncyRotation : MonoBehaviour {

	public Vector3 rotationAmount_degrees = new Vector3(0, 0, 90);
	public bool inverseDirection = false;
	//the rest rotation: taken on enable, and the end of each turn
	public Vector3 originalRotation;
	/// <summary>
	/// Moves 0 to 1 in a quarter second (speed 4), then overshoots by 15% of the turn, which is
	/// 13.5 degrees for a 90-degree turn.
	/// </summary>
	BouncyFloat bouncyFloat = new BouncyFloat(0, 1, 4, 0.15f, 0.15f, 8, 8, false);
	Vector3 startRotation;

	/// <summary>
	/// Enabling the component snaps the transform to originalRotation.
	/// </summary>
	void OnEnable () {
		transform.localEulerAngles = originalRotation;
	}

	/// <summary>
	/// The target is measured from the current angles, so repeated calls add turn after turn.
	/// </summary>
	public void Go () {
		startRotation = transform.localEulerAngles;
		originalRotation = startRotation + rotationAmount_degrees * (inverseDirection ? -1 : 1);
		bouncyFloat.Reset();
		bouncyFloat.Go();
	}

	void Update () {
		// Only the forward run is animated; once it lands on Right the component disables itself.
		if (bouncyFloat.currentStatus != BouncyFloat.Status.GoingRight)
			return;
		bouncyFloat.Update(Time.deltaTime);
		transform.localEulerAngles = Vector3.LerpUnclamped(startRotation, originalRotation, bouncyFloat.Value);
		if (bouncyFloat.currentStatus == BouncyFloat.Status.Right)
			enabled = false;
	}
}
