/*
 * Swings a hammer by rotating a pivot along a curve and fades its sprite with the alpha curve. The
 * timer resets whenever timer times speed reaches 1, and the Onhit event fires once per swing.
 */
using UnityEngine;

public class Powerup_hammer_fx : MonoBehaviour {

	public delegate void OnHit_();
	public event OnHit_ Onhit;


	public float speed = 0.1f;
	public AnimationCurve rotation;
	public AnimationCurve alpha;
	public Transform pivotToRotate;
	public SpriteRenderer sprite;

	public bool destroyWhenFinished = true;

	float timer = 0;
	
	bool hit = false;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;

		float r = rotation.Evaluate(timer * speed);
		float a = alpha.Evaluate(timer);
		
		pivotToRotate.localRotation = Quaternion.AngleAxis(r * 360, Vector3.forward);

		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, a);

		// r is in turns, since it is multiplied by 360 above, so 0.19 is about 68 degrees. The hit
		// flag holds the event to one call until the cycle reset below.
		if(!hit && r >= 0.19f)
		{
			hit = true;
			if(Onhit != null) Onhit();
		}

		if(timer * speed >= 1)
		{ 
			timer = 0;
			hit = false;
		}

		if(a <= 0)
			if(destroyWhenFinished) 	
				Destroy(gameObject);
	}
}
