using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Friend marker that stores a name and id and loads that friend's Facebook picture into its image,
/// falling back to Manager's default image. Any exception from the load is caught and ignored.
/// </summary>
public class PuntatoreFriends : MonoBehaviour {

	public RectTransform m_transform;

	public RawImage image;
	public Material imageMaterial;

	string friendName = string.Empty;
	string id = string.Empty;

	void Awake()
	{
		m_transform = GetComponent<RectTransform>();
		image.material = imageMaterial;
	}

	public void SetFriend(string name, string id)
	{
		this.friendName = name;

		this.id = id;
		try
		{
			image.GetFacebookImage(id, Manager.Instance.DefaultImage, Manager.Instance);
		}
		catch{}
	}

	public override string ToString ()
	{
		return string.Format ("[PuntatoreFriends] {0} id: {1}", this.friendName, this.id);
	}
}
