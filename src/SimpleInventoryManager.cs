/*
 * Tracks item counts, a purchase history and two currencies, and persists them through the base
 * save dictionary. Setting either currency raises CurrencyUpdated. AttemptPurchase charges
 * currencies and grants ItemListings into both inventory and purchases, then saves. Catalog
 * lookups read entries from JsonManager. AddDefaults, Load and Save map state to the keys
 * baseCurrency, premiumCurrency, inventory and purchased, with dictionaries flattened to
 * key:value: text.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleInventoryManager : InventoryManager
{
    /// <summary>
    /// Static, so subscribers hear every instance; it fires on each currency set, even when the
    /// value is unchanged.
    /// </summary>
    public static event System.Action CurrencyUpdated;

    private int _baseCurrency;
    private int _premiumCurrency;
    internal override int baseCurrency
    {
        get
        {
            return _baseCurrency;
        }
        set
        {
            _baseCurrency = value;
            if(CurrencyUpdated != null)
                CurrencyUpdated();
        }
    }
    internal override int premiumCurrency
    {
        get
        {
            return _premiumCurrency;
        }
        set
        {
            _premiumCurrency = value;
            if(CurrencyUpdated != null)
                CurrencyUpdated();
        }
    }
	private Dictionary<int, int> inventory = new Dictionary<int, int>();
    private Dictionary<int, int> purchases = new Dictionary<int, int>();
	
	public SimpleInventoryManager() : base() {}
	
    private void AddItemListing( ItemListing[] items )
    {
        // Each listing adds numberOfItems to both counts, and repeated ids in one array add up.
        // Example: inventory {7:2} plus a listing of id 7 with 3 items gives {7:5}.
        foreach( ItemListing item in items )
        {
            if( inventory.ContainsKey( item.id ) )
            {
                inventory[ item.id ] += item.numberOfItems;
            }
            else
            {
                inventory[ item.id ] = item.numberOfItems;
            }

            if( purchases.ContainsKey( item.id ) )
            {
                purchases[ item.id ] += item.numberOfItems;
            }
            else
            {
                purchases[ item.id ] = item.numberOfItems;
            }
        }
    }

	//NOTE: If an item does not have a cost, pass 0
    internal override bool AttemptPurchase( int baseCurrencyCost, int premiumCurrencyCost, ItemListing[] items )
    {
        bool purchaseWasSuccessful = false;

        // Nothing is charged unless both costs can be paid. A zero cost never enters its branch,
        // so a free currency is neither charged nor counted as success here, and the items are
        // granted once.
        bool canPay = baseCurrencyCost <= baseCurrency && premiumCurrencyCost <= premiumCurrency;
        // Example: base 10, premium 0, costs 5 and 0 charges 5 base and grants once; costs 5 and 3
        // with premium 2 fail canPay and change nothing.
        if( baseCurrencyCost != 0 && canPay )
        {
            baseCurrency -= baseCurrencyCost;
            AddItemListing( items );
            purchaseWasSuccessful = true;
        }
        if( premiumCurrencyCost != 0 && canPay )
        {
            premiumCurrency -= premiumCurrencyCost;
            // When both costs are nonzero the base branch already granted the items, so this skips
            // a second grant.
            if( baseCurrencyCost == 0 )
                AddItemListing( items );
            purchaseWasSuccessful = true;
        }
        // A purchase with both costs zero always succeeds and grants the items.
        if( baseCurrencyCost == 0 && premiumCurrencyCost == 0 )
        {
            AddItemListing( items );
            purchaseWasSuccessful = true;
        }

        // CurrencyUpdated fires again here after the setters already fired, and a save follows
        // only on success.
        if( purchaseWasSuccessful )
        {
            if(CurrencyUpdated != null)
                CurrencyUpdated();

            SaveDataInterface.Save();
        }

        return purchaseWasSuccessful;
    }
    /// <summary>
    /// Returns the live dictionary, so caller edits change the inventory.
    /// </summary>
    internal override Dictionary<int, int> GetItems()
    {
        return inventory;
    }
    internal override int GetItemCount( int item )
    {
        // Items never added count as 0.
        if( inventory.ContainsKey( item ) )
            return inventory[ item ];
        else
            return 0;
    }

    internal override int GetCountItemCost(int item)
    {
        // The cost comes from the catalog entry, not from owned items; an unknown id or other
        // entry type gives 0.
        if (JsonManager.ManagedEntriesDictionary[typeof(PurchasableCountEntry)].ContainsKey(item))
        {
            PurchasableCountEntry entry = JsonManager.ManagedEntriesDictionary[typeof(PurchasableCountEntry)][item] as PurchasableCountEntry;
            if (entry != null)
            {
                return entry.baseCurrencyCost;
            }
        }
        return 0;
    }
    internal override int GetUpgradableItemLevel(int item)
    {
        if (JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)].ContainsKey(item))
        {
            UpgradableItemEntry upgradable = JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)][item] as UpgradableItemEntry;
            if (upgradable != null)
            {
                // The level comes from the catalog entry; an unknown id gives 0.
                return upgradable.GetLevelIndex();
            }
        }
        return 0;
    }
    internal override UpgradableItemEntry GetUpgradableItemEntry(int item)
    {
        if (JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)].ContainsKey(item))
        {
            // Returns null for an unknown id or an entry of another type.
            return JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)][item] as UpgradableItemEntry;
        }
        return null;
    }
    internal override int GetMinimumItemLevel()
    {
        // 100 is the start value; if no entry is below it, 0 is returned. Example: levels 3, 1, 4
        // give 1; no entries give 0.
        int min = 100;
        foreach(ManagedEntry manEntry in JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)].Values)
        {
            UpgradableItemEntry entry = manEntry as UpgradableItemEntry;
            if (entry != null)
            {
                if (entry.GetLevelIndex() < min)
                {
                    min = entry.GetLevelIndex();
                }
            }
        }
        if (min == 100)
        {
            // we didn't find anything
            return 0;
        }
        return min;
    }
    /// <summary>
    /// An unknown id or other entry type gives a cost of 0.
    /// </summary>
    internal override int GetNextUpgradeCost( int item )
    {
		if (JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)].ContainsKey(item))
		{
			UpgradableItemEntry upgradable = JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)][item] as UpgradableItemEntry;
			if (upgradable != null)
			{
                return upgradable.GetNextUpgradeCost();
            }
        }
        return 0;
    }
    internal override ManagedEntry GetItem( int item )
    {
        // An item needs an inventory key, even at count 0, and a ManagedEntry catalog entry;
        // otherwise null.
        if( inventory.ContainsKey( item ) )
        {
            if( JsonManager.ManagedEntriesDictionary[ typeof( ManagedEntry ) ].ContainsKey( item ) )
            {
                return JsonManager.ManagedEntriesDictionary[ typeof( ManagedEntry ) ][ item ];
            }
        }

        return null;
    }

    internal override void SetItemCount( int item, int count )
    {
        // Overwrites the count only; purchases and save data are left untouched.
        inventory[ item ] = count;
    }

    #region debug
    internal void AddItems( int item, int count )
    {
        // Adds to the current count, treating a missing item as 0.
        SetItemCount( item, GetItemCount( item ) + count );
    }
    #endregion
    #region utilities
    private string DictionaryToString( Dictionary<int, int> d )
    {
        // Example: {3:2, 5:1} becomes "3:2:5:1:" in enumeration order, with a trailing colon.
        string r = string.Empty;
        foreach( KeyValuePair<int, int> kvp in d )
        {
            r += kvp.Key;
            r += ":";
            r += kvp.Value;
            r += ":";
        }
        return r;
    }

    private Dictionary<int, int> StringToDictionary( string s )
    {
        // RemoveEmptyEntries drops the empty piece after the trailing colon; an empty string gives
        // an empty dictionary.
        string[] split = s.Split( new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries );
        Dictionary<int, int> d = new Dictionary<int, int>();
        for( int i = 0; i < split.Length; i += 2 )
        {
            // Pieces are read as key then value; an odd count, a duplicate key or non-numeric text
            // throws.
            d.Add( int.Parse( split[ i ] ), int.Parse( split[ i + 1 ] ) );
        }
        return d;
    }
    #endregion
	#region save/load

    public override void AddDefaults()
    {
        // The base defaults are added before these keys are registered.
        base.AddDefaults();

        int defaultBaseCurrency, defaultPremiumCurrency;
        // The default inventory and both starting currencies come from the base class; the
        // currency setters fire CurrencyUpdated.
        inventory = GetDefaultInventory(out defaultBaseCurrency, out defaultPremiumCurrency);
        purchases = new Dictionary<int, int>();
        baseCurrency = defaultBaseCurrency;
        premiumCurrency = defaultPremiumCurrency;

        AddDictionaryValue( "baseCurrency", baseCurrency );
        AddDictionaryValue( "premiumCurrency", premiumCurrency );
        AddDictionaryValue( "inventory", DictionaryToString( inventory ) );
        AddDictionaryValue( "purchased", DictionaryToString( purchases ) );
    }

    public override void Load()
    {
        base.Load();
    
        // The stored values must be an int for each currency and a string for each dictionary, or
        // these casts throw.
        baseCurrency = (int)GetDictionaryValue( "baseCurrency" );
        premiumCurrency = (int)GetDictionaryValue( "premiumCurrency" );
        inventory = StringToDictionary( (string)GetDictionaryValue( "inventory" ) );
        purchases = StringToDictionary( (string)GetDictionaryValue( "purchased" ) );
    }

    public override void Save()
    {
        base.Save();

        // The current state overwrites the stored values under the same keys.
        SetDictionaryValue("baseCurrency", baseCurrency);
        SetDictionaryValue("premiumCurrency", premiumCurrency);
        SetDictionaryValue( "inventory", DictionaryToString( inventory ) );
        SetDictionaryValue( "purchased", DictionaryToString( purchases ) );
    }
	#endregion

    #region Deprecated
    [System.Obsolete("Please use baseCurrency instead")]
    public override void AddBaseCurrency( int amount )
    {
        // These obsolete wrappers go through the properties, so CurrencyUpdated still fires.
        baseCurrency += amount;
    }

    [System.Obsolete( "Please use premiumCurrency instead" )]
    public override void AddPremiumCurrency( int amount )
    {
        premiumCurrency += amount;
    }

    [System.Obsolete( "Please use baseCurrency instead" )]
    public override int GetBaseCurrency()
    {
        return baseCurrency;
    }

    [System.Obsolete( "Please use premiumCurrency instead" )]
    public override int GetPremiumCurrency()
    {
        return premiumCurrency;
    }
    #endregion
}
