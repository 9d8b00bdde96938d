/*
 * Fills the leaderboard rows that AdaptiveScrollView assigns, reading the level from the game-end
 * UI if set, otherwise from the level popup.
 */
using UnityEngine;
using UnityEngine.UI;

//the friends' ranking for a level, in the level popup (lpu) or at the game's end (geu)
public class LeaderboardScrollView : AdaptiveScrollView<FBFriend>
{
	[HideInInspector] public GameEndUI geu;
	[HideInInspector] public LevelPopupUI lpu;

	public override void SetLayout()
	{
		// The x position comes from the index held in the row's name, for example row 2 at
		// gridSize 100 gets x = 200, while y and z are kept.
		for (int i = 0; i < availableElements; i++)
			elements[i].localPosition = new Vector3(int.Parse(elements[i].name) * gridSize, elements[i].localPosition.y, elements[i].localPosition.z);
	}

	public override void SetItem(Transform t, FBFriend o)
	{
		int level = geu != null ? geu.currentLevel : lpu.currentLevel;
		// The rank is the row index plus one, so it relies on Reset naming each row before calling
		// SetItem.
		t.Find("Rank").GetComponent<Text>().text = (int.Parse(t.name) + 1).ToString();
		t.Find("Name").GetComponent<Text>().text = o.firstName;
		t.Find("Score").GetComponent<Text>().text = o.scores[level].ToString();
		Utils.FillImage(t.Find("Picture").GetComponent<RawImage>(), o.pic, Manager.Instance.DefaultImage, Manager.Instance);
	}
}
