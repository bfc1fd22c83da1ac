/*
 * Unity demo behaviour that feeds controller and user events from the BGUser and BGDevice SDK into
 * on-screen state, and draws an immediate-mode GUI for saving scores, toggling a profile value,
 * and creating or completing replay moments. Awake initialises the SDK and records a baseline of
 * session time, distance and calories. Start subscribes the handlers and OnDestroy removes them.
 * Each incoming replay moment resets that baseline, so SetReplayMetadataFromCurrentSession reports
 * only the change since then. CompleteMoment then compares those deltas, after unit conversion,
 * with the producer's metadata one criterion at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BGCancel = BGUser.BGCancel;
using BGPlayMetric = BGUser.BGPlayMetric;
using BGMoment = BGUser.BGMoment;
using BGUserInfo = BGUser.BGUserInfo;
using BGLeaderboard = BGUser.BGLeaderboard;
using BGLeaderboardEntry = BGUser.BGLeaderboardEntry;
using BGCompletedMoment = BGUser.BGCompletedMoment;
using BGCompletedMomentResult = BGUser.BGCompletedMomentResult;
using BGCriteria = BGUser.BGCriteria;

public class BasicGame : MonoBehaviour {
	
	/// <summary>
	/// Incremented once per OnStep event and shown in the GUI label.
	/// </summary>
	private int numSteps = 0;
	
	// QuaveRex: Display button status
	private bool[] Button; 
	// QuaveRex: Display steps velocity
	private float velocity = 0;
	
	/// <summary>
	/// Non-null only while a ReportScore request is outstanding. The completion callback sets it
	/// back to null, which turns the GUI button from "Cancel score" back to "Save score".
	/// </summary>
	private BGCancel cancelReportScore;
	/// <summary>
	/// Cycles 1, 2, 3 through the Score button.
	/// </summary>
	private int currentScore = 1;
	/// <summary>
	/// Index into stageNames. bgReplayMoment sets it from the replayed moment's play session and
	/// falls back to 0.
	/// </summary>
	private int currentStage = 0;
	/// <summary>
	/// These names are stored as the play session of created moments and looked up again when a
	/// moment is replayed.
	/// </summary>
	private List<string> stageNames = new List<string> { "Austin", "Dallas", "Houston" };

	/// <summary>
	/// Session totals recorded by StartReplaySession and subtracted to give per-replay deltas.
	/// </summary>
	private BGPlayMetric timeAtStartOfReplay;
	private BGPlayMetric distanceAtStartOfReplay;
	private BGPlayMetric effortAtStartOfReplay;
	/// <summary>
	/// Non-null while a replay is in progress. It swaps the Create button for the Complete button
	/// and is cleared by CompleteMoment.
	/// </summary>
	private BGMoment replayingMoment = null;

	public BasicGame() {
		// OnButton writes index button - 1, so button numbers 1 to 18 map to slots 0 to 17; only
		// the first four are displayed.
		Button = new bool[18];
	}

	void Awake() {
		// On an unsupported device Init is skipped and no baseline is recorded.
		if (!BGUser.SystemSupported()) {
			Debug.Log("This device is not supported by the QuaveRex SDK.");
			return;
		}
		
		// Initialize BGUser
		BGUser.Init();

		Debug.Log("The Goji Play app is " + (BGUser.IsMyGojiInstalled() ? "installed" : "not installed"));
		// Records a baseline before any replay, so a moment created without a replay reports
		// totals accumulated since Awake.
		StartReplaySession();
	}
	
	// Use this for initialization
   	IEnumerator Start () {
		// Register to receive QuaveRex device events
		BGDevice.instance().EvtButton += OnButton;
		BGDevice.instance().EvtStep += OnStep;
		BGDevice.instance().EvtConnection += OnConnection;
		BGDevice.instance().EvtVelocity += OnVelocity;
		
		// Register to receive QuaveRex user events
		BGUser.UserStatusUpdated += UserInfoUpdated;

		// Tell the SDK that we are ready to show login, and register to receive any incoming replay moment
		BGUser.ReadyToShowLogin();
		// bgReplayMoment stores the moment and restarts the baseline whenever the SDK delivers
		// one.
		BGUser.bgReplayMoment += bgReplayMoment;
		
		// Ends the coroutine at once; Start does no work after the subscriptions.
		yield break;
	}

	/// <summary>
	/// CastToDouble accepts a double, float or int value; anything else logs an error and yields 0.
	/// </summary>
	void DistanceTravelledChanged(BGPlayMetric metric) {
		Debug.Log("Distance in session changed: "+CastToDouble(metric.value));
	}

	void StepsTakenChanged(BGPlayMetric metric) {
		Debug.Log("Steps in session changed: "+CastToDouble(metric.value));
	}
	
	void CaloriesBurnedChanged(BGPlayMetric metric) {
		Debug.Log("Calories in session changed: "+CastToDouble(metric.value));
	}

	void TimeActiveChanged(BGPlayMetric metric) {
		Debug.Log("Time in session changed: "+CastToDouble(metric.value));
	}
	
	/// <summary>
	/// Cancels an outstanding score report when the behaviour is disabled.
	/// </summary>
	void OnDisable() {
		if (cancelReportScore != null) {
			cancelReportScore.Cancel();
		}
	}
	
	// Removes the handlers Start added, so a destroyed demo no longer receives device and user
	// events.
	void OnDestroy() {
		BGDevice.instance().EvtButton -= OnButton;
		BGDevice.instance().EvtStep -= OnStep;
		BGDevice.instance().EvtConnection -= OnConnection;
		BGDevice.instance().EvtVelocity -= OnVelocity;
		BGUser.UserStatusUpdated -= UserInfoUpdated;
		BGUser.bgReplayMoment -= bgReplayMoment;
	}
	
	// Event handler to receive user status updated events
	public void UserInfoUpdated() {
		BGUserInfo userInfo = BGUser.bgUserInfo;
		
		// Any loginState other than these three logs only the machine type.
		switch (userInfo.loginState) {
		case "logged-out":
			Debug.Log("The user is logged out.");
			break;
		case "login-state-unknown":
			Debug.Log("The login status is currently unknown.");
			break;
		case "logged-in":
			Debug.Log("User ID: " + userInfo.userId + ", username: " + userInfo.screenName);
			break;
		}
		Debug.Log("Machine Type: " + userInfo.machineType);
	}
	
	void OnGUI () {
		// Scale the GUI to a fixed 560x420 layout so the same code handles several resolutions.
		const float tgt_w = 560;
		const float tgt_h = 420;
		float scr_w		= Screen.width;
		float scr_h 	= Screen.height;
		// For example, a 1120x840 screen gives horz = vert = 2, so the 560x420 layout fills it. A
		// screen with a different aspect ratio stretches the layout unevenly.
		float horz		= scr_w / tgt_w;
		float vert		= scr_h / tgt_h;
		GUI.matrix 		= Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(horz, vert, 1));

		GUILayout.BeginVertical(GUILayout.Height(300), GUILayout.Width(400));
		
		BGUserInfo userInfo = BGUser.bgUserInfo;
		// An empty userId is treated as "no user".
		GUILayout.Label("User ID: " + (userInfo.userId != string.Empty ? userInfo.userId : "(none)"));
		GUILayout.Label("Screen name: " + (userInfo.userId != string.Empty ? userInfo.screenName : "(none)"));
		GUILayout.Label("Menu navigation is on the " + (userInfo.menuControlOnRight ? "right" : "left") + " controller.");
		
		GUILayout.Label(string.Format("Steps: {0}   Velocity: {1}", numSteps, velocity.ToString("0.000")));
		
		// Every button from here to the reset below is disabled while no user is logged in.
		GUI.enabled = userInfo.userId != string.Empty;
		if (GUILayout.Button("Score: " + currentScore)) {
			currentScore++;
			// Wraps 3 back to 1.
			if (currentScore == 4) {
				currentScore = 1;
			}
		}
		if (GUILayout.Button("Stage: " + stageNames[currentStage])) {
			// The modulo wraps the last stage back to index 0.
			currentStage = (currentStage + 1) % stageNames.Count;
		}

		bool isBusy = cancelReportScore != null;
		string busyText = isBusy ? "Cancel score" : "Save score";
		if (GUILayout.Button(busyText)) {
			if (isBusy) {
				cancelReportScore.Cancel();
			} else {
				// The callback clears the handle first, so saving becomes possible again whether
				// the request succeeded or not. A null leaderboard is reported as failure or
				// cancellation.
				cancelReportScore = BGUser.ReportScore(currentScore, null, null, delegate(BGLeaderboard leaderboard) {
					cancelReportScore = null;
					if (leaderboard == null) {
						Debug.Log("The ReportScore request failed or was cancelled.");
					} else {
						Debug.Log("The ReportScore request completed.");
						LogLeaderboard(leaderboard);
					}
				});
			}
		}

		string favoriteColor = userInfo.userId != string.Empty ? userInfo.userAppProfile : "n/a";
		if (GUILayout.Button("Set favorite color: " + favoriteColor)) {
			// Any value other than "Blue", including "n/a", saves "Blue"; "Blue" saves "Green".
			BGUser.saveUserAppProfile(favoriteColor == "Blue" ? "Green" : "Blue");
		}
		
		if (replayingMoment == null) {
			if (GUILayout.Button("Create BGMoment")) {
				BGMoment moment = new BGMoment();
				moment.setPlaySession(stageNames[currentStage]);
				// The producer metadata holds the score plus time, distance and effort deltas
				// since the latest baseline.
				SetReplayMetadataFromCurrentSession(moment.producerMetadata());
				moment.create();
			}
		} else {
			if (GUILayout.Button("Complete BGMoment replay")) {
				CompleteMoment();
			}
		}

		if (GUILayout.Button("Show outstanding BGMoments")) {
			BGUser.ShowMoments();
		}
		
		GUI.enabled = true;
		
		GUILayout.Label("Goji Play app version: " + BGUser.GojiPlayVersion());
		GUILayout.Label("Hardware version: " + BGDevice.instance().controllerVersion());
		GUILayout.Label("Button 1: " + (Button[0] ? "Yes" : "No"));
		GUILayout.Label("Button 2: " + (Button[1] ? "Yes" : "No"));
		GUILayout.Label("Button 3: " + (Button[2] ? "Yes" : "No"));
		GUILayout.Label("Button 4: " + (Button[3] ? "Yes" : "No"));
		
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Miles are multiplied by 1.60934 and joules divided by 4.184, with the calorie count
	/// truncated to an int. For example, 2 miles becomes 3.21868 km and 10 joules becomes 2 cals
	/// (2.39 truncated). Any other unit is returned unchanged and compared as is.
	/// </summary>
	private BGPlayMetric ConvertUnits(BGPlayMetric value) {
		if (value.units == "miles") {
			double distInKm = CastToDouble(value.value)*1.60934;
			string distance = distInKm + " km";
			return new BGPlayMetric(distInKm, "km", distance);
		} else if (value.units == "joules") {
			int calories = (int)(CastToDouble(value.value)/4.184);
			string calorieText = calories+(calories == 1 ? " cal" : " cals");
			return new BGPlayMetric(calories, "calories", calorieText);
		} else {
			return value;
		}
	}

	/// <summary>
	/// Writes the keys score, time, distance and effort into the given dictionary. The metrics
	/// fetched from the session are changed in place before being stored.
	/// </summary>
	private void SetReplayMetadataFromCurrentSession(Dictionary<string, BGPlayMetric> metadata) {
		metadata["score"] = new BGPlayMetric(currentScore, "points", currentScore+(currentScore == 1 ? " point" : " points"));
		BGPlayMetric elapsedTime = BGUser.getSessionTimeActive();
		BGPlayMetric distance = BGUser.getSessionDistanceTravelled();
		BGPlayMetric effort = BGUser.getSessionCaloriesBurned();

		// All three deltas share the baseline from the most recent StartReplaySession.
		double seconds = CastToDouble(elapsedTime.value) - CastToDouble(timeAtStartOfReplay.value);
		double distanceInKm = CastToDouble(distance.value) - CastToDouble(distanceAtStartOfReplay.value);
		double effortInJoules = CastToDouble(effort.value) - CastToDouble(effortAtStartOfReplay.value);

		elapsedTime.value = seconds;
		// For example, 125.7 seconds gives minutesPart 2 and secondsPart 5, displayed as "02:05".
		int secondsPart = (int)(seconds % 60);
		int minutesPart = (int)(seconds / 60);
		elapsedTime.display = minutesPart.ToString("D2") + ":" + secondsPart.ToString("D2");

		distance.value = distanceInKm;
		// The value is not converted here; only the label depends on units, and anything other
		// than "miles" is labelled km.
		distance.display = distanceInKm+(distance.units == "miles" ? " mi" : " km");

		effort.value = effortInJoules;
		// Anything other than "calories" is labelled joules.
		effort.display = effortInJoules+(effort.units == "calories" ? " cal" : " joules");

		metadata["time"] = elapsedTime;
		metadata["distance"] = distance;
		metadata["effort"] = effort;
	}
	
	/// <summary>
	/// Unboxes the metric values, which may arrive as double, float or int.
	/// </summary>
	private static double CastToDouble(object o) {
		if (o is double) {
			return (double)o;
        } else if (o is float) {
			return (float)o;
        } else if (o is int) {
			return (int)o;
        } else {
			Debug.LogError("Expected a numeric type: "+o);
			return 0;
        }
	}

	/// <summary>
	/// Returns -1, 0 or 1 by numeric order of the two values.
	/// </summary>
	private static int CompareMetric(string key, BGPlayMetric lhs, BGPlayMetric rhs) {
		double lhsDouble = CastToDouble(lhs.value);
		double rhsDouble = CastToDouble(rhs.value);
		return lhsDouble < rhsDouble ? -1 : (lhsDouble > rhsDouble ? 1 : 0);
	}
	
	/// <summary>
	/// The result starts as Win. A missing criterion or a worse value sets Lose and stops the loop.
	/// An equal value sets Tie but keeps checking, so a later worse criterion still gives Lose,
	/// while a later better one leaves Tie. The GUI calls this only while replayingMoment is set.
	/// </summary>
	private void CompleteMoment() {
		BGCompletedMoment result = new BGCompletedMoment();
		SetReplayMetadataFromCurrentSession(result.consumerMetadata);
		
		result.result = BGCompletedMomentResult.BGCompletedMomentWin;
		foreach (BGCriteria criteria in replayingMoment.criteria()) {
			if (!replayingMoment.producerMetadata().ContainsKey(criteria.name)) {
				Debug.LogError("The criteria \""+criteria.name+"\" is missing from producerMetadata.");
				result.result = BGCompletedMomentResult.BGCompletedMomentLose;
				break;
			}
			if(!result.consumerMetadata.ContainsKey(criteria.name)) {
				Debug.LogError("The criteria \""+criteria.name+"\" is missing from consumerMetadata.");
				result.result = BGCompletedMomentResult.BGCompletedMomentLose;
				break;
			}
			BGPlayMetric yourValue = result.consumerMetadata[criteria.name];
			BGPlayMetric theirValue = replayingMoment.producerMetadata()[criteria.name];
			yourValue = ConvertUnits(yourValue);
			theirValue = ConvertUnits(theirValue);
			
			int ordering = CompareMetric(criteria.name, yourValue, theirValue);
			// For example, a time of 90 against 100 with higherIsBetter false compares as -1, and
			// flipping it to 1 makes it a win.
			if (!criteria.higherIsBetter) {
				ordering = -ordering;
			}

			if (ordering < 0) {
				result.result = BGCompletedMomentResult.BGCompletedMomentLose;
				break;
			} else if (ordering == 0) {
				result.result = BGCompletedMomentResult.BGCompletedMomentTie;
			}
		}
		
		replayingMoment.completeMoment(result);
		// Clearing the moment returns the GUI to the Create button.
		replayingMoment = null;
	}

	void LogLeaderboard(BGLeaderboard leaderboard) {
		// Ranks are assigned from 1 in the order the entries arrive.
		int rank = 1;
		Debug.Log("Leaderboard " + leaderboard.leaderboardId + ":");
		if (!leaderboard.success) {
			Debug.Log("Reading the leaderboard failed: " + leaderboard.errorMessage);
		} else {
			foreach (BGLeaderboardEntry entry in leaderboard.entries) {
				Debug.Log("#" + rank + ": user " + entry.username + ", score: " + entry.scoreText);
				rank++;
			}
		}
	}
	
	//     QuaveRex start
	private void OnConnection(bool isconnected){
		if(isconnected){
			Debug.Log("Controller connected");
		} else {
			Debug.Log("Controller disconnected");
		}
	}
	// Show step occurrence
	private void OnStep(float magnitude){
		numSteps = numSteps + 1;
		Debug.Log("Step: " + numSteps);
	}
	// Show velocity updates
	private void OnVelocity(float v){
		velocity = v;
	}
	
	// Show button presses
	private void OnButton(bool down, int button){
		Debug.Log("Button " + button + ": " + (down ? "pressed" : "released"));
		// Button numbers are 1-based; the array is 0-based.
		Button[button - 1] = down;
	}
	//     QuaveRex End
	
	private void StartReplaySession() {
		// Records the current session totals as the zero point for the next replay's deltas.
		timeAtStartOfReplay = BGUser.getSessionTimeActive();
		distanceAtStartOfReplay = BGUser.getSessionDistanceTravelled();
		effortAtStartOfReplay = BGUser.getSessionCaloriesBurned();
	}
	
	void bgReplayMoment(BGMoment moment) {
		Debug.Log("Begin replaying BGMoment");
		replayingMoment = moment;
		
		StartReplaySession();
		
		string stageName = moment.playSession();
		// IndexOf returns -1 when the name is not in stageNames.
		currentStage = stageNames.IndexOf(stageName);
		if (currentStage == -1) {
			Debug.LogWarning("The stage for the replayed moment is unknown: "+stageName);
			currentStage = 0;
		}
	}
}
