using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AssetTests
{
	static BundleManager Start()
	{
		TestPlayer.Boot("bundles");
		Player.Frame();
		return BundleManager.instance;
	}

	static string CacheFile(string file)
	{
		return Path.Combine(Application.persistentDataPath, "Builds", "cache", file);
	}

	/// <summary>
	/// Splits on both \n and \r with empty pieces dropped, so \r\n endings leave no blank entries
	/// and an empty list means the command printed nothing, which the click and gui checks rely on.
	/// </summary>
	static List<string> Run(string command)
	{
		StringWriter output = new StringWriter();
		Commands.Run(command, output);
		return new List<string>(output.ToString().Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
	}

	[Fact]
	public void AssetsRegisteredAtStartUpAreFoundInAnyCaseThroughResourcesAndAsParentPlusChild()
	{
		TestPlayer.Boot("bundles");
		// Fields are set after Boot but before the first frame, so the spawner and the referencer
		// hold their data when the scene's scripts start; the string literal in the
		// AssetManagerRef array compiles only through an implicit conversion from string.
		PrefabSpawner spawner = (PrefabSpawner)Object.FindObjectOfType(typeof(PrefabSpawner));
		spawner.prefabs = new AssetManagerRef[] { "bgbuttonx" };
		GameObject lamp = EngineLoop.BuildAsset(() => new GameObject("Lamp"));
		new GameObject("Referencer").AddComponent<ResourceReferencer>().allAssets = new Object[] { lamp };
		Player.Frame();
		AssetManager am = AssetManager.instance;

		// Lookups are expected to ignore case ("LAMP", "iconMAGNET"), to resolve "parent+child" to
		// the child transform under the named prefab, and to give null for an unknown child
		// without logging an exception.
		Assert.Equal("BGButtonX(Clone)", spawner.transform.GetChild(0).name);
		Assert.Same(lamp, am.GetAsset<GameObject>("LAMP"));
		Transform dialog = DialogManager.instance.StatusDialogPrefab;
		Assert.Same(dialog, am.GetAsset<Transform>(dialog.name));
		Assert.Equal("IconMagnet", am.GetAsset<Texture2D>("iconMAGNET").name);
		Assert.Equal("assetdirectory", am.GetAsset<TextAsset>("AssetDirectory").name);
		Transform child = am.GetAsset<Transform>("bgbuttonx+UISPRITE");
		Assert.Equal("uiSprite", child.name);
		Assert.Same(am.GetAsset<Transform>("BGButtonX"), child.parent);
		Assert.Null(am.GetAsset<Transform>("bgbuttonx+NoSuchChild"));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void DirectoryParsingReadsBundlesTheirAssetsLevelsMusicVersionsAndDependencies()
	{
		BundleDirectory dir = new BundleDirectory();
		// Old is absent from bundleNames afterwards, so the second call replaces it. In the second
		// text, comments, blank lines and the \r\n ending are skipped; "version 3" applies to
		// Props, opened just before; each asset path gives its file name without extension and its
		// folder ("Assets/A", or "" for a bare name); the tab-separated "level" line makes Town a
		// Level bundle listed in levelNames, not bundleNames; "depends" attaches to Town as the
		// raw string "Props Other"; "music" makes Song a Music bundle; Town keeps version 0.
		dir.LoadDirectory("assets Old\n", false);
		dir.LoadDirectory("# comment\n\nassets Props\r\nversion 3\nasset Assets/A/Lamp.prefab\nasset Sign.prefab\n" +
			"level\tTown Assets/Town.unity\ndepends Props Other\nmusic Song Assets/Song.mp3\n", false);

		Assert.Equal(new[] { "Props", "Song" }, dir.bundleNames);
		Assert.Equal(new[] { "Town" }, dir.levelNames);
		Assert.Equal(3, dir.bundles["Props"].version);
		Assert.Equal(0, dir.bundles["Town"].version);
		Assert.Equal("Props Other", dir.bundles["Town"].dependencies);
		Assert.Equal(BundleType.Level, dir.bundles["Town"].type);
		Assert.Equal(BundleType.Music, dir.bundles["Song"].type);
		Assert.Equal(new[] { "Lamp", "Sign" }, dir.bundles["Props"].assetNames);
		Assert.Same(dir.bundles["Props"], dir.bundlesByAsset["Sign"]);
		Assert.Equal("Assets/A", dir.AssetsDirsByAssetName["Lamp"]);
		Assert.Equal("", dir.AssetsDirsByAssetName["Sign"]);
		Assert.Same(dir.bundles["Town"], dir.bundlesByAsset["Town"]);
	}

	[Fact]
	public void BundleIsRequestedLoadedIntoTheAssetManagerCachedAndUnloaded()
	{
		BundleManager bm = Start();
		// Each Boot is expected to start with an empty cache, as other tests cache this same
		// bundle; Restart, used further down, keeps it.
		Assert.False(bm.BundleInCache("LevelProps"));

		bm.RequestLoadAssets("LevelProps");
		TestPlayer.RunUntil(() => bm.LoadBundle("LevelProps") != null);

		Assert.NotNull(AssetManager.instance.GetAsset<GameObject>("streetlamp"));
		Assert.True(bm.BundleInCache("LevelProps"));
		Assert.Equal(1024, new FileInfo(CacheFile("LevelProps.unity3d")).Length);
		bm.UnloadBundle("LevelProps");
		Assert.Null(bm.LoadBundle("LevelProps"));
		Assert.NotNull(AssetManager.instance.GetAsset<GameObject>("Billboard"));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void OneStreamStartsAFrameRequiredFirstAndNoneBeyondTheLimit()
	{
		BundleManager bm = Start();
		// With the limit at 0 nothing starts in three frames. Raised to 2, StreamedLevel,
		// requested later but with its first flag true, starts on the next frame and LevelProps
		// only on the frame after.
		bm.maxSimultaneousLoads = 0;
		bm.RequestLoadAssets("LevelProps", false);
		bm.RequestLoadBundle("StreamedLevel", true, false);
		Player.Frames(3);
		Assert.Null(bm.dir.bundles["StreamedLevel"].streamer);

		bm.maxSimultaneousLoads = 2;
		Player.Frame();
		Assert.NotNull(bm.dir.bundles["StreamedLevel"].streamer);
		Assert.Null(bm.dir.bundles["LevelProps"].streamer);
		Player.Frame();
		Assert.NotNull(bm.LoadBundle("StreamedLevel"));
		Assert.NotNull(bm.dir.bundles["LevelProps"].streamer);
	}

	[Fact]
	public void LevelLoadsFromItsBundleOnlyOnceItsLoadIsComplete()
	{
		BundleManager bm = Start();
		// A frame after the request the load is still under way, so this LoadLevel is expected to
		// leave the "bundles" level in place.
		bm.RequestLoadBundle("StreamedLevel", true, false);
		Player.Frame();
		Assert.True(bm.GetLoadProgress() < 1);
		bm.LoadLevel("StreamedLevel");
		Player.Frame();
		Assert.Equal("bundles", EngineLoop.loadedLevel);

		TestPlayer.RunUntil(() => bm.GetLoadProgress() == 1);
		// Once progress is exactly 1 the same call switches level, and the same BundleManager
		// carries over into the new level.
		bm.LoadLevel("StreamedLevel");
		Player.Frame();

		Assert.Equal("StreamedLevel", EngineLoop.loadedLevel);
		Assert.Same(bm, BundleManager.instance);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void NextRunSeesCachedBundlesReadsThemFromTheCacheAndDownloadsAMissingCacheFileAgain()
	{
		BundleManager bm = Start();
		bm.RequestCacheAssets("LevelProps");
		bm.RequestCacheAssets("StreamedLevel");
		TestPlayer.RunUntil(() => bm.BundleInCache("LevelProps") && bm.BundleInCache("StreamedLevel"));

		// Restart keeps the cache folder, so the new BundleManager sees both bundles cached;
		// deleting StreamedLevel's file then leaves a cached bundle with no file behind it.
		TestPlayer.Restart("bundles");
		Player.Frame();
		bm = BundleManager.instance;
		Assert.True(bm.BundleInCache("LevelProps"));
		Assert.True(bm.BundleInCache("StreamedLevel"));
		File.Delete(CacheFile("StreamedLevel.unity3d"));
		List<string> log = new List<string>();
		Action<string> add = log.Add;
		// LevelProps must load from the cache with no "www loading" line, while StreamedLevel is
		// downloaded again and its cache file rewritten; the handler is detached before the
		// asserts so later frames add nothing to the list.
		Debug.logged += add;
		bm.RequestLoadAssets("LevelProps");
		bm.RequestLoadAssets("StreamedLevel");
		TestPlayer.RunUntil(() => bm.LoadBundle("LevelProps") != null && bm.LoadBundle("StreamedLevel") != null);
		Debug.logged -= add;

		Assert.DoesNotContain(log, line => line.StartsWith("www loading") && line.Contains("LevelProps"));
		Assert.Contains(log, line => line.StartsWith("www loading") && line.Contains("StreamedLevel"));
		Assert.True(File.Exists(CacheFile("StreamedLevel.unity3d")));
	}

	[Fact]
	public void WithoutTheLocalCacheTheRefusedLicenceLeavesLoadsUncached()
	{
		TestPlayer.Boot("bundles");
		// Found rather than taken from Start, so useLocalCache is already off when the first frame
		// starts the manager.
		BundleManager bm = (BundleManager)Object.FindObjectOfType(typeof(BundleManager));
		bm.useLocalCache = false;
		Player.Frame();
		bm.RequestLoadAssets("LevelProps");
		TestPlayer.RunUntil(() => bm.LoadBundle("LevelProps") != null);

		Assert.True(bm.authorizationFailed);
		Assert.False(bm.BundleInCache("LevelProps"));
		Assert.False(File.Exists(CacheFile("LevelProps.unity3d")));
		Assert.Equal(0, Caching.spaceOccupied);
	}

	[Fact]
	public void LoadFailingFromTheDownloadFolderIsRetried()
	{
		BundleManager bm = Start();
		bm.bundleDownloadPath = "Builds/missing/";
		bm.RequestLoadAssets("LevelProps");
		TestPlayer.RunUntil(() => bm.loadFailed);
		Player.Frame();
		Assert.Null(bm.LoadBundle("LevelProps"));
		Assert.True(bm.GetLoadProgress() < 1);

		bm.bundleDownloadPath = "Builds/assetbundles/";
		bm.RetryFailedLoad();
		TestPlayer.RunUntil(() => bm.LoadBundle("LevelProps") != null);
		Player.Frame();

		Assert.False(bm.loadFailed);
		Assert.Equal(1f, bm.GetLoadProgress());
	}

	[Fact]
	public void SecureWebDownloadPathIsUsedAsAWebAddress()
	{
		BundleManager bm = Start();
		bm.bundleDownloadPath = "https://cdn.example/bundles/";
		List<string> log = new List<string>();
		Action<string> add = log.Add;
		Debug.logged += add;
		bm.RequestLoadAssets("LevelProps");
		TestPlayer.RunUntil(() => bm.loadFailed);
		Debug.logged -= add;

		Assert.Contains("www loading: https://cdn.example/bundles/LevelProps.unity3d", log);
	}

	[Fact]
	public void DebugWindowListsTheShippedBundlesAndItsButtonsWork()
	{
		BundleManager bm = Start();
		bm.RequestLoadAssets("LevelProps");
		TestPlayer.RunUntil(() => bm.LoadBundle("LevelProps") != null);
		Player.Frame();
		// In the screen dump the label just before each "name (version)" label shows that bundle's
		// state: "done" for the loaded LevelProps, "---" for the rest.
		List<string> screen = Run("screen");

		Assert.Contains("gui window: Bundle Manager", screen);
		Assert.Equal("gui label: ---", screen[screen.IndexOf("gui label: StreamedLevel (1)") - 1]);
		Assert.Equal("gui label: done", screen[screen.IndexOf("gui label: LevelProps (1)") - 1]);
		Assert.Equal("gui label: ---", screen[screen.IndexOf("gui label: RaceMusic1 (1)") - 1]);
		Assert.Empty(Run("gui GC"));
		Assert.Empty(Run("gui Unload: false"));
		Assert.Null(bm.LoadBundle("LevelProps"));
		Player.Frame();
		screen = Run("screen");
		Assert.Equal("gui label: ---", screen[screen.IndexOf("gui label: LevelProps (1)") - 1]);
	}

	[Fact]
	public void CachedMusicBundleStreamsFromTheCacheAsAClip()
	{
		BundleManager bm = Start();
		Assert.NotNull(bm.MakeCacheLoader("RaceMusic1.mp3", 0).error);

		bm.RequestCacheAssets("RaceMusic1");
		TestPlayer.RunUntil(() => bm.BundleInCache("RaceMusic1"));
		WWW stream = bm.MakeCacheLoader("RaceMusic1" + ".mp3", 0);
		AudioClip clip = stream.GetAudioClip(false, true);

		Assert.Null(stream.error);
		Assert.Equal("RaceMusic1", clip.name);
		Assert.Equal(90f, clip.length);
	}

	[Fact]
	public void PopupScreenOpensFromItsPoolAndClosesBackAndLevelButtonClearsThePools()
	{
		EngineLoop.RegisterScene("popups", () =>
		{
			Ui.System();
			Ui.MainCamera();
			Transform popup = Build.Prefab(() =>
			{
				MUIScreen p = Ui.Panel("Popup", 400, 200, 0, -10);
				Ui.Button(p.transform, "BtnClose", "Close", 0, 0).gameObject.AddComponent<CloseScreenButton>();
				return p.transform;
			});
			Transform menu = Ui.Screen<MUIScreen>(null, "Menu").transform;
			Ui.Button(menu, "BtnOpen", "Open", 0, 200).gameObject.AddComponent<SpawnPopupScreenButton>().screenToSpawn = popup;
			Ui.Button(menu, "BtnLoad", "Load", 0, -200).gameObject.AddComponent<LevelLoadButton>().levelName = "sdk-demo";
		});
		TestPlayer.Boot("popups");
		Player.Frames(2);

		Assert.Empty(Run("click BtnOpen"));
		GameObject first = GameObject.Find("Popup(Clone)");
		Assert.Empty(Run("click BtnClose"));
		Assert.False(first.active);
		Assert.Empty(Run("click BtnOpen"));
		Assert.True(first.active && first.GetComponent<MUIScreen>().enabled);
		Assert.Empty(Run("click BtnClose"));
		// Although marked DontDestroyOnLoad, the pooled popup is expected to be destroyed when the
		// level button clears the pools. The check uses the engine's overloaded ==, which reports
		// a destroyed object as null, whereas Assert.Null would test the raw reference.
		Object.DontDestroyOnLoad(first);
		Assert.Empty(Run("click BtnLoad"));

		Assert.Equal("sdk-demo", EngineLoop.loadedLevel);
		Assert.True(first == null);
		Assert.Empty(EngineLoop.exceptions);
	}
}
