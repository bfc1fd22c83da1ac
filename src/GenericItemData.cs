using System;

/// <summary>
/// Serializable container that the generic item wrapper holds for the items.
/// </summary>
[Serializable]
public class GenericItemData
{
	public Item[] entries;
}
