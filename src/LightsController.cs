using UnityEngine;
using UnityEngine.UI;

public class LightsController : MonoBehaviour {

	public Image[] Lights;

	private bool on;

	public float time_on = 1;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
