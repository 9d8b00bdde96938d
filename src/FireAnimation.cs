/*
 * Cross-fades two fire images back and forth forever. In each phase of Duration seconds, one
 * image's alpha follows moveCurve of the progress and the other's follows moveCurve of one minus
 * it. Then the direction flips. StartAnimation, called once from Start, only sets the scale to its
 * start argument and stores duration. The fading runs on the public Duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class FireAnimation : MonoBehaviour {

    public RectTransform m_transform;

    private float duration;

    public AnimationCurve moveCurve, moveCurveBack;

    public Vector3 ScaleFire = new Vector3(1,0.9f,1);

    public Image Fire1, Fire2;

    private float passed = 0;

    public float Duration = 0.3f;

    public int Frames = 5;

    private bool forward = false;

    void Awake()
    {
        m_transform = this.GetComponent<RectTransform>();
    }

    public void StartAnimation(Vector3 destination, Vector3 start, float duration = 0, bool isLoop = false)
    {
        m_transform.localScale = start;
       
        this.duration = duration;
        
    }
    void Start()
    {
        StartAnimation(ScaleFire, m_transform.localScale, 3.5f, true);
        // Fire2 starts fully transparent. forward begins false, so the first phase fades Fire2 in
        // while Fire1 fades out.
        Fire2.color = new Color(Fire2.color.r, Fire2.color.g, Fire2.color.b, 0);
    }

	// Update is called once per frame
	void Update () {
        passed += Time.deltaTime;
        if (passed < Duration)
        {
           if(forward)
           {
               Fire1.color = new Color(Fire1.color.r, Fire1.color.g, Fire1.color.b, moveCurve.Evaluate(passed / Duration));
               Fire2.color = new Color(Fire2.color.r, Fire2.color.g, Fire2.color.b, moveCurve.Evaluate(1 - passed / Duration));
           }
           else
           {
               Fire2.color = new Color(Fire2.color.r, Fire2.color.g, Fire2.color.b, moveCurve.Evaluate(passed / Duration));
               Fire1.color = new Color(Fire1.color.r, Fire1.color.g, Fire1.color.b, moveCurve.Evaluate(1 - passed / Duration));

           }
        }
        else
        {
            // The frame that crosses Duration changes no alpha, so both images keep the values
            // from the frame before.
            passed = 0;
            forward = !forward;
        }
	}
}
