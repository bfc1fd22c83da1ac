using UnityEngine;
using System;

/// <summary>
/// Asset wrapper that pairs the build settings with their path.
/// </summary>
[Serializable]
public class BuildDataSettingsWrapper : ScriptableObject
{
	public string path;
	public BuildDataSettings data;
}
