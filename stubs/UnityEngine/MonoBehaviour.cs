// Stand-in for the Unity engine: MonoBehaviour with coroutines and Invoke, and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal float resumeTime;
		internal int yieldedFrame;
		internal bool atEndOfFrame;
		internal Coroutine waitingOn;
		internal WWW waitingWWW;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, live;
		[NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		[NonSerialized] internal readonly List<KeyValuePair<float, string>> invokes = new List<KeyValuePair<float, string>>();

		/// <summary>
		/// This starts even on an inactive object, unlike Unity, which refuses and logs an error.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { routine = routine, owner = this };
			coroutines.Add(co);
			EngineLoop.Advance(co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		public void Invoke(string methodName, float time)
		{
			invokes.Add(new KeyValuePair<float, string>(Time.time + time, methodName));
		}
	}
}
