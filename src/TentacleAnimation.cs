/*
 * Update offsets the transform from its start by the full difference times sin(π·passed/duration),
 * which rises from 0 to 1 and back, so with duration 2 the tip reaches the destination after 1
 * second. On the last frame the factor is forced to 0, landing exactly on the start.
 */
using UnityEngine;

//reaches out to a point and comes back, each time StartAnimation is called while it rests
public class TentacleAnimation : MonoBehaviour {

    public Transform m_transform;
    public float duration = 2;

    private bool started;
    private Vector3 start = Vector3.zero;
    private Vector3 difference = Vector3.zero;
    private float passed;

    void Awake()
    {
        if (m_transform == null)
            m_transform = transform;
    }

    public void StartAnimation(Vector3 destination)
    {
        if (started)
            return;
        start = m_transform.localPosition;
        difference = destination - start;
        passed = 0;
        started = true;
    }

	void Update () {
        if (started)
        {
            passed += Time.deltaTime;
            started = passed < duration;
            m_transform.localPosition = start + difference * (started ? Mathf.Sin(Mathf.PI * passed / duration) : 0);
        }
	}
}
