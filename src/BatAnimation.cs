/*
 * Flies a UI element across the screen again and again, and swaps two child objects every few
 * frames to flap its wings. GetNewDirection picks a random side and a random top or bottom edge.
 * It moves the element just off-screen there, mirrors its scale to face the way it will travel,
 * and returns a target past the opposite edges. StartAnimation records the current position as the
 * start. Update then eases along the difference with moveCurve and begins the next flight once the
 * duration is over.
 */
using UnityEngine;

public class BatAnimation : MonoBehaviour {

    private RectTransform m_transform;

    private bool started;
    private float duration;

    public AnimationCurve moveCurve;

    private Vector3 start = Vector3.zero;
    private Vector3 difference = Vector3.zero;
    private float passed;



    public GameObject BatOpen, BatClosed;

    /// <summary>
    /// Frames between flap swaps. counter is checked frames+1 times per swap, so the default of 5
    /// toggles the wings every 6 Update calls.
    /// </summary>
    public int frames = 5;

    private bool open = true;
    private int counter = 5;

    void Awake()
    {
        m_transform = this.GetComponent<RectTransform>();
    }

    void Start()
    {
        // GetNewDirection is evaluated as an argument before StartAnimation reads localPosition,
        // so the recorded start is the off-screen spot just set. The flight lasts a whole 3 to 5
        // seconds.
        StartAnimation(GetNewDirection(), UnityEngine.Random.Range(3, 6));
    }

    public void StartAnimation(Vector3 destination, float duration = 0)
    {
        start = m_transform.localPosition;
        this.duration = duration;
        difference = destination - start;
        started = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (started)
        {
            passed += Time.deltaTime;
            if (passed < duration)
            {
                // passed/duration runs from 0 toward 1, and moveCurve turns it into the fraction
                // of the distance covered. The last frame is not snapped to the target, because
                // the next GetNewDirection moves the element anyway.
                m_transform.localPosition = start + difference * moveCurve.Evaluate(passed / duration);
            }
            else
            {
                started = false;
                passed = 0;

                StartAnimation(GetNewDirection(), UnityEngine.Random.Range(3, 6));
            }
        }
        // The flap countdown runs every frame, whether or not a flight is in progress.
        if (counter-- <= 0)
        {
            open = !open;
            BatOpen.SetActive(open);
            BatClosed.SetActive(!open);
            counter = frames;
        }
    }

    private Vector3 GetNewDirection()
    {
        Vector3 result = new Vector3();

        int r = UnityEngine.Random.Range(0, 2);
        if(r == 0)
        {
            m_transform.localScale = new Vector3(1, m_transform.localScale.y, 1);
            // Starts 60 to 359 units right of half the ScreenHelper width and aims the same kind
            // of margin left of the opposite half. An x scale of 1 here, or -1 in the other
            // branch, faces the sprite along its path.
            m_transform.localPosition = new Vector3(ScreenHelper.ScreenWidth / 2 + UnityEngine.Random.Range(0, 300) + 60, m_transform.localPosition.y);
            result.x = -ScreenHelper.ScreenWidth / 2 - UnityEngine.Random.Range(0, 300) - 60;
        }
        else
        {
            m_transform.localScale = new Vector3(-1, m_transform.localScale.y, 1);
            m_transform.localPosition = new Vector3(-ScreenHelper.ScreenWidth / 2 - UnityEngine.Random.Range(0, 300) - 60, m_transform.localPosition.y);
            result.x = ScreenHelper.ScreenWidth / 2 + UnityEngine.Random.Range(0, 300) + 60;
        }

        r = UnityEngine.Random.Range(0, 2);
        if (r == 0)
        {
            m_transform.localScale = new Vector3(m_transform.localScale.x, -1, 1);
            // Vertically the element starts 60 to 179 above ScreenHeight and ends 60 to 179 below
            // zero, or the reverse, with y scale flipped to match. So y spans 0 to ScreenHeight,
            // while x spans plus or minus half the width.
            m_transform.localPosition = new Vector3(m_transform.localPosition.x, ScreenHelper.ScreenHeight + UnityEngine.Random.Range(0, 120) + 60);
            result.y = -UnityEngine.Random.Range(0, 120) - 60;
        }
        else
        {
            m_transform.localScale = new Vector3(m_transform.localScale.x, 1, 1);
            m_transform.localPosition = new Vector3(m_transform.localPosition.x, -UnityEngine.Random.Range(0, 120) - 60);
            result.y = ScreenHelper.ScreenHeight + UnityEngine.Random.Range(0, 120) + 60;
        }

        return result;
    }
}
