// Stand-in for the Unity engine: a layout option (layout is not computed).
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}
}
