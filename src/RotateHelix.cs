/*
 * Spins a UI element by Step degrees every frame, 5 degrees about z by default, so its speed
 * follows the frame rate.
 */
using UnityEngine;

public class RotateHelix : MonoBehaviour {

    private RectTransform m_transform;

    public AnimationCurve moveCurve;

    public float Duration = 2f;

    public Vector3 Step = new Vector3(0, 0, 5);

    void Start()
    {
        m_transform = this.GetComponent<RectTransform>();
       
    }

	// Update is called once per frame
	void Update () {
        m_transform.Rotate(Step);
	}
}
