/*
 * Loads asset bundles listed in a text directory resource, streams them with WWW at a bounded
 * concurrency, and can mirror downloads into a local file cache. Init must run first: it sets up
 * caching (Unity's Caching authorization or the local file cache), parses the directory, then
 * marks which bundles are already cached or come with the player. The Request methods only set
 * flags on a BundleDescription. Update, called each frame, polls active streamers for errors,
 * stalls or completion, hands finished asset bundles to AssetManager, starts at most one queued
 * bundle, and recomputes totalLoadProgress. LoadLevel and CanLoadLevelBundle gate level changes on
 * those same flags.
 */
using System;
using UnityEngine;
using System.IO;

public class BundleManager : MonoBehaviour {
    public BundleDirectory dir;
    public string directoryName = "assetdirectory";
    /// <summary>
    /// Update compares this with the number of streamers still in progress this frame, and starts a
    /// queued bundle only while that count is below it; with 2 and two unfinished streamers,
    /// nothing new begins.
    /// </summary>
    public int maxSimultaneousLoads = 2;
    public bool fakeLoadFail = true;

    public bool useLocalCache = true;
    public string localCachePath = "Builds/cache/";
    public string bundleDownloadPath = "Builds/assetbundles/";

    /// <summary>
    /// Average progress over required bundles, recomputed by each Update and returned by
    /// GetLoadProgress; 1 when no bundle is required.
    /// </summary>
    float totalLoadProgress = 0;

    public TextAsset licenseFile;
    /// <summary>
    /// Each file's domain is tested against the page URL, and the first match supplies the
    /// authorization values; licenseFile is read only when this array is empty.
    /// </summary>
    public TextAsset[] multipleLicenseFiles;
    /// <summary>
    /// When true, Unity's Caching is bypassed: CheckDirectory and MakeLoader fall back to local
    /// files or plain WWW downloads. StartCache sets it when useLocalCache is on, when the platform
    /// is not a web player, or when Authorize fails.
    /// </summary>
    public bool authorizationFailed = false;

    /// <summary>
    /// Makes StartCache delete every file in the local cache folder, or call Caching.CleanCache on
    /// the web player path.
    /// </summary>
    public bool clearCache = false;

    public bool debugOverrideLoad = false;
    public string debugOverrideLoadURL = "http://dev.example/freefall/";

    [NonSerialized]
    internal string loadedLevelName;
    public bool ignoreDuplicateAssetWarning = false;
    public bool unloadLevelBundles = false;

    /// <summary>
    /// Set by Update or PutBundleInCache when a bundle errors; RetryFailedLoad requeues the errored
    /// bundles and clears it.
    /// </summary>
    public bool loadFailed = false;

    public static BundleManager instance {
        get { return Singleton<BundleManager>.instance; }
    }

    /// <summary>
    /// Cache setup runs before CheckDirectory because CheckDirectory reads useLocalCache and
    /// authorizationFailed to decide how cached state is detected.
    /// </summary>
    public void Init() {
        if (Application.isWebPlayer)
            useLocalCache = false;

        StartCache();

        string directoryText = ((TextAsset)Util.ResourcesLoad(directoryName)).text;

        dir = new BundleDirectory();
        dir.LoadDirectory(directoryText, false);
        CheckDirectory();
    }

    public void Clear() {
        dir.Clear();
    }

    void GetCacheDataFromFile(TextAsset theFile, out string product, out string domain, out long size, out int expiration, out string sig) {
        product = "ProductNameHere";
        domain = "http://domain.com/";
        size = 52428800; //50MB
        expiration = -1;
        sig = string.Empty;

        if (theFile) {
            string [] licenseArray = theFile.text.Split (' ');

            if (licenseArray.Length >= 4) {
                product = licenseArray[0];
                domain = licenseArray[1];
                size = Convert.ToInt64 (licenseArray[2]);
                sig = licenseArray[3];
            }
        
            if (licenseArray.Length == 5) {
                expiration = Convert.ToInt32 (licenseArray[4]);
            }
        }
    }

