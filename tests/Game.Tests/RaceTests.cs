/*
 * Covers the race from the first play to the results by driving the game with TestPlayer commands
 * and reading private World and Bike fields through the Get, Set and Call reflection helpers.
 * ClearTrack empties the generated track, then Car and Pickup put objects at a known distance
 * ahead of the rider through Put, so crashes, pickups and near misses happen at predictable times.
 * The constructor subscribes to Debug.logged and Dispose unsubscribes, so log holds only the lines
 * written during the current test. Race is the usual start: it marks the tutorial as played and
 * waits for the chase camera.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestPlayer;

/// <summary>The race (jobs 2-6): play, ride, head starts and revive, pause, tutorial, results, and the rules they rest on.</summary>
public class RaceTests : IDisposable
{
	const int HeadStart100 = 1234826359, HeadStart500 = 597017330, ReviveGem = 626345063;
	/// <summary>
	/// Public and non-public instance members, so private fields such as the rider's distance can
	/// be read.
	/// </summary>
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// One list per test instance, filled from Debug.logged and unsubscribed in Dispose.
	/// </summary>
	readonly List<string> log = new List<string>();

	public RaceTests() { Debug.logged += log.Add; }

	public void Dispose() { Debug.logged -= log.Add; }

	/// <summary>
	/// GetField returns null for a misspelt name, and the call on it then throws, failing the test.
	/// </summary>
	static object Get(object o, string field) { return o.GetType().GetField(field, Any).GetValue(o); }

	static void Set(object o, string field, object value) { o.GetType().GetField(field, Any).SetValue(o, value); }

	static object Call(object o, string method, params object[] args) { return o.GetType().GetMethod(method, Any).Invoke(o, args); }

	/// <summary>
	/// World keeps the current rider in its private player field; after a restart this reads the
	/// new Bike.
	/// </summary>
	static Bike Rider { get { return (Bike)Get(World.instance, "player"); } }

	static float Distance { get { return (float)Get(Rider, "rpdistance"); } }

	static bool Crashed { get { return (bool)Get(Rider, "crashed"); } }

	static int Lane { get { return (int)Get(Rider, "rptargettrack"); } }

	static int Coins { get { return (int)Get(Rider, "coinCount"); } }

	static Bike.Powerup Powerup { get { return (Bike.Powerup)Get(Rider, "powerup"); } }

	/// <summary>
	/// GetItemCount is not public, so it goes through Call.
	/// </summary>
	static int Items(int item) { return (int)Call(InventoryManager.instance, "GetItemCount", item); }

	/// <summary>Whether a text's mesh holds a quad for each visible character of its current text (a screen rebuilds its texts in MUIUpdate).</summary>
	static bool Drawn(MUIElement text)
	{
		// Each visible character needs a quad of 4 vertices and spaces are dropped from the count;
		// for text "Go on" the mesh needs at least 16 vertices, and more is allowed.
		return text.GetComponentInChildren<MeshFilter>().sharedMesh.vertices.Length >= 4 * ((BitmapTextRenderer)text).text.Replace(" ", "").Length;
	}

	/// <summary>A race after the first game, from the main screen to the chase view.</summary>
	static void Race()
	{
		// A games total of 1 makes BtnPlay skip the tutorial; the camera reaching its Game state
		// is the point where riding starts.
		SaveDataInterface.Set("TotalGamesTotal", 1);
		Do("click BtnPlay");
		TestPlayer.RunUntil(() => BikeCamera.instance.GetState() == BikeCamera.State.Game);
	}

	/// <summary>Empties the day's track (and, unless kept, drops the steamrollers), so a test places its own cars and collectables.</summary>
	static void ClearTrack(bool keepSteamrollers = false)
	{
		// Each of these World fields is a list of lanes, each lane a list of objects; every lane
		// is emptied but the lane lists themselves stay.
		foreach (string lanes in new[] { "carCollisionLanes", "dynamicCollectableCollision", "staticCollectableCollision" })
			foreach (System.Collections.IList lane in (System.Collections.IList)Get(World.instance, lanes)) lane.Clear();
		if (!keepSteamrollers) ((List<Car>)Get(World.instance, "steamrollers")).Clear();
	}

	/// <summary>A parked car or collectable in a lane, the given distance ahead of the rider.</summary>
	static void Put(World.WorldCollisionObject o, Transform prefab, int track, float ahead, string lanes)
	{
		o.prefabTransform = prefab;
		o.track = track;
		// Both the start and the current distance are the rider's distance plus the gap, so the
		// object begins exactly that far ahead.
		o.startDistance = o.rpdistance = Distance + ahead;
		// The lateral position comes from World.GetPosition for that track at distance 0.
		o.x = ((Vector3)Call(World.instance, "GetPosition", (float)track, 0f, 0f)).x;
		((System.Collections.IList)((System.Collections.IList)Get(World.instance, lanes))[track + 2]).Add(o);
	}

	static void Car(int track, float ahead)
	{
		// Only the first car prefab is used; its CarData supplies the collision sizes.
		CarData data = World.instance.carPrefabs[0].GetComponent<CarData>();
		Put(new World.CarCollisionObject { dimensions = data.dimensions, closeDimensions = data.closeDimensions }, data.transform, track, ahead, "carCollisionLanes");
	}

	static void Pickup(Bike.Powerup kind, float ahead)
	{
		// First throws if no collectable prefab carries the requested powerup; the pickup goes in
		// the rider's current lane.
		Transform prefab = World.instance.collectablePrefabs.First(p => p.GetComponent<Collectable>().powerup == kind);
		Put(new World.CollectableCollisionObject { magnetRadius = prefab.GetComponent<Collectable>().magnetRadius }, prefab, Lane, ahead, "staticCollectableCollision");
	}

	/// <summary>
	/// Each key moves the target lane by one and Lane is read again before every step, so the loop
	/// stops on the wanted track; the closing second lets the bike reach it.
	/// </summary>
	static void ToLane(int track)
	{
		while (Lane != track) Do(Lane < track ? "key RightArrow" : "key LeftArrow");
		Player.Wait(1f);
	}

	[Fact]
	public void FirstPlayStartsTheTutorialRaceOnTheDailySeedWithTheEquippedSkin()
	{
		BootToMainScreen();
		Assert.True(Drawn(Progression.instance.mainScreen["VersionString"]));
		AudioSource.played.Clear();
		Do("click BtnPlay");
		Player.Wait(0.5f);

		Assert.Contains("TutSwipeRight: Swipe right to change lane", Screen());
		Assert.False(Visible(Progression.instance.inGame));
		DateTime today = DateTime.UtcNow;
		// The seed is the UTC date written as Year * 10000 + Month * 100 + Day.
		Assert.Contains("Seed: " + (today.Year * 10000 + today.Month * 100 + today.Day), log);
		Assert.Equal("BikeBlue(Clone)", Rider.name);
		Assert.NotEqual(BikeCamera.State.Menu, BikeCamera.instance.GetState());
		Assert.Contains(AudioSource.played, p => p.Key == "RaceMusic");
		Assert.Equal(1, (int)SaveDataInterface.Get("TotalGamesTotal"));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void PedalKeysTouchAndDeviceButtonsRideAndTheHudCountsDiamonds()
	{
		BootToMainScreen();
		Race();
		var cars = (List<List<World.CarCollisionObject>>)Get(World.instance, "carCollisionLanes");
		var strings = (List<List<World.CollectableCollisionObject>>)Get(World.instance, "staticCollectableCollision");
		// A fresh track has six car lanes, all populated, while the collectable lane at index 0
		// (track -2) holds nothing and the other five do.
		Assert.Equal(6, cars.Count);
		Assert.All(cars, lane => Assert.NotEmpty(lane));
		Assert.Empty(strings[0]);
		Assert.All(strings.Skip(1), lane => Assert.NotEmpty(lane));
		ClearTrack();
		ToLane(0);

		// With the speed factor at 1, pedalling at 40 and three seconds to settle, one second
		// should cover 44 to 46 metres.
		PlayerPrefs.SetFloat("Speed Factor", 1f);
		Do("pedal 40");
		Player.Wait(3f);
		float d = Distance;
		Player.Wait(1f);
		Assert.InRange(Distance - d, 44f, 46f);
		Do("pedal 0");
		Player.Wait(0.2f);
		Do("key Space");
		Player.Wait(0.2f);
		Do("tap");
		// By this point the replay has exactly two Pedal events.
		Assert.Equal(2, Rider.replay.events.Count(e => e.kind == BikeEvent.Kind.Pedal));

		int[] lanes = new int[5];
		// Starting in lane 0: F moves to 1, RightArrow to 2, device button 1 back to 1, a left
		// swipe to 0 and S to -1.
		string[] moves = { "key F", "key RightArrow", "button 1", "swipe left", "key S" };
		for (int i = 0; i < moves.Length; i++)
		{
			Do(moves[i]);
			lanes[i] = Lane;
		}
		Assert.Equal(new[] { 1, 2, 1, 0, -1 }, lanes);

		Player.Wait(1f);
		Pickup(Bike.Powerup.None, 15);
		// A pickup with Powerup.None adds one diamond; the HUD shows it two frames later, and with
		// no ghosts the rank is 1 / 1.
		TestPlayer.RunUntil(() => Coins == 1, 180);
		Player.Frames(2);
		string hud = Screen();
		Assert.Contains("Text_Coins: 1", hud);
		Assert.Contains("Text_Rank: 1 / 1", hud);
		Assert.Contains("Text_Time: 0:", hud);
	}

	[Fact]
	public void HeadStartsSpendTheirItemAndARevivedRiderRidesOn()
	{
		BootToMainScreen();
		// SetItemCount is not public; this gives one of each head start and one revive gem before
		// the race.
		foreach (int item in new[] { HeadStart100, HeadStart500, ReviveGem }) Call(InventoryManager.instance, "SetItemCount", item, 1);
		Race();
		Assert.Contains("ConsumableTotal_500m: 1", Screen());
		Do("click Btn_500m");
		Player.Wait(2.5f);
		// The 500 m head start carries the rider to between 520 and 600 within 2.5 s, spends its
		// item and removes the 100 m button, so only one head start is used per race.
		Assert.InRange(Distance, 520f, 600f);
		Assert.Equal(0, Items(HeadStart500));
		Assert.DoesNotContain("Btn_100m", Screen());

		ClearTrack();
		// A car 20 ahead in the rider's lane crashes it; the revive button comes up with a
		// countdown that reads 2 after 1.5 s.
		Car(Lane, 20);
		TestPlayer.RunUntil(() => Visible(Progression.instance.inGame["Btn_Revive"]));
		Assert.True(Crashed);
		Player.Wait(1.5f);
		Assert.Contains("Countdown: 2", Screen());
		Assert.True(Drawn(Progression.instance.inGame["Countdown"]));
		Do("click Btn_Revive");
		// Reviving clears the crash at once and spends the gem; four seconds later the rider is
		// still going, with neither the results nor the countdown shown.
		Assert.False(Crashed);
		Assert.Equal(0, Items(ReviveGem));
		Player.Wait(4f);
		Assert.False(Crashed);
		Assert.False(Visible(Progression.instance.results) || Visible(Progression.instance.inGame["Countdown"]));

		// The shield a revive borrows for 1 s is pooled: the next head start still gets its full time.
		Do("click PauseButton");
		Do("click BtnRestart");
		Do("click Btn_100m");
		Player.Wait(2f);
		// Two seconds in, the head start is still the active powerup, and half a second later the
		// rider is between 120 and 180.
		Assert.Equal(Bike.Powerup.HeadStart, Powerup);
		Player.Wait(0.5f);
		Assert.InRange(Distance, 120f, 180f);
		Assert.Equal(0, Items(HeadStart100));
	}

	[Fact]
	public void PauseButtonAndBackKeyPauseAndTheMenuResumesRestartsOrLeaves()
	{
		BootToMainScreen();
		Race();
		string pause = Screen("click PauseButton");
		Assert.True(World.instance.IsGamePaused());
		// The pause screen shows the distance cut to a whole number, and the distance stays frozen
		// for the second that follows.
		Assert.Contains("CurrentDistanceTotal: " + (int)Distance, pause);
		Assert.Contains("CurrentPlace: 1 / 1", pause);
		float d = Distance;
		Player.Wait(1f);
		Assert.Equal(d, Distance);

		Assert.Contains("[UIInGame]", Screen("click BtnResume"));
		Assert.False(World.instance.IsGamePaused());
		Do("key Escape");
		Assert.True(World.instance.IsGamePaused());
		Assert.True(Visible(Progression.instance.Pause));
		Bike before = Rider;
		Do("click BtnRestart");
		Assert.NotSame(before, Rider);
		Assert.False(World.instance.IsGamePaused());
		// 1 set by Race, 2 when the race began, 3 after the restart.
		Assert.Equal(3, (int)SaveDataInterface.Get("TotalGamesTotal"));

		Do("key Escape");
		Assert.Contains("[UIMainScreen]", Screen("click BtnMainMenu"));
		// Leaving to the main menu turns the world off and puts the camera back in its Menu state.
		Assert.False((bool)Get(World.instance, "world_active"));
		Assert.Equal(BikeCamera.State.Menu, BikeCamera.instance.GetState());
	}

	[Fact]
	public void TutorialStepsAdvanceByTouchThenAgainByTheDevice()
	{
		BootToMainScreen();
		Do("click BtnPlay");
		Player.Wait(0.5f);
		// Each pair is a touch action and the prompt that follows it: the action shows TutGreat at
		// once and the next prompt 3.5 s later.
		foreach (string[] step in new[] { new[] { "swipe right", "TutSwipeLeft" }, new[] { "swipe left", "TutTap" } })
		{
			Assert.Contains("TutGreat", Screen(step[0]));
			Player.Wait(3.5f);
			Assert.Contains(step[1], Screen());
		}
		Do("tap");
		Player.Wait(3.5f);
		Assert.True(Visible(Progression.instance.inGame));
		// The closing tap ends the tutorial; the in-game HUD is shown and tutorial_mode is off.
		Assert.False((bool)Get(World.instance, "tutorial_mode"));

		Do("click PauseButton");
		Do("click BtnMainMenu");
		// With the device connected, the tutorial shows the BG-prefixed prompts: device button 3
		// stands in for the right swipe, button 1 for the left, and pedalling ends it back on the
		// main screen.
		Do("connect on");
		Do("click BtnTutorial");
		Player.Wait(0.5f);
		Assert.Contains("BGTutSwipeRight", Screen());
		foreach (string[] step in new[] { new[] { "button 3", "BGTutSwipeLeft" }, new[] { "button 1", "BGTutTap" } })
		{
			Do(step[0]);
			Player.Wait(3.1f);
			Assert.Contains(step[1], Screen());
		}
		Do("pedal 50");
		Player.Wait(3.5f);
		Assert.True(Visible(Progression.instance.mainScreen));
	}

	[Fact]
	public void ResultsSaveTotalsPayDiamondsKeepTheGhostAndShowTheCountdown()
	{
		BootToMainScreen();
		Race();
		ClearTrack();
		// The rider's diamonds are set to 7 directly, so the results must add exactly 7 to the
		// wallet and to the lifetime total.
		Set(Rider, "coinCount", 7);
		int wallet = InventoryManager.instance.GetBaseCurrency();
		Do("pedal 40");
		Car(Lane, 30);
		TestPlayer.RunUntil(() => Crashed, 180);
		Do("pedal 0");
		TestPlayer.RunUntil(() => Screen().Contains("Your Current Run"), 300);

		// The rank list's row for the run is its score as shown, from where the rider crashed.
		string results = Screen();
		// end_distance is a float, cut to a whole number as the results show it.
		int distance = (int)(float)Get(Rider, "end_distance");
		Assert.Contains("Distance: " + distance, results);
		Assert.Contains("Name: Your Current Run\n  Time: " + distance + "\n", results);
		Assert.Contains("DiamondsCurrentTotal: 7", results);
		Assert.Equal(wallet + 7, InventoryManager.instance.GetBaseCurrency());
		Assert.Equal(distance, (int)SaveDataInterface.Get("TotalDistanceTotal"));
		Assert.Equal(7, (int)SaveDataInterface.Get("TotalDiamondsTotal"));
		// The countdown to the next race is the time to the next UTC midnight, allowed to lag by
		// up to a minute and to lead by one second.
		TimeSpan toMidnight = DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow;
		string shown = results.Split('\n').First(l => l.Contains("NextRaceVar: ")).Split(": ")[1].Trim();
		Assert.InRange(TimeSpan.Parse(shown).TotalSeconds, toMidnight.TotalSeconds - 60, toMidnight.TotalSeconds + 1);

		Assert.Contains("Text_Rank: ", Screen("click Retry"));
		Player.Wait(1f);
		// Retry brings back the finished run as the single ghost, which after a second has moved
		// more than 5 and puts the rank out of 2.
		Bike ghost = Assert.Single((List<Bike>)Get(World.instance, "ghosts"));
		Assert.True((float)Get(ghost, "rpdistance") > 5f);
		Assert.Contains(" / 2", Screen());
		// 1 set by Race, 2 for the first race, 3 for the retry.
		Assert.Equal(3, (int)SaveDataInterface.Get("TotalGamesTotal"));

		Do("click PauseButton");
		Do("click BtnMainMenu");
		Assert.Contains("[UIMainScreen]", Screen());
	}

	[Fact]
	public void DiamondChallengesCountTheDiamondsOfEachRaceOnce()
	{
		const int DiamondMiner = 1857159448;
		BootToMainScreen();
		Race();
		ClearTrack();
		// A MegaDiamond just ahead and a car behind it, so the race collects it and then ends; the
		// lifetime total reads 25.
		Pickup(Bike.Powerup.MegaDiamond, 5);
		Car(Lane, 12);
		TestPlayer.RunUntil(() => Visible(Progression.instance.results), 300);
		Assert.Equal(25, (int)SaveDataInterface.Get("TotalDiamondsTotal"));

		Do("click Retry");
		ClearTrack();
		Car(Lane, 10);
		TestPlayer.RunUntil(() => Visible(Progression.instance.results), 300);

		// The second race collects nothing, so DiamondMiner stays at 25: the first race's diamonds
		// are not counted again.
		Assert.Equal(25, ChallengeManager.instance.GetScore(DiamondMiner));
	}

	[Fact]
	public void ACarInTheRidersLaneCrashesItAndOneInTheNextLaneDoesNot()
	{
		BootToMainScreen();
		Race();
		ClearTrack();
		ToLane(0);
		// A car in the next lane passes without a crash; one in the rider's lane crashes it, after
		// which the distance stops and finishesInARow is reset to 0.
		Car(1, 10);
		Player.Wait(2f);
		Assert.False(Crashed);
		Car(0, 10);
		TestPlayer.RunUntil(() => Crashed, 120);
		float d = Distance;
		Player.Wait(1f);
		Assert.Equal(d, Distance);
		Assert.Equal(0, (int)Get(World.instance, "finishesInARow"));
	}

	[Fact]
	public void ANearMissCountsOnlyBetweenTwoCars()
	{
		BootToMainScreen();
		Race();
		ClearTrack();
		ToLane(0);
		Do("pedal 40");
		Player.Wait(1f);
		Car(1, 30);
		Player.Wait(2f);
		// One car alongside is not a near miss; cars in lanes -1 and 1 on each side of the rider
		// in lane 0 count one, sound a horn and do not crash it.
		Assert.Equal(0, (int)Get(World.instance, "threadingTheNeedle"));
		AudioSource.played.Clear();
		Car(-1, 30);
		Car(1, 30);
		Player.Wait(2f);
		Assert.Equal(1, (int)Get(World.instance, "threadingTheNeedle"));
		Assert.Contains(AudioSource.played, p => p.Key.StartsWith("Horn"));
		Assert.False(Crashed);
	}

	[Fact]
	public void PowerUpsLastTheirLevelsTimeAndDoTheirWork()
	{
		BootToMainScreen();
		Race();
		ClearTrack();
		Pickup(Bike.Powerup.Magnet, 10);
		TestPlayer.RunUntil(() => Powerup == Bike.Powerup.Magnet, 120);
		float start = Time.time;
		TestPlayer.RunUntil(() => Powerup != Bike.Powerup.Magnet, 300);
		// A magnet at its starting level lasts 2 s, within a tenth of a second either way.
		Assert.InRange(Time.time - start, 1.9f, 2.1f);

		Pickup(Bike.Powerup.DoublePoints, 10);
		TestPlayer.RunUntil(() => Powerup == Bike.Powerup.DoublePoints, 120);
		Pickup(Bike.Powerup.None, 4);
		Pickup(Bike.Powerup.MegaDiamond, 8);
		TestPlayer.RunUntil(() => Coins > 2, 120);
		// Under DoublePoints each pickup is doubled: the plain diamond gives 2 and the MegaDiamond
		// twice its first level value.
		Assert.Equal(2 + 2 * World.instance.MegaDiamondLevelValues[0], Coins);

		Pickup(Bike.Powerup.Invincibility, 10);
		TestPlayer.RunUntil(() => Powerup == Bike.Powerup.Invincibility, 120);
		// With Invincibility active, a car 5 ahead in the rider's lane does not crash it.
		Car(Lane, 5);
		Player.Wait(1f);
		Assert.False(Crashed);
	}

	[Fact]
	public void TheSteamrollerCatchesAnIdleRiderButNotOnePedallingTheDevice()
	{
		BootToMainScreen();
		Race();
		ClearTrack(true);
		// Idle, the rider is caught within 1800 frames with the steamroller within 3 of it.
		TestPlayer.RunUntil(() => Crashed, 60 * 30);
		Car steamroller = ((List<Car>)Get(World.instance, "steamrollers"))[0];
		Assert.InRange(steamroller.rpdistance - Distance, -3f, 3f);

		TestPlayer.RunUntil(() => Visible(Progression.instance.results), 300);
		Do("click Retry");
		ClearTrack(true);
		Do("pedal 20");
		Player.Wait(20f);
		Assert.False(Crashed);
		// Pedalling at 20 for 20 s keeps the rider uncaught and more than 100 ahead of the same
		// steamroller.
		Assert.True(Distance - steamroller.rpdistance > 100f);
	}

	[Fact]
	public void ReachingTheDistanceFinishesWithAVictoryAndATimeBonus()
	{
		BootToMainScreen();
		Race();
		ClearTrack();
		Player.Wait(1f);
		// Adding the course distance as extra distance puts the rider at the finish without riding
		// there.
		Set(Rider, "total_extra_distance", World.instance.distance);
		TestPlayer.RunUntil(() => Visible(Progression.instance.results), 60);
		Player.Frame();

		Assert.True(Rider.replay.victory);
		Assert.Contains("Victory!", log);
		// The time bonus is 60000 over the victory time, cut to a whole number; a victory time of
		// 12 gives 5000.
		int bonus = (int)(60000f / Rider.replay.victoryTime);
		string results = Screen();
		Assert.Contains("Distance: 5000", results);
		Assert.Contains("TimeBonus: " + bonus, results);
		Assert.Equal(1, (int)SaveDataInterface.Get("TotalFinishesTotal"));
		Assert.Equal(1, (int)SaveDataInterface.Get("TotalRoundVictories"));
	}

	[Fact]
	public void TheDaysSeedLaysTheSameTrackAndStartingLanesSpanEveryLane()
	{
		BootToMainScreen();
		Race();
		Func<string> track = () => string.Join(";", ((List<List<World.CarCollisionObject>>)Get(World.instance, "carCollisionLanes"))
			.SelectMany(l => l).Select(c => c.track + "@" + c.startDistance + "x" + c.speed));
		string first = track();
		// Starting the world again on the same day's seed must lay the same cars, and only one
		// distinct seed line is logged.
		World.instance.StartWorld();
		Assert.Equal(first, track());
		Assert.Single(log.Where(l => l.StartsWith("Seed: ")).Distinct());

		HashSet<int> lanes = new HashSet<int>();
		// One call per frame over six frames must produce each of the six lanes from -2 to 3.
		for (int i = 0; i < 6; i++, Player.Frame()) lanes.Add((int)Call(World.instance, "GetNewStartingLane"));
		Assert.Equal(new HashSet<int> { -2, -1, 0, 1, 2, 3 }, lanes);
	}
}
