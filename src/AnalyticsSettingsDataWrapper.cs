using UnityEngine;
using System;

/// <summary>
/// Asset wrapper that pairs the analytics settings with their path.
/// </summary>
[Serializable]
public class AnalyticsSettingsDataWrapper : ScriptableObject
{
	public string path;
	public AnalyticsSettingsData data;
}
