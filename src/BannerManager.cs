/*
 * Singleton that forwards banner and interstitial calls to AdNetwork, showing an interstitial only
 * once the static allowInterstitial flag is set.
 */
using UnityEngine;

public class BannerManager : MonoBehaviour
{
	public static BannerManager Instance;
	public static bool allowInterstitial = false;

	void Awake()
	{
		Instance = this;
	}

	public void ShowBanner()
	{
		AdNetwork.ShowBanner();
	}

	public void HideBanner()
	{
		AdNetwork.HideBanner();
	}

	public void LoadInterstitial()
	{
		AdNetwork.LoadInterstitial();
	}

	public void ShowInterstitial()
	{
		// The flag is cleared before showing, so each grant of allowInterstitial lets exactly one
		// interstitial through.
		if (allowInterstitial)
		{
			allowInterstitial = false;
			AdNetwork.ShowInterstitial();
		}
	}
}
