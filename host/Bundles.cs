using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The bundle files of the shipped asset directory, as the build would leave them where
/// BundleManager's URL points (Builds/assetbundles/ beside the program): blank placeholder files,
/// with what each holds told to the engine. An assets bundle holds a BundleContents with a
/// placeholder prefab per listed asset; a level bundle holds its level (registered as a scene); a
/// music file is a blank 90-second track.
/// </summary>
public static class Bundles
{
	public static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Builds", "assetbundles");

	public static void Register()
	{
		BundleDirectory dir = new BundleDirectory();
		dir.LoadDirectory(((TextAsset)Resources.Load("assetdirectory")).text, false);
		Directory.CreateDirectory(Folder);
		foreach (BundleDescription bd in dir.bundleList)
		{
			string file = bd.name + (bd.type == BundleType.Music ? ".mp3" : ".unity3d");
			Placeholder(file, bd.type == BundleType.Music ? 90 * 16000 : 1024);
			if (bd.type == BundleType.Assets)
				AssetBundle.Register(file, Contents(bd));
			else if (bd.type == BundleType.Level)
			{
				// A streamed-scene bundle has no main asset; its level becomes loadable.
				AssetBundle.Register(file, null);
				string level = bd.name;
				EngineLoop.RegisterScene(level, () => Build.Object(level, null));
			}
		}
	}

	static BundleContents Contents(BundleDescription bd)
	{
		BundleContents contents = ScriptableObject.CreateInstance<BundleContents>();
		contents.name = bd.name;
		foreach (string asset in bd.assetNames)
			contents.assets.Add(Build.Prefab(() => Build.Object(asset, null)));
		return contents;
	}

	static void Placeholder(string file, int size)
	{
		string path = Path.Combine(Folder, file);
		if (!File.Exists(path) || new FileInfo(path).Length != size)
			File.WriteAllBytes(path, new byte[size]);
	}
}
