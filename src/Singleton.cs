using UnityEngine;

/// <summary>
/// Finds and caches the scene's one component of type T (a subclass counts). It never creates one:
/// with none in the scene, instance is null and the search runs again on the next access.
/// </summary>
public static class Singleton<T> where T : Component
{
	private static T sInstance;

	public static T instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = Object.FindObjectOfType(typeof(T)) as T;
			}
			return sInstance;
		}
	}

	/// <summary>
	/// The same lookup, for callers that run where no game server object is present.
	/// </summary>
	public static T instanceNoServer
	{
		get { return instance; }
	}
}
