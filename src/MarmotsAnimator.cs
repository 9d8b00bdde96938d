using UnityEngine;
using UnityEngine.UI;

public class MarmotsAnimator : MonoBehaviour {

    public Image[] marmots;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
