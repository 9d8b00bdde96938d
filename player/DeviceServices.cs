// The device services' part of the persistent objects: the analytics object (Anal with the GoogleAnalyticsV3 it
// reads) and the custom events server's address, a setting pointed at this machine (stubs/web/events.test).
using UnityEngine;

public static class DeviceServices
{
	public static void Persistent()
	{
		Anal.CUSTOM_EVENT_BASEURL = "http://events.test/";
		if (Anal.IsReady()) return;
		var go = new GameObject("Analytics");
		go.AddComponent<GoogleAnalyticsV3>();
		go.AddComponent<Analytics>();
		go.AddComponent<Anal>();
		Object.DontDestroyOnLoad(go);
	}
}
