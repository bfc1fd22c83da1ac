using UnityEngine;
using System;

/// <summary>
/// Asset wrapper that pairs a store list with its path.
/// </summary>
[Serializable]
public class ListDataWrapper : ScriptableObject
{
	public string path;
	public ListData data;
}
