// Engine stand-in: message methods found by name (private ones too), as Unity calls Awake, Update, SendMessage targets and the like.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static MethodInfo[] Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				list.AddRange(t.GetMethods(Flags | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod
					&& !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
			return cache[(type, name)] = list.ToArray();
		}

		public static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name).Length > 0; }

		// Calls the method; returns what it returned (an IEnumerator for a coroutine), or null.
		public static object Invoke(MonoBehaviour target, string name, object arg)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1)) ?? methods.FirstOrDefault();
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		// Calls a message; an IEnumerator result is run as a coroutine, as Unity does for Start and SendMessage targets.
		public static bool Call(MonoBehaviour target, string name, object arg = null, bool asCoroutine = true)
		{
			if (!Has(target, name)) return false;
			object result = Invoke(target, name, arg);
			if (asCoroutine && result is System.Collections.IEnumerator e && !target.destroyed) target.StartCoroutine(e);
			return true;
		}
	}
}
