/*
 * Shared colors for link lines and double-letter tiles.
 */
using UnityEngine;

public static class ColorDictionary
{
	public static readonly Color LINK_LINE_COLOR = new Color(1f, 0.84f, 0.25f);

	public static readonly Color TILE_COLOR_DOUBLELETTER = new Color(0.55f, 0.8f, 1f);
}
