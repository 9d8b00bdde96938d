/*
 * Shatters a rock tile into four rigidbody pieces after startDelay seconds. On the first frame
 * past the delay it wakes the bodies and pushes each once along gravity rotated by ±45 degrees for
 * the top pieces and ±30 for the bottom. From then on it spins the pieces and fades their sprites
 * by the alpha curve, destroying the object once alpha reaches zero or below. Unlike the jelly
 * effect, the sprites keep their own colors.
 */
using UnityEngine;

public class Rock_destroy_fx : MonoBehaviour {

	public float startDelay;
	

	public float force = 1;
	
	public Rigidbody2D TL;
	public Rigidbody2D TR;
	public Rigidbody2D BL;
	public Rigidbody2D BR;
	public SpriteRenderer TL_Sprite;
	public SpriteRenderer TR_Sprite;
	public SpriteRenderer BL_Sprite;
	public SpriteRenderer BR_Sprite;
	public AnimationCurve alpha;
	
	float timer; 
	float startTimer;
	/// <summary>
	/// Ensures the wake-up and push happen once, on the first frame where startTimer reaches
	/// startDelay. With a startDelay of 0, that is the first Update.
	/// </summary>
	bool inited = false;


	// Use this for initialization
	void Start () {

	}

	const float ROTATION_SPEED = 4.0f;
	
	// Update is called once per frame
	void Update () {

		startTimer += Time.deltaTime;

		if(startTimer >= startDelay)
		{
			if(!inited)
			{

				TL.WakeUp();
				TR.WakeUp();
				BL.WakeUp();
				BR.WakeUp();

				Vector3 dir = Quaternion.AngleAxis(-45, Vector3.forward) * new Vector3(Physics2D.gravity.x, Physics2D.gravity.y);
				dir.Normalize();
				TL.AddForce(new Vector2(dir.x, dir.y) * force);
				
				
				dir = Quaternion.AngleAxis(45, Vector3.forward) * new Vector3(Physics2D.gravity.x, Physics2D.gravity.y);
				dir.Normalize();
				TR.AddForce(new Vector2(dir.x, dir.y) * force);
				
				dir = Quaternion.AngleAxis(-30, Vector3.forward) * new Vector3(Physics2D.gravity.x, Physics2D.gravity.y);
				dir.Normalize();
				BL.AddForce(new Vector2(dir.x, dir.y) * force);
				
				
				dir = Quaternion.AngleAxis(30, Vector3.forward) * new Vector3(Physics2D.gravity.x, Physics2D.gravity.y);
				dir.Normalize();
				BR.AddForce(new Vector2(dir.x, dir.y) * force);

				inited = true;
			}

			// Torque is a tenth of the base rate, so rock pieces spin slowly. The fade timer
			// starts counting only after the delay.
			TL.AddTorque(ROTATION_SPEED * 0.1f * Time.deltaTime * force);
			TR.AddTorque(-ROTATION_SPEED * 0.1f * Time.deltaTime * force);
			BL.AddTorque(ROTATION_SPEED * 0.1f * Time.deltaTime * force);
			BR.AddTorque(-ROTATION_SPEED * 0.1f * Time.deltaTime * force);
			
			timer += Time.deltaTime;
			float a = alpha.Evaluate(timer);
			
			TL_Sprite.color = new Color(TL_Sprite.color.r, TL_Sprite.color.g, TL_Sprite.color.b, a);
			TR_Sprite.color = new Color(TR_Sprite.color.r, TR_Sprite.color.g, TR_Sprite.color.b, a);
			BL_Sprite.color = new Color(BL_Sprite.color.r, BL_Sprite.color.g, BL_Sprite.color.b, a);
			BR_Sprite.color = new Color(BR_Sprite.color.r, BR_Sprite.color.g, BR_Sprite.color.b, a);

			if(a <= 0)
				Destroy(gameObject);
		}
	}
}
