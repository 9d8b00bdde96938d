// Engine stand-in: assets. Resources.Load reads text files under Assets/Resources, gives blank placeholder art for
// sprites and textures and blank one-second audio clips (the art and audio are missing), and prefabs from builders
// the player registers; the plainest AssetBundle; WWW, served from stubs/web.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(byte[] data) { this.data = data; }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}

	public class Texture : Object
	{
		public int width { get; set; } = 64;
		public int height { get; set; } = 64;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// Leaves the pixels unchanged. Unity copies the given screen area into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		/// <summary>
		/// Gives PNG bytes, where Unity encodes a JPEG.
		/// </summary>
		public byte[] EncodeToJPG() { return EncodeToPNG(); }
		public byte[] EncodeToPNG() { return Png.Encode(width, height, pixels); }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
		public float pixelsPerUnit { get; set; } = 100f;
		public static Sprite Blank(string name) { return new Sprite { name = name, texture = new Texture2D(100, 100) { name = name } }; }
	}
	public static class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; prefabs.Remove(path); }
		internal static void Forget() { foreach (GameObject p in prefabs.Values) Engine.DestroyNow(p); prefabs.Clear(); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			// Any path gives a blank sprite, texture or clip here, even when no asset lies behind
			// it. Unity's Resources.Load gives null for a missing asset.
			if (type == typeof(Sprite)) return Sprite.Blank(path);
			if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(64, 64) { name = path };
			if (type == typeof(AudioClip)) return AudioClip.Create(path, 44100, 1, 44100, false);
			if (prefabBuilders.ContainsKey(path) && (type == typeof(Object) || type == typeof(GameObject)))
			{
				if (!prefabs.TryGetValue(path, out GameObject p) || p == null) prefabs[path] = p = Engine.BuildPrefab(prefabBuilders[path]);
				return p;
			}
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string file = FindFile(path);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			return null;
		}
		static string FindFile(string path)
		{
			string full = Path.Combine(Engine.ProjectRoot, "Assets", "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
		}
		public static void UnloadAsset(Object asset) { }
	}

	public class AssetBundle : Object
	{
		public Object mainAsset { get; private set; }
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			return new AssetBundleCreateRequest { assetBundle = FromBytes(binary), doneFrame = Time.frameCount + 1 };
		}
		internal static AssetBundle FromBytes(byte[] binary) { return new AssetBundle { mainAsset = new TextAsset(binary) }; }
		public T[] LoadAllAssets<T>() where T : Object { return mainAsset is T t ? new[] { t } : new T[0]; }
		/// <summary>
		/// Frees nothing here. Unity unloads the bundle, and its loaded assets too when the
		/// argument is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}
	public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }

	public static class Caching
	{
		internal static readonly HashSet<string> cached = new HashSet<string>();
		public static bool IsVersionCached(string url, int version) { return cached.Contains(url + "#" + version); }
	}

	public sealed class WWW
	{
		readonly byte[] data;
		readonly int readyFrame;
		readonly bool bundle;
		public string url { get; }
		public WWW(string url) : this(url, false) { }
		// Offline, no server answers: an error and no headers. Else what the server is sent (its URL) is appended to
		// server-log.txt in the data folder, a line a request.
		WWW(string url, bool bundle)
		{
			this.url = url;
			this.bundle = bundle;
			readyFrame = Time.frameCount + 1;
			responseHeaders = new Dictionary<string, string>();
			if (Application.internetReachability == NetworkReachability.NotReachable) { error = "Could not resolve host"; return; }
			File.AppendAllText(Path.Combine(Application.persistentDataPath, "server-log.txt"), "GET " + url + "\n");
			string file = Engine.WebFile(url);
			if (file != null) data = File.ReadAllBytes(file);
			else error = "404 Not Found";
			responseHeaders["DATE"] = DateTime.UtcNow.ToString("r");
			if (data != null) responseHeaders["STATUS"] = "HTTP/1.1 200 OK";
		}
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			var w = new WWW(url, true);
			if (w.error == null) Caching.cached.Add(url + "#" + version);
			return w;
		}
		public bool isDone { get { return Time.frameCount >= readyFrame; } }
		public string error { get; }
		public string text { get { return isDone && data != null ? Encoding.UTF8.GetString(data) : ""; } }
		public Dictionary<string, string> responseHeaders { get; }
		/// <summary>
		/// A blank 64 by 64 texture whatever the downloaded bytes hold. Unity decodes the
		/// downloaded image.
		/// </summary>
		public Texture2D texture { get { return isDone && data != null ? new Texture2D(64, 64) { name = url } : null; } }
		public AssetBundle assetBundle { get { return isDone && data != null ? AssetBundle.FromBytes(data) : null; } }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
		public void Dispose() { }
	}

	public sealed class WWWForm { }
}
