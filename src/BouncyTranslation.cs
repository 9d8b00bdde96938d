/*
 * Moves the object away from a stored base position along each axis by up to translationAmount,
 * driving each axis with its own BouncyFloat whose Value scales that axis's offset. Initialize
 * runs once, on OnEnable or Start, to capture the base position and build the three BouncyFloats.
 * FixedUpdate then copies the current inspector settings into them, advances them, writes the new
 * position and checks whether each axis has finished. A finished axis can be restarted, destroy
 * the component or be left alone. Go restarts the axes, and in Incremental mode it first moves the
 * base to the current position.
 */
using UnityEngine;
using GigaTools.DataTypes;

public class BouncyTranslation : MonoBehaviour {
	
	public enum SpeedMode {
		UnitsPerSecond_Independent = 0,
		UnitsPerSecond_Synced,
		PercentPerSecond,
	}
	public SpeedMode speedMode = SpeedMode.UnitsPerSecond_Synced;
	public enum Loop {
		Loop = 0,
		OneShot,
		OneShotAndDestroy,
	}
	public Loop loop = Loop.OneShot;
	public enum Direction {
		Unidirectional = 0,
		Bidirectional,
		Incremental,
	}
	public Direction direction;
	public Vector3 translationAmount = new Vector3(0,0,0);
	/// <summary>
	/// One BouncyFloat per axis, indexed 0 = x, 1 = y, 2 = z, matching the switch cases below.
	/// </summary>
	BouncyFloat[] bouncyFloat = new BouncyFloat[3];	
	Vector3 originalPosition;
	/// <summary>
	/// In both UnitsPerSecond modes this is divided by the absolute translation amount to get the
	/// BouncyFloat rate. In PercentPerSecond it is used as the rate directly.
	/// </summary>
	public Vector3 speed = new Vector3(10, 10, 10);
	public float bounceSize = 0.2f;
	public float reboundDecay;
	public bool autoStart = true;
	bool initialized = false;
	public bool rebound = false;
	
	/// <summary>
	/// OnEnable normally runs before Start, so the initialized flag makes the first of the two do
	/// the work. A later re-enable does not recapture the base position.
	/// </summary>
	void Initialize () {
		originalPosition = transform.position;
		
		if (speedMode == SpeedMode.UnitsPerSecond_Independent || speedMode == SpeedMode.UnitsPerSecond_Synced) {
			// For example, speed.x = 10 with translationAmount.x = -5 gives a rate of 10 / 5 = 2.
			// The sign of the amount is applied only when the position is built.
			bouncyFloat[0] = new BouncyFloat(0, 1, speed.x / Mathf.Abs(translationAmount.x), bounceSize, bounceSize, speed.x / Mathf.Abs(translationAmount.x), speed.x / Mathf.Abs(translationAmount.x), rebound);
			bouncyFloat[1] = new BouncyFloat(0, 1, speed.y / Mathf.Abs(translationAmount.y), bounceSize, bounceSize, speed.y / Mathf.Abs(translationAmount.y), speed.y / Mathf.Abs(translationAmount.y), rebound);
			bouncyFloat[2] = new BouncyFloat(0, 1, speed.z / Mathf.Abs(translationAmount.z), bounceSize, bounceSize, speed.z / Mathf.Abs(translationAmount.z), speed.z / Mathf.Abs(translationAmount.z), rebound);
		} else {
			bouncyFloat[0] = new BouncyFloat(0, 1, speed.x, bounceSize, bounceSize, speed.x / translationAmount.x, speed.x, rebound);
			bouncyFloat[1] = new BouncyFloat(0, 1, speed.y, bounceSize, bounceSize, speed.y / translationAmount.y, speed.y, rebound);
			bouncyFloat[2] = new BouncyFloat(0, 1, speed.z, bounceSize, bounceSize, speed.z / translationAmount.z, speed.z, rebound);
		}
		if(autoStart) {
			Go();
		}
		initialized = true;
	}
	
	void OnEnable()
	{
		if (initialized == false) {
			Initialize();
		}
	}
	
	// Use this for initialization
	void Start () {
		if (initialized == false) {
			Initialize ();
		}
	}
	
