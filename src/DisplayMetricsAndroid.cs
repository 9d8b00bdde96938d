/*
 * Reports the screen density, truncating Unity's Screen.dpi to an int.
 */
using UnityEngine;

public static class DisplayMetricsAndroid
{
	public static int DensityDPI { get { return (int)Screen.dpi; } }
}
