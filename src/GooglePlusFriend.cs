/// <summary>
/// Plain record of one friend's id, name and picture, filled from the friends-list reply.
/// </summary>
public class GooglePlusFriend
{	
	public string id;
	public string name;
	public string pic;
	
	public GooglePlusFriend(string id, string name, string pic)
	{
		this.id = id;
		this.name = name;
		this.pic = pic;
	}
}