    /// <summary>
    /// Follows one of three paths. With the local cache on, it can empty the cache folder and then
    /// marks authorization failed, so Unity's Caching is not used. On a non-web-player platform, it
    /// only marks authorization failed. On the web player, it picks license values, calls
    /// Caching.Authorize, and can clean Unity's cache.
    /// </summary>
    public void StartCache() {
        if (useLocalCache) {
            if (clearCache && Directory.Exists(GetLocalCachePath())) {
                // The same folder that the cache files are written to and read from.
                string[] files = Directory.GetFiles (GetLocalCachePath());
                
                foreach (string f in files) {
                    GeneratedPlugin.DebugLog("deleting " + f);
                    File.Delete(f);
                }
            }
        
            // This flag sends every later load through the local file cache or a plain download
            // instead of LoadFromCacheOrDownload.
            authorizationFailed = true;
            
            return;
        }

        if (Application.platform != RuntimePlatform.WindowsWebPlayer && Application.platform != RuntimePlatform.OSXWebPlayer) {
            authorizationFailed = true;
            return;
        }

        string product;
        string domain;
        long size;
        int expiration;
        string sig;

        // Passing null seeds the out variables with the defaults, so they are assigned even when
        // no license file is read.
        GetCacheDataFromFile (null, out product, out domain, out size, out expiration, out sig);

        if (multipleLicenseFiles.Length > 0) {
            string absoluteURL = Application.absoluteURL.ToLower ();
            // Records whether any license domain matched. When none matches, the values from the
            // last file examined are still what reach Authorize.
            bool tentative = false;

            for (int i = 0; i < multipleLicenseFiles.Length; i++) {
                GetCacheDataFromFile (multipleLicenseFiles[i], out product, out domain, out size, out expiration, out sig);

                string lowerDomain = domain.ToLower ();
                lowerDomain = lowerDomain.Replace ("http:", string.Empty);
                lowerDomain = lowerDomain.Replace ("\\", string.Empty);
                lowerDomain = lowerDomain.Replace ("/", string.Empty);

                if (absoluteURL.Contains (lowerDomain)) {
                    tentative = true;

                    break;
                }
            }
            
            if (!tentative)
                GeneratedPlugin.DebugLogError ("unable to match URL to any cache files");
        } else if (licenseFile) {
            GetCacheDataFromFile (licenseFile, out product, out domain, out size, out expiration, out sig);
        }

        GeneratedPlugin.DebugLog("product " + product + "\ndomain " + domain + "\nsize " + size + "\nsig " + sig);
        // Any failed authorization sets authorizationFailed, which later makes MakeLoader use a
        // plain WWW instead of LoadFromCacheOrDownload.
        if ((expiration < 0 && !Caching.Authorize(product, domain, size, sig)) || !Caching.Authorize(product, domain, size, expiration, sig)) {
            GeneratedPlugin.DebugLogError("Authorization failed.");
            authorizationFailed = true;
        }

        if (clearCache) {
            GeneratedPlugin.DebugLog("clearing cache");
            Caching.CleanCache();
        }
    }

    /// <summary>
    /// In the editor the path sits beside the project's Assets folder; in a player it sits under
    /// persistentDataPath. Callers append a filename directly, so localCachePath needs its trailing
    /// slash.
    /// </summary>
    private string GetLocalCachePath() {
        if (Application.isEditor) {
            return Application.dataPath + "/../" + localCachePath;
        } else {
            return Application.persistentDataPath + "/" + localCachePath;
        }
    }

