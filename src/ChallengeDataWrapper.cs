/*
 * ScriptableObject pairing a path with challenge data; JsonAssetDictionary maps CHALLENGE_DATA to
 * it.
 */
using UnityEngine;
using System;

[Serializable]
public class ChallengeDataWrapper : ScriptableObject
{
	public string path;
	public ChallengeData data;
}
