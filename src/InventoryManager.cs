using System.Collections.Generic;

/// <summary>
/// Base for the saved inventory: two currencies and item counts by id.
/// </summary>
public abstract class InventoryManager : Saveable
{
	public static InventoryManager instance
	{
		get
		{
			return Singleton<InventoryManager>.instance;
		}
	}

	protected InventoryManager() {}

	internal abstract int baseCurrency { get; set; }
	internal abstract int premiumCurrency { get; set; }

	internal abstract bool AttemptPurchase(int baseCurrencyCost, int premiumCurrencyCost, ItemListing[] items);
	internal abstract Dictionary<int, int> GetItems();
	internal abstract int GetItemCount(int item);
	internal abstract int GetCountItemCost(int item);
	internal abstract int GetUpgradableItemLevel(int item);
	internal abstract UpgradableItemEntry GetUpgradableItemEntry(int item);
	internal abstract int GetMinimumItemLevel();
	internal abstract int GetNextUpgradeCost(int item);
	internal abstract ManagedEntry GetItem(int item);
	internal abstract void SetItemCount(int item, int count);

	#region Deprecated
	[System.Obsolete("Please use baseCurrency instead")]
	public abstract void AddBaseCurrency(int amount);
	[System.Obsolete("Please use premiumCurrency instead")]
	public abstract void AddPremiumCurrency(int amount);
	[System.Obsolete("Please use baseCurrency instead")]
	public abstract int GetBaseCurrency();
	[System.Obsolete("Please use premiumCurrency instead")]
	public abstract int GetPremiumCurrency();
	#endregion

	/// <summary>
	/// Buys one of the item, charged as the listing form decides.
	/// </summary>
	public bool AttemptPurchase(int baseCurrencyCost, int premiumCurrencyCost, int itemId)
	{
		ItemListing listing = new ItemListing();
		listing.id = itemId;
		listing.numberOfItems = 1;
		return AttemptPurchase(baseCurrencyCost, premiumCurrencyCost, new ItemListing[] { listing });
	}

	/// <summary>
	/// A first start has no currency and owns one of each equipment slot's default item, so the
	/// equipped item is also an owned one.
	/// </summary>
	public Dictionary<int, int> GetDefaultInventory(out int baseCurrency, out int premiumCurrency)
	{
		baseCurrency = 0;
		premiumCurrency = 0;
		Dictionary<int, int> items = new Dictionary<int, int>();
		EquipmentData equipment = (EquipmentData)JsonManager.JsonData[JsonAssetDictionary.EQUIPMENT_SLOTS];
		foreach (EquippableSlot slot in equipment.entries)
		{
			items[slot.defaultItem.id] = 1;
		}
		return items;
	}
}
