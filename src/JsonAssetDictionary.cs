/*
 * Names the resource paths of the game's JSON text assets and pairs each path with a wrapper type
 * in NonSyncJsonDictionary. Other code uses the same constants as keys, as ChallengeManager does
 * when it reads JsonManager.JsonData with CHALLENGE_DATA and casts the result to ChallengeData.
 */
using System;
using System.Collections.Generic;

public class JsonAssetDictionary
{
	/// <summary>
	/// Every path is lower-case and ends in .json.txt. Keys are compared exactly, so any string
	/// used for lookup must match these constants.
	/// </summary>
	public const string ANALYTICS_SETTINGS = "assets/template/resources/analytics_settings.json.txt";
	public const string AUTOBUILD_SETTINGS = "assets/template/resources/autobuild_settings.json.txt";
	public const string REVIEW_SETTINGS = "assets/template/resources/review_settings.json.txt";
	public const string PURCHASE_SETTINGS = "assets/template/resources/purchase_settings.json.txt";
	public const string BUILD_DATA = "assets/template/resources/build_data.json.txt";

	public const string IN_GAME_CURRENCY_STORE_LIST = "assets/template/resources/in_game_currency_store_list.json.txt";
	public const string IN_GAME_COUNT_ITEM = "assets/template/resources/in_game_count_item.json.txt";

	public const string IN_GAME_EQUIPPABLE = "assets/template/resources/in_game_equippable.json.txt";
	public const string IN_GAME_UPGRADABLE_ITEM_ENTRIES = "assets/template/resources/in_game_upgradable_item.json.txt";

	// Equipment
	public const string EQUIPMENT_SLOTS = "assets/template/resources/equipment.json.txt";

	// Items
	public const string ITEMS_GENERIC = "assets/template/resources/items.json.txt";
	/// <summary>
	/// ITEMS_EQUIPPABLE maps to EquippableSkinDataWrapper, while IN_GAME_EQUIPPABLE maps to
	/// EquippableEntryDataWrapper.
	/// </summary>
	public const string ITEMS_EQUIPPABLE = "assets/template/resources/items_equippable.json.txt";

	// Challenges
	public const string CHALLENGE_DATA = "assets/template/resources/challenge_data.json.txt";
	public const string CHALLENGE_LIST = "assets/template/resources/challenge_list.json.txt";

	// List Heading data
	public const string HEADING_DATA = "assets/template/resources/list_headings.json.txt";

	/// <summary>
	/// Each of the fifteen path constants above appears here once. A new path needs both a constant
	/// and an entry here, and because the collection initializer calls Add, a repeated key throws
	/// when the type first loads.
	/// </summary>
	public static Dictionary<string, Type> NonSyncJsonDictionary = new Dictionary<string, Type>
	{
		{BUILD_DATA, typeof(BuildDataSettingsWrapper)},
		{AUTOBUILD_SETTINGS, typeof(AutobuildDataWrapper)},
		{ANALYTICS_SETTINGS, typeof(AnalyticsSettingsDataWrapper)},
		{REVIEW_SETTINGS, typeof(ReviewSettingsDataWrapper)},
		{PURCHASE_SETTINGS, typeof(PurchasingSettingsDataWrapper)},
		{IN_GAME_CURRENCY_STORE_LIST, typeof(ListDataWrapper)},
		{IN_GAME_COUNT_ITEM, typeof(PurchasableCountEntryDataWrapper)},
		{IN_GAME_EQUIPPABLE, typeof(EquippableEntryDataWrapper)},
		{IN_GAME_UPGRADABLE_ITEM_ENTRIES, typeof(UpgradableItemEntryDataWrapper)},
		{ITEMS_GENERIC, typeof(GenericItemDataWrapper)},
		{ITEMS_EQUIPPABLE, typeof(EquippableSkinDataWrapper)},
		{EQUIPMENT_SLOTS, typeof(EquipmentDataWrapper)},
		{CHALLENGE_DATA, typeof(ChallengeDataWrapper)},
		{CHALLENGE_LIST, typeof(ChallengesListDataWrapper)},
		{HEADING_DATA, typeof(ListHeadingDataWrapper)},
	};
}
