using System;

/// <summary>
/// An item that can be placed in an equipment slot.
/// </summary>
[Serializable]
public class EquippableItem : Item
{
}
