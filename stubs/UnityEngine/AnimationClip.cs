// Stand-in for the Unity engine: animation clip with a length and no curves.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		/// <summary>Length in seconds (the host sets it when it makes a clip).</summary>
		public float length { get; set; }
	}
}
