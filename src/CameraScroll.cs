/*
 * Scrolls an orthographic UI camera up and down over a level map by drag, keeps it moving with
 * inertia after release, and jumps it to a requested level. Start measures each content child's
 * world top and bottom once. After every move, Clip activates only the children that overlap the
 * camera's view, and Clamp keeps the camera between y 0 and a top limit derived from topLimiter.
 * The camera stays disabled until the first ScrollToLevel jump lands; that jump enables it, fades
 * out an overlay and stops the main camera clearing. Dragging locks input through UiController
 * while its animator is idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(Camera), typeof(Transform))]
public class CameraScroll : MonoBehaviour
{
    [Tooltip("Click / Movement threshold")]
    public float threshold = 0.01f;
    [Tooltip("Inertia Duration - set 0 to turn off")]
    public float inertiaDuration = 0.5f;

    public AnimationCurve inertiaCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Tooltip("Speed for ScrollToLevel method")]
    public float autoScrollSpeed = 2;
    public AnimationCurve autoScrollCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    public GameObject eventSystem;
    public RectTransform content;
    private Vector3 lastPos = Vector3.one;
    private Vector3 startPos = Vector3.one;
    /// <summary>
    /// Sign of the last drag step, +1 or -1; inertia keeps moving in this direction.
    /// </summary>
    private float inertingDirection;
    /// <summary>
    /// Size of the first inertia step, computed on release and eased to zero afterwards.
    /// </summary>
    private float inertingValue;
    /// <summary>
    /// Normalized inertia time from 0 to 1.
    /// </summary>
    private float inertiaInterpolator;
    private bool inerting;
    private float startTime;

    private Transform t;

    [Range(0, 1)]
    public float topLimiterPosition = 0.5f;
    public RectTransform topLimiter;
    /// <summary>
    /// Highest camera y that Clamp allows; set in Start and RefreshTopLimiter.
    /// </summary>
    private float actualTop;

    public List<string> ignoreTagsForClip;
    private List<GameObject> contents = new List<GameObject>();
    /// <summary>
    /// Parallel to contents: each entry holds the {top, bottom} world y of the same child, captured
    /// once in Start, so a child moved later is still clipped by its old bounds.
    /// </summary>
    private List<float[]> contentsY = new List<float[]>();

    [HideInInspector]
    public bool isDragging = false;

    public static bool isEnabled = true;

    public bool IsReady { get; private set; }
    private Camera c;

    public int lastScrollToRequest;

    private float autoScrollStartY;
    /// <summary>
    /// NaN means no jump is pending; any number is the target camera y that Update applies.
    /// </summary>
    private float autoScrollTo = float.NaN;
    private float autoScrollInterpolator;

    public Image overallFadeIn;

    private int level;

    private void Awake()
    {
        IsReady = false;
        c = GetComponent<Camera>();
        // The main camera clears to a solid color while this camera is off; Update switches it to
        // Nothing once this camera renders.
        Camera.main.clearFlags = CameraClearFlags.SolidColor;
        overallFadeIn.gameObject.SetActive(true);
        // Kept off until the first jump lands in Update, so the map is never drawn before it is
        // positioned.
        c.enabled = false;
    }
	
	private void Start () 
    {
        IsReady = false;
        t = transform;
        Vector3[] corners = new Vector3[4];
        topLimiter.GetWorldCorners(corners);
        // The camera's top edge may reach topLimiterPosition of the way up the limiter. Start from
        // the y of the limiter's bottom-right corner, add that fraction of its height scaled by
        // the root canvas x scale, then subtract half the view height to get a camera center.
        // Example: corner y 20, height 400, scale 0.01 and position 0.5 give 22 minus
        // orthographicSize.
        actualTop = corners[3].y + topLimiter.sizeDelta.y * content.root.localScale.x * topLimiterPosition - c.orthographicSize;

        foreach (RectTransform child in content)
        {
            // Children whose tag is listed are never clipped.
            if (!ignoreTagsForClip.Contains(child.tag))
            {
                contents.Add(child.gameObject);
                corners = new Vector3[4];
                child.GetWorldCorners(corners);
                // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so index
                // 1 is the top and index 0 the bottom.
                contentsY.Add(new float[]
                {
                    corners[1].y, corners[0].y
                });
            }
        }
        Clip();
        Clamp();
        // Pending ScrollToLevel coroutines wait for this flag.
        IsReady = true;
	}
	
	void Update ()
    {
        // Manual input is read only while no jump is pending.
        if (float.IsNaN(autoScrollTo))
        {
            if (isEnabled)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // A new press cancels running inertia and starts timing the gesture for the
                    // release speed.
                    inerting = false;
                    startTime = Time.timeSinceLevelLoad;
                    lastPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    startPos = lastPos;
                }
                else if (Input.GetMouseButton(0))
                {
                    Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    // Positive when the pointer moved down, which moves the camera up by the same
                    // world distance.
                    float translate = lastPos.y - pos.y;
                    lastPos = pos;

                    // Steps at or below threshold neither move the camera nor mark a drag.
                    if (Mathf.Abs(translate) > threshold)
                    {
                        // Input is locked to this object only while the graphics animator is in
                        // its Idle state.
                        if (UiController.Instance.GraphicsAnimator.IsCurrentState("Idle"))
                        {
                            UiController.Instance.LockInput(gameObject);
                        }
                        isDragging = true;
                        inertingDirection = translate > 0 ? 1 : -1;
                        t.Translate(new Vector3(0, translate, 0));
                    }

                }
                else if (Input.GetMouseButtonUp(0))
                {
                    UiController.Instance.UnlockInput(gameObject);

                    isDragging = false;
                    if (inertiaDuration > 0)
                    {
                        Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                        inertiaInterpolator = 0;
                        // Release speed is the total vertical distance over the gesture time,
                        // scaled by 1280 over screen height and then by 0.01. Example: 2 units in
                        // 0.5 s on a 640-pixel-high screen give 2 / 0.5 * 2 * 0.01 = 0.08 units
                        // for the first inertia frame.
                        inertingValue = ((Mathf.Abs(startPos.y - pos.y)) / (Time.timeSinceLevelLoad - startTime)) * (1280f / Screen.height) * 0.01f;
                        inerting = true;
                    }
                }

                if (inerting && inertiaDuration > 0)
                {
                    inertiaInterpolator += Time.deltaTime / inertiaDuration;
                    // The step eases from the release speed to zero along inertiaCurve over
                    // inertiaDuration seconds; it is applied per frame and is not scaled by
                    // deltaTime.
                    var translate = Mathf.Lerp(inertingValue * inertingDirection, 0, inertiaCurve.Evaluate(inertiaInterpolator));
                    t.Translate(new Vector3(0, translate, 0));

                    if (inertiaInterpolator >= 1)
                    {
                        inerting = false;
                    }
                }
            }
            else
            {
                // While scrolling is globally disabled, any lock held by this object is released
                // every frame.
                UiController.Instance.UnlockInput(gameObject);
            }
        }
        else
        {
            // Forcing the interpolator to 1 makes the jump complete within this single frame.
            autoScrollInterpolator = 1;
            var value = autoScrollTo;

            // NaN coordinates are never written to the transform.
            if (!float.IsNaN(t.position.x) && !float.IsNaN(value) && !float.IsNaN(t.position.z))
            {
                t.position = new Vector3(t.position.x, value, t.position.z);

            }
            // The top limit is recomputed here so clamping uses the limiter's current position.
            RefreshTopLimiter();

            Clip();
            Clamp();
            if (autoScrollInterpolator >= 1)
            {
                autoScrollTo = float.NaN;
            }
            // On the first completed jump, this enables the camera, fades the overlay out and
            // stops the main camera clearing.
            if (!c.enabled)
            {
                
                StartCoroutine(FadeIn_());
                c.enabled = true;
                Camera.main.clearFlags = CameraClearFlags.Nothing;
            }

        }

        // Drag, inertia and pending jumps all move the camera, so visibility and limits are
        // refreshed again after them.
        if (Input.GetMouseButton(0) || inerting || !float.IsNaN(autoScrollTo))
        {
            Clip();
            Clamp();
        }

        // If the view overlaps no active content, the camera is sent back to level 0.
        var hasSomeActiveContent = false;
        for (int iter = 0; iter < contents.Count; ++iter)
        {
            if (contents[iter].activeSelf)
            {
                hasSomeActiveContent = true;
            }
        }

		// Recovery re-requests the last jump and resets the position; the jump itself runs on a
		// later frame.
		if (float.IsNaN(t.position.x) || float.IsNaN(t.position.y) || float.IsNaN(t.position.z)) {
			Debug.Log ("NaN Scroll Camera!!!!");
			ScrollToLevel (lastScrollToRequest);
			t.position = Vector3.zero;
		}
        if (!hasSomeActiveContent)
        {
            ScrollToLevel(0);
        }
	}

    public void RefreshTopLimiter()
    {
        var corners = new Vector3[4];
        topLimiter.GetWorldCorners(corners);
        actualTop = corners[3].y + topLimiter.sizeDelta.y * content.root.localScale.x * topLimiterPosition - c.orthographicSize;
    }

    /// <summary>
    /// Fades the overlay from opaque white to transparent at 1.2 alpha per second, about 0.83 s in
    /// all, then hides it.
    /// </summary>
    private IEnumerator FadeIn_()
    {
        overallFadeIn.gameObject.SetActive(true);
        overallFadeIn.color = new Color(1, 1, 1, 1);
        float target = 1;
        while (target > 0)
        {
            target -= Time.deltaTime * 1.2f;
            overallFadeIn.color = new Color(1, 1, 1, target);
            yield return 0;
        }
        overallFadeIn.gameObject.SetActive(false);
    }
    /// <summary>
    /// An active child is hidden when it lies entirely above or below the view; an inactive one is
    /// shown as soon as its span touches the view. Example: with a view of 0 to 10, a child
    /// spanning 12 to 15 is hidden and one spanning 9 to 12 is shown. Nothing happens if the two
    /// lists are out of step.
    /// </summary>
    private void Clip()
    {
        if (contentsY == null || contentsY.Count == 0 ||
            contents == null || contents.Count == 0
            || contents.Count != contentsY.Count)
            return;

        var top = t.position.y + c.orthographicSize;
        var bot = t.position.y - c.orthographicSize;

        for (int iter = 0; iter < contents.Count; ++iter)
        {
            if (contents[iter] != null && contentsY != null && contentsY[iter].Length == 2)
            {
                var cTop = contentsY[iter][0];
                var cBot = contentsY[iter][1];
                if (contents[iter].activeSelf)
                {
                    if (cBot > top || cTop < bot)
                    {
                        contents[iter].SetActive(false);
                    }
                }
                else
                {
                    if (cTop >= bot && cBot <= top)
                    {
                        contents[iter].SetActive(true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Stops the camera at y 0 and at actualTop; hitting either bound cancels inertia and any
    /// pending jump.
    /// </summary>
    private void Clamp()
    {
        var y = t.position.y;
        if (!float.IsNaN(t.position.x) && !float.IsNaN(t.position.z))
        {
            if (y < 0)
            {
				t.position = new Vector3(t.position.x, 0, t.position.z);
                inerting = false;
                autoScrollTo = float.NaN;
            }
            else if (y > actualTop && !float.IsNaN(actualTop))
            {
                t.position = new Vector3(t.position.x, actualTop, t.position.z);
                inerting = false;
                autoScrollTo = float.NaN;
            }
			
		}
    }
    public void ScrollToLevel(int level)
    {
        lastScrollToRequest = level;
        // The jump runs in a coroutine because it must wait until Start has measured the map.
        StartCoroutine(_ScrollToLevel(level));
    }
    private IEnumerator _ScrollToLevel (int level)
    {
        while (!IsReady)
            yield return 0;

        Transform theme = LevelToTheme(level);

        if (theme != null)
        {
            // Only levels 0 to 134 move the camera; other levels, or a missing theme, are recorded
            // in lastScrollToRequest and otherwise ignored.
            if (level >= 0 && level < PathManager.NUM_OF_LEVELS)
            {
                inerting = false;
                autoScrollStartY = t.position.y;
                autoScrollInterpolator = 0;
                var lev = level % PathManager.LEVELS_PER_THEME;
                if (lev == 0 && level != 0) lev = 0;
                // The target is the y of the button named Level1 to Level15 inside the theme.
                // Example: level 37 finds theme 2 and lev 7, so the target is Level8.
                autoScrollTo = theme.Find ("Level" + (lev + 1)).position.y;
            }
        }
    }

    public Transform LevelToTheme(int level)
    {
        // Integer division groups 15 levels per numbered child: level 37 gives 37 / 15 = 2, so
        // child "2". Returns null if there is no such child.
        return content.Find(Mathf.RoundToInt(level / PathManager.LEVELS_PER_THEME).ToString());
    }
}
