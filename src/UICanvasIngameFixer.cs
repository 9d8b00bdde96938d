/*
 * Keeps a child UI canvas rendering through the camera on this object, in ScreenSpaceCamera mode.
 * Because it runs every frame in the editor as well as in play, it also sets the canvas up when
 * the scene is edited; if no canvas is assigned, it takes the first child's Canvas.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UICanvasIngameFixer : MonoBehaviour
{
	public Canvas UICanvas;

	private void Start()
	{
	}

	private void Update()
	{
		if (this.UICanvas != null && this.UICanvas.worldCamera != base.GetComponent<Camera>())
		{
			if (Manager.Log)
			{
				Debug.Log("FIXING CANVAS");
			}
			this.UICanvas.worldCamera = base.GetComponent<Camera>();
			this.UICanvas.renderMode = RenderMode.ScreenSpaceCamera;
		}
		else if (this.UICanvas == null && base.transform.childCount > 0)
		{
			// The first child may have no Canvas; in that case UICanvas stays null and the lookup
			// is tried again next frame.
			this.UICanvas = base.transform.GetChild(0).GetComponent<Canvas>();
		}
	}
}
