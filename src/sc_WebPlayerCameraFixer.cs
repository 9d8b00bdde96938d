using UnityEngine;
public class sc_WebPlayerCameraFixer : MonoBehaviour {
	
	
	public enum CameraType {Game, UI}
	
	public static float GAMEWINDOWSIZEPERCENTAGE = 0.646f;
	public static float BORDER = (1f - GAMEWINDOWSIZEPERCENTAGE) / 2f;
	public static float CANVASBORDER = 16f; // in pixels
	
	// Use this for initialization
	void Start () {
		Destroy(this);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
