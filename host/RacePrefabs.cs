using UnityEngine;

/// <summary>
/// The race level's prefabs (world, cars, collectables, bikes...) and scene objects.
/// </summary>
public static class RacePrefabs
{
	public static GameObject MainCamera()
	{
		return Build.Prefab(() =>
		{
			GameObject go = Build.Object("Main Camera", null, typeof(Camera));
			go.tag = "MainCamera";
			return go;
		});
	}

	public static Transform World()
	{
		return Build.Prefab(() => Build.Object("World", null)).transform;
	}

	/// <summary>Objects of the race level that the code finds by name.</summary>
	public static void BuildSceneObjects()
	{
	}
}
