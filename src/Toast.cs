/*
 * Logs the message and makes a Text object that is destroyed after duration plus twice the fade
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public static class Toast
{
	public static void ShowToast(string message, float duration, float fade)
	{
		Debug.Log("Toast: " + message);
		GameObject toast = new GameObject("Toast");
		toast.AddComponent<Text>().text = message;
		Object.Destroy(toast, duration + 2 * fade);
	}
}
