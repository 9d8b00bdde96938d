// Engine stand-in: UnityEngine.UI graphics (Graphic, Image, Text, RawImage, Shadow, Outline) holding their values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// SetNativeSize takes the sprite rect's pixel size as is, unlike Unity, which divides it by
	/// the sprite's pixels per unit relative to the canvas.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public Material material { get; set; }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Image : Graphic
	{
		public enum FillMethod { Horizontal, Radial360 }
		public enum OriginHorizontal { Left, Right }
		public enum Origin360 { Bottom, Right, Top, Left }
		public Sprite sprite { get; set; }
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		public int fillOrigin { get; set; }
		public float fillAmount { get; set; } = 1f;
		public bool preserveAspect { get; set; }
		public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height); }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public bool resizeTextForBestFit { get; set; }
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Shadow : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
	}
	public class Outline : Shadow { }
}
