using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The race level's prefabs (camera, world, cars, collectables, bike skins...) and scene objects, as
/// the prefab and scene files would hold them. Each prefab is built once per boot.
/// </summary>
public static class RacePrefabs
{
	// The track: 6 lanes 4 units apart, 5000 units long, centred on the world's origin.
	const int Lanes = 6;
	const float LaneWidth = 4f, Distance = 5000f;
	public static readonly string[] Skins = { "BikeBlue", "BikeRed", "BikeGold" };

	static readonly Dictionary<string, Transform> made = new Dictionary<string, Transform>();

	/// <summary>The prefab of that name, built on first use (and again after the engine is reset).</summary>
	static Transform Made(string name, Func<GameObject> build)
	{
		Transform t;
		if (!made.TryGetValue(name, out t) || t == null)
			made[name] = t = Build.Prefab(build).transform;
		return t;
	}

	static AudioClip Clip(string name) { return Importer.Clip(name, 1f); }

	/// <summary>"Prefabs/Main Camera": the camera with BikeCamera and the poses it moves between.</summary>
	public static GameObject MainCamera()
	{
		return Made("Main Camera", () =>
		{
			GameObject rig = Build.Object("CameraRig", null);
			GameObject go = Build.Object("Main Camera", rig.transform, typeof(Camera), typeof(AudioListener), typeof(BikeCamera));
			go.tag = "MainCamera";
			BikeCamera bc = go.GetComponent<BikeCamera>();
			bc.cameraOffset = new Vector3(0, 9, -4);
			bc.targetOffset = new Vector3(0, 0, 5);
			// The menu looks down the start of the track; the panner starts from that pose, and the
			// panner's end marker sits on it too (the stand-in plays no curves), so the transition
			// blends straight from the menu view to the chase view.
			Vector3 menu = new Vector3(6, 5, -Distance / 2 - 10);
			Quaternion look = Quaternion.LookRotation(new Vector3(0, 0, -Distance / 2 + 20) - menu);
			foreach (string pose in new[] { "MenuCam", "StartCamPanner", "AnimTransCamEnd" })
			{
				Transform t = Build.Object(pose, rig.transform).transform;
				t.position = menu;
				t.rotation = look;
			}
			bc.menuCam = rig.transform.Find("MenuCam");
			bc.startCamPanner = rig.transform.Find("StartCamPanner");
			bc.animTransCamEnd = rig.transform.Find("AnimTransCamEnd");
			Animation pan = bc.startCamPanner.gameObject.AddComponent<Animation>();
			pan.AddClip(new AnimationClip { name = "StartCamPan", length = bc.transitionTime / 2 }, "StartCamPan");
			return rig;
		}).gameObject;
	}

	/// <summary>The world prefab that BikeSpawner instantiates: track, traffic, collectables, rivals.</summary>
	public static Transform World()
	{
		return Made("World", () =>
		{
			World w = Build.Object<World>("World", null);
			w.distance = Distance;
			w.numPaths = Lanes;
			w.width = LaneWidth * (Lanes - 1);
			w.randomStartingLane = true;
			w.collectableStringLength = 5;
			w.powerupChance = 10;
			w.carMinSpacing = 20;
			w.carMaxSpacing = 60;
			w.hornSound = new[] { Clip("Horn1"), Clip("Horn2"), Clip("Horn3") };
			w.firstPlaceSound = Clip("FirstPlace");
			w.carPrefabs = new[] { CarPrefab("CarSedan", 2f, 1.5f, 4.5f), CarPrefab("CarVan", 2.2f, 2.2f, 5.5f), CarPrefab("CarTruck", 2.5f, 3.5f, 9f) };
			// Index 0 is the plain diamond of the static strings; the power-ups follow.
			w.collectablePrefabs = new[]
			{
				CollectablePrefab("Diamond", Bike.Powerup.None, 0), CollectablePrefab("PowerupMagnet", Bike.Powerup.Magnet, 10),
				CollectablePrefab("PowerupInvincibility", Bike.Powerup.Invincibility, 10), CollectablePrefab("PowerupDoubleDiamonds", Bike.Powerup.DoublePoints, 10),
				CollectablePrefab("PowerupMegaDiamond", Bike.Powerup.MegaDiamond, 0),
			};
			w.steamrollerPrefab = Made("Steamroller", () =>
			{
				Car car = Build.Object<Car>("Steamroller", null);
				car.dimensions = car.closeDimensions = new Vector3(w.width + LaneWidth, 3, 4);
				car.horn = Clip("SteamrollerHorn");
				return car.gameObject;
			});
			w.ghostBikePrefab = Made("GhostBike", () => BikePrefab("GhostBike", false));
			w.rankPrefab = Made("Rank", () =>
			{
				BitmapTextRenderer text = Build.Object<BitmapTextRenderer>("Rank", null);
				text.fontStyle = "Default";
				text.align = TextAlignment.Center;
				Build.Set(text, "font", BitmapFonts.instance.GetFont("Default"));
				return text.gameObject;
			});
			Build.Object("FinishLine", w.transform).transform.localPosition = new Vector3(0, 0, Distance / 2);
			return w.gameObject;
		});
	}

