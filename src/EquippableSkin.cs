using System;

/// <summary>
/// A bike skin; skin names the bike prefab the race spawns when this skin is equipped.
/// </summary>
[Serializable]
public class EquippableSkin : EquippableItem
{
	public string skin;
}
