// The social parts of the scenes, built in code: the friend's pin that UiController places on the map at the friend's
// level (Prefabs/Home Elements/FriendsPointer), with the friend's picture. Names and child paths are the ones the
// scripts look up; art is blank.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static GameScene;

public static class SocialParts
{
	public static void Register()
	{
		Resources.RegisterPrefab("Prefabs/Home Elements/FriendsPointer", () =>
		{
			GameObject pin = new GameObject("FriendsPointer", typeof(RectTransform));
			PuntatoreFriends friend = pin.AddComponent<PuntatoreFriends>();
			friend.image = Child(pin.transform, "Mask/Photo", typeof(RawImage)).GetComponent<RawImage>();
			friend.imageMaterial = new Material { name = "FriendPicture" };
			return pin;
		});
	}

	// The friends' ranking rows of a leaderboard (LeaderboardScrollView fills them): rank, name, score, picture.
	public static void LeaderboardRows(Transform content)
	{
		for (int i = 0; i < 4; i++)
		{
			Transform row = Child(content, i.ToString());
			foreach (string text in new[] { "Rank", "Name", "Score" }) Child(row, text, typeof(Text));
			Child(row, "Picture", typeof(RawImage));
		}
	}

	// For show: the picture on the player's pointer and each friend's pin with the level it stands at.
	public static IEnumerable<string> View()
	{
		PathManager path = Object.FindObjectOfType<PathManager>();
		if (path == null || path.levels == null || PuntatoreManager.Instance == null || !path.gameObject.activeInHierarchy) yield break;
		if (PuntatoreManager.Instance.image.texture != null) yield return "pointer picture: " + PuntatoreManager.Instance.image.texture.name;
		var pins = Object.FindObjectsOfType<PuntatoreFriends>().Select(f => f.name + " at level " + (1 + Enumerable.Range(0, path.levels.Length).OrderBy(i =>
			(path.levels[i].m_transform.localPosition + path.levels[i].transform.parent.localPosition + path.Offset - f.m_transform.localPosition).sqrMagnitude).First()));
		if (pins.Any()) yield return "friends on the map: " + string.Join(", ", pins.OrderBy(p => p));
	}
}
