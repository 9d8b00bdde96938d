/*
 * Lets code on any thread queue actions that run on Unity's main thread during Update. Init must
 * be called first, from the main thread; it creates the persistent host object and replaces both
 * lists, which drops any actions queued earlier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Threader : MonoBehaviour
{
	private static List<Action> runQueue = new List<Action>();

	private static List<Action> current = new List<Action>();

	private static Threader Instance = null;

	public static void Init()
	{
		GameObject gameObject = new GameObject("_Threader");
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		Threader.Instance = gameObject.AddComponent<Threader>();
		Threader.runQueue = new List<Action>();
		Threader.current = new List<Action>();
	}

	public static void RunOnUIThread(Action a)
	{
		lock (Threader.runQueue)
		{
			Threader.runQueue.Add(a);
		}
	}

	private void Update()
	{
		if (Threader.Instance == null)
		{
			return;
		}
		// The queue is copied and emptied under the lock, and the actions run after the lock is
		// released. An action that queues another one therefore doesn't block, and the new action
		// runs next frame.
		lock (Threader.runQueue)
		{
			Threader.current.Clear();
			Threader.current.AddRange(Threader.runQueue);
			Threader.runQueue.Clear();
		}
		foreach (Action action in Threader.current)
		{
			action();
		}
	}
}
