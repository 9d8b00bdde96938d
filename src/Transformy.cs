/*
 * Loops up to five independent UI animations on this object: scale, rotation, anchored position,
 * Image color and a sprite flipbook. Each enabled channel keeps its own normalized time, advances
 * it by deltaTime over its duration, and wraps it back to 0 once it reaches 1. That time is mapped
 * through curves to a value between a min and a max. The color and sprite channels run only when
 * an Image is on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Transform), typeof(RectTransform))]
public class Transformy : MonoBehaviour 
{
	private Transform t;
	private RectTransform rt;
	
	public bool scale;
	public bool move;
	public bool rotate;
	public bool color;
	
	public Vector3 scaleMin;
	public Vector3 scaleMax;
	public float scaleDuration;
	public bool scaleSepCurves;
	public AnimationCurve scaleCurveX;
	public AnimationCurve scaleCurveY;
	public AnimationCurve scaleCurveZ;
	
	public Vector3 rotationMin;
	public Vector3 rotationMax;
	public float rotationDuration;
	public bool rotationSepCurves;
	public AnimationCurve rotationCurveX;
	public AnimationCurve rotationCurveY;
	public AnimationCurve rotationCurveZ;

	public Vector3 moveMin;
	public Vector3 moveMax;
	public float moveDuration;
	public bool moveSepCurves;
	public AnimationCurve moveCurveX;
	public AnimationCurve moveCurveY;
	public AnimationCurve moveCurveZ;	

	public Color colorStart;
	public Color colorEnd;
	public float colorDuration;
	public AnimationCurve colorCurve;
	private Image image;

	public bool spritesCycle;
	public Sprite[] sprites;
	public float frameDuration;

	public AnimationCurve spritesCurve;
	public float spCurveDuration;

	public bool globalDuration;

	// Use this for initialization
	void Awake () 
	{
		t = transform;
		rt = GetComponent<RectTransform>();
		image = GetComponent<Image>();
	}
	private float rI = 0;
	private float sI = 0;
	private float mI = 0;
	private float aI = 0;
	
	private int spI;
	private float spCurveI;
	private float spTime;
	// Update is called once per frame
	void Update () 
	{
		var delta = Time.deltaTime;
		if (scale)
		{
			// Each axis uses its own curve, with value = min + (max - min) * curve(t). Example:
			// scaleMin 1, scaleMax 1.2 and a curve value of 0.5 give 1.1.
			sI += delta/scaleDuration;
				
			var x = scaleMin.x + (scaleMax.x - scaleMin.x) * scaleCurveX.Evaluate (sI);
			var y = scaleMin.y + (scaleMax.y - scaleMin.y) * scaleCurveY.Evaluate (sI);
			var z = scaleMin.z + (scaleMax.z - scaleMin.z) * scaleCurveZ.Evaluate (sI);
			
			t.localScale = new Vector3 (x, y, z);

			if (sI >= 1)
				sI = 0;
		}
		if (rotate)
		{
			rI += delta/rotationDuration;
				
			var x = rotationMin.x + (rotationMax.x - rotationMin.x) * rotationCurveX.Evaluate (rI);
			var y = rotationMin.y + (rotationMax.y - rotationMin.y) * rotationCurveY.Evaluate (rI);
			var z = rotationMin.z + (rotationMax.z - rotationMin.z) * rotationCurveZ.Evaluate (rI);
			
			// Euler angles are set absolutely every frame, replacing any other rotation.
			t.localEulerAngles = new Vector3 (x, y, z);

			if (rI >= 1)
				rI = 0;
		}
		if (move)
		{
			mI += delta/moveDuration;
				
			var x = moveMin.x + (moveMax.x - moveMin.x) * moveCurveX.Evaluate (mI);
			var y = moveMin.y + (moveMax.y - moveMin.y) * moveCurveY.Evaluate (mI);
			var z = moveMin.z + (moveMax.z - moveMin.z) * moveCurveZ.Evaluate (mI);
			
			// Moves through anchoredPosition3D, so positions are relative to the anchors.
			rt.anchoredPosition3D = new Vector3 (x, y, z);
			
			if (mI >= 1)
				mI = 0;
		}
		if (color && image != null)
		{
			aI += delta/colorDuration;
			
			image.color = Color.Lerp(colorStart, colorEnd, colorCurve.Evaluate(aI));
			
			if (aI >= 1)
				aI = 0;
		}
		if (spritesCycle && sprites != null && sprites.Length > 0 && image != null)
		{
			spCurveI += delta/spCurveDuration;
			var cursorVal = spritesCurve.Evaluate (spCurveI);
			// A curve value that rounds to 0, meaning below 0.05, holds the flipbook on the first
			// sprite.
			if (System.Math.Round(cursorVal, 1) > 0)
			{
				spTime += delta;
				// The frame interval is frameDuration scaled by the curve, so higher curve values
				// slow playback. Example: frameDuration 0.2 and a curve value of 0.5 advance a
				// frame every 0.1 s.
				if (spTime > frameDuration * cursorVal)
				{
					spTime = 0;
					// After the last sprite, playback wraps to the first.
					spI = spI < sprites.Length - 1 ? spI + 1 : 0;
					image.sprite = sprites[spI];
				}
			}
			else
			{
				spTime = 0;
				spI = 0;
				if (image.sprite != sprites[spI])
					image.sprite = sprites[spI];
			}
			if (spCurveI >= 1)
				spCurveI = 0;
		}
	}
}
