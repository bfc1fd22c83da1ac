using System;

/// <summary>
/// Serializable container that the equippable item wrapper holds for the bike skins.
/// </summary>
[Serializable]
public class EquippableSkinData
{
	public EquippableSkin[] entries;
}
