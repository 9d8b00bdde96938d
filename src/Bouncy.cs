using UnityEngine;

//an idle wobble that invites a tap: the scale breathes around its original value until the component is removed
public class Bouncy : MonoBehaviour {

	const float SIZE = 0.06f, SPEED = 5f;
	Vector3 originalScale;
	float passed;

	void Awake () {
		originalScale = transform.localScale;
	}

	void Update () {
		passed += Time.deltaTime;
		transform.localScale = new Vector3(originalScale.x * (1 + SIZE * Mathf.Sin(passed * SPEED)), originalScale.y * (1 + SIZE * Mathf.Sin(passed * SPEED + 1.5f)), originalScale.z);
	}

	void OnDestroy () {
		transform.localScale = originalScale;
	}
}
