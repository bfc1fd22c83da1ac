using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes the engine would load, built in code and registered under their names. Prefabs are
/// built once per boot, before any scene.
/// </summary>
public static class Scenes
{
	public static readonly List<string> Names = new List<string> { "game", "mui-demo", "dialogs", "sdk-demo", "bundles" };

	public static void Register(string[] args)
	{
		Resources.Register("Prefabs/MasterObject", MasterPrefab.Build());
		Resources.Register("Prefabs/Main Camera", RacePrefabs.MainCamera());
		EngineLoop.RegisterScene("game", Splash);
		EngineLoop.RegisterScene("TopDown_6Lanes", Race);
		EngineLoop.RegisterScene("mui-demo", () => DemoUi.Build(args.Length > 0 ? args[0] : "UIButtonsScreen"));
		EngineLoop.RegisterScene("dialogs", Dialogs);
		EngineLoop.RegisterScene("sdk-demo", () => Build.Object("BasicGame", null, typeof(BasicGame)));
		EngineLoop.RegisterScene("bundles", Bundles);
		global::Bundles.Register();
	}

	/// <summary>The splash scene: the second splash screen, which loads the race level.</summary>
	static void Splash()
	{
		Build.Object("SystemIdentifier", null, typeof(BikeSystemIdentifier));
		SecondSplashScreen splash = Build.Object<SecondSplashScreen>("SplashScreen", null);
		splash.iphoneTexture1 = splash.ipadTexture1 = Importer.Texture("SplashLogo", 1024, 768);
		splash.iphoneTexture2 = splash.ipadTexture2 = Importer.Texture("SplashBackground", 1024, 768);
	}

	/// <summary>"TopDown_6Lanes": the spawner with the world, the UI with Progression's screens.</summary>
	static void Race()
	{
		BikeSpawner spawner = Build.Object<BikeSpawner>("BikeSpawner", null);
		spawner.world = RacePrefabs.World();
		RacePrefabs.BuildSceneObjects();
		GameUi.Build();
	}

	static void Dialogs()
	{
		Ui.System();
		Ui.MainCamera();
		Object.Instantiate(Resources.Load("Prefabs/MasterObject")).name = "MasterObject";
		Build.Object("DialogTester", null, typeof(DialogTester));
	}

	static void Bundles()
	{
		Object.Instantiate(Resources.Load("Prefabs/MasterObject")).name = "MasterObject";
		Build.Object("BundleManagerDebug", null, typeof(BundleManagerDebug));
	}
}
