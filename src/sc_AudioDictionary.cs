/*
 * Looks up the AudioClips in the sounds array by name, without regard to case, through a map from
 * each upper-cased clip name to its array index. The map is built once, on Awake or Start,
 * whichever runs first, and GetSound rebuilds it if it is missing or empty. A component marked
 * Global assigns itself to AudioDictionary.instance on Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class sc_AudioDictionary : MonoBehaviour
{
	public AudioClip[] sounds;

	private Dictionary<string, int> audioDictionary = new Dictionary<string, int>();

	private bool initialized;

	public bool Global;

	private void Awake()
	{
		this.Initialize();
		if (this.Global)
		{
			AudioDictionary.instance = this;
		}
	}

	private void Start()
	{
		this.Initialize();
	}

	private void Initialize()
	{
		if (this.initialized)
		{
			return;
		}
		this.initialized = true;
		// The component needs no per-frame work, so it disables itself once the map is built.
		base.enabled = false;
		this.audioDictionary = new Dictionary<string, int>(this.sounds.Length);
		for (int i = 0; i < this.sounds.Length; i++)
		{
			// If two clips share a name in any case, the later index wins.
			this.audioDictionary[this.sounds[i].name.ToUpperInvariant()] = i;
		}
	}

	public AudioClip GetSound(string soundName)
	{
		// An empty sounds array leaves the map empty, so it is rebuilt on every call.
		if (!this.initialized || this.audioDictionary == null || this.audioDictionary.Keys.Count == 0)
		{
			this.initialized = false;
			this.Initialize();
		}
		try
		{
			// An unknown name logs an error and returns null, not an exception.
			return this.sounds[this.audioDictionary[soundName.ToUpperInvariant()]];
		}
		catch (KeyNotFoundException)
		{
			Debug.LogError("SOUND DICTIONARY: Key not found: " + soundName);
			return null;
		}
	}

	private bool Validate()
	{
		return true;
	}
}
