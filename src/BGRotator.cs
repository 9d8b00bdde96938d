/*
 * Turns its object clockwise about z by 0.05 degrees times speedMultiplier each frame, so the
 * speed depends on frame rate.
 */
using UnityEngine;

public class BGRotator : MonoBehaviour
{
	#region Private fields
	Transform t;
	#endregion

	#region Serialized fields

	public float speedMultiplier = 1f;

	#endregion

	#region Methods

	void Awake()
	{
		t = transform;
	}

	void Update ()
	{
		t.Rotate (0, 0, -0.05f * speedMultiplier);
	}

	#endregion
}
