/*
 * ScriptableObject pairing a path with equippable entries, registered for IN_GAME_EQUIPPABLE.
 */
using UnityEngine;
using System;

[Serializable]
public class EquippableEntryDataWrapper : ScriptableObject
{
	public string path;
	public EquippableEntryData data;
}
