using System;

/// <summary>
/// Reference by id to a ManagedEntry held in JsonManager's entry index.
/// </summary>
[Serializable]
public class ManagedEntryRef
{
	public int id;

	public static explicit operator int(ManagedEntryRef entryRef)
	{
		return entryRef.id;
	}
}
