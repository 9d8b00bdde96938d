/*
 * Drives one level button on the map: its body sprite for the locked, unlocked or current state,
 * three star images lit from the stars earned, and a press handler that forwards the level to
 * PathManager. The 0-based level comes from the number on the button's label.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour 
{
	public Image Star1;
	public Image Star2;
	public Image Star3;
	
	public Image Body;
	public Text LevelText;
	[HideInInspector]
	public RectTransform m_transform;
	
	public PathManager PathManager;

	public int Score;

	void Awake () 
	{
		m_transform = GetComponent<RectTransform>();
		GetLevel();
	}
	
	private int level = -1;
	void GetLevel()
	{
		// The label must hold an integer at Awake or int.Parse throws; label 1 becomes level 0.
		level = int.Parse(LevelText.text);
		LevelText.resizeTextForBestFit = true;
		level -= 1;
	}
	
	/// <summary>
	/// A negative score shows the locked look; zero or more unlocks the button.
	/// </summary>
	public void UpdateState(int Score)
	{
		if (Score >= 0)
			TurnOn(Score);
		else TurnOff();
	}
	
	public void TurnOn(int Score)
	{
		if (level < 0)
			GetLevel();
		Body.sprite = Manager.Instance.LevelOn;
		Body.preserveAspect = true;
		Body.SetNativeSize ();

		Star1.gameObject.SetActive(true);
		Star2.gameObject.SetActive(true);
		Star3.gameObject.SetActive(true);
		this.Score = Score;
		// Stars are looked up only for a positive score; lit stars get StarOn and the others keep
		// their current sprite.
		if (Score > 0)
		{
			int starsCount = SocialManager.GetStars (level);
			if (starsCount >= 1)
				Star1.sprite = Manager.Instance.StarOn;
			if (starsCount >= 2)
				Star2.sprite = Manager.Instance.StarOn;
			if (starsCount >= 3)
				Star3.sprite = Manager.Instance.StarOn;
		}
	}
	
	public void TurnOff()
	{
		Body.sprite = Manager.Instance.LevelOff;
		Body.preserveAspect = true;
		Body.SetNativeSize ();
		
		Star1.gameObject.SetActive(false);
		Star2.gameObject.SetActive(false);
		Star3.gameObject.SetActive(false);
		// -1 marks the level as locked.
		Score = -1;
	}
	
	public void SetNow(int Score)
	{
		if (level < 0)
			GetLevel();
		// Same as TurnOn, but with the current-level body sprite.
		Body.sprite = Manager.Instance.LevelNow;
		Body.preserveAspect = true;
		Body.SetNativeSize ();

		Star1.gameObject.SetActive(true);
		Star2.gameObject.SetActive(true);
		Star3.gameObject.SetActive(true);
		this.Score = Score;
		if (Score > 0)
		{
			int starsCount = SocialManager.GetStars (level);
			if (starsCount >= 1)
				Star1.sprite = Manager.Instance.StarOn;
			if (starsCount >= 2)
				Star2.sprite = Manager.Instance.StarOn;
			if (starsCount >= 3)
				Star3.sprite = Manager.Instance.StarOn;
		}
	}
	
	public void OnLevelPressed()
	{
		// Presses that arrive while Scroller reports a drag are ignored.
		if (!Scroller.IsDragging)
		{
			if (Manager.Log)
				Debug.Log("LevelManager: OnLevelPressed " + level);
			
			PathManager.OnLevelPressed(level);
		}
	}
}
