// Engine stand-in: UnityEngine.Events (UnityEvent and UnityAction).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Invoke runs over a snapshot, so listeners changed mid-call apply next time.
	/// </summary>
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		internal List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
	}

	public class UnityEvent<T0>
	{
		internal List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
	}
}
