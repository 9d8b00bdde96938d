/*
 * Moves its object from where it was when Go was called toward a target transform plus offset,
 * after an optional delay. It then disables itself and fires a one-shot callback. The target is
 * re-read every frame, so the object follows a target that moves.
 */
using UnityEngine;

public class sc_Lerper : MonoBehaviour
{

	public enum ProgressMode
	{
		ConstantTime,
		ConstantSpeed
	}

	public ProgressMode progressMode;
	public float progress {get{return this.progress_;}}
	private Vector3 targetPos;
	public Transform targetPosition;
	public Vector3 offset;
	private Vector3 startingPos;
	private float delayCounter;
	public float speed;
	private float progress_;
	private int originalSortOrder;
	public int finalSortOrder;

	// Use this for initialization
	void Start ()
	{
		startingPos = this.transform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Movement runs only while the delay is exactly zero; the countdown clamps to zero so it
		// reaches this branch.
		if (delayCounter == 0) {
			targetPos = targetPosition.position + offset;
			switch(progressMode){
			case ProgressMode.ConstantTime:
				// With ConstantTime, speed 2 finishes in 0.5 s; ConstantSpeed divides by the
				// start-to-target distance, making speed units per second.
				progress_+=Time.deltaTime*speed;
				break;
			case ProgressMode.ConstantSpeed:
				progress_+=Time.deltaTime*speed/((targetPos-startingPos).magnitude);
				break;
			}
			this.transform.position = Vector3.Lerp (startingPos, targetPos, progress_);
			if (progress_ >= 1.0f) {
				this.transform.position = targetPos;
				this.enabled = false;
				// Cleared after firing, so each assigned callback runs once.
				if(OnFinished!=null){
					OnFinished(this.gameObject.GetComponent<sc_Tile>());
					OnFinished=null;
				}
			}
		} else {
			delayCounter -= Time.deltaTime;
			if (delayCounter <= 0) {
				delayCounter = 0f;
			}
		}
	}

	public delegate void OnFinishedAction(sc_Tile tile);
	public OnFinishedAction OnFinished;

	public void Go (Transform targetPos, Vector3 offset, float delay, float speed)
	{
		this.startingPos = this.transform.position;
		this.enabled = true;
		this.targetPosition = targetPos;
		this.offset = offset;
		this.targetPos.z = startingPos.z;
		this.delayCounter = delay;
		this.speed = speed;
		this.progress_ = 0;
	}
}
