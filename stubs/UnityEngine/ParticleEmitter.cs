// Stand-in for the Unity engine: legacy particle emitter switch (no particles).
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}
}
