/*
 * Rocks a UI element's rotation between MaxAngle and MinAngle degrees on z. Each swing takes
 * Duration seconds, eased by moveCurve, with an optional pause of a random number of frames
 * between swings. A swing lerps from the current local rotation to an Euler target. At the end it
 * snaps to the target, flips Forward and starts the next swing toward the other angle.
 */
using UnityEngine;

public class RotateHead : MonoBehaviour {

    private RectTransform m_transform;

    private bool started;
    private float duration;

    public AnimationCurve moveCurve;

    public float MaxAngle = 10;
	public float MinAngle = -10;
    public float Duration = 2f;
    /// <summary>
    /// Forward starts true while the first swing heads to MaxAngle. The flip at the end of that
    /// swing makes it false, so the second swing heads to MinAngle.
    /// </summary>
    private bool Forward = true;

    public bool ToWait = true;

    private Quaternion destination = Quaternion.identity;
    private Quaternion start = Quaternion.identity;
    private float passed;

    private int wait = 0;

    void Start()
    {
        // m_transform is assigned in Start, so StartAnimation cannot be called from outside before
        // Start has run.
        m_transform = this.GetComponent<RectTransform>();
        // The Euler target also holds 1 degree on x and y, so the element is tilted slightly about
        // those axes as well.
        StartAnimation(new Vector3(1, 1, MaxAngle), Duration); 
    }

    public void StartAnimation(Vector3 destination, float duration = 0)
    {
        start = m_transform.localRotation;
        this.duration = duration;

        this.destination =  Quaternion.Euler(destination);
        started = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(started)
        {
            if (wait > 0)
            {
                wait--;
                return;
            }
            passed += Time.deltaTime;
            if(passed < duration)
            {
                m_transform.localRotation = Quaternion.Lerp(start, destination, moveCurve.Evaluate(passed/duration));
            }
            else
            {
                m_transform.localRotation = destination;
                started = false;
                passed = 0;
                Forward = !Forward;
                if (Forward)
                {
                    if (ToWait)
                    {
                        // Pauses are counted in frames: 30 to 89 before swinging to MaxAngle and
                        // 180 to 299 before swinging to MinAngle. Their length in seconds
                        // therefore depends on the frame rate.
                        wait = UnityEngine.Random.Range(30, 90);
                    }
                    StartAnimation(new Vector3(1, 1, MaxAngle), Duration);
                }
                else
                {
                    if (ToWait)
                    {
                        wait = UnityEngine.Random.Range(180, 300);
                    }
                    StartAnimation(new Vector3(1, 1, MinAngle), Duration);
                }
            }
        }
    }
}
