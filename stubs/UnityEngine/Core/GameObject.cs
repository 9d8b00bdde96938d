// Engine stand-in: GameObject (components, active state, tag, layer, finding by name, path and tag, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformComponent;
		internal bool keepOnLoad;
		bool activeSelfValue = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			SetName(name);
			bool rect = types.Any(t => t == typeof(RectTransform));
			transformComponent = rect ? new RectTransform() : new Transform();
			transformComponent.Attach(this);
			components.Add(transformComponent);
			Engine.AddRoot(this);
			foreach (Type t in types) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}

		public Transform transform { get { return transformComponent; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted here, where Unity throws for a tag not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is accepted here, where Unity reports an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool isStatic { get; set; }

		public void SetActive(bool value)
		{
			if (value == activeSelfValue || destroyed) return;
			bool before = activeInHierarchy;
			if (before) Engine.Deactivating(this);
			activeSelfValue = value;
			if (!before && activeInHierarchy) Engine.Activated(this);
		}
		internal void SetActiveQuiet(bool value) { activeSelfValue = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { req.m_Type0, req.m_Type1 })
					if (need == typeof(RectTransform)) MakeRectTransform();
					else if (need != null && GetComponent(need) == null) AddComponent(need);
			if (type == typeof(RectTransform)) return MakeRectTransform();
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}
		internal RectTransform MakeRectTransform()
		{
			if (transformComponent is RectTransform) return (RectTransform)transformComponent;
			var rect = new RectTransform();
			rect.Attach(this);
			rect.TakeOver(transformComponent);
			components[components.IndexOf(transformComponent)] = rect;
			transformComponent = rect;
			return rect;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents<T>());
			foreach (Transform c in go.transform.children) Collect(c.gameObject, includeInactive, list);
		}

		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) found |= Messages.Call(mb, method, value, true);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string first = path.Split('/')[0];
				foreach (GameObject root in Engine.Roots())
					if (root.name == first && root.activeInHierarchy)
					{
						Transform t = path == first ? root.transform : root.transform.Find(path.Substring(first.Length + 1));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Engine.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// An undefined tag just gives an empty array here, where Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;
		public RequireComponent(Type type) { m_Type0 = type; }
		public RequireComponent(Type type, Type type2) { m_Type0 = type; m_Type1 = type2; }
	}
}
