// Stand-in for the Unity engine: Debug printing to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Every line printed, for the host and tests to read (not Unity API).</summary>
		public static event Action<string> logged;

		static void Print(string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			Console.WriteLine(line);
			if (logged != null) logged(line);
		}

		public static void Log(object message) { Print("", message); }

		public static void LogWarning(object message) { Print("Warning: ", message); }

		public static void LogError(object message) { Print("Error: ", message); }
	}
}
