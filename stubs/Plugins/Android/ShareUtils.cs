// Stand-in for the share plugin's Java class (com.VelteVio.Utils.ShareUtils): OpenImageShareDialog would open
// Android's share sheet for the image file; here it records the file and the dialog's title, and logs them.
using UnityEngine;

[JavaClass("com.VelteVio.Utils.ShareUtils")]
public class ShareUtilsStandIn : JavaStandIn
{
	public static string LastFile, LastTitle;

	public override object CallStatic(string method, object[] args)
	{
		if (method != "OpenImageShareDialog") return base.CallStatic(method, args);
		LastFile = (string)args[0];
		LastTitle = (string)args[1];
		Debug.Log("Share dialog \"" + LastTitle + "\": " + LastFile);
		return null;
	}
}
