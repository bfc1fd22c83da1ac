using UnityEngine;
using System;

/// <summary>
/// Asset wrapper that pairs the generic item data with its path.
/// </summary>
[Serializable]
public class GenericItemDataWrapper : ScriptableObject
{
	public string path;
	public GenericItemData data;
}
