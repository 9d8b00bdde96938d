// Engine stand-in: coroutines and what they may yield (null, seconds, end of frame, other coroutines, WWW, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal int doneFrame = int.MaxValue;
		public bool isDone { get { return Time.frameCount >= doneFrame; } }
		/// <summary>
		/// Stays at 0.9 until done in this stub, where Unity's value rises from 0 while the scene
		/// loads.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0.9f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly IEnumerator Root;
		internal readonly string MethodName;
		object waitingOn;
		float resumeAt;
		internal bool endOfFrame;
		internal int steppedFrame = -1;
		public bool Done { get; private set; }

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			Root = routine;
			MethodName = methodName;
			stack.Push(routine);
		}

		internal void Stop() { Done = true; owner.routines.Remove(this); }

		internal bool Ready
		{
			get
			{
				if (Done || endOfFrame || steppedFrame == Time.frameCount) return false;
				switch (waitingOn)
				{
					case null: return true;
					case WaitForSeconds _: return Time.time >= resumeAt;
					case Coroutine c: return c.Done;
					case AsyncOperation a: return a.isDone;
					case WWW w: return w.isDone;
					default: return true;
				}
			}
		}

		internal void Step()
		{
			steppedFrame = Time.frameCount;
			while (!Done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				waitingOn = null;
				endOfFrame = false;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				if (y is WaitForSeconds s) resumeAt = Time.time + s.seconds;
				if (y is WaitForEndOfFrame) endOfFrame = true;
				else if (y is YieldInstruction || y is WWW) waitingOn = y;
				return;
			}
		}
	}
}
