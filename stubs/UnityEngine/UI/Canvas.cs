// Engine stand-in: Canvas, CanvasGroup, CanvasScaler, layout groups and TextAnchor, holding their values.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>
	/// RenderMode and TextAnchor are numbered from 0 here, unlike Unity (ScreenSpaceCamera 1,
	/// MiddleLeft 3), and ForceUpdateCanvases does nothing.
	/// </summary>
	public enum RenderMode { ScreenSpaceCamera }
	public enum TextAnchor { MiddleLeft, MiddleCenter }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		float alpha_ = 1f;
		public float alpha { get { return alpha_; } set { alpha_ = Mathf.Clamp01(value); } } // kept between 0 and 1, as Unity keeps it
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public TextAnchor childAlignment { get; set; }
	}
	public class GridLayoutGroup : LayoutGroup
	{
		public int constraintCount { get; set; } = 2;
	}
	public class VerticalLayoutGroup : LayoutGroup
	{
		public bool childForceExpandHeight { get; set; } = true;
	}
}
