// Stand-in for the Unity engine: low-pass filter settings as plain data (no sound output).
namespace UnityEngine
{
	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
		public float lowpassResonaceQ = 1f;
	}
}
