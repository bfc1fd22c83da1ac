/*
 * Runs one lane-based bike race. It seeds Unity's random generator, lays out moving cars, optional
 * powerup pickups and static collectable strings in each lane as plain collision records, spawns
 * ghost bikes from stored replays with floating name labels, and tracks the player's rank against
 * them. Restart builds a new player from the equipped skin and calls StartWorld, which calls Reset
 * before SetupCars and SetupCollectables, so ghosts and the start time are rebuilt before the
 * track is drawn from the seed. Each frame, Update refreshes the midnight countdown, counts ghosts
 * ahead of and behind the player, and pulls steamrollers up to a player who stops pedaling. A
 * replayed moment arrives through the event hooked in Start; its stored seed and ghost reproduce
 * the same track, and completeReplay scores the run against the moment's criteria.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class World : MonoBehaviour
{
	public AudioClip[] hornSound;
	public AudioClip firstPlaceSound;
	public Transform rankPrefab;

	/// <summary>
	/// Hours, minutes and seconds left until the next UTC midnight, refreshed by updateGlobalTime
	/// at the start of every Update.
	/// </summary>
	internal TimeSpan globalTimeSpan;

	public float distance;
	public float width;
	public float startTime;
	public int numPaths;

	public bool randomStartingLane = false;

	public Transform[] carPrefabs;

	public Transform[] collectablePrefabs;
	public Transform obstaclePrefab;
	public Transform steamrollerPrefab;
	public Transform ghostBikePrefab;

	public Transform carUpdater;

	internal int coinCount = 0;

	internal int threadingTheNeedle = 0;

	internal int finishesInARow = 0;

	public int collectableStringLength;
	/// <summary>
	/// Added to the dice addition from DiceLevelOddsAdditions before comparing with a roll in
	/// 0..99, so 20 plus an addition of 8 gives a 28 in 100 chance per car.
	/// </summary>
	public int powerupChance; // out of 100

	public float carMinSpacing;
	public float carMaxSpacing;
	/// <summary>
	/// Scratch value set per car in SetupCars. It is twice collectableStringLength when a powerup
	/// rolls and 0 otherwise, and it raises the minimum gap ahead of that car.
	/// </summary>
	private float extraSpacing = 0;
	internal float playerDistance = 0;
	internal int ghostsPastPlayer = 0;
	internal int ghostsBehindPlayer = 0;

	internal Bike player;

	internal bool world_active = false;

	internal bool isPaused;
	internal bool tutorial_mode = false;

	private BGUser.BGMoment replayingMoment;
	private int seed;
	private BGUser.BGPlayMetric distanceAtStartOfReplay;
	private BGUser.BGPlayMetric effortAtStartOfReplay;
	private BGUser.BGPlayMetric scoreAtStartOfReplay;
	private BGUser.BGPlayMetric stepsAtStartOfReplay;

	/// <summary>
	/// One floating label per ghost, keyed by its bike. Reset fills it and StopWorld and Reset
	/// empty it; Update and LateUpdate index it, so every non-player racer in sortedRacers must
	/// have an entry.
	/// </summary>
	private Dictionary<Bike, BitmapTextRenderer> rankObjects = new Dictionary<Bike, BitmapTextRenderer>();
	private List<Bike> sortedRacers = new List<Bike>();
	/// <summary>
	/// Counted down by Update each frame while the world is active.
	/// </summary>
	public float nextRaceTimer = 1000;
	
	internal GUIStyle myStyle = new GUIStyle();
	
	public float carMinSpeed = 5f;
	public float carMaxSpeed = 15;
	
	public float collectableMinSpacing = 30.0f;
	public float collectableMaxSpacing = 90.0f;
	
	/// <summary>
	/// Sampled along the track by SetupCars: fraction 0 of the distance reads the first entry and
	/// values between entries are linearly blended, so early cars run slower.
	/// </summary>
	public float[] speedMultiplier = new float[] { .5f, .75f, 1, 1, 1 };
	
	/// <summary>
	/// Car gaps are scaled by a factor that moves from startSpacingMultiplier at the track start
	/// toward endSpacingMultiplier at the end; with 3 and 1, halfway along gives 2.
	/// </summary>
	public float startSpacingMultiplier = 3.0f;
	public float endSpacingMultiplier = 1.0f;
	
	public float steamrollerStartDistance = -10;
	public float steamrollerSpeed = 10f;
	public float steamrollerAcceleration = 0.1f;
	
	
	public float forwardCullDistance = 100.0f;
	public float backwardCullDistance = 10.0f;

	/// <summary>
	/// Per-level tables indexed by an upgrade level; SetupCars reads DiceLevelOddsAdditions this
	/// way and falls back to 0 past the table's end.
	/// </summary>
	internal float[] MagnetLevelTimes = { 2, 4, 6, 8, 10, 12 };
	internal float[] InvincibilityLevelTimes = { 2, 4, 6, 8, 10, 12 };
	internal float[] DoubleDiamondLevelTimes = { 2, 4, 6, 8, 10, 12 };
	public int[] DiceLevelOddsAdditions = { 0, 4, 8, 12, 16, 20 };
	public int[] MegaDiamondLevelValues = { 25, 50, 100, 150, 200, 250 };

	internal Dictionary<WorldCollisionObject, CollidableObject> DisplayColliderObjects = new Dictionary<WorldCollisionObject, CollidableObject>();
	internal List<WorldCollisionObject> DisplayObjects = new List<WorldCollisionObject>();
	internal List<Car> steamrollers = new List<Car> ();

	/// <summary>
	/// One list per lane, indexed by track plus 2 and sorted by ascending rpdistance at time zero.
	/// The car, dynamic collectable and static collectable lists share this layout.
	/// </summary>
	internal List<List<CarCollisionObject>> carCollisionLanes = new List<List<CarCollisionObject>> ();
	internal List<List<CollectableCollisionObject>> dynamicCollectableCollision = new List<List<CollectableCollisionObject>> ();
	internal List<List<CollectableCollisionObject>> staticCollectableCollision = new List<List<CollectableCollisionObject>> ();

	internal List<BikeReplay> ghostReplays = new List<BikeReplay> ();
	internal List<Bike> ghosts = new List<Bike> ();

	internal float cull_distance = 100;

	/// <summary>
	/// Game time of the last steamroller teleport; Reset sets it to 0.
	/// </summary>
	internal float last_steamroller_boost = -1;
	/// <summary>
	/// Seconds that must pass between steamroller teleports while the player is not pedaling,
	/// unless the player is invincible.
	/// </summary>
	internal float steam_roller_boost_reset_time = 4;

	/// <summary>
	/// Display names for ghost replays, keyed by replay object; LateUpdate shows them only when the
	/// camera is in its game state.
	/// </summary>
	private Dictionary<BikeReplay, string> replayNames = new Dictionary<BikeReplay, string>();
	
	public static World instance
	{
		get{ return Singleton<World>.instance;}
	}
	
	public void StartWorld()
	{
		// Reset must run first: it rebuilds ghosts and labels and stamps startTime before the
		// track is generated.
		Reset();

		// A replayed moment reuses its stored seed so the track matches the one its ghost raced
		// on; otherwise the seed is the UTC date packed as year*10000 + month*100 + day, giving
		// every run on one UTC day the same track.
		if (replayingMoment != null) {
			Dictionary<string, object> replayData = getReplayData();
			UnityEngine.Random.seed = (int)Util.CastToDouble(replayData["seed"]);
		} else {
			DateTime baseDate = DateTime.UtcNow;
			int today = (baseDate.Year * 10000) + (baseDate.Month * 100) + (baseDate.Day);
			UnityEngine.Random.seed = today;
		}

		Debug.Log ("Seed: " + UnityEngine.Random.seed);
		// Kept before SetupCars draws from the generator, so gameplayToDict can save a seed that
		// rebuilds this exact track.
		seed = UnityEngine.Random.seed;

		SetupCars ();
		SetupCollectables ();
		
		myStyle.fontSize = 36;
		world_active = true;

        // Runs after the track is built, on the player that Restart has just created.
        player.Reset();
	}
	
	/// <summary>
	/// Rebuilds the car lanes and the powerup pickups riding with them, and clears all three lane
	/// collections first. Outside play mode it does nothing, and in tutorial mode it only removes
	/// steamrollers, which leaves the car and dynamic collectable lanes empty.
	/// </summary>
	private void SetupCars()
	{
		if( !UnityEngine.Application.isPlaying )
			return;

		carCollisionLanes.Clear ();
		staticCollectableCollision.Clear ();
		dynamicCollectableCollision.Clear ();

		// Spawned display objects are returned to the pool before their records are dropped; any
		// CollidableObject still in the scene is destroyed as well, so no object from the previous
		// run survives.
		foreach (KeyValuePair<WorldCollisionObject, CollidableObject> pair in DisplayColliderObjects) {
			Pool.Destroy (pair.Value.gameObject);
		}
		DisplayColliderObjects.Clear ();
		DisplayObjects.Clear ();
		
		CollidableObject[] gameObjects = (CollidableObject[])Util.FindExpensivelyObjectsOfType (typeof(CollidableObject));
		for (int i = 0; i < gameObjects.Length; ++i) {
			Pool.Destroy (gameObjects [i].gameObject);
		}
		
		Transform carParent = GameObject.Find ("Cars").transform;
		Transform collectableParent = GameObject.Find ("Collectables").transform;

		List<CarCollisionObject> tmpCars = new List<CarCollisionObject>();
		List<CollectableCollisionObject> tmpCollectables = new List<CollectableCollisionObject>();

		if (!tutorial_mode) {
			for (int i = 0; i < numPaths; ++i) {
				// Steamrollers persist across runs; one is only made for a lane index that has
				// none yet, and Reset later zeroes their distance instead of recreating them.
				if (steamrollers.Count <= i) {
					Car newObject = ((Transform)Instantiate (steamrollerPrefab)).GetComponent<Car> ();
					newObject.transform.parent = GameObject.Find ("Steamrollers").transform;
					newObject.speed = steamrollerSpeed;
					newObject.acceleration = steamrollerAcceleration;
					// Integer division centers lane numbers on zero: with numPaths 5 the tracks
					// are -2..2, and with 6 they are -2..3.
					newObject.track = i - (numPaths - 1) / 2;
					newObject.startDistance = steamrollerStartDistance;
					newObject.stopTime = -1;
					newObject.isSteamroller = true;
					newObject.SetPosition ();
					steamrollers.Add (newObject);
				}
			}

			for (int path = 0; path < numPaths; ++path) {
				// One base speed per lane, so cars in a lane differ only by the speedMultiplier
				// curve.
				float currentCarSpeed = UnityEngine.Random.Range (carMinSpeed, carMaxSpeed);
				int upgradableItemLevel = InventoryManager.instance.GetUpgradableItemLevel (83748543);
				int diceOddsAddition = 0;
				// Levels beyond the table add nothing to the powerup odds.
				if (upgradableItemLevel < DiceLevelOddsAdditions.Length) {
					diceOddsAddition = DiceLevelOddsAdditions [upgradableItemLevel];
				}
				// The loop test keeps carDistance below distance - 10, so tDistance stays below 1
				// and lerpPart + 1 never runs past the end of speedMultiplier.
				for (float carDistance = 10.0f; carDistance < distance - 10; ) {
					float tDistance = carDistance / (distance - 10);
					int dice = UnityEngine.Random.Range (0, 100);
					if (dice < powerupChance + diceOddsAddition) {
						extraSpacing = collectableStringLength * 2;
					} else {
						extraSpacing = 0;
					}
					// Example: spacing 20..40 with no powerup, multipliers 3 and 1 and tDistance
					// 0.5 give a random 20..40 times 2, so a gap of 40..80.
					float newDistance = UnityEngine.Random.Range (carMinSpacing + extraSpacing, carMaxSpacing) * (startSpacingMultiplier + (endSpacingMultiplier - startSpacingMultiplier) * tDistance);
					
					// With five entries and tDistance 0.1, the scaled position is 0.4, so lerpPart
					// is 0 and the remainder 0.4, blending .5 and .75 into 0.6; at 0.6 the
					// position is 2.4, blending entries 2 and 3 into 1.
					int lerpPart = (int)(tDistance * (speedMultiplier.Length - 1));
					float lerpRemainder = tDistance * (speedMultiplier.Length - 1) - lerpPart;
					
					float speedMult = Mathf.Lerp (speedMultiplier [lerpPart], speedMultiplier [lerpPart + 1], lerpRemainder);
					
					// The gap is added before the car is placed, so the first car sits at 10 plus
					// one gap, never at 10.
					carDistance += newDistance;
					
					int carChoice = UnityEngine.Random.Range (0, carPrefabs.Length);

					CarCollisionObject collisionCAR = new CarCollisionObject();
					collisionCAR.prefabTransform = carPrefabs[carChoice];
					CarData carData = (CarData)collisionCAR.prefabTransform.GetComponent(typeof(CarData));
					
					collisionCAR.speed = currentCarSpeed * speedMult;
					collisionCAR.track = path - (numPaths - 1) / 2;
					collisionCAR.startDistance = carDistance;
					collisionCAR.dimensions = carData.dimensions;
					collisionCAR.closeDimensions = carData.closeDimensions;
					Vector3 outPos = GetPosition (collisionCAR.track, 0, 0);
					collisionCAR.x = outPos.x;
					
					tmpCars.Add (collisionCAR);
					
					// The roll starts at 1 because index 0 is the plain collectable
					// SetupCollectables uses for static strings.
					int collectableChoice = UnityEngine.Random.Range (1, collectablePrefabs.Length);
					
					// Reuses the same dice roll that widened this gap, so a pickup only appears
					// where extra space was made for it.
					if (dice < powerupChance + diceOddsAddition) {
						CollectableCollisionObject collisionCOLL = new CollectableCollisionObject();
						collisionCOLL.prefabTransform = collectablePrefabs[collectableChoice];
						Collectable collectable = (Collectable)collisionCOLL.prefabTransform.GetComponent(typeof(Collectable));
						
						collisionCOLL.speed = currentCarSpeed * speedMult;
						collisionCOLL.track = path - (numPaths - 1) / 2;
						// The pickup starts the car's depth plus 15 behind the car and shares its
						// speed, so it keeps that offset while both move.
						collisionCOLL.startDistance = carDistance - carData.dimensions.z - 15;
						collisionCOLL.magnetRadius = collectable.magnetRadius;
						collisionCOLL.x = outPos.x;
						
						tmpCollectables.Add(collisionCOLL);
					}
				}
			}

			for (int currentTrack = 0; currentTrack < numPaths; currentTrack++) 
			{
				List<CarCollisionObject> carInThisLane = new List<CarCollisionObject> ();
				{
					foreach(CarCollisionObject carObj in tmpCars)
					{
						// Lane index is track plus 2, so with numPaths 5 tracks -2..2 land in
						// lanes 0..4. UpdateDistance(0) sets rpdistance to the start distance so
						// the sort has a key.
						if(((carObj.track + 2)) == currentTrack)
						{
							carObj.UpdateDistance(0);
							carInThisLane.Add(carObj);
						}
					}
					carInThisLane.Sort (WorldCollisionObject.WorldCollisionObjectCompare);
					carCollisionLanes.Add(carInThisLane);
				}
			}
			
			for (int currentTrack = 0; currentTrack < numPaths; currentTrack++) 
			{
				List<CollectableCollisionObject> collectableInThisLane = new List<CollectableCollisionObject> ();
				foreach(CollectableCollisionObject collectableObj in tmpCollectables)
				{
					if((collectableObj.track + 2) == currentTrack)
					{
						collectableObj.UpdateDistance(0);
						collectableInThisLane.Add(collectableObj);
					}
				}
				collectableInThisLane.Sort (WorldCollisionObject.WorldCollisionObjectCompare);
				dynamicCollectableCollision.Add(collectableInThisLane);
			}
		} else
		 {
			if (steamrollers.Count != 0) {
				foreach (Car s in steamrollers) {
					GameObject.Destroy (s.gameObject);
				}
			}
			steamrollers.Clear ();
		}
	}
	
	/// <summary>
	/// Lays out stationary strings of collectable index 0 and stores them per lane in
	/// staticCollectableCollision. Lane indices start at 1, so the leftmost track gets no strings.
	/// </summary>
	private void SetupCollectables()
	{
		if( !UnityEngine.Application.isPlaying )
			return;

		Transform collectableParent = GameObject.Find ("Collectables").transform;
		List<CollectableCollisionObject> tmpCollectables = new List<CollectableCollisionObject>();
		
		for (int path = 1; path < numPaths; ++path) 
		{
			for (float carDistance = 10.0f; carDistance < distance - 10; ) 
			{
				float tDistance = carDistance / (distance - 10);
				
				// The spacing factor begins at 1.5 times startSpacingMultiplier; with 3 and 1 it
				// is 4.5 at the start and 2.5 at the end.
				float newDistance = UnityEngine.Random.Range (collectableMinSpacing, collectableMaxSpacing) * (startSpacingMultiplier * 1.5f + (endSpacingMultiplier - startSpacingMultiplier) * tDistance);
				
				carDistance += newDistance;
				
				for (int collectableCount = 1; collectableCount <= collectableStringLength; ++collectableCount) 
				{
					int collectableChoice = 0;
					
					CollectableCollisionObject collisionCOLL = new CollectableCollisionObject();
					collisionCOLL.prefabTransform = collectablePrefabs[collectableChoice];
					Collectable collectable = (Collectable)collisionCOLL.prefabTransform.GetComponent(typeof(Collectable));
					
					collisionCOLL.track = path - (numPaths - 1) / 2;
					// Items in a string sit 3 units apart behind its head: a length of 4 puts them
					// at head-3, -6, -9 and -12.
					collisionCOLL.startDistance = carDistance - (collectableCount*3);
					collisionCOLL.speed = 0;
					collisionCOLL.magnetRadius = collectable.magnetRadius;
					Vector3 outPos = GetPosition (collisionCOLL.track, 0, 0);
					collisionCOLL.x = outPos.x;
					
					tmpCollectables.Add(collisionCOLL);
				}
			}
		}
		for (int currentTrack = 0; currentTrack < numPaths; currentTrack++) 
		{
			List<CollectableCollisionObject> collectableInThisLane = new List<CollectableCollisionObject> ();
			foreach(CollectableCollisionObject collectableObj in tmpCollectables)
			{
				if((collectableObj.track + 2) == currentTrack)
				{
					collectableObj.UpdateDistance(0);
					collectableInThisLane.Add(collectableObj);
				}
			}
			collectableInThisLane.Sort (WorldCollisionObject.WorldCollisionObjectCompare);
			staticCollectableCollision.Add(collectableInThisLane);
		}
	}
	
	private void Update()
	{
		updateGlobalTime();

		// Nothing below runs until a player with a replay exists and StartWorld has marked the
		// world active.
		if (player == null || player.replay == null || !world_active) {
			return;
		}
		// Sorted by descending distance, so the leader comes first.
		sortedRacers.Sort ((Bike x, Bike y) => {return y.rpdistance.CompareTo(x.rpdistance);});
		float distance = player.rpdistance;
		nextRaceTimer -= Time.deltaTime;

		ghostsPastPlayer = 0;
		ghostsBehindPlayer = 0;

		for (int i = 0; i < ghosts.Count; i++) {
			// Once the player has won, only ghosts that also won are counted, ranked by finish
			// time; ghosts that never finished fall into neither count.
			if(player.replay.victory){
				if (ghosts[i].replay.victory){
					if (ghosts[i].replay.victoryTime < player.replay.victoryTime){
						ghostsPastPlayer += 1;
					} else {
						ghostsBehindPlayer += 1;
					}
				}
			} else if (ghosts [i].rpdistance > distance) {
				ghostsPastPlayer += 1;
			} else {
				ghostsBehindPlayer += 1;
			}
			// The label point sits 4 units above the ghost. It is projected to the screen by the
			// main camera, then placed 200 units deep in the UI camera's space.
			Vector3 location = ghosts [i].transform.position + 4 * Vector3.up;
			Vector2 screenPoint = Camera.mainCamera.WorldToScreenPoint (location);
			Vector3 myPos = MUISystem.instance.camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 200));
			rankObjects [ghosts [i]].transform.position = myPos;
		}

		float game_time = GetCurrentTime ();
		// Fires when the player has not pedaled within pedalTime. It is limited to once every
		// steam_roller_boost_reset_time seconds, except during Invincibility, when it repeats each
		// frame.
		if (game_time > 0 && player.last_pedal_time < game_time - player.pedalTime) {
			if(last_steamroller_boost < game_time - steam_roller_boost_reset_time || player.powerup == Bike.Powerup.Invincibility)
			{
				//player hasn't pedaled in a while.
				TeleportSteamrollersToPlayer ();
				last_steamroller_boost = game_time;
			}
		}

		if (Input.GetKeyDown (KeyCode.O))
		{
			Restart();
		}
	}

	/// <summary>
	/// Repositions every ghost label after movement and sets its text to the ghost's display name,
	/// or to empty when the camera is not in its game state or no name was registered.
	/// </summary>
	void LateUpdate(){
		int i = 1;
		foreach (Bike racer in sortedRacers) {
			if(racer != player) {
				Vector3 location = racer.transform.position + 4 * Vector3.up;
				Vector2 screenPoint = Camera.mainCamera.WorldToScreenPoint (location);
				Vector3 myPos = MUISystem.instance.camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 200));
				rankObjects [racer].transform.position = myPos;

				string replayName = string.Empty;
				if (BikeCamera.instance.GetState () == BikeCamera.State.Game &&
					replayNames.ContainsKey(racer.replay)) {
					replayName = replayNames[racer.replay];
				}
				rankObjects [racer].SetText(replayName);
			}
			++i;
		}
	}
	
	/// <summary>
	/// Editor guides: one line per lane along the track, plus wire boxes for the cars in lane index
	/// 2 when more than three lanes exist.
	/// </summary>
	void OnDrawGizmos () 
	{
		float trackWidth = width / (numPaths - 1);
		float carDistance = distance;
		
		float carStart = -carDistance / 2;
		float carEnd = carDistance / 2;
		
		for (int path = 0; path < numPaths; ++path) 
		{
			float xPos = trackWidth * path - width / 2;
			Gizmos.DrawLine (transform.TransformPoint (xPos, 0, carStart), transform.TransformPoint (xPos, 0, carEnd));
		}
		
		if( carCollisionLanes.Count > 3 )
		{
			foreach(CarCollisionObject carObj in carCollisionLanes[2])
			{
				Gizmos.DrawWireCube (		new Vector3(carObj.x, 1, carObj.rpdistance),									carObj.dimensions);
			}
		}
	}
	
	/// <summary>
	/// Takes today's UTC midnight and the one after it. Since the current time is almost always
	/// past today's midnight, the result is the time left until tomorrow's; for example, at
	/// 21:30:15 it is 2:29:45.
	/// </summary>
	void updateGlobalTime()
	{
		DateTime utcTime = System.DateTime.Now.ToUniversalTime();
		
		DateTime previous = utcTime;
		previous = new DateTime(utcTime.Year,utcTime.Month,utcTime.Day,0,0,0);
		DateTime next = previous + new TimeSpan(24,0,0);
		
		TimeSpan previousToCurrent;
		
		if(previous < utcTime)
			previousToCurrent = next - utcTime;
		else
			previousToCurrent = previous - utcTime;
		globalTimeSpan = new TimeSpan(previousToCurrent.Hours, previousToCurrent.Minutes, previousToCurrent.Seconds);	
	}
	
	public Vector3 GetStartPosition()
	{
		return transform.position + new Vector3( 0, 0, -distance/2);
	}
	
	/// <summary>
	/// Maps a lane number, height and track distance to a world point. Lanes are width / (numPaths
	/// - 1) apart, even lane counts are shifted half a lane, and distance 0 is the GetStartPosition
	/// end. Example: width 8 and 5 paths give lanes 2 apart, so track -2 sits at x offset -4.
	/// </summary>
	internal Vector3 GetPosition (float rptrack, float rpheight, float rpdistance)
	{
		float trackWidth = width / (numPaths - 1);
		
		float trackOffset = trackWidth * rptrack;
		if (numPaths % 2 == 0) {
			trackOffset -= trackWidth * 0.5f;
		}
		
		return transform.position + new Vector3(trackOffset, rpheight, rpdistance - this.distance * 0.5f);
	}
	
	/// <summary>
	/// Valid tracks are -2..2 for 5 paths and -2..3 for 6, matching the lane numbers SetupCars
	/// assigns.
	/// </summary>
	internal bool TrackAvailable(float distance, int track) 
	{
		if (numPaths % 2 == 0) {
			if (track < -numPaths / 2 + 1)
				return false;
		} else {
			if (track < -numPaths / 2)
				return false;
		}
		if (track > numPaths / 2) 
			return false;
		
		return true;
	}

	internal void ClearGhosts(){
		ghostReplays.Clear ();
		replayNames.Clear ();
	}

	/// <summary>
	/// Adding the same replay twice throws, because replayNames.Add rejects a duplicate key.
	/// </summary>
	internal void AddGhost(BikeReplay replay, string display_name){
		ghostReplays.Add (replay);
		replayNames.Add (replay, display_name);
	}

	/// <summary>
	/// Destroys ghosts, their crash flipbooks and all labels, and marks the world inactive.
	/// ghostReplays is kept, so the next Reset spawns the same ghosts again.
	/// </summary>
	internal void StopWorld(){
		for (int i = 0; i < ghosts.Count; i++) {
			if(ghosts[i].bikeCrashFlipBook != null){
				Destroy(ghosts[i].bikeCrashFlipBook.gameObject);
			}
			Destroy(ghosts[i].gameObject);
		}
		sortedRacers.Clear ();
		ghosts.Clear ();

		foreach (Bike entry in rankObjects.Keys) {
			Destroy(rankObjects[entry].gameObject);
		}

		rankObjects.Clear ();
		if (player != null && player.audio != null) {
			player.audio.Stop();
		}
		world_active = false;
	}

	internal void Reset(){
		for (int i = 0; i < ghosts.Count; i++) {
			if(ghosts[i].bikeCrashFlipBook != null){
				Destroy(ghosts[i].bikeCrashFlipBook.gameObject);
			}
			Destroy(rankObjects[ghosts[i]].gameObject);
			Destroy(ghosts[i].gameObject);
		}

		ghosts.Clear ();

		foreach (Bike entry in rankObjects.Keys) {
			Destroy(rankObjects[entry].gameObject);
		}

		rankObjects.Clear ();
		sortedRacers.Clear ();

		// Only the two most recently added replays are kept, dropped from the front; tutorial runs
		// get no ghosts.
		if (!tutorial_mode) {
			int ghost_count = 2;
			while (ghostReplays.Count > ghost_count) {
				ghostReplays.RemoveAt (0);

			}

			Debug.Log ("ghostReplays.Count: " + ghostReplays.Count);

			for (int i = 0; i < ghostReplays.Count; i++) {
				Bike ghost = ((Transform)Instantiate (ghostBikePrefab)).GetComponent<Bike> ();
				ghost.MakeGhost (ghostReplays [i]);
				ghosts.Add (ghost);
				BitmapTextRenderer rankLabel = ((Transform)Instantiate (rankPrefab)).GetComponent<BitmapTextRenderer> ();
				// Placeholder text until LateUpdate writes the display name.
				rankLabel.SetText ("ghost " + i);
				rankObjects.Add (ghost, rankLabel);
				sortedRacers.Add (ghost);
			}
		}

		foreach (Car s in steamrollers) {
			s.steamrollerDist = 0;
		}

		// Starts the game clock that GetCurrentTime measures from.
		startTime = Time.time;
		last_steamroller_boost = 0;
		// The player is added last, after the ghosts, and sorted with them by Update.
		sortedRacers.Add (player);
	}

	internal int GetNewStartingLane() {
		if (randomStartingLane && !tutorial_mode) {
			// Varies with the frame count: with 5 paths, frame 13 gives 3 - 2 = lane 1.
			return (Time.frameCount % numPaths) - (numPaths - 1) / 2;
		} else {
			return 0;
		}
	}

	public bool IsGamePaused()
	{
		return isPaused;
	}
	
	public void Pause()
	{
		isPaused = true;
		Time.timeScale = 0;
	}
	
	public void UnPause()
	{
		isPaused = false;
		Time.timeScale = 1;
	}

	/// <summary>
	/// Requires exactly one equipment slot holding a nonzero item id, and returns that skin's
	/// entry; otherwise it logs and returns null.
	/// </summary>
	private EquippableSkin getSkin()
	{
		if (EquipmentManager.instance.equipmentSlots.Values.Count != 1) {
			Debug.LogError ("expecting there to be one equipment slot");
			return null;
		}

		int equipped = 0;
		foreach (int id in EquipmentManager.instance.equipmentSlots.Values) {
			equipped = id;
		}

		if (equipped == 0) {
			Debug.LogError ("unable to get equipped item!");
			return null;
		};

		return (EquippableSkin)JsonManager.ManagedEntriesDictionary[typeof(EquippableSkin)][equipped];
	}

	public void SetTutorial(bool tutorial){
		tutorial_mode = tutorial;
	}

	public void Restart()
	{
		SpinOrDieMusicPlayer.instance.track = 1;
		// Only the first bike not in replay mode is destroyed; ghost bikes are left for Reset.
		Bike[] bikes = (Bike[])Util.FindExpensivelyObjectsOfType (typeof(Bike));
		foreach (Bike bike in bikes) {
			if(bike.replayMode)
				continue;
			// Destroy waits for the end of the frame; the old bike must not update against the new track.
			bike.enabled = false;
			DestroyObject(bike.gameObject);
			break;
		}
		
		EquippableSkin equippableSkin = getSkin();
		GameObject skinPrefab = AssetManager.instance.GetAsset<GameObject>(equippableSkin.skin);
		Debug.Log ("about to Instantiate " + skinPrefab.name);
		GameObject player_game_object = (GameObject)Instantiate (skinPrefab);
		player = (Bike)player_game_object.GetComponent (typeof(Bike));
		
		player.SetupCollision ();
		
		// Counts one more game and saves the count before the new run starts.
		int TotalGamesTotal = (int)SaveDataInterface.Get ("TotalGamesTotal");
		SaveDataInterface.Set ("TotalGamesTotal", TotalGamesTotal + 1);
		
		SaveDataInterface.Save();
		
		Debug.Log ("starting world.");
		StartWorld ();
		
		Progression.instance.Tutorial.SetEnabled(tutorial_mode);
		Progression.instance.inGame.SetEnabled(!tutorial_mode);

		// Session totals at the start of the run; SetReplayMetadataFromCurrentSession subtracts
		// them to get this run's steps and calories.
		distanceAtStartOfReplay = BGUser.getSessionDistanceTravelled ();
		effortAtStartOfReplay = BGUser.getSessionCaloriesBurned ();
		stepsAtStartOfReplay = BGUser.getSessionStepsTaken ();

		UnPause ();
	}

    public float GetCurrentTime() {
        return Time.time - instance.startTime;
    }

    public void StartWorldTransition() {
        startTime = Time.time;
    }

    public void EndWorldTransition() {
    }

	private void TeleportSteamrollersToPlayer()
	{
		foreach (Car s in steamrollers) {
			s.TeleportSteamrollerToPlayer();
		}
	}

	public void Start() {
		// A replayed moment triggers bgReplayMoment, which restarts the world around it.
		BGUser.bgReplayMoment += bgReplayMoment;
	}

	/// <summary>
	/// Parses the moment's play session, the JSON produced from gameplayToDict, back into a
	/// dictionary; null when no moment is replaying.
	/// </summary>
	private Dictionary<string, object> getReplayData() {
		if (replayingMoment == null) {
			return null;
		}

		string playSession = replayingMoment.playSession();
		return BGJson.fromJSONDict(playSession);
	}

	private void bgReplayMoment(BGUser.BGMoment moment)
	{
		Debug.Log("Begin replaying BGMoment");
		replayingMoment = moment;
		Debug.Log("Loading moment playSession: " + moment.playSession ());

		Dictionary<string, object> replayData = getReplayData();

		// The moment's replay becomes the only ghost. Restart then reseeds from the stored seed,
		// so the ghost races on its own track.
		ClearGhosts ();
		BikeReplay replay = BikeReplay.fromDict((Dictionary<string, object>)replayData["replay"]);
		AddGhost (replay, (string)replayData["screen_name"]);

		Progression.instance.mainScreen.SetEnabled(false);
		Progression.instance.Pause.SetEnabled(false);
		Progression.instance.store.SetEnabled(false);
		Progression.instance.objectives.SetEnabled(false);
		Progression.instance.results.SetEnabled(false);
		Progression.instance.options.SetEnabled(false);

		World.instance.SetTutorial (false);
		Restart ();
		BikeCamera.instance.SetState (BikeCamera.State.TransToGame);


	}

	/// <summary>
	/// Starts from a win and checks each criterion in turn. A missing value or a worse value means
	/// a loss and stops the loop; an equal value marks a tie but keeps checking, so a later loss
	/// still overrides it.
	/// </summary>
	public void completeReplay()
	{
		if (replayingMoment == null) {
			Debug.Log("No BGMoment replaying to complete");
			return;
		}

		Debug.Log("Completing BGMoment replay");

		BGUser.BGCompletedMoment completed = new BGUser.BGCompletedMoment();
		SetReplayMetadataFromCurrentSession(completed.consumerMetadata);
		completed.result = BGUser.BGCompletedMomentResult.BGCompletedMomentWin;

		foreach (BGUser.BGCriteria criteria in replayingMoment.criteria()) {
			if (! replayingMoment.producerMetadata().ContainsKey(criteria.name)) {
				UnityEngine.Debug.LogError("The criteria \"" + criteria.name + "\" is missing from producerMetadata.");
				completed.result = BGUser.BGCompletedMomentResult.BGCompletedMomentLose;
				break;
			}
			if (! completed.consumerMetadata.ContainsKey(criteria.name)) {
				UnityEngine.Debug.LogError("The criteria \"" + criteria.name + "\" is missing from consumerMetadata.");
				completed.result = BGUser.BGCompletedMomentResult.BGCompletedMomentLose;
				break;
			}

			BGUser.BGPlayMetric ourValue = completed.consumerMetadata[criteria.name];
			BGUser.BGPlayMetric expectedValue = replayingMoment.producerMetadata()[criteria.name];

			// Both sides are brought to the same units before comparing.
			ourValue = ConvertUnits(ourValue);
			expectedValue = ConvertUnits(expectedValue);

			int comparison = CompareMetric(criteria.name, ourValue, expectedValue);
			
			// For criteria where lower is better, the sign flips, so a smaller value of ours
			// counts as a win.
			if (! criteria.higherIsBetter) comparison *= -1;
			
			if (comparison < 0) {
				completed.result = BGUser.BGCompletedMomentResult.BGCompletedMomentLose;
				break;
			}
			if (comparison == 0) {
				completed.result = BGUser.BGCompletedMomentResult.BGCompletedMomentTie;
			}
		}

		replayingMoment.completeMoment(completed);
		// Clearing the moment lets the next StartWorld pick the daily seed again.
		replayingMoment = null;
	}

	/// <summary>
	/// Returns -1, 0 or 1 from the numeric values.
	/// </summary>
	private static int CompareMetric(string key, BGUser.BGPlayMetric lhs, BGUser.BGPlayMetric rhs) {
		double a = Util.CastToDouble(lhs.value);
		double b = Util.CastToDouble(rhs.value);
		return (a < b ? -1 : (a > b ? 1 : 0));
	}

	/// <summary>
	/// Miles become kilometres and joules become whole calories, truncated: 2 miles gives 3.21868
	/// km and 1000 joules gives 239 cals. Other units pass through unchanged.
	/// </summary>
	private BGUser.BGPlayMetric ConvertUnits(BGUser.BGPlayMetric value) {
		if (value.units == "miles") {
			double kms = Util.CastToDouble(value.value) * 1.60934;
			string display = kms + " km";
			return new BGUser.BGPlayMetric(kms, "km", display);
		} else if (value.units == "joules") {
			int cals = (int)(Util.CastToDouble(value.value) / 4.184);
			string display = cals.ToString() + (cals == 1 ? " cal" : " cals");
			return new BGUser.BGPlayMetric(cals, "calories", display);
		}
		return value;
	}

	/// <summary>
	/// Fills the keys criteria are checked against. It serves both the moment being recorded and
	/// the replay being completed, so producer and consumer metadata share names.
	/// </summary>
	private void SetReplayMetadataFromCurrentSession(Dictionary<string, BGUser.BGPlayMetric> metadata) {
		UnityEngine.Debug.LogError("Request Score");
		// Bonus and distance are each truncated before being added.
		int score = (int)instance.player.end_bonus + (int)instance.player.end_distance;
		metadata["score"] = new BGUser.BGPlayMetric(score, "pts", "Score: " + score);

		int diamonds = instance.player.coinCount;
		metadata["custom1"] = new BGUser.BGPlayMetric(diamonds, "diamonds", "" + diamonds + (diamonds == 1 ? " diamond" : " diamonds"));

		int steps = (int)(BGUser.CastToDouble(BGUser.getSessionStepsTaken().value) - BGUser.CastToDouble(stepsAtStartOfReplay.value));
		metadata["steps"] = new BGUser.BGPlayMetric(steps, "steps", "Steps: " + steps);
		
		BGUser.BGPlayMetric effort = BGUser.getSessionCaloriesBurned();
		double deltaEffort = Util.CastToDouble(effort.value) - Util.CastToDouble(effortAtStartOfReplay.value);
		// The session metric object is overwritten with this run's delta, and its label keeps the
		// metric's own units.
		effort.value = deltaEffort;
		effort.display = "Calories: " + deltaEffort.ToString("0.00") + (effort.units == "calories" ? " cal" : " joules");
		metadata["calories"] = effort;
	}

	private Dictionary<string, object> gameplayToDict() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		// The seed stored here is the one StartWorld set, before the track drew from it.
		dict.Add ("seed", seed);
		dict.Add ("replay", instance.player.replay.trim().toDict());
		dict.Add ("screen_name", BGUser.bgUserInfo.screenName);
		return dict;
	}

	/// <summary>
	/// Packs seed, trimmed replay and screen name into the play session and attaches this run's
	/// metrics as producer metadata.
	/// </summary>
	public BGUser.BGMoment GetCurrentBGMoment() {
		BGUser.BGMoment moment = new BGUser.BGMoment();
		string playSession = BGJson.toJSON(gameplayToDict());
		moment.setPlaySession(playSession);

		SetReplayMetadataFromCurrentSession(moment.producerMetadata());

		UnityEngine.Debug.LogError ("===TEST===");
		UnityEngine.Debug.LogError(moment.toJSON());
		return moment;
	}

	/// <summary>
	/// Plain lane record for a car or collectable, moved along the track by time rather than by a
	/// scene object; prefabTransform names what to spawn for it.
	/// </summary>
	public class WorldCollisionObject
	{
		public float track;
		public float speed;
		public float startDistance;
		
		public float rpdistance;
		public float x;
		
		public Transform prefabTransform;
		
		/// <summary>
		/// Linear motion from the start point: a start of 100 and speed 10 give 150 at time 5.
		/// </summary>
		public void UpdateDistance(float totalTime)
		{
			rpdistance = startDistance + speed * totalTime;
		}
		
		/// <summary>
		/// Orders records by ascending rpdistance, and equal distances compare as 0.
		/// </summary>
		public static int WorldCollisionObjectCompare(WorldCollisionObject a, WorldCollisionObject b)
		{
		    if (a.rpdistance > b.rpdistance)
			{
		        return 1;
		    }
			else if(a.rpdistance < b.rpdistance)
			{
				return -1;
			}
		    return 0;
		}
	}
	
	public class CarCollisionObject : WorldCollisionObject
	{
		/// <summary>
		/// Taken from the chosen car prefab's CarData; SetupCars uses dimensions.z to space a
		/// powerup behind the car.
		/// </summary>
		public Vector3 dimensions;
		public Vector3 closeDimensions;
		
		public CarCollisionObject() { }
	}
	
	public class CollectableCollisionObject : WorldCollisionObject
	{
		/// <summary>
		/// Copied from the collectable prefab when the record is built.
		/// </summary>
		public float magnetRadius;
		
		public CollectableCollisionObject() { }
	}
}
