// Engine stand-in: Animator playing a controller graph built in code (AnimatorGraph: states with a length and
// StateMachineBehaviours; transitions from a state or from any state on a trigger or exit time).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	// The first state added is the default state.
	public class AnimatorGraph : RuntimeAnimatorController
	{
		public sealed class State { public string name; public float length; public StateMachineBehaviour[] behaviours; }
		public sealed class Transition
		{
			public State from, to;
			public string trigger;
			public float exitTime = -1f;
			public Transition OnTrigger(string name) { trigger = name; return this; }
			public Transition AtExit(float normalizedTime = 1f) { exitTime = normalizedTime; return this; }
		}
		public readonly List<State> states = new List<State>();
		public readonly List<Transition> transitions = new List<Transition>();
		public State defaultState;

		public State AddState(string name, float length = 1f, params StateMachineBehaviour[] behaviours)
		{
			var s = new State { name = name, length = length, behaviours = behaviours };
			states.Add(s);
			if (defaultState == null) defaultState = s;
			return s;
		}
		// from null: from any state (never to the state it is in).
		public Transition AddTransition(string from, string to)
		{
			var t = new Transition { from = from == null ? null : Find(from), to = Find(to) };
			transitions.Add(t);
			return t;
		}
		public State Find(string name) { return states.Find(s => s.name == name) ?? throw new ArgumentException("no state " + name); }
	}

	public class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public struct AnimatorStateInfo
	{
		readonly string name;
		public float length { get; }
		public float normalizedTime { get; }
		internal AnimatorStateInfo(string name, float length, float time) { this.name = name; this.length = length; normalizedTime = length > 0f ? time / length : 1f; }
		public bool IsName(string n) { return name != null && (n == name || n == "Base Layer." + name); }
	}

	// Runs in Update by Time.deltaTime * speed. Its runtime state is not copied by Instantiate and restarts
	// from the default state after the animator is disabled, as in Unity.
	public class Animator : MonoBehaviour
	{
		[NonSerialized] AnimatorGraph.State current;
		[NonSerialized] float time;
		readonly HashSet<string> triggers = new HashSet<string>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorGraph.State s = current ?? (runtimeAnimatorController as AnimatorGraph)?.defaultState;
			return new AnimatorStateInfo(s?.name, s?.length ?? 0f, s == current ? time : 0f);
		}

		// Transitions are taken before and after the state's time advances (exit time is met in the frame it is reached).
		void Update()
		{
			var g = runtimeAnimatorController as AnimatorGraph;
			if (g?.defaultState == null) return;
			if (current == null) Go(g.defaultState);
			Next(g);
			time += Time.deltaTime * speed;
			foreach (StateMachineBehaviour b in current.behaviours) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
			Next(g);
		}

		void Next(AnimatorGraph g)
		{
			AnimatorGraph.Transition t = g.transitions.Find(x => x.from == null && x.to != current && Ready(x)) ?? g.transitions.Find(x => x.from == current && Ready(x));
			if (t == null) return;
			if (t.trigger != null) triggers.Remove(t.trigger);
			Go(t.to);
		}

		bool Ready(AnimatorGraph.Transition t)
		{
			return (t.trigger == null || triggers.Contains(t.trigger))
				&& (t.exitTime < 0f || GetCurrentAnimatorStateInfo(0).normalizedTime >= t.exitTime - 1e-4f);
		}

		// Unity's order: the new state is entered, then the old one is exited.
		void Go(AnimatorGraph.State to)
		{
			AnimatorGraph.State old = current;
			AnimatorStateInfo was = GetCurrentAnimatorStateInfo(0);
			current = to; time = 0f;
			foreach (StateMachineBehaviour b in to.behaviours) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
			if (old != null) foreach (StateMachineBehaviour b in old.behaviours) b.OnStateExit(this, was, 0);
		}

		void OnDisable() { current = null; triggers.Clear(); bools.Clear(); ints.Clear(); }
	}
}
