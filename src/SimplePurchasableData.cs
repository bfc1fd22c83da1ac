/*
 * Purchasable entry base that adds a base currency cost and a premium currency cost.
 */
using System;

[Serializable]
public abstract class SimplePurchasableData : InGamePurchasableData
{
	public int baseCurrencyCost;
	public int premiumCurrencyCost;
}
