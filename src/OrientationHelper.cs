/*
 * Empty Unity component with only a parameterless constructor and no behaviour.
 */
using UnityEngine;

public class OrientationHelper : MonoBehaviour {
	public OrientationHelper()
	{
	}
}
