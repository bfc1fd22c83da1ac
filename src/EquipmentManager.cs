using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the equipped item of each equipment slot and saves it with the save data.
/// </summary>
public class EquipmentManager : Saveable
{
	const string SAVE_DATA_KEY = "equipmentSlots";

	public static EquipmentManager instance
	{
		get
		{
			return Singleton<EquipmentManager>.instance;
		}
	}

	/// <summary>
	/// Slot id to the id of the item equipped in it.
	/// </summary>
	public Dictionary<int, int> equipmentSlots = new Dictionary<int, int>();

	/// <summary>
	/// Each slot from the equipment data starts with its default item.
	/// </summary>
	public override void AddDefaults()
	{
		equipmentSlots = new Dictionary<int, int>();
		EquipmentData data = (EquipmentData)JsonManager.JsonData[JsonAssetDictionary.EQUIPMENT_SLOTS];
		foreach (EquippableSlot slot in data.entries)
		{
			equipmentSlots[slot.id] = slot.defaultItem.id;
		}
		AddDictionaryValue(SAVE_DATA_KEY, ToHashtable(equipmentSlots));
	}

	public override void Save()
	{
		SetDictionaryValue(SAVE_DATA_KEY, ToHashtable(equipmentSlots));
	}

	public override void Load()
	{
		equipmentSlots = new Dictionary<int, int>();
		foreach (DictionaryEntry pair in (Hashtable)GetDictionaryValue(SAVE_DATA_KEY))
		{
			equipmentSlots[Convert.ToInt32(pair.Key)] = Convert.ToInt32(pair.Value);
		}
	}

	/// <summary>
	/// Keys are stored as strings, so slot 7 is saved as "7".
	/// </summary>
	Hashtable ToHashtable(Dictionary<int, int> dictionary)
	{
		Hashtable table = new Hashtable();
		foreach (KeyValuePair<int, int> pair in dictionary)
		{
			table[pair.Key.ToString()] = pair.Value;
		}
		return table;
	}
}
