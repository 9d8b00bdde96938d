// Ad network stand-in: records banner shown/hidden and interstitials loaded/shown; serves no ads and never has a rewarded video.
using System;

public static class AdNetwork
{
	public static bool BannerShown { get; private set; }
	public static bool InterstitialLoaded { get; private set; }
	public static int InterstitialsShown { get; private set; }
	public static int RewardedVideosAsked { get; private set; }

	public static void ShowBanner() { BannerShown = true; }
	public static void HideBanner() { BannerShown = false; }
	public static void LoadInterstitial() { InterstitialLoaded = true; }
	public static void ShowInterstitial() { if (InterstitialLoaded) { InterstitialLoaded = false; InterstitialsShown++; } }
	public static void ShowRewardedVideo(Action<bool> done) { RewardedVideosAsked++; done(false); }
}
