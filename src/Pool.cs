using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses instances of a prefab. Destroy deactivates a pooled instance and keeps it for the next
/// Instantiate of the same prefab; objects that did not come from a pool are left to the caller.
/// </summary>
public static class Pool
{
	private static Dictionary<Transform, List<Transform>> freeInstances = new Dictionary<Transform, List<Transform>>();
	private static Dictionary<GameObject, Transform> prefabOfInstance = new Dictionary<GameObject, Transform>();

	public static Transform Instantiate(Transform prefab, Vector3 position, Quaternion rotation)
	{
		List<Transform> free;
		if (freeInstances.TryGetValue(prefab, out free))
		{
			while (free.Count > 0)
			{
				Transform reused = free[free.Count - 1];
				free.RemoveAt(free.Count - 1);
				if (reused != null)
				{
					reused.position = position;
					reused.rotation = rotation;
					reused.gameObject.SetActiveRecursively(true);
					return reused;
				}
			}
		}
		Transform instance = (Transform)Object.Instantiate(prefab, position, rotation);
		prefabOfInstance[instance.gameObject] = prefab;
		return instance;
	}

	/// <summary>
	/// Returns true when the object came from a pool and has gone back to it.
	/// </summary>
	public static bool Destroy(GameObject go)
	{
		Transform prefab;
		if (go == null || !prefabOfInstance.TryGetValue(go, out prefab))
		{
			return false;
		}
		return Destroy(go, prefab);
	}

	public static bool Destroy(GameObject go, Transform prefab)
	{
		if (go == null || prefab == null)
		{
			return false;
		}
		List<Transform> free;
		if (!freeInstances.TryGetValue(prefab, out free))
		{
			free = freeInstances[prefab] = new List<Transform>();
		}
		prefabOfInstance[go] = prefab;
		if (!free.Contains(go.transform))
		{
			go.SetActiveRecursively(false);
			free.Add(go.transform);
		}
		return true;
	}

	/// <summary>
	/// Destroys the idle instances and forgets every pool.
	/// </summary>
	public static void DestroyAllPools()
	{
		foreach (List<Transform> free in freeInstances.Values)
		{
			foreach (Transform t in free)
			{
				if (t != null)
				{
					Object.Destroy(t.gameObject);
				}
			}
		}
		freeInstances.Clear();
		prefabOfInstance.Clear();
	}
}
