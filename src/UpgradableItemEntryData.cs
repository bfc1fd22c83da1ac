/*
 * Serializable array of upgrade entries, registered under IN_GAME_UPGRADABLE_ITEM_ENTRIES.
 */
using System;

[Serializable]
public class UpgradableItemEntryData
{
	public UpgradableItemEntry[] entries;
}
