using System;

/// <summary>
/// An item that can be held in the inventory, counted by its id.
/// </summary>
[Serializable]
public class Item : ManagedEntry
{
}
