// Stand-in for the Unity engine: plays named clips by time (no curves are sampled).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		// Clips and names are kept as plain lists so a cloned object gets its own play states.
		List<AnimationClip> clips = new List<AnimationClip>();
		List<string> clipNames = new List<string>();
		[NonSerialized] List<AnimationState> states;

		List<AnimationState> States
		{
			get
			{
				if (states == null || states.Count != clips.Count)
				{
					states = new List<AnimationState>();
					for (int i = 0; i < clips.Count; i++)
						states.Add(new AnimationState(clips[i], clipNames[i]));
				}
				return states;
			}
		}

		public AnimationState this[string name]
		{
			get { return States.Find(s => s.name == name); }
		}

		/// <summary>Adds the clip under the name; a clip already under that name is replaced.</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			List<AnimationState> all = States;
			int i = clipNames.IndexOf(newName);
			if (i >= 0)
			{
				clips[i] = clip;
				all[i].clip = clip;
				return;
			}
			clips.Add(clip);
			clipNames.Add(newName);
			all.Add(new AnimationState(clip, newName));
		}

		/// <summary>Plays the default clip, which is the first one added.</summary>
		public bool Play()
		{
			return clipNames.Count > 0 && Play(clipNames[0]);
		}

		/// <summary>Plays the named clip and stops the others; a clip already playing keeps its time.</summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState other in States)
			{
				if (other != state)
					other.Rewind();
			}
			state.enabled = true;
			return true;
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public void Stop()
		{
			foreach (AnimationState state in States)
				state.Rewind();
		}

		public IEnumerator GetEnumerator()
		{
			return States.ToArray().GetEnumerator();
		}
	}
}
