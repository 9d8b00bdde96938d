/// <summary>
/// Builds an update_user.php request from the base URL, the inherited user data and the app
/// version.
/// </summary>
public class Anal_BuyerEntered : CustomAnalyticsEvent
{
	public Anal_BuyerEntered()
	{
		
	}
	
	public override string BuildURL(string baseURL)
	{
		
		string url = string.Format("{0}update_user.php?{1}&app_version={2}", baseURL, userData.ToString(), appVersion_);
		return url;
	}
	
}
