/*
 * Serializable array of equippable store entries, wrapped by EquippableEntryDataWrapper.
 */
using System;

[Serializable]
public class EquippableEntryData
{
	public EquippableEntry[] entries;
}
