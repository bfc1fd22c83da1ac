// Stand-in for the Unity engine: plain audio source that plays by time (no sound output).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		/// <summary>Not Unity API: the latest plays (clip name, volume), oldest first, for the host and tests.</summary>
		public static readonly List<KeyValuePair<string, float>> played = new List<KeyValuePair<string, float>>();
		const int PlayedCap = 64;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public int priority = 128;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float dopplerLevel = 1f;
		public bool bypassEffects;
		public bool ignoreListenerVolume;

		// Play state: the clip position was startPos at Time.realtimeSinceStartup == mark (audio keeps playing when timeScale is 0); it runs on at |pitch| unless paused.
		[NonSerialized] bool playing;
		[NonSerialized] bool paused;
		[NonSerialized] float startPos;
		[NonSerialized] float mark;

		float Position
		{
			get { return paused ? startPos : startPos + (Time.realtimeSinceStartup - mark) * Math.Abs(pitch); }
		}

		bool Finished
		{
			get { return !loop && (clip == null || Position >= clip.length); }
		}

		public bool isPlaying
		{
			get { return playing && !paused && !Finished; }
		}

		/// <summary>Playback position in seconds (0 when stopped or finished).</summary>
		public float time
		{
			get
			{
				if (!playing || Finished)
					return 0f;
				return loop && clip.length > 0f ? Position % clip.length : Position;
			}
		}

		/// <summary>Starts the clip from the beginning, or resumes it after Pause.</summary>
		public void Play()
		{
			if (clip == null)
				return;
			if (!(playing && paused) || Finished)
				startPos = 0f;
			playing = true;
			paused = false;
			mark = Time.realtimeSinceStartup;
			Log(clip, volume);
		}

		public void Pause()
		{
			if (!isPlaying)
				return;
			startPos = Position;
			paused = true;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			startPos = 0f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null)
				Log(clip, volume);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip != null)
				Log(clip, volume);
		}

		/// <summary>Called by the engine when the object awakes.</summary>
		internal void EngineAwake()
		{
			if (playOnAwake)
				Play();
		}

		static void Log(AudioClip clip, float volume)
		{
			if (played.Count == PlayedCap)
				played.RemoveAt(0);
			played.Add(new KeyValuePair<string, float>(clip.name, volume));
		}
	}
}
