/*
 * Base for purchasable list entries; PurchaseFailure shows a one-button dialog.
 */
using System;

[Serializable]
public abstract class InGamePurchasableData : ListEntryData
{
	protected InGamePurchasableData() {}

	public static void PurchaseFailure()
	{
		DialogManager.instance.DoOneButtonDialog("You need diamonds!", "Diamonds", null, "OK");
	}
}
