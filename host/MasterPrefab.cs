using System.Linq;
using UnityEngine;

/// <summary>
/// "Prefabs/MasterObject": MasterObject with the managers that start-up and the game look up. The
/// singletons are found by type, so most sit on the root; the Saveables must be at or below it
/// (SaveDataInterface.Initialize collects them from MasterObject's object). iOSMusicManager shares
/// SoundManager's object, whose AudioSource is the music source (MusicPlaylist and AmbLoopManager
/// take it with SoundManager.instance.GetComponent). Objects with their own AudioSource, camera or
/// spawned children get a child each.
/// </summary>
public static class MasterPrefab
{
	public static GameObject Build()
	{
		Transform oneShot = global::Build.Prefab(() => global::Build.Object("OneShot", null, typeof(AudioSource), typeof(PooledAudioOneShot)).transform);
		return global::Build.Prefab(() => Master(oneShot));
	}

	static GameObject Master(Transform oneShot)
	{
		GameObject master = global::Build.Object("MasterObject", null, typeof(MasterObject), typeof(SaveDataInterface),
			typeof(JsonManager), typeof(AssetManager), typeof(BundleManager), typeof(AnalyticsManager), typeof(AndroidBackButtonManager),
			typeof(BikeSystemIdentifier), typeof(DialogManager), typeof(NotificationManager), typeof(ChallengeManager),
			typeof(ChallengeManagerSaveable), typeof(ChallengeNotifier), typeof(SimpleInventoryManager), typeof(EquipmentManager));
		Transform root = master.transform;

		DialogManager dialogs = master.GetComponent<DialogManager>();
		dialogs.StatusDialogPrefab = UiPrefabs.StatusDialog();
		dialogs.OneButtonDialogPrefab = UiPrefabs.OneButtonDialog();
		dialogs.TwoButtonDialogPrefab = UiPrefabs.TwoButtonDialog();
		master.GetComponent<ChallengeManager>().challengeComplete = Importer.Clip("ChallengeComplete", 1.5f);
		master.GetComponent<AssetManager>().allAssets = UiPrefabs.Assets().Concat(RacePrefabs.Assets()).ToArray();

		GameObject sound = global::Build.Object("SoundManager", root, typeof(AudioSource), typeof(SoundManager), typeof(iOSMusicManager));
		sound.GetComponent<SoundManager>().OneShotPrefab = oneShot;

		SpinOrDieMusicPlayer music = global::Build.Object<SpinOrDieMusicPlayer>("Music", root);
		music.MusicTracks = new AudioClip[] { Importer.Clip("MenuMusic", 60f), Importer.Clip("RaceMusic", 90f) };
		music.audio.loop = true;

		UIEffects effects = global::Build.Object<UIEffects>("UIEffects", root);
		effects.fxCamera = global::Build.Object<Camera>("UIEffectsCamera", effects.transform);
		effects.fxCamera.clearFlags = CameraClearFlags.Depth;
		effects.fxCamera.cullingMask = 1 << LayerMask.NameToLayer("UI Effects");
		effects.fxCamera.depth = 10;
		effects.fxCamera.enabled = false;

		global::Build.Object<PrefabSpawner>("PrefabSpawner", root).prefabs = new AssetManagerRef[0];
		return master;
	}
}