    /// <summary>
    /// Sets cached and levelFromPlayer on each BundleDescription. Level bundles are handled first;
    /// in the editor, a level Unity can already stream from the player is marked levelFromPlayer
    /// and needs no bundle. Every bundle in bundleNames is then checked again against Unity's cache
    /// or the local files.
    /// </summary>
    void CheckDirectory() {
        foreach(string levelname in dir.levelNames) {
            if (Application.isEditor) {
                BundleDescription bd = dir.bundles[levelname];
                float loadProgress = Application.GetStreamProgressForLevel(levelname);
                // Progress strictly between 0 and 1 means the level is still streaming in the
                // player; a progress of 1 counts only if the level can also be loaded.
                if (loadProgress > 0 && loadProgress < 1) {
                    bd.levelFromPlayer = true;
                } else if (loadProgress == 1 && Application.CanStreamedLevelBeLoaded(levelname)) {
                    bd.levelFromPlayer = true;
                }
                
                if (useLocalCache) {
                    if (File.Exists(GetLocalCachePath() + bd.GetFilename())) {
                        GeneratedPlugin.DebugLog("bundle already in cache: " + levelname);
                        bd.cached = true;
                    } else {
                        GeneratedPlugin.DebugLog("bundle not found in cache: " + GetLocalCachePath() + bd.GetFilename());
                    }
                }
            } else if (Application.isPlaying) {
                BundleDescription bd = dir.bundles[levelname];

                if (Caching.enabled && !authorizationFailed) {
                    // Uses the same URL and version that MakeLoader passes to
                    // LoadFromCacheOrDownload, so this check matches the later load.
                    bd.cached = Caching.IsVersionCached(GetURL(bd.GetFilename()), bd.version);
                } else if (useLocalCache) {
                    if (File.Exists(GetLocalCachePath() + bd.GetFilename())) {
                        GeneratedPlugin.DebugLog("bundle already in cache: " + levelname);
                        bd.cached = true;
                    } else {
                        GeneratedPlugin.DebugLog("bundle not found in cache: " + GetLocalCachePath() + bd.GetFilename());
                    }
                }
            }
        }

        // In the Caching branch the flag is overwritten either way. In the local-file branch a
        // missing file leaves cached unchanged.
        if (Caching.enabled && !authorizationFailed) {
            foreach(string filename in dir.bundleNames) {
                BundleDescription bd = dir.bundles[filename];
                bd.cached = Caching.IsVersionCached(GetURL(bd.GetFilename()), bd.version);
            }
        } else if (useLocalCache) {
            foreach(string filename in dir.bundleNames) {
                if (File.Exists(GetLocalCachePath() + dir.bundles[filename].GetFilename())) {
                    GeneratedPlugin.DebugLog("bundle already in cache: " + filename);
                    BundleDescription bd = dir.bundles[filename];
                    bd.cached = true;
                }
            }
        }
    }

    public WWW MakeCacheLoader(string filename, int version) {
        string url = "file://" + GetLocalCachePath() + filename;
        return new WWW(url);
    }

	/// <summary>
	/// With authorized Unity caching, LoadFromCacheOrDownload keys the stored copy by URL and
	/// version, so a higher version forces a new download. Otherwise a plain WWW fetches the URL
	/// every time.
	/// </summary>
	public WWW MakeLoader(string filename, int version) {
		string url = GetURL(filename);

		WWW w;
		if (Caching.enabled && !authorizationFailed) {
			w = WWW.LoadFromCacheOrDownload(url, version);
		} else { 
            GeneratedPlugin.DebugLog("www loading: " + url);
			w = new WWW (url);
		}
		return w;
	}

