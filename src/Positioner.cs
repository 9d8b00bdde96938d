using UnityEngine;
using UnityEngine.UI;

public class Positioner : MonoBehaviour {

	public Vector3 Position = new Vector3(0,0,0);

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
