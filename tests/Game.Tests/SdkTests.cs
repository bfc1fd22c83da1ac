/*
 * Tests the game and the sdk-demo scene against the bike controller SDK: device input through the
 * TestPlayer pedal, button and connect commands, BGUser login state, leaderboard replies that fill
 * the results rank list, and moments that are recorded, replayed and completed. RaceToResults
 * rides an idle race until the steamroller ends it, and Rows reads the visible rank rows. Complete
 * replays a moment built on seed 4242 and forces the challenger's end values before completing it,
 * and Metrics builds the producer metadata from key, value and unit triples. The constructor and
 * Dispose attach log to Debug.logged for one test only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestPlayer;
using Result = BGUser.BGCompletedMomentResult;

/// <summary>The bike controller SDK: device input, login, leaderboard, moments and the SDK demo (jobs 1-6, 14, 17).</summary>
public class SdkTests : IDisposable
{
	readonly List<string> log = new List<string>();

	public SdkTests() { Debug.logged += log.Add; }

	public void Dispose() { Debug.logged -= log.Add; }

	static object Get(object o, string field) { return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o); }

	static void Set(object o, string field, object value) { o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value); }

	/// <summary>The rank list rows shown on the results screen, "name score".</summary>
	static List<string> Rows()
	{
		// Only visible ResultsEntry clones count, so rows hidden from a previous results screen
		// are skipped; each row reads as its Name text, a space, then its Time text.
		return Util.GetAllComponents<MUIScreen>(Progression.instance.results.transform).Where(r => r.name == "ResultsEntry(Clone)" && Visible(r))
			.Select(r => ((BitmapTextRenderer)r["Name"]).text + " " + ((BitmapTextRenderer)r["Time"]).text).ToList();
	}

	/// <summary>From the main screen (tutorial done): a race ridden idle until the steamroller ends it and the results show.</summary>
	static void RaceToResults(string start = "click BtnPlay")
	{
		// A games total of 1 skips the tutorial; with no input the steamroller ends the race
		// within the 3000-frame limit.
		SaveDataInterface.Set("TotalGamesTotal", 1);
		Screen(start);
		TestPlayer.RunUntil(() => Visible(Progression.instance.results), 3000);
	}

	static string Track()
	{
		// The track's signature: lane, start distance and speed of every car, so two layouts can
		// be compared as strings.
		return string.Join(";", ((List<List<World.CarCollisionObject>>)Get(World.instance, "carCollisionLanes")).SelectMany(l => l).Select(c => c.track + "@" + c.startDistance + "x" + c.speed));
	}

	[Fact]
	public void PedalButtonsAndConnectionReachTheDemo()
	{
		TestPlayer.Boot("sdk-demo");
		Screen("pedal 3");
		Player.Frames(59);
		// After pedalling at 3 for a second's worth of frames, the label reports 3 steps and
		// velocity 3.000; button 2 logs both its press and its release.
		Assert.Contains("label: Steps: 3   Velocity: 3.000", Screen("button 2"));
		Assert.Contains("Button 2: pressed", log);
		Assert.Contains("Button 2: released", log);
		Screen("connect on");
		Assert.True(BGDevice.instance().isConnected());
		Screen("connect off");
		Assert.False(BGDevice.instance().isConnected());
		// Exactly two controller lines, in this order.
		Assert.Equal(new[] { "Controller connected", "Controller disconnected" }, log.Where(l => l.StartsWith("Controller")));
	}

	[Fact]
	public void DemoReloadedLeavesOnlyTheNewDemoListening()
	{
		TestPlayer.Boot("sdk-demo");
		Player.Frame();
		// Reloading the scene must leave only the new demo listening; a handler left from the old
		// one would log each line twice.
		Application.LoadLevel("sdk-demo");
		Player.Frames(2);
		Screen("button 2");
		Screen("login alice");
		Assert.Single(log, "Button 2: pressed");
		Assert.Single(log, "User ID: 1001, username: alice");
	}

	[Fact]
	public void HintIconAndTutorialFollowTheController()
	{
		BootToMainScreen();
		MUIImage hint = (MUIImage)Progression.instance.mainScreen["PlayButtonHint"];
		// The hint follows the hardware version: version 1 by default, and after setting version 2
		// and connecting it changes to the second icon.
		Assert.Equal("BGHW1Button", hint.textureAsset.name);
		BGDevice.instance().version = 2;
		Screen("connect on");
		Assert.Equal("BGHW2Button", hint.textureAsset.name);

		Screen("click BtnTutorial");
		UITutorial tutorial = Progression.instance.Tutorial;
		TestPlayer.RunUntil(() => Visible(tutorial["BGTutSwipeRight"]), 120);
		Screen("connect off");
		// Disconnecting during the device tutorial switches to the touch prompts within 10 frames.
		TestPlayer.RunUntil(() => Visible(tutorial["TutSwipeRight"]), 10);
		Assert.False(Visible(tutorial["BGTutSwipeRight"]));
	}

	[Fact]
	public void LoginAndLogoutSwitchTheButtonsAtOnce()
	{
		BootToMainScreen();
		UIMainScreen main = Progression.instance.mainScreen;
		Screen("login alice");
		Assert.Equal("logged-in", BGUser.loginState);
		Assert.Equal("alice", BGUser.bgUserInfo.screenName);
		// Logging in swaps the login button for the logged-in one on the main screen, and logging
		// out later swaps them back on the pause menu while it is open.
		Assert.True(Visible(main["BGButtonLoggedIn"]) && !Visible(main["BGButtonLogin"]));
		Screen("click BGButtonLoggedIn");
		Assert.Contains("BGUser: overlay shown (logged-in)", log);

		SaveDataInterface.Set("TotalGamesTotal", 1);
		Screen("click BtnPlay");
		TestPlayer.RunUntil(() => Visible(Progression.instance.inGame["PauseButton"]));
		Screen("click PauseButton");
		Player.Frame();
		UIPauseMenu pause = Progression.instance.Pause;
		Assert.True(Visible(pause["BGButtonLoggedIn"]) && !Visible(pause["BGButtonLogin"]));
		Screen("logout");
		Assert.Equal("logged-out", BGUser.loginState);
		Assert.Equal("", BGUser.bgUserInfo.userId);
		Assert.True(Visible(pause["BGButtonLogin"]) && !Visible(pause["BGButtonLoggedIn"]));
	}

	[Fact]
	public void ResultsRankListShowsTheBoardBestFirstWithTheRun()
	{
		BootToMainScreen();
		Screen("login bob");
		BGUser.BGLeaderboard answer = null;
		BGUser.ReportScore(900, "900", null, l => { });
		BGUser.ReportScore(400, "400", null, l => answer = l);
		TestPlayer.RunUntil(() => answer != null, 120);
		// Bob reports 900 and then 400, and the board's reply still holds only his 900, so a lower
		// score does not replace a user's best.
		Assert.Equal(new[] { "bob 900" }, answer.entries.Select(e => e.username + " " + e.scoreText));

		// The run is alice's best, so her board row is the run.
		Screen("login alice");
		// Alice's idle run is below bob's 900, so bob is listed first and her row carries the
		// run's total score.
		List<string> rows = RaceToRankList("click BtnPlay");
		Assert.Equal(2, rows.Count);
		Assert.Equal("bob 900", rows[0]);
		Assert.Equal("alice " + ((BitmapTextRenderer)Progression.instance.results["TotalScore"]).text, rows[1]);

		// A run below her best gets a row of its own, placed by its score.
		BGUser.ReportScore(800, "800", null, l => { });
		// With alice's best set to 800, the new idle run ranks below it and is listed as its own
		// third row.
		rows = RaceToRankList("click Retry");
		Assert.Equal(3, rows.Count);
		Assert.Equal(new[] { "bob 900", "alice 800" }, rows.Take(2));
		Assert.StartsWith("Your Current Run ", rows[2]);

		// Logged out, no board comes back: only the run is listed, no rows are left from before.
		UIResults results = Progression.instance.results;
		Screen("logout");
		Assert.True(Visible(results["BGButtonLogin"]) && !Visible(results["BGButtonLoggedIn"]));
		// Logged out, the results show the login button and only the current run's row.
		Assert.StartsWith("Your Current Run ", Assert.Single(RaceToRankList("click Retry")));
	}

	static List<string> RaceToRankList(string start)
	{
		RaceToResults(start);
		TestPlayer.RunUntil(() => Rows().Count > 0, 120);
		return Rows();
	}

	[Fact]
	public void SharedRunReplaysOnItsSeedWithItsGhostAndCompletes()
	{
		BootToMainScreen();
		Screen("login alice");
		RaceToResults();
		string track = Track();
		BGUser.BGMoment shown = null;
		// The bgReplayMoment event hands over the moment being shown, so its session can be
		// inspected.
		BGUser.bgReplayMoment += m => shown = m;
		Screen("click Store");
		Screen("click MainMenu");
		Screen("click BtnMoments");

		Dictionary<string, object> session = BGJson.fromJSONDict(shown.playSession());
		Assert.Equal("alice", session["screen_name"]);
		// The replay logs the seed stored in the session, rebuilds the same track and adds one
		// ghost in replay mode with one extra-distance entry per recorded distancePos.
		Assert.Equal("Seed: " + session["seed"], log.Last(l => l.StartsWith("Seed: ")));
		Assert.Equal(track, Track());
		Bike ghost = Assert.Single((List<Bike>)Get(World.instance, "ghosts"));
		Assert.True(ghost.replayMode);
		Assert.Equal(((List<object>)((Dictionary<string, object>)session["replay"])["distancePos"]).Count, ghost.replay.extraDistance.Count);

		TestPlayer.RunUntil(() => Visible(Progression.instance.results), 3000);
		Screen("click MainMenu");
		// The moment gets its completion only after the replay's results are left for the main
		// menu.
		TestPlayer.RunUntil(() => shown.completion != null, 120);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void SharedFinishedRunScoresItsTimeBonus()
	{
		BootToMainScreen();
		Screen("login alice");
		SaveDataInterface.Set("TotalGamesTotal", 1);
		Screen("click BtnPlay");
		TestPlayer.RunUntil(() => BikeCamera.instance.GetState() == BikeCamera.State.Game);
		// The rider is put past the finish on an empty track.
		foreach (string lanes in new[] { "carCollisionLanes", "dynamicCollectableCollision", "staticCollectableCollision" })
			foreach (System.Collections.IList lane in (System.Collections.IList)Get(World.instance, lanes)) lane.Clear();
		Set(Get(World.instance, "player"), "total_extra_distance", World.instance.distance);
		TestPlayer.RunUntil(() => Visible(Progression.instance.results), 120);
		int total = int.Parse(((BitmapTextRenderer)Progression.instance.results["TotalScore"]).text);
		// A finished run scores more than its 5000 distance because of the time bonus, and the
		// moment's score metric holds the same total.
		Assert.True(total > 5000);
		Assert.Equal(total, World.instance.GetCurrentBGMoment().producerMetadata()["score"].value);
		// The board's reply lists the run once, with its bonus.
		TestPlayer.RunUntil(() => Rows().Count > 0, 120);
		// The board's reply lists the run once, as alice with the full total.
		Assert.Equal(new[] { "alice " + total }, Rows());
	}

	/// <summary>Replays a moment recorded on seed 4242 with the given metadata; the challenger ends on DISTANCE with DIAMONDS after pedalling METRES.</summary>
	static Result Complete(Dictionary<string, BGUser.BGPlayMetric> producer, float distance, int diamonds = 0, float metres = 0)
	{
		BGUser.BGMoment moment = new BGUser.BGMoment();
		// The session holds seed 4242, an empty BikeReplay and bob as the producer; ShowMoments
		// starts the replay on that seed.
		moment.setPlaySession(BGJson.toJSON(new Dictionary<string, object> { { "seed", 4242 }, { "replay", new BikeReplay().toDict() }, { "screen_name", "bob" } }));
		foreach (KeyValuePair<string, BGUser.BGPlayMetric> metric in producer)
			moment.producerMetadata()[metric.Key] = metric.Value;
		moment.create();
		BGUser.ShowMoments();
		Assert.Equal(4242, (int)Get(World.instance, "seed"));
		// Pedals at the given velocity for 60 frames, then stops, so calories come from the given
		// metres only.
		BGDevice.instance().SetVelocity(metres);
		Player.Frames(60);
		BGDevice.instance().SetVelocity(0);
		Bike player = (Bike)Get(World.instance, "player");
		// The challenger's final distance and diamonds are written straight onto the rider before
		// completeReplay compares them with the moment's metrics.
		Set(player, "end_distance", distance);
		Set(player, "coinCount", diamonds);
		World.instance.completeReplay();
		return moment.completion.result;
	}

	static Dictionary<string, BGUser.BGPlayMetric> Metrics(params object[] keyValueUnits)
	{
		Dictionary<string, BGUser.BGPlayMetric> metrics = new Dictionary<string, BGUser.BGPlayMetric>();
		// The arguments are read in triples of key, value and unit, so their count must be a
		// multiple of three; the third constructor argument is always empty here.
		for (int i = 0; i < keyValueUnits.Length; i += 3)
			metrics[(string)keyValueUnits[i]] = new BGUser.BGPlayMetric(keyValueUnits[i + 1], (string)keyValueUnits[i + 2], "");
		return metrics;
	}

	[Fact]
	public void ReplayIsWonLostOrTiedUnderTheMomentsCriteriaInWholeCalories()
	{
		BootToMainScreen();
		Screen("login alice");
		Assert.Equal(Result.BGCompletedMomentWin, Complete(Metrics("score", 100, "pts"), 150));
		Assert.Equal(Result.BGCompletedMomentLose, Complete(Metrics("score", 100, "pts"), 50));
		// Against a score of 100, 150 wins and 50 loses, while 100.5 ties, so the challenger's
		// distance is compared as a whole number.
		Assert.Equal(Result.BGCompletedMomentTie, Complete(Metrics("score", 100, "pts"), 100.5f));
		// A tie on one criterion still loses on a later one; a loss stands whatever follows; a
		// criterion the challenger lacks loses.
		Assert.Equal(Result.BGCompletedMomentLose, Complete(Metrics("score", 100, "pts", "custom1", 3, "diamonds"), 100, 2));
		Assert.Equal(Result.BGCompletedMomentLose, Complete(Metrics("score", 100, "pts", "custom1", 3, "diamonds"), 50, 3));
		Assert.Equal(Result.BGCompletedMomentLose, Complete(Metrics("time", 10.0, "seconds"), 150));
		// 2.15 m pedalled is 43 J, which is 10.3 and so 10 whole calories.
		Assert.Equal(Result.BGCompletedMomentTie, Complete(Metrics("calories", 10, "calories"), 0, 0, 2.15f));
		// The same 10 whole calories lose against 11.
		Assert.Equal(Result.BGCompletedMomentLose, Complete(Metrics("calories", 11, "calories"), 0, 0, 2.15f));
	}

	[Fact]
	public void DemoPanelButtonsWorkOnceLoggedIn()
	{
		TestPlayer.Boot("sdk-demo");
		string screen = Screen("frames 1");
		Assert.Contains("label: User ID: (none)", screen);
		// Before login no user is shown and the score button is disabled.
		Assert.Contains("button (disabled): Score: 1", screen);
		screen = Screen("login alice");
		foreach (string label in new[] { "User ID: 1001", "Screen name: alice", "Goji Play app version: 1", "Hardware version: 1", "Button 1: No" })
			Assert.Contains("label: " + label, screen);
		foreach (string label in new[] { "Score: 1", "Score: 2", "Score: 3", "Stage: Austin", "Stage: Dallas", "Stage: Houston", "Set favorite color:", "Set favorite color: Blue" })
			Screen("gui " + label);
		screen = Screen("frames 1");
		foreach (string label in new[] { "Score: 1", "Stage: Austin", "Set favorite color: Green" })
			Assert.Contains("button: " + label, screen);

		Screen("gui Save score");
		// Saving offers a Cancel button; cancelling logs the failed request, and saving again ends
		// with alice ranked first with score 1.
		Assert.Contains("button: Cancel score", Screen("frames 1"));
		Screen("gui Cancel score");
		TestPlayer.RunUntil(() => log.Contains("The ReportScore request failed or was cancelled."), 10);
		Screen("gui Save score");
		TestPlayer.RunUntil(() => log.Contains("#1: user alice, score: 1"), 120);
	}

	[Fact]
	public void DemoMomentRecordsTheSessionAndIsCompletedOnReplay()
	{
		TestPlayer.Boot("sdk-demo");
		Screen("login alice");
		BGUser.BGMoment shown = null;
		BGUser.bgReplayMoment += m => shown = m;
		Screen("pedal 5");
		// One frame from the command plus 119 more make 120 frames, and the moment records a time
		// of 2.0 s and its 10 m distance as miles, 10 / 1609.344.
		Player.Frames(119);
		Screen("pedal 0");
		Screen("gui Create BGMoment");
		Screen("gui Show outstanding BGMoments");
		Dictionary<string, BGUser.BGPlayMetric> made = shown.producerMetadata();
		Assert.Equal(2.0, BGUser.CastToDouble(made["time"].value), 3);
		Assert.Equal(10 / 1609.344, BGUser.CastToDouble(made["distance"].value), 6);
		Assert.Equal(200, BGUser.CastToDouble(made["effort"].value), 3);
		Assert.Contains("button: Complete BGMoment replay", Screen("frames 1"));
		Screen("gui Complete BGMoment replay");
		// Completing the replay without riding loses, and the panel goes back to offering Create
		// BGMoment.
		Assert.Equal(Result.BGCompletedMomentLose, shown.completion.result);
		Assert.Contains("button: Create BGMoment", Screen("frames 1"));
	}

	[Fact]
	public void DemoComparesMilesAsKilometresAndTimeLowerIsBetter()
	{
		TestPlayer.Boot("sdk-demo");
		Screen("login alice");
		BGUser.BGMoment moment = new BGUser.BGMoment();
		// The moment asks for 0.9 km within 3.0 s; time is a criterion where lower is better.
		moment.setPlaySession("Dallas");
		foreach (KeyValuePair<string, BGUser.BGPlayMetric> metric in Metrics("distance", 0.9, "km", "time", 3.0, "seconds"))
			moment.producerMetadata()[metric.Key] = metric.Value;
		moment.create();
		Screen("gui Show outstanding BGMoments");
		// 1000 m in 2 s: 0.62 miles, which is 1.0 km.
		Screen("pedal 500");
		Player.Frames(119);
		Screen("pedal 0");
		Screen("gui Complete BGMoment replay");
		// 1.0 km beats 0.9 km and 2 s beats 3 s, so the replay is won.
		Assert.Equal(Result.BGCompletedMomentWin, moment.completion.result);
	}
}
