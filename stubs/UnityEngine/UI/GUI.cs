// Engine stand-in: the immediate-mode GUI as plain storage (the last label drawn this frame can be read back).
namespace UnityEngine
{
	public static class GUI
	{
		public static string lastLabel { get; internal set; }
		public static void Label(Rect position, string text) { lastLabel = text; }
	}
}
