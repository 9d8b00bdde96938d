// Engine stand-in: Instantiate's deep copy. The hierarchy is copied with its components; a component's serialized fields
// (public or [SerializeField]; every field of the engine's own components) are copied, and references into the copied
// hierarchy are pointed at the copies, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// Any other Object, such as a ScriptableObject, comes back as the same instance here.
			// Unity's Instantiate returns a new copy of it.
			if (source == null) return original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			bool active = copy.activeSelf;
			copy.SetActiveQuiet(false);
			foreach (var pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
			if (parent != null) copy.transform.SetParent(parent, false);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (var pair in map) if (pair.Value is Behaviour b) b.RestoreEnabled(((Behaviour)pair.Key).enabled);
			copy.SetActiveQuiet(active);
			Engine.Activated(copy);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name);
			Engine.RemoveRoot(go);
			go.tag = source.tag; go.layer = source.layer;
			go.SetActiveQuiet(source.activeSelf);
			if (source.transform is RectTransform sr) { RectTransform r = go.MakeRectTransform(); CopyFields(sr, r, typeof(RectTransform), map); }
			Transform t = go.transform;
			t.localPosition = source.transform.localPosition; t.localRotation = source.transform.localRotation; t.localScale = source.transform.localScale;
			map[source] = go; map[source.transform] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var made = (Component)Activator.CreateInstance(c.GetType(), true);
				made.Attach(go);
				if (made is Behaviour b) b.RestoreEnabled(false);
				go.components.Add(made);
				map[c] = made;
			}
			foreach (Transform child in source.transform.children)
			{
				if (child.destroyed) continue;
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.AttachQuiet(t);
			}
			Engine.AddRoot(go);
			return go;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					if (!engineType && !(f.IsPublic || f.IsDefined(typeof(SerializeField))) ) continue;
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType) && !engineType) continue;
					if (!engineType && f.FieldType.IsArray && f.FieldType.GetArrayRank() > 1) continue; // Unity doesn't serialize these
					f.SetValue(to, CopyValue(f.GetValue(from), map, engineType));
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool shallow)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, shallow), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) list.Add(CopyValue(item, map, shallow));
				return list;
			}
			// A field whose class is not marked serializable keeps the original's object here, so
			// both components share it. Unity does not serialize such a field, so its copy keeps
			// its own initial value.
			if (t.IsValueType || shallow || !t.IsSerializable) return v;
			object clone = Activator.CreateInstance(t, true);
			for (Type c = t; c != null && c != typeof(object); c = c.BaseType)
				foreach (FieldInfo f in c.GetFields(Fields))
					if (!f.IsInitOnly && !f.IsNotSerialized) f.SetValue(clone, CopyValue(f.GetValue(v), map, false));
			return clone;
		}
	}
}
