// Engine stand-in: Camera (orthographic screen-to-world math), renderers, Bounds, Material, layers, particles and
// static batching. Nothing is drawn: values are stored and read back, bounds and points are computed.
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Nothing = 4 }

	public class Camera : MonoBehaviour
	{
		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main { get { Camera[] all = FindObjectsOfType<Camera>(); return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault(); } }
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * Screen.width / Screen.height;
			return transform.position + transform.rotation * new Vector3((p.x / Screen.width * 2f - 1f) * w, (p.y / Screen.height * 2f - 1f) * h, p.z);
		}

		// The frame is "rendered" after LateUpdate: the scripts on the camera's object get OnPostRender.
		void LateUpdate() { foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) if (mb != this && mb.enabled) Messages.Call(mb, "OnPostRender"); }
	}

	public struct Bounds
	{
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }
	}

	public class Material : Object { }

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		// The world box around the sprite's rect (pivot in the centre) as the transform places, turns and scales it.
		public Bounds bounds
		{
			get
			{
				Vector3 p = transform.position;
				if (sprite == null) return new Bounds(p, Vector3.zero);
				float hw = sprite.rect.width / sprite.pixelsPerUnit / 2f, hh = sprite.rect.height / sprite.pixelsPerUnit / 2f;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 4; i++)
				{
					Vector3 c = transform.TransformPoint(new Vector3(i % 2 == 0 ? -hw : hw, i < 2 ? -hh : hh, 0f));
					min = new Vector3(Mathf.Min(min.x, c.x), Mathf.Min(min.y, c.y), Mathf.Min(min.z, c.z));
					max = new Vector3(Mathf.Max(max.x, c.x), Mathf.Max(max.y, c.y), Mathf.Max(max.z, c.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class ParticleSystem : Component
	{
		public Color startColor { get; set; } = Color.white;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
	}

	public struct LayerMask
	{
		// Unity's built-in layers; any other name gets the next free user layer (8 and up) on first use.
		static readonly System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
		public static int NameToLayer(string name)
		{
			if (string.IsNullOrEmpty(name)) return -1;
			if (!names.Contains(name)) names.Add(name);
			return names.IndexOf(name);
		}
	}

	public static class StaticBatchingUtility { public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { } }
}
