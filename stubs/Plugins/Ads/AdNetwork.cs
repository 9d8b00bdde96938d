// Ad network stand-in: records (and logs) banner shown/hidden and interstitials loaded/shown; serves no ads and never has a rewarded video.
using System;
using UnityEngine;

public static class AdNetwork
{
	public static bool BannerShown { get; private set; }
	public static bool InterstitialLoaded { get; private set; }
	public static int InterstitialsShown { get; private set; }

	public static void ShowBanner() { BannerShown = true; Debug.Log("ads: banner shown"); }
	public static void HideBanner() { BannerShown = false; Debug.Log("ads: banner hidden"); }
	public static void LoadInterstitial() { InterstitialLoaded = true; Debug.Log("ads: interstitial loaded"); }
	public static void ShowInterstitial() { if (InterstitialLoaded) { InterstitialLoaded = false; InterstitialsShown++; Debug.Log("ads: interstitial shown"); } }
	public static void ShowRewardedVideo(Action<bool> done) { Debug.Log("ads: no rewarded video to show"); done(false); }
}
