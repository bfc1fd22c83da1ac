using UnityEngine;
using System;

/// <summary>
/// Asset wrapper that pairs the automatic build settings with their path.
/// </summary>
[Serializable]
public class AutobuildDataWrapper : ScriptableObject
{
	public string path;
	public AutobuildData data;
}
