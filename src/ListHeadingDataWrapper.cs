using UnityEngine;
using System;

/// <summary>
/// Asset wrapper that pairs the list heading data with its path.
/// </summary>
[Serializable]
public class ListHeadingDataWrapper : ScriptableObject
{
	public string path;
	public ListHeadingData data;
}