    /// <summary>
    /// Marks the bundle required and unloadAfterCaching, so it is downloaded for the cache and then
    /// unloaded.
    /// </summary>
    public void RequestCacheAssets(string bundlename) {
        RequestLoadBundle(bundlename,true,true);
    }
    public void RequestLoadAssets(string bundlename) {
        RequestLoadBundle(bundlename,true,false);
    }
    public void RequestLoadAssets(string bundlename, bool required) {
        RequestLoadBundle(bundlename,required,false);
    }
    /// <summary>
    /// Only marks the description, and Update starts the streamer later. An unknown name warns. A
    /// cache-only request for a bundle already cached does nothing. A bundle already loading can be
    /// raised to required but never lowered. An already loaded bundle only warns. Any other bundle
    /// is queued.
    /// </summary>
    public void RequestLoadBundle(string bundlename, Boolean required, Boolean unloadAfterCaching) {
        BundleDescription bd;
        if (!dir.bundles.TryGetValue(bundlename, out bd)) {
            GeneratedPlugin.DebugLogWarning("Bundle " + bundlename + " isn't an asset bundle");
            return;
        }

        if (unloadAfterCaching && bd.cached) {
            return;
        }

        if (bd.loading) {
            if (required && !bd.required) {
                bd.required = true; //don't overwrite if another thread requested
            } else {
                if (!ignoreDuplicateAssetWarning)
                    GeneratedPlugin.DebugLogWarning("Bundle " + bundlename + " is already being loaded!");
            }
        } else if (bd.loadedBundle != null) {
                if (!ignoreDuplicateAssetWarning)
                    GeneratedPlugin.DebugLogWarning("Bundle " + bundlename + " has already been loaded!");
        } else {
            bd.loading = true;
            bd.required = required;
        }
        // Runs in every case that doesn't return early, so the latest request's flag wins even for
        // a bundle already loading or loaded.
        bd.unloadAfterCaching = unloadAfterCaching;
    }

    /// <summary>
    /// Reads from the local file when the bundle is cached there, otherwise uses MakeLoader. It
    /// also resets the stall counters that Update uses to spot a download that has stopped moving.
    /// </summary>
    public void StartLoading(BundleDescription bd) {

        if (useLocalCache && bd.cached) {
            bd.streamer = MakeCacheLoader(bd.GetFilename(), bd.version);
        } else {
            bd.streamer = MakeLoader(bd.GetFilename(), bd.version);
        }

        bd.HackLastLoadProgress = 0;
        bd.hackLoadFrameCount = 0;
    }

    /// <summary>
    /// A name missing from the directory goes straight to Application.LoadLevel when Unity can
    /// stream it. A directory level loads only once its bundle is loaded or it comes from the
    /// player; other loads still running only cause a warning.
    /// </summary>
    public void LoadLevel(string levelname) {
        BundleDescription bd;
        if (!dir.bundles.TryGetValue(levelname, out bd)) {
            if (Application.CanStreamedLevelBeLoaded(levelname)) {
            Application.LoadLevel(levelname);
        } else {
                GeneratedPlugin.DebugLogWarning("level " + levelname + " isn't in the assetdirectory and can't be loaded!");
            }
            return;
        }

        // Fall back to bundle finish test or regular stream finish test.
        if (bd.loadedBundle == null && !bd.levelFromPlayer) {
            GeneratedPlugin.DebugLogWarning("trying to load level " + levelname + " before loading is complete");
            return;
        }

        if (GetLoadProgress() < 1) {
            GeneratedPlugin.DebugLogWarning("loading level before all loads are complete");
        }

        // loadedLevelName is empty until the first LoadLevel, so the first switch unloads nothing.
        if (unloadLevelBundles && !string.IsNullOrEmpty(loadedLevelName)) {
            UnloadBundle(loadedLevelName);
        }
        
        loadedLevelName = levelname;
        Application.LoadLevel(levelname);
    }

    /// <summary>
    /// Returns null for unknown names and for bundles not yet loaded; it never starts a load.
    /// </summary>
    public AssetBundle LoadBundle(string bundlename) {
        BundleDescription bd;
        if(dir.bundles.TryGetValue(bundlename, out bd)) {
            if (bd.loadedBundle == null) {
                return null;
            }
            return bd.loadedBundle;
        }

        return null;
    }

    //to be called by the Application.CanStreamedLevelBeLoaded wrappers
    internal bool CanLoadLevelBundle(string levelname) {
        BundleDescription bd;
        if (!dir.bundles.TryGetValue(levelname, out bd)) {
            if (Application.CanStreamedLevelBeLoaded(levelname)) {
                return true;
            } else {
                GeneratedPlugin.DebugLogError("level " + levelname + " isn't in the assetdirectory and can't be loaded!");
                return false;
            }
        }

        // Fall back to bundle finish test or regular stream finish test.
        if (bd.loadedBundle != null || bd.levelFromPlayer)
            return true;
        
        RequestLoadBundle(levelname, true, false);
        return false;
    }

