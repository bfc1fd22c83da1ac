// Stand-in for the Unity engine: the listener's global volume and pause flag (no sound output).
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
