// Stand-in for the Android device's Java classes that the game calls: the Unity player's current activity and the
// screen-size helper plugin (the size category that Android computes from the screen's size in dp).
using UnityEngine;

[JavaClass("com.unity3d.player.UnityPlayer")]
public class UnityPlayerStandIn : JavaStandIn
{
	static readonly ActivityStandIn activity = new ActivityStandIn();
	public override object GetStatic(string field) { return field == "currentActivity" ? activity : base.GetStatic(field); }
}

public class ActivityStandIn : JavaStandIn { }

[JavaClass("com.VelteVio.Screen.ScreenSize")]
public class ScreenSizeStandIn : JavaStandIn
{
	public override object CallStatic(string method, object[] args)
	{
		if (method != "GetScreenCategory") return base.CallStatic(method, args);
		float scale = Screen.dpi / 160f;
		float large = Mathf.Max(Screen.width, Screen.height) / scale, small = Mathf.Min(Screen.width, Screen.height) / scale;
		return large >= 960 && small >= 720 ? "xlarge" : large >= 640 && small >= 480 ? "large" : large >= 470 && small >= 320 ? "normal" : "small";
	}
}
