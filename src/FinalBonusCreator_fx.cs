/*
 * Scales an effect up with the lerper's progress while speeding that lerper up each frame. Once
 * the lerper disables itself, it asks the referee for the final bonus tile at the slot coordinates
 * and destroys itself 0.2 seconds later.
 */
using UnityEngine;

public class FinalBonusCreator_fx : MonoBehaviour {




	public sc_Lerper lerper;

	float initialSpeed;
	float initialScale;
	
	const float SPEED_INCREMENT = 1.1f;

	float sp = 0;



	// Use this for initialization
	void Start () {
		initialSpeed = lerper.speed;
	
	}
	
	// Update is called once per frame
	public Vector2 slotTargetCoords;
	public sc_GameReferee gameReferee;

	const float DESTRUCT_TIME = 0.2f;
	float timer_destruct = 0;
	void Update () {
		// Extra speed grows as sp to the power 2.5, and sp rises by 4.2 per second, so after one
		// second the lerper runs about 36 above its initial speed.
		lerper.speed = initialSpeed + Mathf.Pow(sp, 2.5f);
		transform.localScale = Vector3.one * lerper.progress;

		sp += Time.deltaTime * 4.2f;


		if(!lerper.enabled)
		{
			if(slotTargetCoords.x != -1)
			{
				gameReferee.CreateFinalBonusTile((int)slotTargetCoords.x, (int)slotTargetCoords.y);
				// Setting x to -1 marks the tile as created, so the referee is called only once
				// while the destroy timer runs over later frames.
				slotTargetCoords.x = -1;
			}

			timer_destruct += Time.deltaTime;
			if(timer_destruct >= DESTRUCT_TIME)
			{
				Destroy(gameObject);
			}
		}

		
	}
}
