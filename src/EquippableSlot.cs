using System;

/// <summary>
/// An equipment slot; defaultItem is equipped, and owned, from the first start.
/// </summary>
[Serializable]
public class EquippableSlot : ManagedEntry
{
	public ManagedEntryRef defaultItem;
}
