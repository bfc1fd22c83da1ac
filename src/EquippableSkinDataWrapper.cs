using UnityEngine;
using System;

/// <summary>
/// Asset wrapper that pairs the bike skin data with its path.
/// </summary>
[Serializable]
public class EquippableSkinDataWrapper : ScriptableObject
{
	public string path;
	public EquippableSkinData data;
}
