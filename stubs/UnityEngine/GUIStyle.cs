// Stand-in for the Unity engine: GUI text style settings as plain data.
namespace UnityEngine
{
	public class GUIStyle
	{
		public int fontSize;
	}
}
