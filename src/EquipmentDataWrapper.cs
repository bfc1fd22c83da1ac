using UnityEngine;
using System;

/// <summary>
/// Asset wrapper that pairs the equipment slot data with its path.
/// </summary>
[Serializable]
public class EquipmentDataWrapper : ScriptableObject
{
	public string path;
	public EquipmentData data;
}
