/*
 * ScriptableObject pairing a path with count-item entries for JSON mapping.
 */
using UnityEngine;
using System;

[Serializable]
public class PurchasableCountEntryDataWrapper : ScriptableObject
{
	public string path;
	public PurchasableCountEntryData data;
}
