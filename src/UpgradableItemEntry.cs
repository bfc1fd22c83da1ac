/*
 * A store row for a multi-tier upgrade. individualItems lists the tiers in order, and the current
 * level is how many leading tiers the player owns. Refresh shows the next tier's description and
 * price, or fullyUpgradedDescription with no price once every tier is owned, and lights one
 * upgradeN marker per owned tier. A click buys the next tier at its base price with no premium
 * cost, raises UpgradableItemPurchased on success, and refreshes the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class UpgradableItemPartialEntry
{
	[DefaultNameField]
	[RequireType(typeof(Item))]
	public ManagedEntryRef item;
	public string description;
	public int baseCurrencyCost;
}

[Serializable]
public class UpgradableItemEntry : InGamePurchasableData
{
	[DefaultNameField]
	public string header;
	[RequireType(typeof(Texture2D))]
	public AssetManagerRef icon;
	public UpgradableItemPartialEntry[] individualItems = new UpgradableItemPartialEntry[0];
	public string fullyUpgradedDescription = "This item is fully upgraded.";

	public static event Action UpgradableItemPurchased;

	protected override Transform CreateIfValid()
	{
		return (Transform)UnityEngine.Object.Instantiate(AssetManager.instance.GetAsset<Transform>("UpgradableItemEntry"));
	}

	public override void Refresh(Transform t)
	{
		int currentIndex = GetLevelIndex();
		string description = string.Empty;
		string coinCount = string.Empty;
		string coinString = string.Empty;
		// The entry is fully upgraded when the level index equals the tier count, which also
		// covers an empty individualItems array.
		if (currentIndex == individualItems.Length)
		{
			coinCount = string.Empty;
			coinString = "clearMUIImage";
			description = fullyUpgradedDescription;
		}
		else
		{
			description = individualItems[currentIndex].description;
			// N0 formats the price with group separators and no decimals, for example 12500 as
			// 12,500 in an English culture.
			coinCount = individualItems[currentIndex].baseCurrencyCost.ToString("N0");
			coinString = "restoreMUIImage";
		}
		Dictionary<string,object> tokens = new Dictionary<string, object>();
		tokens["icon"] = icon.name;
		tokens["header"] = header;
		tokens["description"] = description;
		tokens["price"] = coinCount;
		tokens["button"] = new MUIButton.ButtonReplacementData( new MUIClickCallback(PurchaseClickCallback), this);
		tokens["money_icon"] = coinString;

		for (int i=0; i<individualItems.Length; ++i)
		{
			// Example: with 3 tiers and level 2, upgrade0 and upgrade1 are shown and upgrade2 is
			// cleared.
			if (currentIndex > i)
			{
				tokens["upgrade" + i] = "restoreMUIImage";
			}
			else
			{
				tokens["upgrade" + i] = "clearMUIImage";
			}
		}
		Util.DoReplacements (t, tokens);
	}

	public void PurchaseClickCallback(MUIElement element)
	{
		int currentIndex = GetLevelIndex();
		if (currentIndex < individualItems.Length)
		{
			if (!InventoryManager.instance.AttemptPurchase(individualItems[currentIndex].baseCurrencyCost, 0, individualItems[currentIndex].item.id))
			{
				PurchaseFailure();
			}
			else if (UpgradableItemPurchased != null)
			{
				UpgradableItemPurchased();
			}
			RefreshEntries(element);
		}
	}

	public int GetLevelIndex()
	{
		int i = 0;
		// The loop stops at the first tier with zero owned, so owning tiers 0 and 2 but not tier 1
		// gives level 1.
		for (i=0; i<individualItems.Length; ++i)
		{
			UpgradableItemPartialEntry entry = individualItems[i];
			if (InventoryManager.instance.GetItemCount((int)entry.item) == 0)
			{
				break;
			}
		}
		return i;
	}

	public int GetNextUpgradeCost()
	{
		// The level index is the first unbought tier, so its price is the next upgrade's cost. It
		// returns 0 when fully upgraded.
		int upgradeIndex = GetLevelIndex();
		if (upgradeIndex < individualItems.Length)
		{
			return individualItems[upgradeIndex].baseCurrencyCost;
		}
		return 0;
	}

}
