/*
 * Copies the source RectTransform's local scale onto this object once, at Start; later changes to
 * the source are not followed.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class CanvasScaleLink : MonoBehaviour 
{
	public RectTransform source;
	// Use this for initialization
	void Start () 
	{
		if (source != null)
		{
			RectTransform rT = GetComponent<RectTransform>();
			rT.localScale = source.localScale;
		}
	}
}