	void FixedUpdate () {	
		
		// Settings are pushed in on every physics step, so changes made at runtime take effect
		// without re-initializing. Bounce speeds are always 2.2 times the axis rate.
		for (int i = 0; i < bouncyFloat.Length; ++i) {
			bouncyFloat[i].ReboundDecay = reboundDecay;
			bouncyFloat[i].FinalBounceSize = bounceSize;
			bouncyFloat[i].InitialBounceSize = bounceSize;
			if (speedMode == SpeedMode.UnitsPerSecond_Independent || speedMode == SpeedMode.UnitsPerSecond_Synced) {
				switch (i){
				// A zero amount gets a rate of 0 instead of a division by zero.
				case 0: if (translationAmount.x != 0) {  bouncyFloat[i].Speed = speed.x / Mathf.Abs(translationAmount.x); bouncyFloat[i].FinalBounceSpeed = (speed.x / Mathf.Abs(translationAmount.x)) * 2.2f; bouncyFloat[i].InitialBounceSpeed = (speed.x / Mathf.Abs(translationAmount.x)) * 2.2f; } else { bouncyFloat[i].Speed = 0; bouncyFloat[i].FinalBounceSpeed = 0; bouncyFloat[i].InitialBounceSpeed = 0; } break;
				case 1: if (translationAmount.y != 0) {  bouncyFloat[i].Speed = speed.y / Mathf.Abs(translationAmount.y); bouncyFloat[i].FinalBounceSpeed = (speed.y / Mathf.Abs(translationAmount.y)) * 2.2f; bouncyFloat[i].InitialBounceSpeed = (speed.y / Mathf.Abs(translationAmount.y)) * 2.2f; } else { bouncyFloat[i].Speed = 0; bouncyFloat[i].FinalBounceSpeed = 0; bouncyFloat[i].InitialBounceSpeed = 0; } break;
				case 2: if (translationAmount.z != 0) {  bouncyFloat[i].Speed = speed.z / Mathf.Abs(translationAmount.z); bouncyFloat[i].FinalBounceSpeed = (speed.z / Mathf.Abs(translationAmount.z)) * 2.2f; bouncyFloat[i].InitialBounceSpeed = (speed.z / Mathf.Abs(translationAmount.z)) * 2.2f; } else { bouncyFloat[i].Speed = 0; bouncyFloat[i].FinalBounceSpeed = 0; bouncyFloat[i].InitialBounceSpeed = 0; }break;  
				}
			} else {			
				switch (i){
				case 0: bouncyFloat[i].Speed = speed.x; bouncyFloat[i].FinalBounceSpeed = speed.x * 2.2f; bouncyFloat[i].InitialBounceSpeed = speed.x * 2.2f; break;
				case 1: bouncyFloat[i].Speed = speed.y; bouncyFloat[i].FinalBounceSpeed = speed.y * 2.2f; bouncyFloat[i].InitialBounceSpeed = speed.y * 2.2f; break;
				case 2: bouncyFloat[i].Speed = speed.z; bouncyFloat[i].FinalBounceSpeed = speed.z * 2.2f; bouncyFloat[i].InitialBounceSpeed = speed.z * 2.2f; break;
				}
			}
			bouncyFloat[i].rebound = rebound;
			bouncyFloat[i].Update(Time.fixedDeltaTime);
		}
		
		// Each axis is base + Value × amount. For example, base x = 1, amount 4 and Value 0.5 give
		// x = 3. Axes with a zero amount stay at the base.
		float newPosX = originalPosition.x;
		if (translationAmount.x != 0) { newPosX = newPosX + bouncyFloat[0].Value * translationAmount.x; }
		float newPosY = originalPosition.y;
		if (translationAmount.y != 0) { newPosY = newPosY + bouncyFloat[1].Value * translationAmount.y; }
		float newPosZ = originalPosition.z;
		if (translationAmount.z != 0) { newPosZ = newPosZ + bouncyFloat[2].Value * translationAmount.z; }
		transform.position = new Vector3(newPosX, newPosY, newPosZ);
		
		
		int finishCount = 0;
		for (int i = 0; i < bouncyFloat.Length; ++i) {		
			// A status of Right or Left counts the axis as finished. Independent and
			// PercentPerSecond modes act on each axis as soon as it finishes. OneShot does nothing
			// here.
			if (bouncyFloat[i].currentStatus == BouncyFloat.Status.Right || bouncyFloat[i].currentStatus == BouncyFloat.Status.Left) {
				finishCount++;	
				if (speedMode == SpeedMode.PercentPerSecond || speedMode == SpeedMode.UnitsPerSecond_Independent) {			
					switch (loop) {
					case Loop.Loop:
						Go(i);
						break;
					case Loop.OneShotAndDestroy:
						// Destroy(this) removes only this component, so the object stays where it
						// was last placed.
						Destroy(this);
						break;
					}
				}
			} else {
				switch (i){
				// An axis that can never move counts as finished, so synced mode does not wait on
				// it forever.
				case 0: if (speed.x == 0 || translationAmount.x == 0) {finishCount++;} break;
				case 1: if (speed.y == 0 || translationAmount.y == 0) {finishCount++;} break;
				case 2: if (speed.z == 0 || translationAmount.z == 0) {finishCount++;} break;
				}
			}
		}
		// Synced mode restarts or destroys only once all three axes have finished together.
		if (speedMode == SpeedMode.UnitsPerSecond_Synced && finishCount == bouncyFloat.Length) {
			for (int i = 0; i < bouncyFloat.Length; ++i) {
				switch (loop) {
				case Loop.Loop:
					Go(i);
					break;
				case Loop.OneShotAndDestroy:
					Destroy(this);
					break;
				}
			}
		}
	}
	
	public void Go() {
		for (int i = 0; i < bouncyFloat.Length; ++i) {
			Go(i);
		}
	}
	
	void Go(int axisIndex){
		// Bidirectional skips Reset, so Go continues the axis from its current state. Incremental
		// moves the base to where the object stands now, so each run adds a further offset on top
		// of the last one.
		if (direction == Direction.Unidirectional || direction == Direction.Incremental) {
			if (direction == Direction.Incremental){
				switch (axisIndex){
				case 0: originalPosition.x = transform.position.x; break;
				case 1: originalPosition.y = transform.position.y; break;
				case 2: originalPosition.z = transform.position.z; break;
				}
			}
			bouncyFloat[axisIndex].Reset();
		}
		bouncyFloat[axisIndex].Go();
	}
}
