using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills the pools before play: for each prefab it makes count instances through Pool, perFrame a
/// frame, then hands them all back so later Pool.Instantiate calls reuse them.
/// </summary>
public class PreseedManager : MonoBehaviour
{
	public Transform[] prefabs;
	public int count = 1;
	public int perFrame = 4;

	bool preseeded = false;

	public void Preseed()
	{
		preseeded = false;
		StartCoroutine(PreseedPools());
	}

	public bool IsPreseeded()
	{
		return preseeded;
	}

	IEnumerator PreseedPools()
	{
		int made = 0;
		foreach (Transform prefab in prefabs)
		{
			List<GameObject> instances = new List<GameObject>();
			for (int i = 0; i < count; i++)
			{
				instances.Add(Pool.Instantiate(prefab, Vector3.zero, Quaternion.identity).gameObject);
				if (++made % perFrame == 0)
					yield return 0;
			}
			foreach (GameObject go in instances)
				Pool.Destroy(go, prefab);
		}
		preseeded = true;
	}
}
