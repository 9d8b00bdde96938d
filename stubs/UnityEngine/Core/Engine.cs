// Engine stand-in: the runtime that Unity's player provides. It keeps the scene's objects, runs the lifecycle
// (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy), the frame loop in simulated time,
// coroutines, Invoke, deferred Destroy and scene loading. The player (player/) and the tests drive it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every frame advances exactly this much simulated time, where Unity measures each frame
		/// and its length varies.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		public static bool EchoLog = true;
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<(float at, Action action)> timed = new List<(float, Action)>();
		static List<Action> nextFrame = new List<Action>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static (string name, bool additive, AsyncOperation op)? pendingLoad;

		class Invocation { public MonoBehaviour target; public string method; public float at, rate; }

		static bool buildingPrefab;

		// The checkout's root: the folder above this program that holds Assets/ or stubs/.
		public static string ProjectRoot
		{
			get
			{
				foreach (string start in new[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
					for (var d = new System.IO.DirectoryInfo(start); d != null; d = d.Parent)
						if (System.IO.Directory.Exists(System.IO.Path.Combine(d.FullName, "stubs", "web")) || System.IO.Directory.Exists(System.IO.Path.Combine(d.FullName, "Assets", "Resources")))
							return d.FullName;
				return Environment.CurrentDirectory;
			}
		}

		// The file that a URL maps to under stubs/web/<host>/<path>, or null.
		public static string WebFile(string url)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || uri.Host.Length == 0) return null;
			string path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
			if (path.Length == 0 || path.EndsWith("/")) path += "index.html";
			string file = System.IO.Path.Combine(ProjectRoot, "stubs", "web", uri.Host, path);
			// A file for this exact query first, else the one for the path (a server script answering any query).
			if (uri.Query.Length > 1 && System.IO.File.Exists(file + uri.Query)) return file + uri.Query;
			return System.IO.File.Exists(file) ? file : null;
		}

		// A prefab: built outside the scene, with no lifecycle calls; its copies get them.
		internal static GameObject BuildPrefab(Func<GameObject> build)
		{
			buildingPrefab = true;
			try
			{
				GameObject p = build();
				foreach (GameObject go in roots.ToArray()) if (go == p.transform.root.gameObject) RemoveRoot(go);
				return p;
			}
			finally { buildingPrefab = false; }
		}

		// Scenes, in build order (Splash = 0, Home = 1, Game = 2).
		public static void RegisterScene(string name, Action build) { if (!sceneOrder.Contains(name)) sceneOrder.Add(name); sceneBuilders[name] = build; }
		public static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }
		public static string SceneName(int index) { return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null; }
		public static string LoadedScene { get; private set; }

		internal static AsyncOperation RequestLoad(string name, bool additive)
		{
			if (name == null || !sceneBuilders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return new AsyncOperation { doneFrame = 0 }; }
			var op = new AsyncOperation();
			pendingLoad = (name, additive, op);
			return op;
		}

		// Builds a scene now, as at the player's start.
		public static void LoadSceneNow(string name)
		{
			foreach (GameObject go in roots.ToArray()) if (!go.keepOnLoad) DestroyNow(go);
			LoadedScene = name;
			Time.levelLoadTime = Time.time;
			sceneBuilders[name]();
		}

		// Forgets every object and timer: a new run of the program (PlayerPrefs is read again from its file).
		public static void Reset()
		{
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear(); destroyQueue.Clear(); timed.Clear(); nextFrame.Clear(); invokes.Clear(); pendingLoad = null;
			LoadedScene = null;
			Time.ResetClock();
			PlayerPrefs.Forget();
			Resources.Forget();
			Application.quitting = false;
		}

		public static void RunSeconds(float seconds) { int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4); for (int i = 0; i < frames; i++) Step(); }
		public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) Step(); }

		// One frame of the player loop.
		public static void Step()
		{
			Time.Advance(FrameTime);
			List<Action> posted = nextFrame; nextFrame = new List<Action>();
			foreach (Action a in posted) Guard(a);
			foreach (var t in timed.Where(t => t.at <= Time.time).ToList()) { timed.Remove(t); Guard(t.action); }

			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				// FixedUpdate here can reach scripts whose Start has not run yet, because started
				// is not checked; Unity calls Start before a script's first FixedUpdate.
				foreach (MonoBehaviour mb in Live()) Messages.Call(mb, "FixedUpdate");
			}
			foreach (MonoBehaviour mb in Live()) StartIfNeeded(mb);
			foreach (MonoBehaviour mb in Live()) if (mb.started) Messages.Call(mb, "Update");
			foreach (MonoBehaviour mb in Behaviours(true)) foreach (Coroutine c in mb.routines.ToArray()) if (c.Ready) c.Step();
			foreach (Invocation inv in invokes.Where(i => i.at <= Time.time).ToList())
			{
				if (inv.target == null) { invokes.Remove(inv); continue; }
				if (inv.rate >= 0f) inv.at += Math.Max(inv.rate, 1e-4f); else invokes.Remove(inv);
				Messages.Call(inv.target, inv.method);
			}
			foreach (MonoBehaviour mb in Live()) if (mb.started) Messages.Call(mb, "LateUpdate");
			GUI.lastLabel = null;
			// OnGUI is called once per frame here, where Unity calls it several times per frame,
			// once for each GUI event such as layout and repaint.
			foreach (MonoBehaviour mb in Live()) if (mb.started) Messages.Call(mb, "OnGUI");
			foreach (MonoBehaviour mb in Behaviours(true)) foreach (Coroutine c in mb.routines.ToArray()) if (c.endOfFrame && !c.Done) { c.endOfFrame = false; c.Step(); }
			FlushDestroys();
			if (pendingLoad != null)
			{
				var load = pendingLoad.Value; pendingLoad = null;
				if (load.additive) sceneBuilders[load.name]();
				else LoadSceneNow(load.name);
				if (!load.additive) LoadedScene = load.name;
				// The operation completes on the frame after the load, where a Unity load can take
				// many frames.
				load.op.doneFrame = Time.frameCount + 1;
				foreach (MonoBehaviour mb in Live()) Messages.Call(mb, "OnLevelWasLoaded", SceneIndex(load.name));
			}
			Input.EndFrame();
		}

		static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

		// The next frame runs this first (how a native plugin's UnitySendMessage reaches the game).
		public static void Post(Action action) { nextFrame.Add(action); }
		public static void SendMessageNextFrame(string objectName, string method, string message)
		{
			Post(() =>
			{
				GameObject go = GameObject.Find(objectName);
				if (go == null) Debug.LogWarning("UnitySendMessage: no object " + objectName);
				else go.SendMessage(method, message, SendMessageOptions.DontRequireReceiver);
			});
		}
		internal static void At(float time, Action action) { timed.Add((time, action)); }

		// Sends OnApplicationPause / OnApplicationFocus / OnApplicationQuit and the like to every live script.
		public static void Broadcast(string method, object arg = null) { foreach (MonoBehaviour mb in Behaviours(false)) Messages.Call(mb, method, arg); }

		internal static IEnumerable<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToList(); }
		internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
		public static IEnumerable<GameObject> AllObjects()
		{
			var all = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Walk(r.transform, all);
			return all;
		}
		static void Walk(Transform t, List<GameObject> all) { if (t.destroyed) return; all.Add(t.gameObject); foreach (Transform c in t.children.ToArray()) Walk(c, all); }

		static List<MonoBehaviour> Behaviours(bool includeInactive)
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in AllObjects())
				if (includeInactive || go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
			return list;
		}
		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (MonoBehaviour mb in Behaviours(false))
				if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) yield return mb;
		}

		static void StartIfNeeded(MonoBehaviour mb)
		{
			if (mb.started || !mb.awoken) return;
			mb.started = true;
			Messages.Call(mb, "Start");
		}

		// Lifecycle hooks called by GameObject, Behaviour and Transform.
		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy && !buildingPrefab) Wake(mb);
		}
		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Messages.Call(mb, "Awake"); }
			if (!mb.destroyed && mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy) { mb.onEnableCalled = true; Messages.Call(mb, "OnEnable"); }
		}
		internal static void Activated(GameObject go)
		{
			if (!go.activeInHierarchy || buildingPrefab) return;
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
			foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.activeSelf) Activated(child.gameObject);
		}
		internal static void Deactivating(GameObject go, bool alreadyMoved = false)
		{
			foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.activeSelf) Deactivating(child.gameObject);
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					mb.StopAllCoroutines();
					if (mb.onEnableCalled) { mb.onEnableCalled = false; Messages.Call(mb, "OnDisable"); }
				}
		}
		internal static void SetEnabled(Behaviour b, bool on)
		{
			if (!(b is MonoBehaviour mb)) return;
			if (on) Wake(mb);
			else if (mb.onEnableCalled) { mb.onEnableCalled = false; Messages.Call(mb, "OnDisable"); }
		}

		internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }
		static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch) if (!o.destroyed) DestroyNow(o);
			}
		}
		public static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivating(go);
				DestroyTree(go);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				roots.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					if (mb.onEnableCalled) { mb.onEnableCalled = false; Messages.Call(mb, "OnDisable"); }
					if (mb.awoken) Messages.Call(mb, "OnDestroy", null, false);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}
		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); if (mb.awoken) Messages.Call(mb, "OnDestroy", null, false); }
				c.destroyed = true;
			}
			invokes.RemoveAll(i => i.target.gameObject == go);
			go.destroyed = true;
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate) { invokes.Add(new Invocation { target = mb, method = method, at = Time.time + time, rate = rate }); }
	}
}
