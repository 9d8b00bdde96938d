/*
 * Maps the real screen onto a virtual layout that is always 1280 units tall, and converts Android
 * dp sizes into that layout. Ratio and width are computed once and cached, with -1 meaning not yet
 * computed. GetBannerHeight asks a native helper for the screen size category on its first call.
 * IsTablet reads that stored category, so it returns false until GetBannerHeight has run once.
 */
using System;
using UnityEngine;

public class ScreenHelper
{
	private const float DEFAULT_DPI = 160f;

	private static bool gotScreenSize;

	private static string deviceSize = string.Empty;

	private static float _ScreenRatio = -1f;

	private static float _ScreenWidth = -1f;

	private static float _ScreenHeight = -1f;

	public static float ScreenRatio
	{
		get
		{
			if (ScreenHelper._ScreenRatio == -1f)
			{
				// For example, a 1920-pixel-tall screen gives 1280 / 1920 ≈ 0.667 virtual units
				// per pixel.
				ScreenHelper._ScreenRatio = ScreenHelper.ScreenHeight / (float)Screen.height;
			}
			return ScreenHelper._ScreenRatio;
		}
	}

	public static float ScreenWidth
	{
		get
		{
			if (ScreenHelper._ScreenWidth == -1f)
			{
				// For example, a 1080 × 1920 screen gives 1280 × 0.5625 = 720.
				ScreenHelper._ScreenWidth = ScreenHelper.ScreenHeight * ((float)Screen.width / (float)Screen.height);
			}
			return ScreenHelper._ScreenWidth;
		}
	}

	public static float AspectRatio
	{
		get
		{
			return (float)Screen.width / (float)Screen.height;
		}
	}

	public static float ScreenHeight
	{
		get
		{
			return 1280f;
		}
	}

	private static float DPI
	{
		get
		{
			// The density reported by DisplayMetricsAndroid is used first, then Screen.dpi, then
			// 160 when both report zero.
			if (DisplayMetricsAndroid.DensityDPI > 0)
			{
				return (float)DisplayMetricsAndroid.DensityDPI;
			}
			return (Screen.dpi != 0f) ? Screen.dpi : ScreenHelper.DEFAULT_DPI;
		}
	}

	private static float Scale
	{
		get
		{
			return ScreenHelper.DPI / ScreenHelper.DEFAULT_DPI;
		}
	}

	public static bool IsTablet()
	{
		return ScreenHelper.deviceSize.Equals("xlarge");
	}

	public static int DpToPixel(float dp)
	{
		// For example, 50 dp at 480 dpi gives a scale of 3: 150 + 0.5 = 150.5, which rounds up to
		// 151 pixels.
		return Mathf.CeilToInt(dp * ScreenHelper.Scale + 0.5f);
	}

	public static float GetBannerHeight()
	{
		float bannerHeight = 0f;
		if (!ScreenHelper.gotScreenSize)
		{
			ScreenHelper.gotScreenSize = true;
			AndroidJavaClass screenSize = new AndroidJavaClass("com.VelteVio.Screen.ScreenSize");
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			// The category is read once and kept in deviceSize for the rest of the session.
			ScreenHelper.deviceSize = screenSize.CallStatic<string>("GetScreenCategory", new object[]
			{
				activity
			});
		}
		if (!ScreenHelper.deviceSize.Equals("xlarge"))
		{
			bannerHeight = (float)ScreenHelper.DpToPixel(50f);
		}
		else
		{
			bannerHeight = (float)ScreenHelper.DpToPixel(90f);
		}
		// Turns real pixels into virtual units. Continuing the example above, 151 × 0.667 ≈ 100.7.
		return bannerHeight * ScreenHelper.ScreenRatio;
	}
}
