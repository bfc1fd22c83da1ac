// Stand-in for the Unity engine: immediate-mode GUI that records what OnGUI draws and answers button presses the host asks for.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		/// <summary>Not Unity API: one line per item drawn this frame, e.g. "label: Score", "button: Play".</summary>
		public static readonly List<string> drawn = new List<string>();

		/// <summary>Not Unity API: the text of the button to press; cleared once an enabled button with it is drawn.</summary>
		public static string press;

		public static bool enabled = true;
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);

		/// <summary>Called by the engine before the OnGUI phase of each frame.</summary>
		internal static void BeginFrame()
		{
			drawn.Clear();
			enabled = true;
			color = Color.white;
			matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
		}

		/// <summary>Records a button and tells whether it was pressed (text compared without outer spaces, as the host's command line is trimmed).</summary>
		internal static bool Pressed(string text)
		{
			drawn.Add((enabled ? "button: " : "button (disabled): ") + text);
			if (!enabled || press == null || text.Trim() != press.Trim())
				return false;
			press = null;
			return true;
		}

		/// <summary>Records the window and draws its contents at once.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			drawn.Add("window: " + text);
			func(id);
			return clientRect;
		}

		public static void DragWindow()
		{
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			drawn.Add("texture: " + (image != null ? image.name : "(none)") + (color.a < 1f ? " (alpha " + color.a.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + ")" : ""));
		}
	}
}
