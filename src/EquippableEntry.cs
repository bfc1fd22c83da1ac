/*
 * A store row for an equippable item tied to a slot. Refresh reads the player's inventory count
 * for the item. An unowned item shows Unlock with its base price and coin icon, and an owned one
 * shows Activate or the active label with the price and icon cleared. A click buys an unowned item
 * and equips it on success, or equips an owned one, then saves and refreshes the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class EquippableEntry : SimplePurchasableData
{
	[RequireType(typeof(EquippableItem))]
	public ManagedEntryRef item;
	[RequireType(typeof(EquippableSlot))]
	public ManagedEntryRef slot;
	public string description;
	[RequireType(typeof(Texture2D))]
	public AssetManagerRef icon;

	protected override Transform CreateIfValid()
	{
		return (Transform)UnityEngine.Object.Instantiate(AssetManager.instance.GetAsset<Transform>("EquippableEntry"));
	}

	public override void Refresh(Transform t)
	{
		Dictionary<string,object> tokens = new Dictionary<string, object>();
		tokens["icon"] = icon;
		string newHeader = "Unlock";
		int itemCount = InventoryManager.instance.GetItemCount(item.id);
		string coinString = string.Empty;
		if (itemCount != 0)
		{
			// The slot array holds the equipped item's id, which is compared against the item
			// ref's int conversion.
			if (EquipmentManager.instance.equipmentSlots[slot.id] == (int)item)
			{
				newHeader = "Currenly Active";
			}
			else
			{
				newHeader = "Activate";
			}
			coinString = "clearMUIImage";
		}
		else
		{
			coinString = "restoreMUIImage";
		}
		tokens["header"] = newHeader;
		tokens["description"] = description;
		tokens["money_icon"] = coinString;
		string coinCount = baseCurrencyCost.ToString();
		if (itemCount != 0)
		{
			coinCount = string.Empty;
		}
		tokens["price"] = coinCount;
		tokens["button"] = new MUIButton.ButtonReplacementData( new MUIClickCallback(PurchaseClickCallback), this);
		Util.DoReplacements (t, tokens);
	}

	public void PurchaseClickCallback(MUIElement element)
	{
		int itemCount = InventoryManager.instance.GetItemCount(item.id);
		if (itemCount == 0)
		{
			if (!InventoryManager.instance.AttemptPurchase(baseCurrencyCost, premiumCurrencyCost, item.id))
			{
				PurchaseFailure();
			}
			else
			{
				// The item is equipped only after AttemptPurchase succeeds.
				EquipmentManager.instance.equipmentSlots[slot.id] = (int)item;
			}
		}
		else if (itemCount == 1 && EquipmentManager.instance.equipmentSlots[slot.id] != (int)item)
		{
			EquipmentManager.instance.equipmentSlots[slot.id] = (int)item;
		}
		// The save runs even when the purchase failed or nothing changed.
		SaveDataInterface.Save();
		RefreshEntries(element);
	}
}
