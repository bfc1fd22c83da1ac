using System;

/// <summary>
/// Serializable container that the equipment wrapper holds for the equipment slots.
/// </summary>
[Serializable]
public class EquipmentData
{
	public EquippableSlot[] entries;
}
