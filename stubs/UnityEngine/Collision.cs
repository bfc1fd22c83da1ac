// Stand-in for the Unity engine: collision details handed to OnCollisionEnter (no physics simulation).
namespace UnityEngine
{
	public class Collision
	{
		public Vector3 relativeVelocity { get; set; }
	}
}
