/*
 * Moves a lane-based bike along a road by recording timed input events into a replay and
 * rebuilding the bike's state from those events every frame. GetInputEvent is the only entry for
 * new events: it filters and timestamps them, appends them to the replay and switches the
 * animation. Update then replays every past event to rebuild distance, lane, speed and the crash
 * and finish flags. It stores the resulting distance per time key and reads it back through
 * getDistanceAtTime, which lets a ghost bike made with MakeGhost follow a recorded run. Live bikes
 * also spawn, despawn and test cars and collectables in per-lane lists kept in the world, update
 * challenge scores, and open the results screen after a finish or crash.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Start runs once and calls Reset. Every later frame, Update advances the bike, and it returns
/// early while the world is missing or inactive.
/// </summary>
public class Bike : MonoBehaviour {
    public Vector3 cameraOffset = new Vector3(0, 8, -1);
    public Vector3 targetOffset = new Vector3(0, 1, 0);
    /// <summary>
    /// Bike bounding box. X is its width and z is its length. It is added to car and steamroller
    /// sizes for overlap tests and drawn as a gizmo.
    /// </summary>
    public Vector3 dimensions = new Vector3(0.2f, 0.3f, 2.0f);
    /// <summary>
    /// Seconds a lane change takes. During it, rptrack moves by age / laneSwitchTime of a lane.
    /// </summary>
    public float laneSwitchTime = 0.75f;
    /// <summary>
    /// A Pedal event starts at pedalSpeed and falls linearly to zero over pedalTime seconds. Brake
    /// and Finished also use pedalSpeed.
    /// </summary>
    public float pedalSpeed = 15f;
    public float pedalTime = 4f;
    /// <summary>
    /// Minimum seconds between a Pedal or Brake event and the last Idle, Pedal, Brake or boost
    /// event. Faster input is dropped.
    /// </summary>
    public float pedalEventTimeout = 0.15f;
    public float autoPedalRepeat = 0.25f;
    public float autoPedalSpeed = 15f;
    public float autoPedalTime = 4f;
    public float idleSpeed = 10f;
    public float idleTime = 4f;
    public float idleAcceleration = 0.1f;
    /// <summary>
    /// Minimum forward speed for the per-frame catch-up while a brake is younger than brakeTime.
    /// Otherwise idleSpeed is used.
    /// </summary>
    public float brakeSpeed = 5f;
    public float brakeTime = 1f;
    public float finishSpeed = 5f;
    public float finishTime = 1f;
    /// <summary>
    /// Starting speeds of the two boost kinds, each decaying to zero over boostTime.
    /// </summary>
    public float boostPremiumSpeed = 500f;
    public float boostBasicSpeed = 100f;
    public float boostTime = 2f;
    /// <summary>
    /// Peak roll in degrees, reached halfway through a lane change. turnAngle is the matching peak
    /// yaw.
    /// </summary>
    public float rotateAngle = 12f;
    /// <summary>
    /// Game time of the accepted Crash event, or -1 when the bike has not crashed. CanDoEvent and
    /// the 2 s and 6 s crash delays in Update read it.
    /// </summary>
    internal float crashed_time = -1f;
    internal Powerup powerup = Powerup.None;
    /// <summary>
    /// Distance the bike starts from. Reset sets it to 500 with a head start and to 0 without one.
    /// </summary>
    internal float headStartDistance = 500f;
    World.WorldCollisionObject bikeProxy = new World.WorldCollisionObject();

    public BikeReplay replay;
    private BikeInput input;
    private FlipBookManager flipBookManager;
    public bool replayMode;
    private int replayEventIndex;
    /// <summary>
    /// BackBuffer is how far behind the bike objects stay before they are despawned. ForwardBuffer
    /// is how far ahead they are spawned. collectableBacktrack is the pick-up reach ahead, and it
    /// adds extra trailing room for collectables.
    /// </summary>
    private float BackBuffer = 10, ForwardBuffer = 80, collectableBacktrack = 14;
    /// <summary>
    /// Scratch list of collected items. They are removed from a lane only after its loop ends, so
    /// the list being indexed is not shortened mid-loop. It is cleared after each lane.
    /// </summary>
    private List<World.CollectableCollisionObject> collectablesToRemove = new List<World.CollectableCollisionObject>();

    /// <summary>
    /// Cycles 0, 1, 2 through the world's horn sounds on each threaded needle.
    /// </summary>
    private int hornSoundIndex = 0;

    internal bool meterDisplayActive;
    /// <summary>
    /// Distance from the previous frame, used to detect crossing each 1000 m marker.
    /// </summary>
    private float distanceLastFrame = 0;
    private float hudTimer = 0;

    /// <summary>
    /// Stays 2 in tutorial mode. Otherwise Reset replaces it with a lane from the world.
    /// </summary>
    private int startLane = 2;
    /// <summary>
    /// Latest event applied through DoEvent. Update compares it with crashed to keep the two in
    /// agreement.
    /// </summary>
    private BikeEvent curEvent;

    public Transform bikeCrash;
    public Transform headStartInvincibility;

    public Transform crashEffectPrefab;
    public Transform collectEffectPrefab;
    public Transform reviveEffectPrefab;
    private Transform crashEffect;
    private Transform collectEffect;
    private Transform reviveEffect;
    /// <summary>
    /// Seconds left before each effect is returned to the pool.
    /// </summary>
    private float crashEffectTimer;
    private float collectEffectTimer;
    private float reviveEffectTimer;

    public AudioClip bikePedalLoop;
    public AudioClip distanceMarker;

    internal GameObject uiSoundObj;
    internal BikeUISounds uiSounds;


    internal FlipBook bikeCrashFlipBook;

    public float turnAngle = 0;
    /// <summary>
    /// rptrack is the fractional lane the bike is drawn at, and rptargettrack is the whole lane it
    /// is heading to. rpspeed is the summed event speed, and rpdistance is the distance along the
    /// road. All of them are rebuilt each frame in Update.
    /// </summary>
    internal float rptrack;
    internal int rptargettrack;
    internal float rpspeed;
    internal float rpdistance;
    /// <summary>
    /// Distance added outside the event formulas: smoothed hardware velocity plus catch-up. It
    /// persists between frames and is zeroed only by Reset.
    /// </summary>
    internal float total_extra_distance = 0f;
    internal float rptime;
    internal bool crashed;
    internal bool finished;
    internal bool networkBusy;

    internal Collectable currentPowerup;
    internal int coinCount, powerupCount;
    internal bool headStart;

    /// <summary>
    /// Set by a near miss and cleared once per frame after the collision pass. Counting a threaded
    /// needle therefore needs two near misses in the same frame, such as cars on both sides, with
    /// more than 0.5 s since the last count.
    /// </summary>
    private bool closeHit;
    private float closeHitTime;
    /// <summary>
    /// Age of the newest Brake event. Starting at brakeTime means no brake is active, so braking is
    /// allowed at once.
    /// </summary>
    private float last_brake_age = 0f;
    
    /// <summary>
    /// Probe objects whose rpdistance serves only as the despawn cut-off in the per-lane collision
    /// passes.
    /// </summary>
    internal World.CarCollisionObject BikeCarCollision;
    internal World.CollectableCollisionObject BikeCollectableCollision;
    /// <summary>
    /// Lifetime totals loaded in Reset. Challenge scores add the current run on top of them.
    /// </summary>
    internal int current_total_dist, current_total_diamonds, current_total_needles, revives_used;
    /// <summary>
    /// Target velocity set from outside. currentBikeVelocity eases toward it at 50 units per second
    /// each second.
    /// </summary>
    public float currentVelocityFromHw;
    private float currentBikeVelocity;

    /// <summary>
    /// None is -1, so the remaining powerups are numbered from 0.
    /// </summary>
    public enum Powerup {
        None = -1,
        Magnet,
        DoublePoints,
        Invincibility,
        MegaDiamond,
        HeadStart,
    }

    /// <summary>
    /// Records a BoostBasic event and spawns a head-start shield collectable, which is hit straight
    /// away with Hit(false).
    /// </summary>
    public void ActivateHeadstartBasicBoost() {
        GetInputEvent(BikeEvent.Kind.BoostBasic);
        Collectable shield = Pool.Instantiate(headStartInvincibility, Vector3.zero, Quaternion.identity).GetComponent<Collectable>();
        shield.Hit(false);
    }

    /// <summary>
    /// Same as the basic version, but the recorded boost uses boostPremiumSpeed.
    /// </summary>
    public void ActivateHeadstartPremiumBoost() {
        GetInputEvent(BikeEvent.Kind.BoostPremium);
        Collectable shield = Pool.Instantiate(headStartInvincibility, Vector3.zero, Quaternion.identity).GetComponent<Collectable>();
        shield.Hit(false);
    }

    /// <summary>
    /// Creates the two probe objects. Their starting distances are placeholders, since the
    /// collision passes assign rpdistance before comparing.
    /// </summary>
    public void SetupCollision() {
        BikeCarCollision = new World.CarCollisionObject();
        BikeCarCollision.rpdistance = 0;

        BikeCollectableCollision = new World.CollectableCollisionObject();
        BikeCollectableCollision.rpdistance = -100;
    }

    /// <summary>
    /// Caches components and finds the UI sound object. Start then ensures an AudioSource exists
    /// when a pedal loop clip is set. After AddComponent the legacy audio property is no longer
    /// null, so the clip is assigned in the next check.
    /// </summary>
    public void Start() {
        input = GetComponent<BikeInput>();

        uiSoundObj = GameObject.Find("UISound");
        if (uiSoundObj != null) {
            uiSounds = (BikeUISounds)uiSoundObj.GetComponent(typeof(BikeUISounds));
        }

        flipBookManager = GetComponent<FlipBookManager>();

        if (bikePedalLoop != null && audio == null) {
            gameObject.AddComponent(typeof(AudioSource));
        }
        if (bikePedalLoop != null && audio != null) {
            audio.clip = bikePedalLoop;
        }


        Reset();
    }

    internal bool finishedLastFrame;


    /// <summary>
    /// Restores all per-run state. In replay mode the replay set by MakeGhost is kept and input is
    /// disabled. Otherwise a fresh replay is created with the starting lane.
    /// </summary>
    public void Reset() {
        networkBusy = false;
        currentBikeVelocity = 0; currentVelocityFromHw = 0;

        if (headStart) {
            headStartDistance = 500f;

            currentPowerup = Pool.Instantiate(headStartInvincibility, Vector3.zero, Quaternion.identity).GetComponent<Collectable>();
            currentPowerup.hit = true;
        } else {
            headStartDistance = 0f;
        }
        // Parents the bike to the world and puts it at the world's start position with no
        // rotation.
        transform.parent = World.instance.transform;
        transform.position = World.instance.GetStartPosition();
        transform.rotation = Quaternion.identity;
        replayEventIndex = 0;
        input = GetComponent<BikeInput>();
        if (input != null) Debug.Log("Bike: input ok");
        else Debug.Log("Bike: input not ok");
        if (replayMode) {
            input.enabled = false;
        } else {
            input.enabled = true;
            replay = new BikeReplay();
            if (!World.instance.tutorial_mode)
                startLane = World.instance.GetNewStartingLane();
            replay.startingLane = startLane;
        }
        // Crash and finish flags are cleared before the Idle event below, because CanDoEvent
        // rejects any event while finished is set or crashed_time holds a past time.
        crashed = false;
        finished = false;
        crashed_time = -1f;

        if (bikeCrashFlipBook != null) Destroy(bikeCrashFlipBook.gameObject);
        if (collectEffect != null) {
            Destroy(collectEffect.gameObject);
            collectEffect = null;
        }
        if (crashEffect != null) {
            Destroy(crashEffect.gameObject);
            crashEffect = null;
        }
        if (reviveEffect != null) {
            Destroy(reviveEffect.gameObject);
            reviveEffect = null;
        }

        // Seeds the live replay with an Idle event at the current time, so the bike rolls from the
        // start. In replay mode GetInputEvent ignores it.
        GetInputEvent(BikeEvent.Kind.Idle);
        total_extra_distance = 0f;
        rpdistance = headStartDistance;
        last_brake_age = brakeTime;
        coinCount = 0;
        powerupCount = 0;
        powerup = Powerup.None;
        currentPowerup = null;
        last_pedal_time = 0f;
        World.instance.coinCount = 0;
        World.instance.threadingTheNeedle = 0;
        revives_used = 0;

        curEvent = null;
        // Loads lifetime totals once per run, so challenge scores can add this run's values to
        // them.
        current_total_dist = (int)SaveDataInterface.Get("TotalDistanceTotal");
        current_total_diamonds = (int)SaveDataInterface.Get("TotalDiamondsTotal");
        current_total_needles = (int)SaveDataInterface.Get("TotalNeedlesTotal");
    }

    /// <summary>
    /// Handles one lane of cars: advances them to the current time, despawns at most the front car
    /// once it falls behind, repositions shown objects, spawns cars within reach ahead, and tests
    /// overlap. The lane is kept sorted by rpdistance.
    /// </summary>
    private void UpdateCarCollision(int track, bool shouldCheckCollision) {
        if (track >= 0 && track < World.instance.carCollisionLanes.Count) {
            Vector3 carSize = new Vector3(8f, 0, 8f);

            // Half the summed lengths of an 8-unit car and the bike. With the default 2.0 length
            // this gives (8 + 2) / 2 = 5.
            float collisionForwardOffset = (carSize.z + dimensions.z) / 2f;
            float curTime = World.instance.GetCurrentTime();

            List<World.CarCollisionObject> lane = World.instance.carCollisionLanes[track];
            int i;

            int count = lane.Count;
            for (i = 0; i < count; i++) {
                World.CarCollisionObject car = lane[i];
                car.UpdateDistance(curTime);
            }

            // Despawn cut-off. At rpdistance 300 with defaults it is 300 - 5 - 10 = 285. Cars
            // before the first car beyond it count as behind.
            BikeCarCollision.rpdistance = (rpdistance - collisionForwardOffset - BackBuffer);
            int despawnIndex = 0;
            for (i = 0; i < count; i++) {
                if (BikeCarCollision.rpdistance < lane[i].rpdistance) {
                    despawnIndex = i;
                    break;
                }
            }
            // remove items behind
            if (despawnIndex != 0) {
                World.CarCollisionObject removeThis = lane[0]; // index = 0 will work since items behind were sorted in beginning of the list
                World.instance.DisplayColliderObjects[removeThis].Despawn();
                World.instance.DisplayColliderObjects.Remove(removeThis);
                World.instance.DisplayObjects.Remove(removeThis);
                lane.RemoveAt(0);
                count = lane.Count;
            }
            // Moves every shown object in the world, cars and collectables alike, to the position
            // given by its track and rpdistance.
            for (i = 0; i < World.instance.DisplayObjects.Count; i++) {
                World.WorldCollisionObject obj = World.instance.DisplayObjects[i];
                Vector3 pos = World.instance.GetPosition(obj.track, 0, obj.rpdistance);
                World.instance.DisplayColliderObjects[obj].SetPosition(pos);
            }
            // Walks the lane front to back and stops at the first car more than
            // collisionForwardOffset + ForwardBuffer ahead, which is 85 with defaults.
            for (i = 0; i < count; i++) {
                World.CarCollisionObject car = lane[i];
                float distanceTo = car.rpdistance - rpdistance;
                if (distanceTo > collisionForwardOffset + ForwardBuffer) break;
                if (!World.instance.DisplayColliderObjects.ContainsKey(car)) {
                    Vector3 pos = World.instance.GetPosition(car.track, 0, car.rpdistance);
                    World.instance.DisplayColliderObjects[car] = (CollidableObject)Pool.Instantiate(car.prefabTransform, pos, Quaternion.identity).gameObject.GetComponent(typeof(CollidableObject));
                    World.instance.DisplayObjects.Add(car);
                }
                // Only lanes flagged by Update are tested. Cars farther ahead than
                // collisionForwardOffset cannot overlap.
                if (shouldCheckCollision && distanceTo <= collisionForwardOffset) {
                    float sideDistance = car.x - transform.position.x;
                    Vector3 dims = car.dimensions + dimensions;
                    Vector3 closeDims = car.closeDimensions + dimensions;
                    // The hit box is the sum of the car and bike sizes, halved on each axis.
                    // Overlap on both x and z records a Crash and ends the pass for this lane.
                    if (Mathf.Abs(sideDistance) < dims.x * 0.5f && Mathf.Abs(distanceTo) < dims.z * 0.5f) {
                        GetInputEvent(BikeEvent.Kind.Crash);
                        return;
                    } else if (Mathf.Abs(sideDistance) < closeDims.x * 0.5f && Mathf.Abs(distanceTo) < closeDims.z * 0.5f) {
                        if (closeHit && Time.time - closeHitTime > 0.5f) {
                            Debug.Log("THREAD THE NEEDLE!!!!!!!");
                            World.instance.threadingTheNeedle++;
                            Vector3 pos = World.instance.GetPosition(car.track, 0, car.rpdistance);
                            SoundManager.PlayOneShot(World.instance.hornSound[hornSoundIndex], pos, 1);
                            hornSoundIndex++;
                            if (hornSoundIndex > 2) hornSoundIndex = 0;
                            closeHitTime = Time.time;
                            
                        } else {
                            closeHit = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the collectable cut-off to rpdistance - 14 - 10, which is rpdistance - 24 with
    /// defaults. Moving collectables are then advanced to the current time, and the moving and
    /// fixed lists for this track are processed the same way.
    /// </summary>
    private void UpdateCollectableCollision(int track) {
        BikeCollectableCollision.rpdistance = (rpdistance - collectableBacktrack - BackBuffer);
        if (track >= 0 && track < World.instance.dynamicCollectableCollision.Count) {
            float curTime = World.instance.GetCurrentTime();
            List<World.CollectableCollisionObject> dynamicLane = World.instance.dynamicCollectableCollision[track];
            int i;
            for (i = 0; i < dynamicLane.Count; i++) {
                World.CollectableCollisionObject collectable = dynamicLane[i];
                collectable.UpdateDistance(curTime);
            }
            UpdateCollectableCollisionLane(dynamicLane);
            // Uses the same track index as the moving lanes, since the range check above covers
            // only dynamicCollectableCollision.
            List<World.CollectableCollisionObject> lane = World.instance.staticCollectableCollision[track];

            UpdateCollectableCollisionLane(lane);

        }
    }

    /// <summary>
    /// Despawns every collectable before the cut-off, spawns those up to ForwardBuffer ahead, and
    /// collects any within pick-up range. The lane is assumed sorted by rpdistance, so all items
    /// behind sit at the front.
    /// </summary>
    private void UpdateCollectableCollisionLane(List<World.CollectableCollisionObject> lane) {
        int despawnIndex = 0;
        int i;
        for (i = 0; i < lane.Count; i++) {
            if (BikeCollectableCollision.rpdistance < lane[i].rpdistance) {
                despawnIndex = i;
                break;
            }
        }
        // remove items behind
        if (despawnIndex != 0) {
            // Always removes index 0, despawnIndex times, because each removal shifts the next
            // item behind to the front.
            for (i = 0; i < despawnIndex; i++) {
                World.CollectableCollisionObject removeThis = lane[0]; // index = 0 will work since items behind were sorted in beginning of the list
                World.instance.DisplayColliderObjects[removeThis].Despawn();
                World.instance.DisplayColliderObjects.Remove(removeThis);
                World.instance.DisplayObjects.Remove(removeThis);
                lane.RemoveAt(0);
            }
        }

        for (i = 0; i < lane.Count; i++) {
            World.CollectableCollisionObject collectable = lane[i];
            float distanceTo = collectable.rpdistance - rpdistance;
            if (distanceTo > ForwardBuffer) break;
            if (!World.instance.DisplayColliderObjects.ContainsKey(collectable)) {
                Vector3 pos = World.instance.GetPosition(collectable.track, 0, collectable.rpdistance);
                World.instance.DisplayColliderObjects[collectable] = (CollidableObject)Pool.Instantiate(collectable.prefabTransform, pos, Quaternion.identity).GetComponent(typeof(CollidableObject));
                World.instance.DisplayObjects.Add(collectable);
            }
            // Items are only tested for pick-up when no more than collectableBacktrack ahead. This
            // includes items already slightly behind, where distanceTo is negative.
            if (distanceTo <= collectableBacktrack) {
                Collectable coin = (Collectable)World.instance.DisplayColliderObjects[collectable].GetComponent(typeof(Collectable));
                float distance = Vector3.Distance(coin.transform.position, transform.position);
                // Pick-up uses straight-line distance to the coin. The radius is doubled while the
                // player holds the Magnet powerup: with magnetRadius 3, a coin 5 away is collected
                // only with a magnet.
                if ((World.instance.player.powerup == Powerup.Magnet && distance <= coin.magnetRadius * 2f) || (distance <= coin.magnetRadius)) {
                    // Flags the coin and drops it from the display maps without calling Despawn.
                    // It leaves the lane after the loop.
                    coin.magnetHit = true;
                    collectablesToRemove.Add(collectable);
                    World.instance.DisplayColliderObjects.Remove(collectable);
                    World.instance.DisplayObjects.Remove(collectable);
                }
            }
        }
        for (i = 0; i < collectablesToRemove.Count; i++) {
            lane.Remove(collectablesToRemove[i]);
        }
        collectablesToRemove.Clear();
    }

    /// <summary>
    /// curTime is the world time of this frame. end_distance is the distance capped at the course
    /// length. end_bonus is bonus_factor divided by the finish time.
    /// </summary>
    internal float curTime;
    internal float end_distance;
    internal float bonus_factor = 60000f;
    internal float end_bonus;
    
    private void Update() {
        if (World.instance == null || !World.instance.world_active) return;

        curTime = World.instance.GetCurrentTime();

        // A ghost applies each recorded event whose time has come, in order, only to switch
        // animation. replayEventIndex keeps its place between frames.
        if (replayMode) {

            while (replayEventIndex < replay.events.Count) {
                if (curTime < replay.events[replayEventIndex].time) {
                    break;
                }
                DoEvent(replay.events[replayEventIndex]);
                replayEventIndex++;
            }
        }

        // Lane, speed, crash, finish and brake age are rebuilt from scratch each frame by folding
        // the whole event list below. They are not carried over.
        rptrack = replay.startingLane;
        rptargettrack = replay.startingLane;
        rpspeed = 0;
        rptime = 0;
        float extraDistance = rpdistance;
        crashed = false;
        finished = false;
        last_brake_age = brakeTime;

        // Half the bike's distance from the world origin drives the loop's pitch and volume. At
        // magnitude 20 this gives 10: pitch clamps to 1.0 and volume is 0.1.
        float magnitude = gameObject.transform.position.magnitude / 2;
        if (!replayMode && bikePedalLoop != null && audio != null && pedalSpeed > 0f && !audio.isPlaying && !crashed) {
            if (!audio.loop) {
                audio.loop = true;
            }
            SoundManager.PlayAudioSource(audio);
        }

        if (audio != null && audio.isPlaying) {
            audio.pitch = Mathf.Clamp(magnitude / 10f, 0.8f, 1.1f);
            audio.volume = Mathf.Clamp(magnitude * 0.01f, 0, 1);
        }

        // Event distances are added on top of the head start.
        extraDistance = headStartDistance;
        int i;
        // Events are stored in time order, so the fold stops at the first one still in the future.
        for (i = 0; i < replay.events.Count; i++) {
            float age = curTime - replay.events[i].time;
            if (age < 0) break;
            switch (replay.events[i].kind) {
                case BikeEvent.Kind.MoveLeft:
                    // A move counts only if the target lane is available at the current distance.
                    // Otherwise the event adds nothing.
                    if (!World.instance.TrackAvailable(rpdistance, rptargettrack - 1)) break;
                    age = Math.Min(age, laneSwitchTime);
                    rptargettrack--;
                    // Rotation is reset before each move's lean, so rotations do not build up
                    // across frames or events.
                    transform.rotation = Quaternion.identity;
                    // The move takes the bike part of the way to the next lane. At age 0.375 of
                    // 0.75 s, rptrack drops by 0.5; once age reaches laneSwitchTime it drops by a
                    // whole lane.
                    rptrack = rptrack - (age) / laneSwitchTime;

                    if (age < laneSwitchTime) {
                        float lean;
                        // lean rises 0→1 over the first half of the switch and falls back to 0.
                        // The lean peaks mid-switch and the bike ends straight.
                        if (age < laneSwitchTime / 2f) lean = 2f * age / laneSwitchTime;
                        else lean = 2f - 2f * age / laneSwitchTime;
                        // At a quarter of the switch, lean is 0.5, so yaw is half of turnAngle.
                        // Left turns use 360 - yaw with positive roll, and right turns mirror
                        // this.
                        float yaw = Mathf.Lerp(0, turnAngle, lean);
                        transform.Rotate(Vector3.up, 360 - yaw);
                        float roll = Mathf.Lerp(0, rotateAngle, lean);
                        transform.Rotate(Vector3.forward, roll);
                    }

                    break;
                case BikeEvent.Kind.MoveRight:

                    // Mirror of MoveLeft: rptrack rises toward the next lane, with yaw and roll
                    // signs swapped.
                    if (!World.instance.TrackAvailable(rpdistance, rptargettrack + 1)) break;
                    age = Math.Min(age, laneSwitchTime);
                    rptargettrack++;
                    transform.rotation = Quaternion.identity;
                    rptrack += (age) / laneSwitchTime;

                    if (age < laneSwitchTime) {
                        float lean;
                        if (age < laneSwitchTime / 2f) lean = 2f * age / laneSwitchTime;
                        else lean = 2f - 2f * age / laneSwitchTime;
                        float yaw = Mathf.Lerp(0, turnAngle, lean);
                        transform.Rotate(Vector3.up, yaw);
                        float roll = Mathf.Lerp(0, rotateAngle, lean);
                        transform.Rotate(Vector3.forward, 360 - roll);
                    }
                    break;
                case BikeEvent.Kind.Pedal:
                    // Distance is the integral of a speed falling linearly from pedalSpeed to 0
                    // over pedalTime. With 15 and 4 s, age 2 gives 0.5*15*2*1.5 = 22.5, and any
                    // age of 4 s or more gives 30. Speed at age 2 is 7.5.
                    age = Math.Min(age, pedalTime);
                    extraDistance += 0.5f * pedalSpeed * age * (2f - age / pedalTime);
                    rpspeed += pedalSpeed * (1 - age / pedalTime);
                    break;
                case BikeEvent.Kind.Idle:
                    age = Math.Min(age, idleTime);
                    extraDistance += 0.5f * idleSpeed * age * (2f - age / idleTime);
                    rpspeed += idleSpeed * (1 - age / idleTime);
                    break;
                case BikeEvent.Kind.Brake:
                    // The last brake in the list wins, since events are folded in time order.
                    // CanDoEvent and the catch-up speed use it.
                    last_brake_age = age;
                    age = Math.Min(age, brakeTime);
                    // Braking removes distance with the pedalSpeed curve over brakeTime. At full
                    // age with defaults that is 0.5*15*1*1 = 7.5. The sum is kept at zero or
                    // above.
                    extraDistance -= 0.5f * pedalSpeed * age * (2f - age / brakeTime);
                    if (extraDistance < 0) extraDistance = 0f;
                    rpspeed -= pedalSpeed * (1 - age / brakeTime);
                    break;
                case BikeEvent.Kind.AutoPedal:
                    // Adds distance like Pedal but with the auto-pedal values, and leaves rpspeed
                    // unchanged.
                    age = Math.Min(age, autoPedalTime);
                    extraDistance += 0.5f * autoPedalSpeed * age * (2f - age / autoPedalTime);
                    break;
                case BikeEvent.Kind.Crash:
                    // Any crash in the history marks the bike crashed and ends the finish streak.
                    // It also starts the crash effect and stops the pedal loop.
                    crashed = true;
                    World.instance.finishesInARow = 0;
                    if (bikeCrashFlipBook == null) {
                        ActivateCrashFX();
                    }
                    if (audio != null && audio.isPlaying) {
                        audio.Stop();
                    }

                    break;
                case BikeEvent.Kind.Finished:
                    finished = true;
                    
                    // finishedLastFrame makes the finish sound play only on the first frame the
                    // flag turns on, not on every frame afterwards.
                    if (finished && !finishedLastFrame && MUISounds.instance != null && uiSounds != null && uiSounds.finishLine != null) {
                        MUISounds.instance.PlayUISound(uiSounds.finishLine);
                    }

                    // Replaces everything summed so far with the stored finish distance plus a
                    // pedal glide. The glide is capped at 0.5*15*4 = 30 with defaults once age
                    // passes pedalTime.
                    float curDistance = end_distance;
                    if (age > pedalTime) {
                        curDistance += 0.5f * pedalSpeed * pedalTime;
                    } else {
                        curDistance += 0.5f * pedalSpeed * age * (2f - age / pedalTime);
                    }
                    extraDistance = curDistance;
                    if (audio != null && audio.isPlaying) {
                        audio.Stop();
                    }
                    break;
                case BikeEvent.Kind.BoostBasic:
                    // Same decaying-speed curve as Pedal. After boostTime the full
                    // 0.5*speed*boostTime is added: 100 for basic and 500 for premium with
                    // defaults.
                    if (age > boostTime) {
                        extraDistance += 0.5f * boostBasicSpeed * boostTime;
                    } else {
                        extraDistance += 0.5f * boostBasicSpeed * age * (2f - age / boostTime);
                        rpspeed += boostBasicSpeed * (1 - age / boostTime);
                    }
                    break;
                case BikeEvent.Kind.BoostPremium:
                    if (age > boostTime) {
                        extraDistance += 0.5f * boostPremiumSpeed * boostTime;
                    } else {
                        extraDistance += 0.5f * boostPremiumSpeed * age * (2f - age / boostTime);
                        rpspeed += boostPremiumSpeed * (1 - age / boostTime);
                    }
                    break;
            }
        }
        if (!finished && !crashed) {
            if (curEvent == null || curEvent.kind != BikeEvent.Kind.Crash) {

                // Eases toward the hardware speed at up to 50 per second each second. From 0 to 20
                // this takes 0.4 s.
                Vector3 v = Vector3.MoveTowards(new Vector3(currentBikeVelocity, 0, 0), new Vector3(currentVelocityFromHw, 0, 0), 50 * Time.deltaTime);
                currentBikeVelocity = v.x;

                // Hardware distance is scaled by 0.9 and kept in total_extra_distance, so it
                // persists across frames.
                float distanceTraveled = Time.deltaTime * currentBikeVelocity * 0.9f;
                total_extra_distance += distanceTraveled;

            }
        }
        extraDistance += total_extra_distance;

        // Skipped on the start frame and after a crash or finish. Otherwise the bike advances at
        // least speed * deltaTime past last frame's distance.
        if (World.instance.startTime != Time.time && !finished && !crashed && (curEvent == null || curEvent.kind != BikeEvent.Kind.Crash)) {

            float speed = (last_brake_age < brakeTime) ? brakeSpeed : idleSpeed;
            float testDistance = extraDistance - rpdistance;
            float potentialDistance = Time.deltaTime * speed;

            // With idleSpeed 10 and deltaTime 0.02 the minimum step is 0.2. If events only moved
            // the bike 0.05 further, the missing 0.15 is added for good to total_extra_distance.
            float catchUp = Math.Max(potentialDistance - testDistance, 0);

            total_extra_distance += catchUp;
            extraDistance += catchUp;
        }
        if (!replayMode) {
            // Stores this frame's distance under its time. A ghost given this replay reads these
            // samples back.
            replay.extraDistance[curTime] = extraDistance;
        }
        // For a live bike, the sample just stored is the nearest key at or after curTime, so the
        // lerp factor is 1 and the stored value comes back. A ghost interpolates between recorded
        // samples.
        float distance = getDistanceAtTime(curTime);

        rpdistance = distance;

        // Distance challenges use the lifetime total plus this run. The three gem-free challenges
        // only get updates while no coin has been collected this run.
        if (!crashed && !replayMode && !World.instance.tutorial_mode) {
            ChallengeManager.instance.SetScore("Tourist", (int)rpdistance + current_total_dist);
            ChallengeManager.instance.SetScore("Weekend Warrior", (int)rpdistance + current_total_dist);
            ChallengeManager.instance.SetScore("Paperboy", (int)rpdistance + current_total_dist);
            ChallengeManager.instance.SetScore("Commuter", (int)rpdistance + current_total_dist);
            ChallengeManager.instance.SetScore("Courier", (int)rpdistance + current_total_dist);
            if (coinCount == 0) {
                ChallengeManager.instance.SetScore("Gemophobe Diagnosed", (int)rpdistance);
                ChallengeManager.instance.SetScore("Gemophobe Certifiable", (int)rpdistance);
                ChallengeManager.instance.SetScore("Gemophobe Clinically Insane", (int)rpdistance);
            }            
        }
        // Fractional rptrack places the bike between lanes during a switch.
        transform.position = World.instance.GetPosition(rptrack, 0, rpdistance);
        if (currentPowerup != null) {
            // Keeps the active powerup marker 4 units above the bike.
            currentPowerup.transform.position = new Vector3(transform.position.x, transform.position.y + 4, transform.position.z);
        }
        // Keeps crashed and curEvent in agreement. If either shows a crash, the other is forced to
        // match.
        if (crashed && curEvent.kind != BikeEvent.Kind.Crash) {
            Debug.LogError("crashed is true but curEvent.kind is " + curEvent.kind);
            GetInputEvent(BikeEvent.Kind.Crash);

        }
        if ((curEvent != null && curEvent.kind == BikeEvent.Kind.Crash) && !crashed) {
            Debug.LogError("curEvent.kind is " + curEvent.kind + " but crashed is false");
            crashed = true;
        }

        if (!replayMode) {
            // Every path is spawned and despawned each frame. Overlap is tested only for paths
            // from rptrack + 1 to rptrack + 3, such as 3 to 5 when rptrack is 2, and only without
            // Invincibility or HeadStart.
            for (i = 0; i < World.instance.numPaths; i++) {
                bool shouldCheckCollision = false;

                if (powerup != Powerup.Invincibility && powerup != Powerup.HeadStart && !crashed && !finished) {
                    if (i >= rptrack + 1 && i <= rptrack + 3) {
                        shouldCheckCollision = true;
                    }
                }

                UpdateCarCollision(i, shouldCheckCollision);

                UpdateCollectableCollision(i);
            }
        }

        if (!replayMode && !crashed && !finished) {
            // Only the first steamroller is tested, and only along the road. Being within half the
            // summed lengths of it counts as a crash.
            if (World.instance.steamrollers.Count > 0) {
                Car steam = World.instance.steamrollers[0];
                float distanceTo = steam.rpdistance - rpdistance;
                Vector3 dims = steam.dimensions + dimensions;
                if (Mathf.Abs(distanceTo) < dims.z * 0.5f) {
                    GetInputEvent(BikeEvent.Kind.Crash);
                }
            }
            closeHit = false;
            ChallengeManager.instance.SetScore("Diamond Miner", World.instance.coinCount + current_total_diamonds);
            ChallengeManager.instance.SetScore("Diamond Cleaner", World.instance.coinCount + current_total_diamonds);
            ChallengeManager.instance.SetScore("Diamond Cutter", World.instance.coinCount + current_total_diamonds);
            ChallengeManager.instance.SetScore("Diamond Setter", World.instance.coinCount + current_total_diamonds);
            ChallengeManager.instance.SetScore("Diamantaire", World.instance.coinCount + current_total_diamonds);
            ChallengeManager.instance.SetScore("Collector Master", powerupCount);
            ChallengeManager.instance.SetScore("Collector Master", powerupCount);
            ChallengeManager.instance.SetScore("Collector Master", powerupCount);
            ChallengeManager.instance.SetScore("Collector Apprentice", powerupCount);
            ChallengeManager.instance.SetScore("Needle Threader Novice", World.instance.threadingTheNeedle + current_total_needles);
            ChallengeManager.instance.SetScore("Needle Threader Intermediate", World.instance.threadingTheNeedle + current_total_needles);
            ChallengeManager.instance.SetScore("Needle Threader Pro", World.instance.threadingTheNeedle + current_total_needles);

            // Plays a marker sound at 1000, 2000, 3000 and 4000 when this frame's distance reaches
            // a mark last frame's had not. It then shows the meter for 1 s.
            for (i = 1; i < 5; i++) {
                if (rpdistance >= i * 1000f && distanceLastFrame < i * 1000f) {
                    SoundManager.PlayOneShot(distanceMarker);
                    hudTimer = 1;
                }
            }
            if (hudTimer > 0) {
                hudTimer -= Time.deltaTime;
                meterDisplayActive = true;
                Debug.Log("setting meterDisplayActive to True for " + gameObject.name);
            } else {
                meterDisplayActive = false;
            }

            distanceLastFrame = rpdistance;

            end_distance = Math.Min(rpdistance, World.instance.distance);

            // Reaching the course length clamps the distance and records Finished. It marks the
            // replay as a victory at the current time and clears the powerup.
            if (rpdistance >= World.instance.distance) {
                rpdistance = World.instance.distance;
                GetInputEvent(BikeEvent.Kind.Finished);
                replay.victory = true;
                replay.victoryTime = World.instance.GetCurrentTime();
                powerup = Powerup.None;
                Debug.Log("Victory!");
                World.instance.finishesInARow++;

                float time = replay.victoryTime;
                if (time > 0) {
                    // The bonus is inversely related to finish time. With the default factor, 120
                    // s gives 60000 / 120 = 500.
                    end_bonus = bonus_factor / time;
                    Debug.Log("end_bonus: " + end_bonus + " bonus_factor: " + bonus_factor);
                }
                Debug.Log("networkBusy: " + networkBusy);
                if (!networkBusy) {
                    ActivateResults(true);
                }

                ChallengeManager.instance.SetScore("Big Finish", World.instance.finishesInARow);
                ChallengeManager.instance.SetScore("Cube Gleamer Novice", World.instance.finishesInARow);
                ChallengeManager.instance.SetScore("Cube Gleamer Intermediate", World.instance.finishesInARow);
                ChallengeManager.instance.SetScore("Cube Gleamer Pro", World.instance.finishesInARow);
            }
        }

        // Results open 2 s after the crash time, and not while networkBusy is set.
        if (crashed && !replayMode && !networkBusy && (World.instance.GetCurrentTime() - crashed_time) >= 2f) {
            wasRevived = false;
            ActivateResults(false);
        }

        // Each effect follows the bike until its timer runs out, then goes back to the pool.
        if (crashEffect != null && crashEffectTimer <= 0) {
            Pool.Destroy(crashEffect.gameObject);
            crashEffect = null;
            crashEffectTimer = 0;
        }
        else if (crashEffect != null && crashEffectTimer > 0) {
            crashEffect.position = transform.position;
            crashEffectTimer -= Time.deltaTime;
        }

        if (collectEffect != null && collectEffectTimer <= 0) {
            Pool.Destroy(collectEffect.gameObject);
            collectEffect = null;
            collectEffectTimer = 0;
        }
        else if (collectEffect != null && collectEffectTimer > 0) {
            collectEffect.position = transform.position;
            collectEffectTimer -= Time.deltaTime;
        }

        if (reviveEffect != null && reviveEffectTimer <= 0) {
            Pool.Destroy(reviveEffect.gameObject);
            reviveEffect = null;
            reviveEffectTimer = 0;
        }
        else if (reviveEffect != null && reviveEffectTimer > 0) {
            reviveEffect.position = transform.position;
            reviveEffectTimer -= Time.deltaTime;
        }

        // Six seconds after a crash, the bike object and its children are deactivated.
        if(crashed && (World.instance.GetCurrentTime() - crashed_time) >= 6f) {
            if (gameObject.active) Util.SetActiveRecursivelyWithoutLeakingMemory(gameObject, false);
        }
        finishedLastFrame = finished;
    }

    /// <summary>
    /// Linear scan for the closest sample before time and the closest at or after it. A value of -1
    /// marks a side as unfound. With samples (1.0, 10) and (2.0, 30), time 1.5 gives 20. With
    /// samples on one side only, that side's value is returned; with none, 0 is returned.
    /// </summary>
    float getDistanceAtTime(float time) {
        var before = new KeyValuePair<float, float>(-999999, -1);
        var after = new KeyValuePair<float, float>(999999, -1);
        foreach (var kv in replay.extraDistance) {
            float keyTime = kv.Key;
            var frame = new KeyValuePair<float, float>(keyTime, kv.Value);
            if (keyTime < time && keyTime > before.Key) {
                before = frame;
            }
            if (keyTime >= time && keyTime < after.Key) {
                after = frame;
            }
        }
        if (before.Value == -1 && after.Value == -1)
            return 0;
        if (before.Value == -1)
            return after.Value;
        if (after.Value == -1)
            return before.Value;
        float lerp = (time - before.Key) / (after.Key - before.Key);
        return Mathf.Lerp(before.Value, after.Value, lerp);
    }

    private void ActivateResults(bool victory) {
        // A revive is offered only on a loss, when the inventory holds at least one of the given
        // item and the bike is more than 60 short of the course length.
        bool allowRevive = (!victory && (InventoryManager.instance.GetItemCount(626345063) > 0 && rpdistance < World.instance.distance - 60));
        Progression.instance.inGame.ActivateResults(victory, allowRevive);
    }

    private void OnDrawGizmos() {
        Gizmos.DrawWireCube(transform.position, dimensions);
    }

    /// <summary>
    /// Reset reads replayMode. Setting it before Reset therefore keeps this replay and disables
    /// input instead of creating a new recording.
    /// </summary>
    public void MakeGhost(BikeReplay ghostReplay) {
        replay = ghostReplay;
        replayMode = true;
    }

    /// <summary>
    /// Rejects every event after a finish. After a crash flag it allows only another Crash, and it
    /// rejects everything while crashed_time holds a time not in the future. A brake needs the
    /// previous brake to be older than brakeTime / 4, which is 0.25 s with defaults.
    /// </summary>
    bool CanDoEvent(BikeEvent.Kind kind) {
        if (finished ||
            (crashed && kind != BikeEvent.Kind.Crash) ||
            (crashed_time > 0 && crashed_time <= World.instance.GetCurrentTime()))
            return false;
        switch (kind) {
            case BikeEvent.Kind.Brake:
                return (last_brake_age > brakeTime / 4f);
            case BikeEvent.Kind.Pedal:
                return true;
            default:
                return true;
        }
    }

    /// <summary>
    /// Sets the current event and switches the animation to match.
    /// </summary>
    void DoEvent(BikeEvent ev) {
        curEvent = ev;
        if (flipBookManager != null)
            flipBookManager.ChangeFlipBook(ev);
    }

    internal float last_pedal_time;

    /// <summary>
    /// Only way live events enter the replay. The event is timestamped with world time, applied
    /// through DoEvent, and folded into the distance by Update from the next frame on.
    /// </summary>
    public void GetInputEvent(BikeEvent.Kind kind) {
        if (replayMode) return;
        if (!CanDoEvent(kind)) return;
        float time = World.instance.GetCurrentTime();
        // The crash time is taken before the Pedal and Brake timeout check, which does not apply
        // to Crash.
        if (kind == BikeEvent.Kind.Crash) {
            crashed_time = time;
        }

        if (time - last_pedal_time < pedalEventTimeout) {
            if (kind == BikeEvent.Kind.Pedal || kind == BikeEvent.Kind.Brake) {
                GeneratedPlugin.DebugLog("Pedaling too fast!");
                return;
            }
        }
        BikeEvent ev = new BikeEvent(kind, time);
        replay.events.Add(ev);
        DoEvent(ev);
        // Any of these kinds resets the clock that pedalEventTimeout compares against. Moves and
        // crashes do not.
        if (kind == BikeEvent.Kind.Idle || kind == BikeEvent.Kind.Pedal || kind == BikeEvent.Kind.Brake || kind == BikeEvent.Kind.BoostBasic || kind == BikeEvent.Kind.BoostPremium) {
            last_pedal_time = time;
        }

        UITutorial.SetEventKind(kind);
    }

    /// <summary>
    /// A new pick-up restarts the collect effect, replacing any running one, for 2 s.
    /// </summary>
    public void ActivateCollectableCollectFX() {
        if (!replayMode) {
            if (collectEffect != null) {
                Pool.Destroy(collectEffect.gameObject);
            }
            collectEffect = Pool.Instantiate(collectEffectPrefab, transform.position, transform.rotation);
            collectEffectTimer = 2;
        }
    }

    /// <summary>
    /// Only the first crash effect is spawned. It lasts 2 s.
    /// </summary>
    public void ActivateCrashFX() {
        if (!replayMode) {
            if (crashEffect == null) {
                crashEffect = Pool.Instantiate(crashEffectPrefab, transform.position, transform.rotation);
                crashEffectTimer = 2;
            }
        }
    }

    /// <summary>
    /// Spawns the revive effect for 5 s, only if none is running and a prefab is set.
    /// </summary>
    public void ActivateReviveFX() {

        if (!replayMode && reviveEffect == null && reviveEffectPrefab != null) {
            reviveEffect = Pool.Instantiate(reviveEffectPrefab, transform.position, transform.rotation);
            reviveEffectTimer = 5;
        }
    }

    internal bool wasRevived = false;


    /// <summary>
    /// Counts the revive toward challenges, spawns a shield, and clears the crash so the run
    /// continues.
    /// </summary>
    public void ActivateRevive() {
        revives_used++;
        ChallengeManager.instance.SetScore("Lazarus", revives_used);
        ChallengeManager.instance.SetScore("Necromancer", revives_used);

        wasRevived = true;

        Collectable shield = Pool.Instantiate(headStartInvincibility, Vector3.zero, Quaternion.identity).GetComponent<Collectable>();
        // The spawned shield's duration is 1 only during the Hit(false) call. Afterwards the same
        // instance gets the prefab's value back.
        shield.duration = 1f;
        shield.Hit(false);
        shield.duration = headStartInvincibility.GetComponent<Collectable>().duration;

        // The crash fields are cleared before the Idle event below, because CanDoEvent would
        // otherwise reject it.
        crashed = false;
        crashed_time = -1f;

        if (bikeCrashFlipBook != null) Destroy(bikeCrashFlipBook.gameObject);
        // Crash events are removed from the history, because Update rebuilds crashed from every
        // past event and would otherwise mark the bike crashed again next frame.
        List<BikeEvent> toDelete = new List<BikeEvent>();
        foreach (BikeEvent ev in replay.events) {
            if (ev.kind == BikeEvent.Kind.Crash) {
                toDelete.Add(ev);
            }
        }
        foreach (BikeEvent ev in toDelete) {
            replay.events.Remove(ev);
        }
        GetInputEvent(BikeEvent.Kind.Idle);

        if (crashEffect != null) {
            Pool.Destroy(crashEffect.gameObject);
            crashEffect = null;
        }

        ActivateReviveFX();
    }
}
