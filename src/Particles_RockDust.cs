using UnityEngine;

public class Particles_RockDust : MonoBehaviour {

	public ParticleSystem ps;

	const float LIFETIME = 2.0f;
	float timer = 0;

	// Use this for initialization
	void Start () {
		ps.GetComponent<Renderer>().sortingLayerName = "Foreground";
		ps.GetComponent<Renderer>().sortingOrder = 2;
	
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		if(timer >= LIFETIME)
		{
			Destroy(transform.parent.gameObject);
		}
	}
}
