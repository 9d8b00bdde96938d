/*
 * Each PlayEffect call adds a new AudioSource to one GameObject, made on first use and kept across
 * scene loads, and files it under the next id from a counter. SetPitch, SetVolume and Stop find a
 * source by that id and do nothing for an unknown one. Finished or destroyed sources are swept out
 * at the start of each PlayEffect, so an id stops resolving once its sound has ended.
 */
using System.Collections.Generic;
using UnityEngine;

//plays the effects of AudioDictionary.instance, each on its own AudioSource known by an id; nothing plays while the effects are off
public static class SoundsManager
{
	static readonly Dictionary<int, AudioSource> playing = new Dictionary<int, AudioSource>();
	static GameObject speaker;
	static int lastId;

	/// <summary>
	/// Returns -1 when no source is made, including for an unknown clip name; any negative pitch,
	/// the default included, plays at 1.
	/// </summary>
	public static int PlayEffect(string name, float pitch = -1, bool loop = false)
	{
		if (!Manager.Instance.Effects || AudioDictionary.instance == null)
			return -1;
		AudioClip clip = AudioDictionary.instance.GetSound(name);
		if (clip == null)
			return -1;
		// Loops over a copy of the keys because removing from the dictionary while enumerating its
		// Keys would throw.
		foreach (int id in new List<int>(playing.Keys))
			if (playing[id] == null || !playing[id].isPlaying)
			{
				Object.Destroy(playing[id]);
				playing.Remove(id);
			}
		if (speaker == null)
		{
			speaker = new GameObject("SoundsManager");
			Object.DontDestroyOnLoad(speaker);
		}
		AudioSource source = speaker.AddComponent<AudioSource>();
		source.clip = clip;
		source.pitch = pitch < 0 ? 1 : pitch;
		source.loop = loop;
		source.Play();
		playing[++lastId] = source;
		return lastId;
	}

	//plays the effect unless it is playing already
	public static void PlayEffectSolo(string name)
	{
		foreach (AudioSource s in playing.Values)
			if (s != null && s.isPlaying && s.clip.name.ToUpperInvariant() == name.ToUpperInvariant())
				return;
		PlayEffect(name);
	}

	public static void SetPitch(int id, float pitch)
	{
		if (Source(id) != null)
			Source(id).pitch = pitch;
	}

	public static void SetVolume(int id, float volume)
	{
		if (Source(id) != null)
			Source(id).volume = volume;
	}

	public static void Stop(int id)
	{
		if (Source(id) != null)
			Source(id).Stop();
	}

	static AudioSource Source(int id)
	{
		AudioSource source;
		playing.TryGetValue(id, out source);
		return source;
	}
}
