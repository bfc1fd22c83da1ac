using UnityEngine;
using System;

/// <summary>
/// Asset wrapper that pairs the review settings with their path.
/// </summary>
[Serializable]
public class ReviewSettingsDataWrapper : ScriptableObject
{
	public string path;
	public ReviewSettingsData data;
}
