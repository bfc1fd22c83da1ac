/*
 * Keeps asset paths mapped to sizes in a ScriptableObject and loads one copy per platform on
 * demand. Finish copies the dictionary into the parallel stringArray and floatArray, which are the
 * fields Unity can serialize, since it does not serialize Dictionary. OnEnable rebuilds the
 * dictionary from those arrays when the asset loads, and also builds short-name lookups. Finish
 * therefore has to run before the asset is saved, or the sizes are lost on reload.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AssetSizeDictionary : ScriptableObject {

	public static string AndroidAssetSizeDictionaryResLoc = "AssetSizeDictionaryAndroid";
	public static string IPhoneAssetSizeDictionaryResLoc = "AssetSizeDictionaryIPhone";
	public static string DesktopAssetSizeDictionaryResLoc = "AssetSizeDictionaryDesktop";
	
	/// <summary>
	/// Returns the Android location on every platform, so instance and AndroidInstance load the
	/// same resource but cache it in separate fields.
	/// </summary>
	public static string AssetSizeDictionaryResLoc
	{
		get
		{
			return AndroidAssetSizeDictionaryResLoc;
		}
	}
	
	/// <summary>
	/// Loads only while the cache is null; if the resource is missing the cast yields null, the
	/// cache stays null and the next access tries to load again.
	/// </summary>
	private static AssetSizeDictionary instanceFunc(string dictionaryResLoc, ref AssetSizeDictionary CurrentInstance)
	{
		if (CurrentInstance == null)
		{
			CurrentInstance = Util.ResourcesLoad(dictionaryResLoc, typeof(AssetSizeDictionary)) as AssetSizeDictionary;
		}
		return CurrentInstance;
	}
	
	static AssetSizeDictionary _instance;
	public static AssetSizeDictionary instance
	{
		get
		{
			return instanceFunc(AssetSizeDictionaryResLoc, ref _instance);
		}
	}
	
	static AssetSizeDictionary _AndroidInstance;
	public static AssetSizeDictionary AndroidInstance
	{
		get
		{
			return instanceFunc(AndroidAssetSizeDictionaryResLoc, ref _AndroidInstance);
		}
	}
	
	static AssetSizeDictionary _IPhoneInstance;
	public static AssetSizeDictionary IPhoneInstance
	{
		get
		{
			return instanceFunc(IPhoneAssetSizeDictionaryResLoc, ref _IPhoneInstance);
		}
	}
	
	static AssetSizeDictionary _DesktopInstance;
	public static AssetSizeDictionary DesktopInstance
	{
		get
		{
			return instanceFunc(DesktopAssetSizeDictionaryResLoc, ref _DesktopInstance);
		}
	}
	
	public Dictionary<string, float> dictionary = new Dictionary<string, float>();
	public Dictionary<string, float> shortNameDictionary = new Dictionary<string, float>();
	public Dictionary<string, string> shortNameToPath = new Dictionary<string, string>();
	/// <summary>
	/// Parallel arrays: stringArray[i] is the path whose size is floatArray[i]; OnEnable reads
	/// floatArray with the same index, so it must be at least as long.
	/// </summary>
	public string[] stringArray = new string[0];
	public float[] floatArray = new float[0];
	
	public void Finish()
	{
		List<string> names = new List<string>();
		List<float> sizes = new List<float>();
		foreach(KeyValuePair<string, float> pair in dictionary)
		{
			names.Add(pair.Key);
			sizes.Add(pair.Value);
		}
		stringArray = names.ToArray();
		floatArray = sizes.ToArray();
	}
	
	/// <summary>
	/// Every path goes back into dictionary, but only paths that pass the filters get a short name:
	/// the last path segment cut at its first dot, so "ui/icons/star.big.png" becomes "star". When
	/// two paths share a short name, the later one wins after the warning.
	/// </summary>
	void OnEnable()
	{
		shortNameDictionary.Clear();
		string[] pathseperator = new string[] {"/"};
		string[] extensionSeperator = new string[] {"."};
		for (int i = 0; i < stringArray.Length; ++i)
		{
			dictionary[stringArray[i]] = floatArray[i];
			// These are case-sensitive substring tests anywhere in the path, so ".cs" also matches
			// a ".csv" file while a lower-case ".fbx" is not skipped.
			if (stringArray[i].Contains(".cs"))
				continue;
			if (stringArray[i].Contains(".prefab"))
				continue;
			if (stringArray[i].Contains(".FBX"))
				continue;
			if (stringArray[i].Contains(".txt"))
				continue;
			if (stringArray[i].Contains(".asset"))
				continue;
			if (stringArray[i].Contains(".mat"))
				continue;
			if (stringArray[i].Contains(".anim"))
				continue;
			if (stringArray[i].Contains("Falloff"))
				continue;
			if (stringArray[i].Contains("LightmapFar"))
				continue;
			
			string[] splitPath = stringArray[i].Split(pathseperator, System.StringSplitOptions.RemoveEmptyEntries);
			if (splitPath.Length == 0)
				continue;
			
			splitPath = splitPath[splitPath.Length - 1].Split(extensionSeperator, System.StringSplitOptions.RemoveEmptyEntries);
			if (splitPath.Length == 0)
				continue;
			
			string withoutExt = splitPath[0];
			if (shortNameDictionary.ContainsKey(withoutExt))
			{
				GeneratedPlugin.DebugLogWarning("duplicate asset name " + withoutExt);
			}
			shortNameDictionary[withoutExt] = floatArray[i];
			shortNameToPath[withoutExt] = stringArray[i];
		}
	}
}
