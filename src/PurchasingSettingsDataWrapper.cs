/*
 * ScriptableObject pairing a path with purchase texts, registered for PURCHASE_SETTINGS.
 */
using UnityEngine;
using System;

[Serializable]
public class PurchasingSettingsDataWrapper : ScriptableObject
{
	public string path;
	public PurchasingSettingsData data;
}