    public void LoadBundleToAssetManager(string bundlename) {
        AssetManager assets = AssetManager.instance;

        if (assets == null) {
            GeneratedPlugin.DebugLogError("loading bundle to assetmanager when no asset is loaded.");
            return;
        }

        // The indexer throws KeyNotFoundException for an unknown name, unlike the TryGetValue
        // lookups elsewhere.
        BundleDescription bd = dir.bundles[bundlename];

        if (bd.loadedBundle == null) {
            GeneratedPlugin.DebugLogWarning("trying to load bundle "+bundlename+" before loading is complete");
            return;
        }

        PutAssetsInAssetManager(bd, assets);
    }

    public void LoadAllBundlesToAssetManager() {
        AssetManager assets = AssetManager.instance;
        
        if (assets == null) {
            GeneratedPlugin.DebugLogError("loading bundle to assetmanager when no asset is loaded.");
            return;
        }

        // Returns at the first required Assets bundle still loading, so bundles earlier in
        // bundleList have already been added and later ones are not.
        foreach(BundleDescription bd in dir.bundleList) {
            if (bd.type == BundleType.Assets) {
                if (bd.loading && bd.required) {
                    GeneratedPlugin.DebugLogWarning("trying to load bundle " + bd.name + " before loading is complete");
                    return;
                }

                if (bd.loadedBundle != null)
                    PutAssetsInAssetManager(bd, assets);
            }
        }
    }

    /// <summary>
    /// Expects the bundle's mainAsset to be a BundleContents and adds its assets list one entry at
    /// a time; the direct cast throws if mainAsset is some other type.
    /// </summary>
    protected void PutAssetsInAssetManager(BundleDescription bd, AssetManager am) {
        if (bd.loadedBundle == null) {
            GeneratedPlugin.DebugLogError("no loaded bundle for " + bd.name);
            return;
        }

        BundleContents bc = (BundleContents)bd.loadedBundle.mainAsset;
        if (bc == null) {
            GeneratedPlugin.DebugLogError("bundlecontents not found in asset bundle " + bd.name);
            return;
        }

        for (int i = 0; i < bc.assets.Count; i++) {
            am.AddAsset(bc.assets[i]);
        }
    }

    public void UnloadBundle(string name) {
        BundleDescription bd;
        
        if (!dir.bundles.TryGetValue(name, out bd)) {
            GeneratedPlugin.DebugLogWarning("trying to unload bundle '"+name+"' which isn't in the directory!");
            return;
        }
        
        // Update never stores loadedBundle for Music bundles, so there is nothing to unload.
        if (bd.type == BundleType.Music)
            return;

        if (bd.loadedBundle == null) {
            GeneratedPlugin.DebugLogWarning("trying to unload bundle '"+name+"' which isn't loaded!");
            return;
        }
        
        //we could put these all into the AssetManager, and let them unload at a later time.  not for now.
        bd.loadedBundle.Unload(false);
        bd.loadedBundle = null;
        bd.required = false;
    }

    /// <summary>
    /// Returns null when no bundle lists the asset.
    /// </summary>
    public BundleDescription FindBundleForAsset(string name) {
        BundleDescription bd;
        dir.bundlesByAsset.TryGetValue(name, out bd);
        return bd;
    }

    public string FindPathForAsset(string name) {
        string path;
        dir.AssetsDirsByAssetName.TryGetValue(name, out path);
        return path;
    }

    public float GetLoadProgress() {
        return totalLoadProgress;
    }

    /// <summary>
    /// Unknown names report false.
    /// </summary>
    public bool BundleInCache(string bundlename) {
        BundleDescription bd;
        if(dir.bundles.TryGetValue(bundlename, out bd)) {
            return bd.cached;
        }
        return false;        
    }

