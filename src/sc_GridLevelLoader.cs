/*
 * Loads a level into a grid from JSON, preferring a downloaded copy over the bundled text asset.
 */
using UnityEngine;

public class sc_GridLevelLoader : MonoBehaviour {
	
	public TextAsset[] levels;
	
	public void LoadLevel(sc_Grid grid, int levelNumber)
	{
        if (!sc_Grid.thisGridIsForScreenshotOnly)
        {
            WordsHelper.ReInitializeLettersFrequency();
        }
		GridSaveStruct save = new GridSaveStruct();
		string savedLevel = LevelLoader.CheckDownloadedLevel(levelNumber);
		if(!string.IsNullOrEmpty(savedLevel))
		{
			save.FromJson(savedLevel);
		}
		else
		{
			// levelNumber indexes levels directly, so it must be within the array's bounds.
			save.FromJson(levels[levelNumber].text);
		}
		grid.LoadFromSaveStruct(save);
	}
}
