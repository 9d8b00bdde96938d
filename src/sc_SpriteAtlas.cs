using System.Collections.Generic;
using UnityEngine;

//the game's sprites by name, each loaded once
public static class sc_SpriteAtlas
{
	static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	public static Sprite GetSprite(string name)
	{
		Sprite sprite;
		if (!sprites.TryGetValue(name, out sprite) || sprite == null)
			sprites[name] = sprite = Resources.Load<Sprite>(name);
		return sprite;
	}
}