    /// <summary>
    /// Requeues each bundle flagged loadError with its previous required and unloadAfterCaching
    /// flags. Update's error path already cleared loading, so RequestLoadBundle queues the bundle
    /// again.
    /// </summary>
    public void RetryFailedLoad() {
        if (loadFailed) {
            foreach(BundleDescription bd in dir.bundles.Values) {
                if (bd.loadError) {
                    bd.loadError = false;
                    RequestLoadBundle(bd.name,bd.required,bd.unloadAfterCaching);
                }
            }
            loadFailed = false;
        }
    }

    /// <summary>
    /// One pass over bundleList sums progress, polls active streamers and picks the next queued
    /// bundle; at most one new load starts per call.
    /// </summary>
    public void Update() {
        float curTotal = 0.0F;
        Int32 curTotalCount = 0;

        BundleDescription currentlyLoadingRequired = null;
        Int32 currentlyLoadingCount = 0;

        for (Int32 i = 0; i < dir.bundleList.Count; i++) {
            BundleDescription bd = dir.bundleList[i];

            // Does this bundle count towards our loading progress?
            if (bd.required) {

                // If the bundle has already loaded before, let it count as fully loaded for the level progress count.
                if (bd.cached && bd.unloadAfterCaching) {
                    // Example: three required bundles at 1.0, 0.5 and 0 give 1.5/3 = 0.5. A cached
                    // bundle requested with unloadAfterCaching counts as complete, because it is
                    // never reloaded.
                    curTotal += 1.0F;
                } else {
                    curTotal += bd.LoadProgress;
                }

                curTotalCount += 1;
            }

            // Loading?
            if (bd.loading && !bd.levelFromPlayer && bd.streamer != null) {
                
                string error = bd.streamer.error;

                // Always do this, to update frame count and load progress.
                if (error == null) {
                    // Stall watchdog: once more than 600 frames pass, an unchanged
                    // streamer.progress turns into an error. Any change resets the counter and
                    // records the new progress.
                    bd.hackLoadFrameCount++;
                    if (bd.hackLoadFrameCount > 600) {
                        if (bd.HackLastLoadProgress == bd.streamer.progress) {
                            error = bd.name + " hack no progress";
                        } else {
                            bd.hackLoadFrameCount = 0;
                            bd.HackLastLoadProgress = bd.streamer.progress;
                        }
                    }
                }

                // Error.
                if (error != null) {

                    // Report it.
                    GeneratedPlugin.DebugLogError("assetbundle stream error: " + error);

                    // Already cached?
                    if (bd.cached && useLocalCache) {
                        // A failed read from the local cache deletes the file and restarts the
                        // same bundle from its download URL in this frame.
                        string fullPath = GetLocalCachePath() + bd.GetFilename();
                        GeneratedPlugin.DebugLog("Loading " + fullPath + " from cache failed!");
                        File.Delete(fullPath);

                        // Try redownload.
                        bd.cached = false;
                        StartLoading (bd);

                    // Oops, just holler.
                    } else {
                        // The bundle leaves the queue with loadError set until RetryFailedLoad
                        // requeues it.
                        bd.streamer = null;
                        bd.loadError = true;
                        bd.loading = false;
                        bd.required = true; // We can't apply anything until we have everything.
                    
                        if (!loadFailed) {
                            loadFailed = true;
                        }
                    }

                // Done.
                } else if (bd.streamer.isDone) {
                    // Music bundles keep no assetBundle reference, which is why UnloadBundle skips
                    // them.
                    if (bd.type != BundleType.Music) {
                        bd.loadedBundle = bd.streamer.assetBundle;
                    }
                    bd.loading = false;

                    // Only assets atm.
                    if (bd.type == BundleType.Assets) {
                        AssetManager assets = AssetManager.instance;
                        PutAssetsInAssetManager(bd, assets);
                    }

                    // Cache the downloaded level?
                    if (!bd.cached && useLocalCache) {
                        PutBundleInCache(bd);

                        // Do any caching only loads need to go?
                        if (bd.unloadAfterCaching) {
                            UnloadBundle(bd.name);
                        }
                    }

                    // Clearing the streamer stops further polling; PutBundleInCache has already
                    // read its bytes.
                    bd.streamer = null;

                // Loading...
                } else {
                    currentlyLoadingCount += 1;
                }
            }
            
            // Mark the first required bundle awaiting loading.
            if (currentlyLoadingRequired == null) {
                // The first queued bundle without a streamer wins. A later one replaces it only
                // when it is required and the current pick is not, so required bundles go ahead of
                // earlier optional ones.
                if (bd.loading && bd.streamer == null && !bd.levelFromPlayer) {
                    currentlyLoadingRequired = bd;
                }

            // After that look for any other required bundles awaiting loading.
            } else if (!currentlyLoadingRequired.required && bd.loading && bd.streamer == null && bd.required && !bd.levelFromPlayer) {
                currentlyLoadingRequired = bd;
            }
        }

        // Start loading the first required bundle awaiting load, unless already at our simultaneous load limit.
        if (currentlyLoadingRequired != null && currentlyLoadingCount < maxSimultaneousLoads) {
            StartLoading(currentlyLoadingRequired);
        }

        float procTotal;
        if (curTotalCount > 0) {
            // With no required bundles, progress reports 1.
            procTotal = curTotal / curTotalCount;
        } else {
            procTotal = 1.0F; // Doesn't matter.
        }
        
        // Update manager system.
        totalLoadProgress = procTotal;
    }

