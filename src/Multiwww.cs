/*
 * Downloads from a list of URLs in order, moving to the next one after each failure, and reports a
 * single result. It handles either a plain WWW request or a versioned asset bundle loaded through
 * Unity's cache. A hidden GameObject that survives scene loads hosts the coroutine, and Return
 * destroys it before calling back. Attempt and _Attempt call each other, once per URL, until one
 * succeeds, the list runs out, or the device is offline.
 */
using System;
using System.Collections;
using UnityEngine;

public class MultiWWW
{
	private const int WWW_REQUEST = 0;

	private const int ASSET_BUNDLE = 1;

	private string[] urls;

	private Action<WWW> callbackWWW;

	private Action<AssetBundle> callbackAsset;

	private MonoBehaviour mono;

	private GameObject monoObject;

	private int index;

	/// <summary>
	/// 0 for a plain request, 1 for an asset bundle; set before Return can run.
	/// </summary>
	private int type = -1;

	private int asset_version;

	public MultiWWW(Action<WWW> callback, params string[] urls)
	{
		if (urls == null || urls.Length == 0)
		{
			// With no URLs the caller is called back at once with no result.
			this.callbackWWW = callback;
			this.type = WWW_REQUEST;
			this.Return(null);
			return;
		}
		this.callbackWWW = callback;
		this.callbackAsset = null;
		this.urls = urls;
		this.monoObject = new GameObject("MultiWWWmono");
		UnityEngine.Object.DontDestroyOnLoad(this.monoObject);
		this.mono = this.monoObject.AddComponent<MultiWWW.MultiWWWmono>();
		this.index = 0;
		this.type = WWW_REQUEST;
		this.Attempt();
	}

	public MultiWWW(Action<AssetBundle> callback, int version, params string[] urls)
	{
		if (urls == null || urls.Length == 0)
		{
			this.callbackAsset = callback;
			this.type = ASSET_BUNDLE;
			this.Return(null);
			return;
		}
		this.callbackAsset = callback;
		this.callbackWWW = null;
		this.asset_version = version;
		this.urls = urls;
		this.monoObject = new GameObject("MultiWWWmono");
		UnityEngine.Object.DontDestroyOnLoad(this.monoObject);
		this.mono = this.monoObject.AddComponent<MultiWWW.MultiWWWmono>();
		this.index = 0;
		this.type = ASSET_BUNDLE;
		this.Attempt();
	}

	private void Attempt()
	{
		// The chain ends with a null result when the URLs run out or the host object is gone or
		// inactive.
		if (this.urls.Length > this.index && this.mono != null && this.monoObject.activeInHierarchy)
		{
			this.mono.StartCoroutine(this._Attempt());
		}
		else
		{
			this.Return(null);
		}
	}

	private IEnumerator _Attempt()
	{
		WWW w = null;
		if (this.type == WWW_REQUEST)
		{
			// Being offline ends the whole chain at once; the remaining URLs are not tried.
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				w = new WWW(this.urls[this.index]);
			}
			else
			{
				this.Return(null);
				yield break;
			}
		}
		else if (this.type == ASSET_BUNDLE)
		{
			// A bundle can still load offline when this exact version is already in Unity's cache.
			if (Application.internetReachability != NetworkReachability.NotReachable || Caching.IsVersionCached(this.urls[this.index], this.asset_version))
			{
				w = WWW.LoadFromCacheOrDownload(this.urls[this.index], this.asset_version);
			}
			else
			{
				this.Return(null);
				yield break;
			}
		}
		// The index moves forward before the wait, so a failed attempt's retry uses the next URL.
		this.index++;
		if (w != null)
		{
			yield return w;
			if (string.IsNullOrEmpty(w.error))
			{
				// A bundle request counts as success only when a bundle was actually produced;
				// otherwise the next URL is tried.
				if (this.type == ASSET_BUNDLE && w.assetBundle != null)
				{
					this.Return(w);
					yield break;
				}
				if (this.type == WWW_REQUEST)
				{
					this.Return(w);
					yield break;
				}
			}
			w.Dispose();
			this.Attempt();
		}
		else
		{
			this.Return(null);
		}
		yield break;
	}

	private void Return(WWW result)
	{
		// The host is destroyed first; the WWW passed to the callback is a separate object and can
		// still be read.
		UnityEngine.Object.Destroy(this.monoObject);
		if (this.type == WWW_REQUEST && this.callbackWWW != null)
		{
			this.callbackWWW(result);
		}
		else if (this.type == ASSET_BUNDLE && this.callbackAsset != null)
		{
			if (result != null && result.assetBundle != null)
			{
				this.callbackAsset(result.assetBundle);
			}
			else
			{
				this.callbackAsset(null);
			}
		}
	}

	/// <summary>
	/// An empty component whose only job is to run coroutines.
	/// </summary>
	private class MultiWWWmono : MonoBehaviour
	{
	}
}
