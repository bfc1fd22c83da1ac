// Stand-in for the Unity engine: particle system that plays by time (no particles).
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public bool loop = true;
		public float duration = 5f;
		[NonSerialized] bool playing;
		[NonSerialized] float startTime;

		/// <summary>Playing until stopped, or until duration has passed when not looping.</summary>
		public bool isPlaying
		{
			get { return playing && (loop || Time.time - startTime < duration); }
		}

		public void Play()
		{
			if (!isPlaying)
				startTime = Time.time;
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		/// <summary>Called by the engine when the object awakes.</summary>
		internal void EngineAwake()
		{
			if (playOnAwake)
				Play();
		}
	}
}
