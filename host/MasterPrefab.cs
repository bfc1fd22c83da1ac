using UnityEngine;

/// <summary>
/// "Prefabs/MasterObject": MasterObject with the managers that start-up and the game look up.
/// </summary>
public static class MasterPrefab
{
	public static GameObject Build()
	{
		return global::Build.Prefab(() => global::Build.Object("MasterObject", null, typeof(MasterObject)));
	}
}
