/*
 * Describes one bundle and its load state: its name, its asset paths and names, its type, its
 * loaded AssetBundle or WWW stream, and flags for caching, loading and errors. The two-argument
 * constructor makes a one-entry level or music description, chosen by file extension, and
 * GetFilename adds the matching extension to the name. LoadProgress derives a value from 0 to 1
 * from the player's level streaming or from the bundle and its stream, reserving 1 for ready.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//------------------------------------------------------------------
//------------------------------------------------------------------
//------------------------------------------------------------------
// Bundle Description
// Contains local/URL address
// Stores loaded bundle
//

public class BundleDescription
{
    public string name;

    /// <summary>
    /// containedAssets and assetNames are kept parallel, because the constructors and AddAsset
    /// always add to both at the same index.
    /// </summary>
    public List<string> containedAssets; // Files as listed in the manifest, used when loading
    public List<string> assetNames; // Files as listed in the manifest, used when loading

    public AssetBundle loadedBundle;
    public WWW streamer;
    public BundleType type;

    public bool levelFromPlayer;
    public bool cached;
    public bool unloadAfterCaching;

    public bool loading;
    public bool required;
    public bool loadError;

    public int   hackLoadFrameCount;
    public float HackLastLoadProgress;

    public int version;
    public bool toBuild;
    public DateTime timestamp;
    public bool outOfDate;

    public string dependencies; // space separated list

    public BundleDescription(string name)
    {
        this.name = name;
        containedAssets = new List<string>();
        assetNames = new List<string>();
        loadedBundle = null;
        type = BundleType.Assets;
        loading = false;
    }

    public BundleDescription(string levelName, string levelPath)
    {
        name = levelName;
        containedAssets = new List<string>();
        containedAssets.Add(levelPath);

        assetNames = new List<string>();
        assetNames.Add(levelName);

        loadedBundle = null;
        // The suffix test is case-sensitive: "park.mp3" gives Music, and anything else, including
        // ".MP3", gives Level. Example: ("Park", "levels/park.mp3") gives the GetFilename result
        // "Park.mp3".
        if (levelPath.EndsWith(".mp3"))
        {
            type = BundleType.Music;
        }
        else
        {
            type = BundleType.Level;
        }

        loading = false;
    }

    public bool isLevel { get { return type == BundleType.Level; } }

    public float LoadProgress
    {
        get
        {
            float progress = 0.0f;

            bool ready = false;
            // A bundle that was cached and set to unload afterwards counts as complete even with
            // no loaded bundle.
            if (unloadAfterCaching && cached)
                return 1.0f;
            if (levelFromPlayer)
            {
                if (Application.CanStreamedLevelBeLoaded(name))
                    ready = true;
                else
                    progress = Application.GetStreamProgressForLevel(name);
            }
            else
            {
                if (loadedBundle != null)
                    ready = true;
                else if (streamer == null)
                    progress = 0.0f;
                else
                    progress = streamer.progress;
            }

            // Progress that is not ready is capped at 0.99, so 1.0 is reported only when ready;
            // for example, a stream at 1.0 whose bundle is not yet assigned still reports 0.99.
            if (ready)
                progress = 1.0f;
            else if (progress > .99f)
                progress = .99f;

            return progress;
        }
    }

    public void AddAsset(String assetPath, String assetName)
    {
        containedAssets.Add(assetPath);
        assetNames.Add(assetName);
    }

    internal string GetFilename()
    {
        string ret = name;
        // Level and Assets share the .unity3d extension, and any other type returns the bare name.
        switch (type)
        {
            case BundleType.Level:
            case BundleType.Assets:
                ret += ".unity3d";
                break;
            case BundleType.Music:
                ret += ".mp3";
                break;
        }
        return ret;
    }
}
