/*
 * Bobs a UI element between its position and that position plus Offset, eased by moveCurve. Each
 * leg snaps to its destination and flips sign, so the next target is Offset the other way. A leg
 * can wait FrameToWait frames before it moves. With the default Offset of (0,90,0), the element
 * rises 90 units, drops 90 and repeats.
 */
using UnityEngine;

public class HelicopterAnimation : MonoBehaviour {

    private RectTransform m_transform;

    private bool started;
    public float duration = 2;

    public AnimationCurve moveCurve;

    public Vector3 Offset = new Vector3(0, 90, 0);

    private Vector3 destination = Vector3.zero;
    private Vector3 start = Vector3.zero;
    private Vector3 difference = Vector3.zero;
    private float passed;

    private int sign = 1;

    void Awake()
    {
        m_transform = this.GetComponent<RectTransform>();
    }

    void Start()
    {
        StartAnimation(m_transform.localPosition + sign * Offset);
    }

    public void StartAnimation(Vector3 destination)
    {
        start = m_transform.localPosition;
        this.destination = destination;
        difference = destination - start;
        started = true;
    }

    private int Wait = 0;

    public int FrameToWait = 0;
	// Update is called once per frame
	void Update () {
        if (started)
        {
            // Post-decrement means FrameToWait 3 skips exactly 3 frames. Wait then keeps falling
            // below zero until the next leg resets it.
            if (Wait-- > 0) return;
            passed += Time.deltaTime;
            if (passed < duration)
            {
                m_transform.localPosition = start + difference * moveCurve.Evaluate(passed / duration);
            }
            else
            {
                // Snapping to the destination stops the bob from drifting over many cycles, since
                // each new leg starts from the current position.
                m_transform.localPosition = destination;
                started = false;
                passed = 0;
                sign *= -1;
                Wait = FrameToWait;
                StartAnimation(m_transform.localPosition + sign * Offset);
            }
        }
	}
}
