using System;

/// <summary>
/// The rows of a store list, in order, as references to their entries.
/// </summary>
[Serializable]
public class ListData
{
	public ManagedEntryRef[] entries;
}
