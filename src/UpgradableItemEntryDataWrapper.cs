/*
 * ScriptableObject pairing a path with upgradable item entries for loading.
 */
using UnityEngine;
using System;

[Serializable]
public class UpgradableItemEntryDataWrapper : ScriptableObject
{
	public string path;
	public UpgradableItemEntryData data;
}
