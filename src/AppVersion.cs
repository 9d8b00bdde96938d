/*
 * Returns the version string the Unity player reports for this build.
 */
using UnityEngine;

public static class AppVersion
{
	public static string GetCurrentVersion()
	{
		return Application.version;
	}
}
