using UnityEngine;

public class sc_SceneInitializer : MonoBehaviour
{
	
	void Awake()
	{
		WordsHelper.Initialize("it");	// Do not remove! Necessary restore Words Dictionary
	
	}
	
}
