// Engine stand-in: the Java bridge (AndroidJavaClass, AndroidJavaObject) and SystemInfo. Java classes are C# stand-ins
// registered by class name; an AndroidJavaClass reaches the stand-in's statics (its factory gets no arguments).
// A class with no stand-in throws AndroidJavaException, as on a device without it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaException : Exception { public AndroidJavaException(string message) : base(message) { } }

	public abstract class JavaStandIn
	{
		public virtual object Call(string method, object[] args) { throw new AndroidJavaException("no such method " + method); }
		public virtual object CallStatic(string method, object[] args) { throw new AndroidJavaException("no such method " + method); }
		public virtual object GetStatic(string field) { throw new AndroidJavaException("no such field " + field); }
	}

	// Marks a JavaStandIn as the stand-in for that Java class; the registry finds it in the loaded assemblies.
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class JavaClassAttribute : Attribute { public readonly string Name; public JavaClassAttribute(string name) { Name = name; } }

	public static class AndroidJavaRegistry
	{
		static readonly Dictionary<string, Func<object[], JavaStandIn>> classes = new Dictionary<string, Func<object[], JavaStandIn>>();
		internal static JavaStandIn Create(string className, object[] args)
		{
			if (!classes.TryGetValue(className, out var create)) create = Find(className);
			if (create == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			return create(args);
		}
		static Func<object[], JavaStandIn> Find(string className)
		{
			try { System.Reflection.Assembly.Load("Plugins"); } catch (Exception) { }
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type t in assembly.GetTypes())
					if (typeof(JavaStandIn).IsAssignableFrom(t) && !t.IsAbstract && ((JavaClassAttribute)Attribute.GetCustomAttribute(t, typeof(JavaClassAttribute)))?.Name == className)
						return classes[className] = a => (JavaStandIn)Activator.CreateInstance(t, a == null ? new object[0] : new object[] { a });
			return null;
		}
	}

	// A JavaStandIn returned by a call comes back wrapped in an AndroidJavaObject.
	public class AndroidJavaObject : IDisposable
	{
		readonly JavaStandIn target;
		internal AndroidJavaObject(JavaStandIn target) { this.target = target; }
		public void Call(string method, params object[] args) { target.Call(method, args); }
		public void CallStatic(string method, params object[] args) { target.CallStatic(method, args); }
		public T CallStatic<T>(string method, params object[] args) { return To<T>(target.CallStatic(method, args)); }
		public T GetStatic<T>(string field) { return To<T>(target.GetStatic(field)); }
		static T To<T>(object v)
		{
			if (v is JavaStandIn s) v = new AndroidJavaObject(s);
			return v is T t ? t : v == null ? default(T) : (T)Convert.ChangeType(v, typeof(T));
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(AndroidJavaRegistry.Create(className, null)) { } }

	// This stand-in device.
	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string deviceUniqueIdentifier { get { return "0000standin0000device0000"; } }
	}
}
