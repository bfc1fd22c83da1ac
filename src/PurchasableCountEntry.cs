/*
 * A store row for a stackable item. Refresh shows its header, description, base price and the
 * player's owned count, and binds the button to PurchaseClickCallback. Each click attempts one
 * purchase, shows the failure dialog if it fails, and refreshes the list so the count updates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PurchasableCountEntry : SimplePurchasableData
{
	[RequireType(typeof(Item))]
	public ManagedEntryRef item;

	public string header;
	public string description;
	[RequireType(typeof(Texture2D))]
	public AssetManagerRef icon;

	protected override Transform CreateIfValid()
	{
		return (Transform)UnityEngine.Object.Instantiate(AssetManager.instance.GetAsset<Transform>("PurchasableCountEntry"));
	}

	public override void Refresh(Transform t)
	{
		Dictionary<string,object> tokens = new Dictionary<string, object>();
		tokens["icon"] = icon;
		tokens["header"] = header;
		tokens["description"] = description;
		tokens["price"] = baseCurrencyCost.ToString();
		tokens["count"] = InventoryManager.instance.GetItemCount(item.id).ToString();
		tokens["button"] = new MUIButton.ButtonReplacementData( new MUIClickCallback(PurchaseClickCallback), this);
		Util.DoReplacements (t, tokens);
	}

	public void PurchaseClickCallback(MUIElement element)
	{
		// The costs and item id are read from the entry in element.customData, not from this.
		PurchasableCountEntry entry = (PurchasableCountEntry)element.customData;
		if (!InventoryManager.instance.AttemptPurchase(entry.baseCurrencyCost, entry.premiumCurrencyCost, entry.item.id))
		{
			PurchaseFailure();
		}
		RefreshEntries(element);
	}
}
