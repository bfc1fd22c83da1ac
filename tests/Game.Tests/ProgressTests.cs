/*
 * Drives the booted game through the statically imported TestPlayer commands to check diamonds,
 * inventory, the equipped skin, challenge scores and lifetime totals. Several tests quit with
 * EngineLoop.Quit and come back through TestPlayer.Restart and ToMainScreen, so only what
 * SaveDataInterface and PlayerPrefs kept can pass. The helpers read private state by reflection:
 * Count calls the inventory's non-public GetItemCount, and Row maps a store or objectives entry id
 * to its list row.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestPlayer;

/// <summary>Save data, store, challenges and lifetime stats (jobs 7, 8, 10, 11).</summary>
public class ProgressTests
{
	/// <summary>
	/// Entry ids as the game's data uses them; Count and GetScore take these ids, while SetScore
	/// takes the challenge's name instead.
	/// </summary>
	const int BlueBike = 1392210608, RedBike = 280781086, HeadStart100 = 1234826359, Magnet1 = 1405315730;
	const int Tourist = 107141974, Lazarus = 2129533717, Necromancer = 1704367896;

	/// <summary>
	/// GetItemCount is an instance method that is not public, so it is looked up with these binding
	/// flags and invoked on the singleton.
	/// </summary>
	static int Count(int item)
	{
		return (int)typeof(InventoryManager).GetMethod("GetItemCount", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(InventoryManager.instance, new object[] { item });
	}

	static int Diamonds { get { return InventoryManager.instance.GetBaseCurrency(); } }

	/// <summary>
	/// Single throws unless exactly one slot exists, so every read of the equipped skin also
	/// asserts that there is one slot.
	/// </summary>
	static int Equipped { get { return EquipmentManager.instance.equipmentSlots.Values.Single(); } }

	/// <summary>
	/// Clicks the button, waits until the screen's list has been handed its customData, then steps
	/// two more frames before callers read rows through Row.
	/// </summary>
	static MUIList OpenList(string button, MUIScreen screen)
	{
		Screen("click " + button);
		MUIList list = screen.GetComponentInChildren<MUIList>();
		TestPlayer.RunUntil(() => list.customData != null);
		Player.Frames(2);
		return list;
	}

	/// <summary>
	/// customData holds the list's ManagedEntryRef array in row order, so the index of the entry
	/// with the wanted id is the index of its dynamic element.
	/// </summary>
	static Transform Row(MUIList list, int entryId)
	{
		return list.GetDynamicElement(((ManagedEntryRef[])list.customData).ToList().FindIndex(r => r.id == entryId)).transform;
	}

	[Fact]
	public void FirstStartHasTheDefaultsAndTheDefaultInventory()
	{
		BootToMainScreen();
		Assert.Equal(0, Diamonds);
		// The saved inventory string reads "id:count:", here one BlueBike and nothing else.
		Assert.Equal(BlueBike + ":1:", SaveDataInterface.Get("SimpleInventoryManager_inventory"));
		Assert.Equal(BlueBike, Equipped);
		Assert.Equal(0, (int)SaveDataInterface.Get("TotalGamesTotal"));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void StateSurvivesQuittingAndRestartingTheProgram()
	{
		BootToMainScreen();
		InventoryManager.instance.AddBaseCurrency(3000);
		ChallengeManager.instance.SetScore("Tourist", 400);
		SaveDataInterface.Set("TotalDistanceTotal", 400);
		PlayerPrefs.SetFloat("Music Volume", 0.25f);
		OpenList("BtnStore", Progression.instance.store);
		// Equipping the unowned second skin buys it as well: afterwards the RedBike count is 1 and
		// its 2500 is gone.
		Screen("click BtnBuy 1");
		Screen("click BtnEquip 2");
		Player.Frames(2);
		// Switching back to an owned skin buys nothing, and must still be saved.
		Screen("click BtnEquip 1");
		EngineLoop.Quit();

		TestPlayer.Restart("game");
		ToMainScreen();
		// Worked total: 3000 added, 250 for the head start, 2500 for the red skin, then 100 paid
		// by the challenge that a second owned skin completes, leaves 350.
		Assert.Equal(3000 - 250 - 2500 + 100, Diamonds);
		Assert.Equal(1, Count(HeadStart100));
		Assert.Equal(1, Count(RedBike));
		Assert.Equal(BlueBike, Equipped);
		Assert.Equal(400, ChallengeManager.instance.GetScore(Tourist));
		Assert.Equal(400, (int)SaveDataInterface.Get("TotalDistanceTotal"));
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("Music Volume"));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void StoreSellsCountItemsTiersAndSkinsAndTheEquippedSkinRidesTheNextRace()
	{
		BootToMainScreen();
		InventoryManager.instance.AddBaseCurrency(3500);
		MUIList store = OpenList("BtnStore", Progression.instance.store);
		Screen("click BtnBuy 1");
		Assert.Equal(1, Count(HeadStart100));
		// 3500 minus 250 for one head start.
		Assert.Equal(3250, Diamonds);
		Screen("click BtnUpgrade 1");
		Assert.Equal(1, Count(Magnet1));
		Assert.Equal("Upgrade the magnet to last 6 seconds.", Row(store, 603094866).Find("Description").GetComponent<BitmapTextRenderer>().text);
		Screen("click BtnEquip 2");
		Assert.Equal(RedBike, Equipped);
		Screen("click BtnEquip 1");
		Assert.Equal(BlueBike, Equipped);
		Screen("click BtnEquip 2");
		Assert.Equal(RedBike, Equipped);
		// Owning a second skin completes the store's BreakOut Apprentice challenge, which pays 100.
		Assert.Equal(3250 - 500 - 2500 + 100, Diamonds);

		string screen = Screen("click BtnGoBack");
		Assert.Contains("[UIMainScreen]", screen);
		Screen("click BtnPlay");
		// The equipped skin's prefab is spawned as a clone of that name when the race starts.
		Assert.NotNull(GameObject.Find("BikeRed(Clone)"));
		Assert.Null(GameObject.Find("BikeBlue(Clone)"));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void PurchaseIsPaidWhenAffordableAndRefusedWithTheDialogOtherwise()
	{
		BootToMainScreen();
		InventoryManager.instance.AddBaseCurrency(300);
		Assert.True(InventoryManager.instance.AttemptPurchase(250, 0, HeadStart100));
		Assert.Equal(50, Diamonds);
		Assert.Equal(1, Count(HeadStart100));
		Assert.Equal(50, PlayerPrefs.GetInt("SimpleInventoryManager_baseCurrency"));

		OpenList("BtnStore", Progression.instance.store);
		// The third skin costs more than the 50 left, so the dialog appears and the wallet, the
		// inventory and the equipped skin stay as they were.
		Assert.Contains("Message: You need diamonds!", Screen("click BtnEquip 3"));
		Assert.Equal(50, Diamonds);
		Assert.Equal(0, Count(490147696));
		Assert.Equal(BlueBike, Equipped);
		Assert.False(InventoryManager.instance.AttemptPurchase(250, 0, HeadStart100));
		Assert.Equal(1, Count(HeadStart100));
	}

	[Fact]
	public void PurchaseWithBothCostsChargesEachOnceAndIsRefusedWhenEitherIsShort()
	{
		BootToMainScreen();
		// The loaded catalog entry is changed in place, so the head start now costs 250 diamonds
		// and 5 of the premium currency. First buy: 600/7 becomes 350/2. Second buy: 350 still
		// covers 250, but 2 is short of 5, so it is refused with the same message and nothing
		// moves.
		PurchasableCountEntry headStart = JsonManager.ManagedEntriesDictionary[typeof(PurchasableCountEntry)].Values.Cast<PurchasableCountEntry>().Single(e => e.item.id == HeadStart100);
		headStart.premiumCurrencyCost = 5;
		InventoryManager.instance.AddBaseCurrency(600);
		InventoryManager.instance.AddPremiumCurrency(7);
		OpenList("BtnStore", Progression.instance.store);
		Screen("click BtnBuy 1");
		Assert.Equal(1, Count(HeadStart100));
		Assert.Equal(350, Diamonds);
		Assert.Equal(2, InventoryManager.instance.GetPremiumCurrency());

		Assert.Contains("Message: You need diamonds!", Screen("click BtnBuy 1"));
		Assert.Equal(1, Count(HeadStart100));
		Assert.Equal(350, Diamonds);
		Assert.Equal(2, InventoryManager.instance.GetPremiumCurrency());
	}

	[Fact]
	public void NextUpgradeCostIsThePriceOfTheNextTierAndTheSaveCountGoesOnAfterARestart()
	{
		BootToMainScreen();
		UpgradableItemEntry magnet = (UpgradableItemEntry)JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)][603094866];
		// The first magnet tier costs 500; once it is bought the next one costs 1000.
		Assert.Equal(500, magnet.GetNextUpgradeCost());
		InventoryManager.instance.AddBaseCurrency(1000);
		OpenList("BtnStore", Progression.instance.store);
		Screen("click BtnUpgrade 1");
		Assert.Equal(1000, magnet.GetNextUpgradeCost());
		// Read before quitting; one Save after the restart must raise it by exactly one, so the
		// count is carried over rather than begun again.
		int saves = PlayerPrefs.GetInt(SaveDataInterface.SAVECOUNT_IDENTIFIER);
		EngineLoop.Quit();

		TestPlayer.Restart("game");
		ToMainScreen();
		SaveDataInterface.Save();
		Assert.Equal(saves + 1, PlayerPrefs.GetInt(SaveDataInterface.SAVECOUNT_IDENTIFIER));
	}

	[Fact]
	public void ChallengeScoresAreClampedAndACompletionPaysOnceAndOutlastsARestart()
	{
		BootToMainScreen();
		// SetScore takes the name and clamps: -2 stores 0, and Lazarus's 5 stores 1, which
		// completes it and pays 50. A later 0 leaves the score at 1.
		ChallengeManager.instance.SetScore("Necromancer", -2);
		Assert.Equal(0, ChallengeManager.instance.GetScore(Necromancer));
		ChallengeManager.instance.SetScore("Lazarus", 5);
		Assert.Equal(1, ChallengeManager.instance.GetScore(Lazarus));
		Assert.True(ChallengeManager.instance.IsComplete(Lazarus));
		Assert.Equal(50, Diamonds);
		ChallengeManager.instance.SetScore("Lazarus", 0);
		Assert.Equal(1, ChallengeManager.instance.GetScore(Lazarus));
		EngineLoop.Quit();

		TestPlayer.Restart("game");
		ToMainScreen();
		// After the restart, dropping the score and raising it again neither reopens the challenge
		// nor pays the 50 a second time.
		ChallengeManager.instance.SetScore("Lazarus", 0);
		ChallengeManager.instance.SetScore("Lazarus", 1);
		Assert.Equal(1, ChallengeManager.instance.GetScore(Lazarus));
		Assert.Equal(50, Diamonds);
	}

	[Fact]
	public void SaveablesStoreUnderTheirClassNamePrefix()
	{
		BootToMainScreen();
		InventoryManager.instance.AddBaseCurrency(7);
		ChallengeManager.instance.SetScore("Tourist", 12);
		SaveDataInterface.Save();
		Assert.Equal(7, PlayerPrefs.GetInt("SimpleInventoryManager_baseCurrency"));
		Assert.Equal(BlueBike + ":1:", PlayerPrefs.GetString("SimpleInventoryManager_inventory"));
		// Challenge data is saved as JSON keyed by the challenge id written as a string.
		Assert.Equal("{\"" + Tourist + "\":12}", PlayerPrefs.GetString("ChallengeManager_ChallengeData"));
		Assert.Equal("{\"367950746\":" + BlueBike + "}", PlayerPrefs.GetString("EquipmentManager_equipmentSlots"));
		// The first Save after a fresh boot leaves the save count at 1.
		Assert.Equal(1, PlayerPrefs.GetInt(SaveDataInterface.SAVECOUNT_IDENTIFIER));
	}

	[Fact]
	public void RaceCompletesAChallengeThatPaysNotifiesAndIsMarkedInTheObjectives()
	{
		BootToMainScreen();
		SaveDataInterface.Set("TotalGamesTotal", 1);
		// Set just below the total the ride must pass, so a short ride completes Tourist; the
		// games total of 1 skips the first-play tutorial.
		SaveDataInterface.Set("TotalDistanceTotal", 990);
		Screen("click BtnPlay");
		Screen("pedal 20");
		TestPlayer.RunUntil(() => ChallengeManager.instance.IsComplete(Tourist));
		Assert.Equal(50, Diamonds);
		// The completion notice with the challenge's heading is drawn by the next frame.
		Assert.Contains("Heading: Tourist", Screen("frames 1"));

		Screen("click PauseButton");
		Screen("click BtnMainMenu");
		MUIList objectives = OpenList("BtnObjectives", Progression.instance.objectives);
		Assert.True(Row(objectives, Tourist).Find("Complete").GetComponent<MUIElement>().enabled);
		Assert.False(Row(objectives, Lazarus).Find("Complete").GetComponent<MUIElement>().enabled);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void StatsAboutCreditsAndMoreGamesOpenFromTheMainScreenAndGoBack()
	{
		BootToMainScreen();
		SaveDataInterface.Set("TotalFinishesTotal", 3);
		SaveDataInterface.Set("TotalNeedlesTotal", 8);
		SaveDataInterface.Set("TotalGamesTotal", 4);
		SaveDataInterface.Set("TotalDistanceTotal", 1000);
		string stats = Screen("click BtnStats");
		Assert.Contains("TotalFinishesTotal: 3", stats);
		// AvgDistance is the lifetime distance over the games played: 1000 / 4 = 250.
		Assert.Contains("AvgDistance: 250", stats);
		Assert.Contains("[UIMainScreen]", Screen("click BtnGoBack"));
		Assert.Contains("[UIAbout]", Screen("click BtnAbout"));
		Assert.Contains("[UICredits]", Screen("click BtnCredits"));
		Assert.Contains("[UIMainScreen]", Screen("click BtnGoBack"));
		Assert.Contains("[UIMoreGames]", Screen("click BtnMoreGames"));
		Assert.Contains("[UIMainScreen]", Screen("click BtnGoBack"));
		Assert.Empty(EngineLoop.exceptions);
	}
}
