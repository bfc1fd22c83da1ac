// Stand-in for the Unity engine: light settings as plain data (no rendering).
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public float intensity = 1f;
	}
}
