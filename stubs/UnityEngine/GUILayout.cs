// Stand-in for the Unity engine: automatic-layout GUI; records labels and buttons through GUI, layout itself is not computed.
namespace UnityEngine
{
	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUI.drawn.Add("label: " + text);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUI.Pressed(text);
		}

		/// <summary>
		/// Width and Height drop their value here, while Unity's options carry the size into
		/// layout.
		/// </summary>
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static void FlexibleSpace()
		{
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}
	}
}
