/*
 * Builds a frozen copy of the game grid, adds the last word and a random hashtag header, renders
 * it on a dedicated layer through a separate screenshot camera, then removes the copy. Awake
 * registers a single Instance and caches the word-display tiles. TakeScreenshot clones and
 * prepares the grid, fills the word tiles and starts a coroutine that waits a couple of frames
 * before capturing. The capture callback destroys the clone, disables the camera and hides this
 * object again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class VerboomScreenshot : MonoBehaviour {

	/// <summary>
	/// Set in Awake by the first instance; any later instance destroys its own GameObject.
	/// </summary>
	public static VerboomScreenshot Instance;
	/// <summary>
	/// Holds the word from the most recent TakeScreenshot call, kept static so other code can read
	/// it after the capture.
	/// </summary>
	public static string sharedWord=string.Empty;
	public Camera gameCamera;
	public sc_ScreenshotTaker screenshotCamera;
	public sc_Grid grid;
	public Transform wordDisplay;
	public Text headerText;

	private string[] headerSentences=new string[]	{"TAAAAAAC!",
													 "DAJE!",
													 "BELLALI'!",
													 "ABBOMBA",
													 "COSANONSONOBRAVO?!",
													 "FUCKYEAH",
													 "LIKEABOSS",
													 "GUAGLIO'",
													 "IAMMEBELLE!"};
	/// <summary>
	/// Filled in Awake from wordDisplay's children, one per letter slot; wordTilesLetters[i] is the
	/// Image on child 0 of wordTiles[i].
	/// </summary>
	private GameObject[] wordTiles=new GameObject[0];
	private Image[] wordTilesLetters=new Image[0];

	// Use this for initialization
	void Awake () {
		if(VerboomScreenshot.Instance!=null){
			Destroy(this.gameObject);
			return;
		}
		VerboomScreenshot.Instance=this;

		wordTiles=new GameObject[wordDisplay.childCount];
		wordTilesLetters=new Image[wordDisplay.childCount];
		for(int i=0;i<wordDisplay.childCount;i++)
		{
			wordTiles[i]=wordDisplay.GetChild(i).gameObject;
			wordTilesLetters[i]=wordDisplay.GetChild(i).GetChild(0).GetComponent<Image>();
		}
		// Caching runs before this, so the tiles are found while the object is still active;
		// TakeScreenshot reactivates it.
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void TakeScreenshot(){
		gameObject.SetActive (true);
		GameObject gridClone=null;
		try{
			// The static flag is raised only while the clone is instantiated and frozen, and it is
			// lowered again on both the success and the exception path.
			sc_Grid.thisGridIsForScreenshotOnly=true;
			gridClone=(GameObject)GameObject.Instantiate(grid.gameObject,transform.position,Quaternion.identity);
			gridClone.transform.parent=transform;
			gridClone.GetComponent<sc_Grid>().enabled=false;
			gridClone.GetComponent<sc_Grid>().FreezeMap(float.MaxValue);
			sc_Grid.thisGridIsForScreenshotOnly=false;
		}catch{
			sc_Grid.thisGridIsForScreenshotOnly=false;
			return;
		}

		foreach (Transform currentSlot in gridClone.transform) {
			if (currentSlot.GetComponent<sc_Slot>() != null) {
				sc_Slot s = currentSlot.GetComponent<sc_Slot>();
				// Slots whose coordinates fall outside the live grid skip the link-line step,
				// because those coordinates index linkDirection; they are still disabled and
				// cleared below.
				if ((int)s.gridCoords.x >= 0 && (int)s.gridCoords.y >= 0 && (int)s.gridCoords.x < this.grid.width && (int)s.gridCoords.y < this.grid.height) {
					// A value of -1 marks no link; any other value is used as a rotation in
					// degrees about Z for child 8, the link-line graphic.
					if (this.grid.linkDirection[(int)s.gridCoords.x, (int)s.gridCoords.y] != -1) {
						currentSlot.GetChild (8).gameObject.SetActive (true);
						currentSlot.GetChild (8).transform.rotation = Quaternion.AngleAxis (this.grid.linkDirection [(int)s.gridCoords.x, (int)s.gridCoords.y], Vector3.forward);
						currentSlot.GetChild (8).GetChild (0).GetComponent<SpriteRenderer> ().color = ColorDictionary.LINK_LINE_COLOR;
					} else {
						currentSlot.GetChild (8).gameObject.SetActive (false);
					}
				}
				// The cloned slots are disabled, their side renderers hidden and their tiles
				// destroyed, so that FillWithTiles below repopulates them from grid.lastLetters
				// instead of the copied tiles.
				currentSlot.GetComponent<sc_Slot>().enabled=false;
				currentSlot.transform.Find("SideRenderer_North").gameObject.SetActive(false);
				currentSlot.transform.Find("SideRenderer_East").gameObject.SetActive(false);
				currentSlot.transform.Find("SideRenderer_South").gameObject.SetActive(false);
				currentSlot.transform.Find("SideRenderer_West").gameObject.SetActive(false);
				foreach (Transform t in currentSlot.transform)
				{
					if (t.GetComponent<sc_Tile>() != null)
					{
						t.GetComponent<sc_Tile>().DestroyTile(true);
					}
				}
			}
		}
		gridClone.GetComponent<sc_Grid>().FillWithTiles(grid.lastLetters);
		gridClone.GetComponent<sc_Grid>().ApplySelectionMask(grid.selectionMask);
		// Recursively moves the whole clone hierarchy onto the Screenshot layer.
		MoveToLayer(gridClone.transform,LayerMask.NameToLayer("Screenshot"));
		headerText.text="#"+headerSentences[UnityEngine.Random.Range(0,headerSentences.Length)];
		string word=grid.lastWord;
		VerboomScreenshot.sharedWord=word;
		for(int i=0;i<wordTiles.Length;i++){
			// Tiles past the word's length are hidden; e.g. a 4-letter word on 6 tiles shows tiles
			// 0-3 and hides 4 and 5.
			if(word.Length>i){
				wordTilesLetters[i].sprite=GameUI.Instance.GetLetterSprite(word[i]);
				wordTilesLetters[i].color=new Color(30.0f/255.0f,255.0f/255.0f,0.0f/255.0f);
				if(!wordTiles[i].activeSelf){
					wordTiles[i].SetActive(true);
				}
			}else{
				wordTiles[i].SetActive(false);
			}
		}
		screenshotCamera.GetComponent<Camera>().enabled=true;
		// Copies the game camera's zoom so the clone appears at the same scale.
		screenshotCamera.GetComponent<Camera> ().orthographicSize=this.gameCamera.orthographicSize;
		// Forces the header and word tiles to lay out before the coroutine starts waiting.
		Canvas.ForceUpdateCanvases();
		StartCoroutine(TakeScreenshot_(gridClone,2));
	}
	
	/// <summary>
	/// Waits waitFrames end-of-frame points (2 from TakeScreenshot) so the clone and UI render
	/// before the capture; the callback then undoes the setup.
	/// </summary>
	private IEnumerator TakeScreenshot_(GameObject gridClone,int waitFrames){
		int counter=0;
		while(counter<waitFrames){
			yield return new WaitForEndOfFrame();
			counter++;
		}
		screenshotCamera.TakeScreenshot(false,true,()=>{
			GameObject.Destroy(gridClone.gameObject);
			screenshotCamera.GetComponent<Camera>().enabled=false;

			this.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Sets the layer on root and then, depth first, on every descendant.
	/// </summary>
	private void MoveToLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach (Transform child in root)
		{
			MoveToLayer(child, layer);
		}
	}
}
