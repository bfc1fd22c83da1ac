using System;

/// <summary>
/// Base for every entry loaded from the JSON data; the id is unique across all entry types.
/// </summary>
[Serializable]
public class ManagedEntry
{
	public int id;
	public string displayName;
}
