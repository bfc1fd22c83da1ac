// Stand-in for the Unity engine: audio clip with a length and no sample data.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		AudioClip()
		{
		}

		/// <summary>Length in seconds.</summary>
		public float length { get; private set; }

		/// <summary>There is no decoding, so a clip can play unless its download failed.</summary>
		public bool isReadyToPlay { get; private set; }

		/// <summary>Not Unity API: a blank placeholder clip (the host and WWW make these).</summary>
		public static AudioClip Create(string name, float length, bool readyToPlay = true)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = length;
			clip.isReadyToPlay = readyToPlay;
			return clip;
		}
	}
}
