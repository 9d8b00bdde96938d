// Engine stand-in: Component, Behaviour and MonoBehaviour (coroutines, InvokeRepeating).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject owner;
		internal void Attach(GameObject go) { owner = go; }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		internal override string NameOf() { return owner != null ? owner.name : base.NameOf(); }
		internal override void SetName(string value) { if (owner != null) owner.name = value; else base.SetName(value); }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string t) { return owner.tag == t; }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (value == enabledValue) return;
				bool live = gameObject != null && gameObject.activeInHierarchy && !destroyed;
				if (live && !value) Engine.SetEnabled(this, false);
				enabledValue = value;
				if (live && value) Engine.SetEnabled(this, true);
			}
		}
		internal void RestoreEnabled(bool value) { enabledValue = value; }
		public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableCalled;
		internal readonly List<Coroutine> routines = new List<Coroutine>();

		/// <summary>
		/// Unlike Unity, which refuses with an error when the game object is inactive, this starts
		/// the coroutine anyway.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			var co = new Coroutine(this, routine, null);
			routines.Add(co);
			co.Step();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result = Messages.Invoke(this, methodName, value);
			if (!(result is IEnumerator e)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var co = new Coroutine(this, e, methodName);
			routines.Add(co);
			co.Step();
			return co;
		}
		public void StopCoroutine(string methodName) { foreach (Coroutine c in routines.ToArray()) if (c.MethodName == methodName) c.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in routines.ToArray()) c.Stop(); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
	}
}
