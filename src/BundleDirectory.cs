using UnityEngine;
using System.Collections.Generic;
using System;

// The asset directory (Resources/assetdirectory.txt) lists the bundles, one block each. Every line is
// "key value"; blank lines and lines starting with '#' are skipped. A header line starts a bundle and
// the lines after it belong to that bundle:
//   assets NAME        a bundle of assets (NAME.unity3d), holding the asset lines below it
//   level NAME PATH    a level bundle (NAME.unity3d) holding the level NAME stored at PATH
//   music NAME PATH    a music bundle (NAME.mp3) holding the clip at PATH; the path ends in ".mp3"
//   version N          the bundle's version (0 when left out)
//   depends NAME ...   the bundles it needs, space separated
//   asset PATH         an asset of the bundle, named by its file name without extension

public class BundleDirectory
{
	public Dictionary<string, BundleDescription> bundles = new Dictionary<string, BundleDescription>();
	public Dictionary<string, BundleDescription> bundlesByAsset = new Dictionary<string, BundleDescription>();
	public Dictionary<string, string> AssetsDirsByAssetName = new Dictionary<string, string>();

	/// <summary>
	/// Every bundle in directory order; levelNames holds the level bundles and bundleNames the others.
	/// </summary>
	public List<BundleDescription> bundleList = new List<BundleDescription>();
	public List<string> bundleNames = new List<string>();
	public List<string> levelNames = new List<string>();

	public BundleDirectory()
	{
	}

	/// <summary>
	/// The bundles that are not levels (assets and music), in directory order.
	/// </summary>
	public IEnumerable<BundleDescription> AllBundles()
	{
		foreach (string name in bundleNames)
			yield return bundles[name];
	}

	public IEnumerable<BundleDescription> LevelBundles()
	{
		foreach (string name in levelNames)
			yield return bundles[name];
	}

	public void Clear()
	{
		bundles.Clear();
		bundlesByAsset.Clear();
		AssetsDirsByAssetName.Clear();
		bundleList.Clear();
		bundleNames.Clear();
		levelNames.Clear();
	}

	/// <summary>
	/// Reads the directory text; unless append is set, the bundles already listed are cleared first.
	/// </summary>
	public void LoadDirectory(string text, bool append)
	{
		if (!append)
			Clear();

		BundleDescription bd = null;
		foreach (string rawLine in text.Split('\n'))
		{
			string line = rawLine.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;

			int space = line.IndexOfAny(new char[] { ' ', '\t' });
			string key = space < 0 ? line : line.Substring(0, space);
			string value = space < 0 ? string.Empty : line.Substring(space + 1).Trim();

			switch (key)
			{
				case "assets":
					bd = new BundleDescription(value);
					Add(bd);
					break;
				case "level":
				case "music":
					int split = value.IndexOfAny(new char[] { ' ', '\t' });
					bd = new BundleDescription(value.Substring(0, split), value.Substring(split + 1).Trim());
					Add(bd);
					break;
				case "version":
					bd.version = int.Parse(value);
					break;
				case "depends":
					bd.dependencies = value;
					break;
				case "asset":
					bd.AddAsset(value, AssetName(value));
					IndexAsset(bd, value, AssetName(value));
					break;
			}
		}
	}

	void Add(BundleDescription bd)
	{
		bundles.Add(bd.name, bd);
		bundleList.Add(bd);
		if (bd.isLevel)
			levelNames.Add(bd.name);
		else
			bundleNames.Add(bd.name);
		// A level or music bundle holds its one file under the bundle's own name.
		for (int i = 0; i < bd.assetNames.Count; i++)
			IndexAsset(bd, bd.containedAssets[i], bd.assetNames[i]);
	}

	void IndexAsset(BundleDescription bd, string path, string name)
	{
		bundlesByAsset[name] = bd;
		AssetsDirsByAssetName[name] = path.Substring(0, Math.Max(0, path.LastIndexOf('/')));
	}

	/// <summary>
	/// The file name without directory or extension: "Assets/Props/Lamp.prefab" gives "Lamp".
	/// </summary>
	static string AssetName(string path)
	{
		string file = path.Substring(path.LastIndexOf('/') + 1);
		int dot = file.LastIndexOf('.');
		return dot < 0 ? file : file.Substring(0, dot);
	}
}
