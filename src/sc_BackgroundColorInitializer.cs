/*
 * Colours its sprite once from the current level's theme, then removes itself.
 */
using UnityEngine;

public class sc_BackgroundColorInitializer : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		if(Manager.Instance!=null){
			this.GetComponent<SpriteRenderer>().color=Manager.Instance.themesBackgrounds[(MatchManager.Instance!=null)?MatchManager.Instance.levelNumber/PathManager.LEVELS_PER_THEME:0];
		}
		Destroy(this);
	}
}
