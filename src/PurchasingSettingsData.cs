/*
 * Serializable group of purchase message strings, mostly in numbered pairs such as
 * failedToPurchase1 and failedToPurchase2.
 */
using System;

[Serializable]
public class PurchasingSettingsData
{
	public string gettingInfoText;
	public string purchasingItemText;
	public string itemPurchased;
	public string failedToConnect1;
	public string failedToConnect12;
	public string failedToPurchase1;
	public string failedToPurchase2;
	public string purchaseCancelled1;
	public string purchaseCancelled2;
	public string androidInAppBillingNotAvailable1;
	public string androidInAppBillingNotAvailable2;
}
