/*
 * Singleton holding debug switches for the map and daily prizes.
 */
using UnityEngine;

public class DebugMode : MonoBehaviour
{
	public static DebugMode instance;
	public bool SkipMapOnFirstRun = false;
	public bool unlockAllDailyPrizes = false;

	void Awake()
	{
		instance = this;
	}
}
