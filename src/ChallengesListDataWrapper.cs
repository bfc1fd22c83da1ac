using UnityEngine;
using System;

/// <summary>
/// Asset wrapper that pairs the objectives list with its path.
/// </summary>
[Serializable]
public class ChallengesListDataWrapper : ScriptableObject
{
	public string path;
	public ChallengesListData data;
}
