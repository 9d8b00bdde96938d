/*
 * Restarts a bounce animation when enabled and multiplies the scale by its initial scale.
 */
using UnityEngine;

public class sc_BouncyScaleOnEnable : MonoBehaviour {

	public BouncyScale bouncyScaleScript;

	// Use this for initialization
	void OnEnable () {

		bouncyScaleScript.Go ();
		transform.localScale = transform.localScale * bouncyScaleScript.initialScale;
	}
}
