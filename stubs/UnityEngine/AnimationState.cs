// Stand-in for the Unity engine: one clip's play state inside an Animation, advancing by Time.time.
namespace UnityEngine
{
	public class AnimationState
	{
		internal AnimationClip clip;
		public string name;
		public WrapMode wrapMode;

		// The time was baseTime at Time.time == mark; while enabled it runs on at speed.
		float baseTime;
		float mark;
		float speedValue = 1f;
		bool playing;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		float RawTime
		{
			get { return playing ? baseTime + (Time.time - mark) * speedValue : baseTime; }
		}

		/// <summary>Seconds into the clip. Like Unity's, Loop keeps counting past the length; ClampForever holds at it.</summary>
		public float time
		{
			get
			{
				Settle();
				float t = RawTime;
				return wrapMode == WrapMode.ClampForever && t > length ? length : t;
			}
			set
			{
				baseTime = value;
				mark = Time.time;
			}
		}

		public float speed
		{
			get { return speedValue; }
			set
			{
				baseTime = RawTime;
				mark = Time.time;
				speedValue = value;
			}
		}

		public bool enabled
		{
			get
			{
				Settle();
				return playing;
			}
			set
			{
				Settle();
				if (value == playing)
					return;
				baseTime = RawTime;
				mark = Time.time;
				playing = value;
			}
		}

		/// <summary>A clip that plays once stops and rewinds when its time has run out.</summary>
		void Settle()
		{
			bool once = wrapMode == WrapMode.Default || wrapMode == WrapMode.Once;
			if (playing && once && RawTime >= length)
				Rewind();
		}

		internal void Rewind()
		{
			playing = false;
			baseTime = 0f;
		}
	}
}