	/// <summary>A car: its hit box, and a near-miss box reaching into the next lanes, so riding
	/// between two cars threads the needle.</summary>
	static Transform CarPrefab(string name, float width, float height, float length)
	{
		return Made(name, () =>
		{
			CarData car = Build.Object<CarData>(name, null);
			car.dimensions = new Vector3(width, height, length);
			car.closeDimensions = new Vector3(2 * LaneWidth + 1, height, length + 4);
			return car.gameObject;
		});
	}

	/// <summary>A diamond or power-up; power-up durations come from World's level tables.</summary>
	static Transform CollectablePrefab(string name, Bike.Powerup powerup, float duration)
	{
		return Made(name, () =>
		{
			Collectable c = Build.Object<Collectable>(name, null);
			c.powerup = powerup;
			c.duration = duration;
			c.radius = 2f;
			c.magnetRadius = 3f;
			c.soundEffect = Clip(powerup == Bike.Powerup.None ? "DiamondCollect" : "PowerupCollect");
			return c.gameObject;
		});
	}

	static Transform Effect(string name)
	{
		return Made(name, () => Build.Object(name, null, typeof(ParticleSystem)));
	}

	/// <summary>A rider: Bike, BikeInput and one flipbook of mesh frames per event kind, in Kind order.</summary>
	static GameObject BikePrefab(string name, bool player)
	{
		GameObject go = Build.Object(name, null, typeof(Bike), typeof(BikeInput), typeof(FlipBookManager));
		if (player) go.tag = "Player";
		Bike bike = go.GetComponent<Bike>();
		bike.headStartInvincibility = CollectablePrefab("HeadStartShield", Bike.Powerup.HeadStart, bike.boostTime + 1);
		bike.collectEffectPrefab = Effect("CollectEffect");
		bike.crashEffectPrefab = Effect("CrashEffect");
		bike.reviveEffectPrefab = Effect("ReviveEffect");
		bike.bikePedalLoop = Clip("BikePedalLoop");
		bike.distanceMarker = Clip("DistanceMarker");
		Mesh mesh = new Mesh { name = name + "Mesh" };
		// FlipBookManager sorts its books by name and picks them by BikeEvent.Kind value; Finished
		// takes the last.
		for (BikeEvent.Kind kind = 0; kind <= BikeEvent.Kind.Finished; kind++)
		{
			FlipBook book = Build.Object<FlipBook>((int)kind + "_" + kind, go.transform);
			book.speed = 0.1f;
			book.repeat = kind != BikeEvent.Kind.Crash && kind != BikeEvent.Kind.Finished;
			for (int frame = 0; frame < 2; frame++)
				Build.Object("Frame" + frame, book.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>().sharedMesh = mesh;
		}
		return go;
	}

	/// <summary>Race assets the AssetManager serves by name: the bike skins that World.Restart spawns.</summary>
	public static Object[] Assets()
	{
		return Array.ConvertAll(Skins, s => (Object)Made(s, () => BikePrefab(s, true)).gameObject);
	}

	/// <summary>Objects of the race level that the code finds by name.</summary>
	public static void BuildSceneObjects()
	{
		Build.Object("Cars", null);
		Build.Object("Collectables", null);
		Build.Object("Steamrollers", null);
		Build.Object("UISound", null, typeof(AudioSource), typeof(BikeUISounds)).GetComponent<BikeUISounds>().finishLine = Clip("FinishLine");
	}
}
