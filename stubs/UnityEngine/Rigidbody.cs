// Stand-in for the Unity engine: rigid body marker (no physics simulation).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
	}
}