    /// <summary>
    /// Writes the streamer bytes into the cache folder, replacing any existing file. cached is set
    /// before writing; an IOException reverts it and flags loadError and loadFailed.
    /// </summary>
    private void PutBundleInCache(BundleDescription bd) {
        bd.cached = true; //don't possibly interrupt this thread asking if the bundle is cached

        byte[] data = bd.streamer.bytes;
        string filename = bd.GetFilename();

        string localCachePath = GetLocalCachePath();

        try {
            if (!Directory.Exists(localCachePath)) {
                Directory.CreateDirectory (localCachePath);
            }

            string fullPath = GetLocalCachePath() + filename;

            if (File.Exists(fullPath)) {
                File.Delete(fullPath);
            }

            FileStream file = File.Create(fullPath);
            file.Write(data, 0, data.Length);
            file.Close();
        } catch(IOException e) {
            bd.cached = false;//bummer
            bd.loadError = true;//error
            GeneratedPlugin.DebugLog("error creating cache: "+ e);
            loadFailed = true;
        }
    }
	
	internal string GetURL(string filename) {
		filename = filename.Replace(" ", "%20");
		
		string theURL;
		
		if (Application.platform == RuntimePlatform.WindowsEditor ||
			Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.OSXPlayer) {
			if (debugOverrideLoad) {
				theURL = debugOverrideLoadURL + "assetbundles/" + filename;
			} else if (!bundleDownloadPath.StartsWith("http:") && !bundleDownloadPath.StartsWith("https:")) {
				theURL = "file://" + Application.dataPath + "/../" + bundleDownloadPath + filename;
			} else {
				theURL = bundleDownloadPath + filename;
			}
		} else if (Application.platform == RuntimePlatform.OSXWebPlayer
			|| Application.platform == RuntimePlatform.WindowsWebPlayer) {
			theURL = Application.dataPath + "/assetbundles/" + filename;
		}
		else
		{
			theURL = bundleDownloadPath + filename;
		}
		return theURL;
	}
		
    public WWW GetLevelStreamer(string name) {
        if (dir.bundles.ContainsKey(name)) {
            BundleDescription bd = dir.bundles[name];
            return MakeCacheLoader(bd.GetFilename(), bd.version);
        } else {
            return null;
        }
    }
}
