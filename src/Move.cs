/*
 * Moves a UI element and fades the alpha of its own Image from a start to an end over a set
 * duration, then calls an optional callback once. StartAnimation places the element at start at
 * once, takes the image's current alpha as the fade start and resets elapsed time. Update eases
 * both values with the same moveCurve and snaps them to their end values when time runs out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Move : MonoBehaviour {

    public RectTransform m_transform;

    private bool started;
    private float duration;

    public AnimationCurve moveCurve;

    private Action callback;

    private Vector3 destination = Vector3.zero;
    private Vector3 start = Vector3.zero;
    private Vector3 difference = Vector3.zero;
    private float passed;

    private float alphaDifference = 0;
    private float alphaStart = 0;

    private Image shadow;

    void Awake()
    {
        m_transform = this.GetComponent<RectTransform>();
        shadow = this.GetComponent<Image>();
    }

    public void StartAnimation(Vector3 destination, Vector3 start, float AlphaEnd, float duration = 0, Action callback = null)
    {
        m_transform.localPosition = start; 
        this.start = start;
        this.duration = duration;
        this.destination = destination;
        difference = destination - start;
        this.callback = callback;

        started = true;

        // The fade starts from the image's alpha as it is now. For example, an alpha of 0.2 with
        // AlphaEnd 0.8 gives a difference of 0.6.
        alphaStart = shadow.color.a;
        alphaDifference = AlphaEnd - shadow.color.a;
        passed = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (started)
        {
            passed += Time.deltaTime;
            // With a duration of 0 this test fails on the first frame, so the element jumps
            // straight to the end and the callback runs.
            if (passed < duration)
            {
                m_transform.localPosition = start + difference * moveCurve.Evaluate(passed / duration);
                // The color is rebuilt as black, so any RGB the image had is replaced and only
                // alpha is animated.
                shadow.color = new Color(0, 0, 0, alphaStart + alphaDifference * moveCurve.Evaluate(passed / duration));
            }
            else
            {
                m_transform.localPosition = destination;
                shadow.color = new Color(0, 0, 0, alphaStart + alphaDifference);
                started = false;
                passed = 0;

                // started is cleared before the callback runs. A callback that calls
                // StartAnimation therefore begins a new tween that nothing here cancels.
                if (callback != null)
                {
                    callback.Invoke();
                }
            }
        }
    }
    
}
