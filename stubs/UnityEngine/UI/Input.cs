// Engine stand-in: Input (mouse, keys, device orientation), set by the player for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27, Space = 32 }
	/// <summary>
	/// Unlike Unity's DeviceOrientation, this stub lacks the Unknown, FaceUp and FaceDown values,
	/// so only these four orientations can be reported.
	/// </summary>
	public enum DeviceOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public static class Input
	{
		static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		public static DeviceOrientation deviceOrientation { get; private set; } = DeviceOrientation.Portrait;
		public static bool GetMouseButton(int button) { return held[button]; }
		public static bool GetMouseButtonDown(int button) { return down[button]; }
		public static bool GetMouseButtonUp(int button) { return up[button]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetMouseButton(int button, bool pressed)
		{
			if (held[button] == pressed) return;
			held[button] = pressed;
			if (pressed) down[button] = true; else up[button] = true;
		}
		public static void PressKey(KeyCode key) { keysDown.Add(key); }
		public static void SetDeviceOrientation(DeviceOrientation orientation) { deviceOrientation = orientation; }

		internal static void EndFrame()
		{
			System.Array.Clear(down, 0, 3); System.Array.Clear(up, 0, 3);
			keysDown.Clear();
		}
	}
}
