/*
 * Gathers static helpers. They load a texture from a URL into a RawImage, fetch friend profile
 * pictures through the Facebook Graph API with a shared texture cache, read the date from a web
 * response header, and compare vectors. They also find the nearest Canvas, read a query parameter,
 * read typed JSON values with fallbacks, and pick the camera that renders a layer. The image
 * helpers run coroutines on a MonoBehaviour supplied by the caller, so a load stops if that object
 * is destroyed. A Facebook lookup first asks the Graph API for a picture URL, then downloads it
 * through _FillImage, which stores the texture in the cache.
 */
using Facebook;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Utils
{
	/// <summary>
	/// Keyed by friend id and created lazily by whichever helper runs first. It lives for the whole
	/// session and is never trimmed.
	/// </summary>
	private static Dictionary<string, Texture> fbPics = null;

	public static void FillImage(RawImage image, string url, Texture fallback, MonoBehaviour mono, string cache = null)
	{
		if (image == null)
		{
			return;
		}
		// The fallback shows straight away, so the image is never blank while the download runs.
		image.texture = fallback;
		mono.StartCoroutine(Utils._FillImage(image, url, fallback, cache));
	}

	private static IEnumerator _FillImage(RawImage image, string url, Texture fallback, string cache = null)
	{
		WWW w = new WWW(url);
		yield return w;
		// An error text of "null" in any case is counted as success, the same as no error.
		if (w.error == null || w.error.ToLowerInvariant().Equals("null"))
		{
			if (w.texture != null)
			{
				if (cache != null)
				{
					if (Utils.fbPics == null)
					{
						Utils.fbPics = new Dictionary<string, Texture>();
					}
					// This replaces the fallback placeholder that GetFacebookImage stored under
					// the same key.
					Utils.fbPics[cache] = w.texture;
					if (Manager.Log)
					{
						Debug.Log("added image to cache for user " + cache);
					}
				}
				// The image may have been destroyed during the download; Unity's null check
				// catches that.
				if (image != null)
				{
					image.texture = w.texture;
				}
			}
		}
	}

	public static void GetFacebookImage(this RawImage image, string friendID, Texture fallback, MonoBehaviour mono)
	{
		if (image == null)
		{
			return;
		}
		if (Utils.fbPics == null)
		{
			Utils.fbPics = new Dictionary<string, Texture>();
		}
		// Because the fallback is cached below before the request starts, a repeat call while the
		// request is pending, or after it failed, reuses the fallback and starts no new request.
		if (Utils.fbPics.ContainsKey(friendID) && Utils.fbPics[friendID] != null)
		{
			image.texture = Utils.fbPics[friendID];
			if (Manager.Log)
			{
				Debug.Log("set image from cache for user " + friendID);
			}
		}
		else
		{
			if (Manager.Log)
			{
				Debug.Log("no image in cache for user " + friendID);
			}
			image.texture = fallback;
			Utils.fbPics[friendID] = fallback;
			// redirect=false makes the Graph API answer with JSON that holds data.url, not with
			// the image bytes.
			FB.API("/" + friendID + "/picture?width=100&height=100&redirect=false", HttpMethod.GET, delegate(FBResult result)
			{
				if (result != null && (result.Error == null || result.Error.ToLowerInvariant().Equals("null")))
				{
					if (Manager.Log)
					{
						Debug.Log("GetFacebookImage " + result.Text);
					}
					JSONNode json = JSON.Parse(result.Text);
					if (json["data"]["url"] != null)
					{
						string pictureUrl = json["data"]["url"].Value;
						mono.StartCoroutine(Utils._FillImage(image, pictureUrl, fallback, friendID));
					}
				}
			}, null);
		}
	}

	public static void GetDate(Action<DateTime, bool> callback, MonoBehaviour mono, bool requestOverInternet)
	{
		mono.StartCoroutine(Utils._GetDate(callback, requestOverInternet));
	}

	private static IEnumerator _GetDate(Action<DateTime, bool> callback, bool requestOverInternet)
	{
		WWW request = null;
		if (requestOverInternet)
		{
			request = new WWW("http://www.google.com");
		}
		// With no request, or no usable header, the callback gets the local clock and safeTime
		// false.
		DateTime result = DateTime.Now;
		float reqTime = Time.realtimeSinceStartup;
		bool safeTime = false;
		if (requestOverInternet)
		{
			// Waits frame by frame for up to 5 seconds of real time; an unfinished request is then
			// treated as having no header.
			while (!request.isDone && Time.realtimeSinceStartup - reqTime < 5f)
			{
				yield return 0;
			}
			try
			{
				if (request.isDone && request.responseHeaders != null && request.responseHeaders.ContainsKey("DATE"))
				{
					safeTime = DateTime.TryParse(request.responseHeaders["DATE"], out result);
					if (!safeTime)
						result = DateTime.Now;
				}
			}
			catch
			{
				safeTime = false;
			}
		}
		if (callback != null)
		{
			callback(result, safeTime);
		}
	}

	/// <summary>
	/// A negative round compares raw components. Otherwise each component is rounded first, so with
	/// round 2, 1.004 and 0.996 both become 1.00 and count as equal.
	/// </summary>
	public static bool Approximately(this Vector3 a, Vector3 b, int round = -1)
	{
		if (round < 0)
		{
			return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z);
		}
		return Mathf.Approximately((float)Math.Round((double)a.x, round), (float)Math.Round((double)b.x, round)) && Mathf.Approximately((float)Math.Round((double)a.y, round), (float)Math.Round((double)b.y, round)) && Mathf.Approximately((float)Math.Round((double)a.z, round), (float)Math.Round((double)b.z, round));
	}

	public static Canvas FindCanvas(Transform t)
	{
		return Utils._FindCanvas(t);
	}

	/// <summary>
	/// The check starts at t itself and walks up through its parents, returning null at the root if
	/// no Canvas is found.
	/// </summary>
	private static Canvas _FindCanvas(Transform t)
	{
		Canvas canvas = t.GetComponent<Canvas>();
		if (canvas != null)
		{
			return canvas;
		}
		if (t.parent != null)
		{
			return Utils._FindCanvas(t.parent);
		}
		return null;
	}

	/// <summary>
	/// For example, the query "?a=1&amp;b=2" with key "b" returns "2". Pairs that don't split into
	/// exactly two parts on '=' are skipped, and the value is returned as it appears in Uri.Query.
	/// </summary>
	public static string GetUriParam(string uri, string key, string fallback)
	{
		Uri parsed = new Uri(uri);
		string[] pairs = parsed.Query.TrimStart(new char[]
		{
			'?'
		}).Split(new char[]
		{
			'&'
		});
		foreach (string pair in pairs)
		{
			string[] parts = pair.Split(new char[]
			{
				'='
			});
			if (parts.Length == 2 && parts[0].Equals(key))
			{
				return parts[1];
			}
		}
		return fallback;
	}

	public static bool TryReadJSON(JSONNode value, string fallback, out string var)
	{
		if (value != null)
		{
			var = value.Value;
			return true;
		}
		var = fallback;
		return false;
	}

	/// <summary>
	/// If the conversion throws, the fallback is returned along with false, the same result as a
	/// missing node.
	/// </summary>
	public static bool TryReadJSON(JSONNode value, int fallback, out int var)
	{
		if (value != null)
		{
			try
			{
				var = value.AsInt;
				return true;
			}
			catch
			{
				var = fallback;
				return false;
			}
		}
		var = fallback;
		return false;
	}

	public static bool TryReadJSON(JSONNode value, float fallback, out float var)
	{
		if (value != null)
		{
			try
			{
				var = value.AsFloat;
				return true;
			}
			catch
			{
				var = fallback;
				return false;
			}
		}
		var = fallback;
		return false;
	}

	public static bool TryReadJSON(JSONNode value, bool fallback, out bool var)
	{
		if (value != null)
		{
			try
			{
				var = value.AsBool;
				return true;
			}
			catch
			{
				var = fallback;
				return false;
			}
		}
		var = fallback;
		return false;
	}

	public static Camera GetRenderingCamera(GameObject obj)
	{
		Camera[] cameras = UnityEngine.Object.FindObjectsOfType<Camera>();
		// For example, layer 5 gives the mask bit 32. The first camera whose culling mask has that
		// bit wins, in the order FindObjectsOfType returns them.
		int layerBit = 1 << obj.layer;
		for (int i = 0; i < cameras.Length; i++)
		{
			if ((layerBit & cameras[i].cullingMask) != 0)
			{
				return cameras[i];
			}
		}
		return null;
	}
}
