using UnityEngine;

/// <summary>
/// The project's log calls, handed on to the engine's console.
/// </summary>
public static class GeneratedPlugin
{
	public static void DebugLog(object message)
	{
		Debug.Log(message);
	}

	public static void DebugLogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void DebugLogError(object message)
	{
		Debug.LogError(message);
	}
}
