/*
 * Serializable array of count-item store entries for IN_GAME_COUNT_ITEM.
 */
using System;

[Serializable]
public class PurchasableCountEntryData
{
	public PurchasableCountEntry[] entries;
}
