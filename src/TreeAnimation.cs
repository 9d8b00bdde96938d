/*
 * Scales a tree from a start scale to a destination and optionally back, then calls a callback.
 * StartAnimation sets the scale to start at once and begins a forward leg over duration with
 * moveCurve. With isLoop, Update swaps start and destination at the end of that leg and runs a
 * return leg over half the duration with moveCurveBack. When the last leg ends, the scale is
 * snapped, sign, curve and time are reset, and the callback runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TreeAnimation : MonoBehaviour {

    public RectTransform m_transform;

    private bool started;
    private float duration;

    public AnimationCurve moveCurve, moveCurveBack;
    private AnimationCurve current;

    private Action callback;
    private bool isLoop;

    private Vector3 destination = Vector3.zero;
    private Vector3 start = Vector3.zero;
    private Vector3 difference = Vector3.zero;

    private float passed;

    private int sign = 1;

    private Vector3 temp = Vector3.one;

    void Awake()
    {
        m_transform = this.GetComponent<RectTransform>();
    }

    /// <summary>
    /// passed and sign are not reset here but only when an animation ends. A call made while one is
    /// running therefore carries on from the current elapsed time and leg.
    /// </summary>
    public void StartAnimation(Vector3 destination, Vector3 start, float duration = 0, bool isLoop = false, Action callback = null)
    {
        m_transform.localScale = start;
       
        this.isLoop = isLoop;
        this.start = start;
        this.duration = duration;
        this.destination = destination;
        difference = destination - start;
        this.callback = callback;

        started = true;

        current = moveCurve;
    }

    

	// Update is called once per frame
	void Update () {
        if (started)
        {
            passed += Time.deltaTime;
            // && binds tighter than ||: the forward leg lasts duration and the return leg half of
            // it, so duration 3.5 gives 3.5 s then 1.75 s.
            if (passed < duration && sign == 1 || passed < duration / 2 && sign ==-1)
            {
                if (sign == 1)
                {
                    m_transform.localScale = start + difference * current.Evaluate(passed / duration);
                }
                else
                {
                    // Dividing by half the duration lets the curve still cover 0 to 1 over the
                    // shorter return leg.
                    m_transform.localScale = start + difference * current.Evaluate(passed / (duration/2));
                }
            }
            else
            {  
                if (isLoop && sign == 1)
                {
                    passed = 0;
                    // Swaps the endpoints so the return leg runs from the reached scale back to
                    // the original one. Vector3 assignments copy values.
                    temp.Set(start.x, start.y, start.z);
                    start.Set(destination.x, destination.y, destination.z);
                    destination = temp;
                    difference = destination - start;
                    sign *= -1;
                    if (sign > 0)
                    {
                        current = moveCurve;
                    }
                    else
                    {
                        // sign is -1 after the flip here, so the return leg uses moveCurveBack.
                        current = moveCurveBack;
                    }
                }
                else
                {
                    // After a loop, destination is the original start, so snapping restores the
                    // exact starting scale.
                    m_transform.localScale = destination;
                    started = false;
                    passed = 0;
                    sign = 1;
                    current = moveCurve;

                    // The callback runs after the state is reset, so it can safely start the next
                    // animation.
                    if (callback != null)
                    {
                        callback.Invoke();
                    }
                }
            }
        }
	}
}
