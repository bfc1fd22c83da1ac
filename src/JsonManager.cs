/*
 * Loads each asset whose path is a key of JsonAssetDictionary.NonSyncJsonDictionary from
 * Resources, reads its public "data" field by reflection and stores it in a static table keyed by
 * the asset's "path" field. When that data holds an "entries" array of a ManagedEntry subtype,
 * each entry is indexed by id under its element type and every base type up to ManagedEntry.
 * Invalid or already used ids are replaced with fresh random ones before indexing. The JsonData
 * and ManagedEntriesDictionary getters trigger a one-time load through the singleton instance, and
 * EditorReadAllJsonFiles reloads everything outside play mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

public class JsonManager : MonoBehaviour 
{
    #region Singleton
    internal static JsonManager instance { get { return Singleton<JsonManager>.instance; } }
    #endregion
    
    /// <summary>
    /// Guards Init so the files are read at most once per instance.
    /// </summary>
    private bool init = false;

    private void Init()
    {
        if (init == false)
        {
			ReadNonSyncedJsonFiles ();
            init = true;
        }
    }

    #region data

    /// <summary>
    /// Reading this field directly skips Init, so it may still be empty.
    /// </summary>
    public static Dictionary<string, object> _JsonData = new Dictionary<string, object>();
    public static Dictionary<string, object> JsonData 
    { 
        get 
        {
            instance.Init();
            return _JsonData;
        } 
    }

    public static Dictionary<Type, Dictionary<int, ManagedEntry>> _ManagedEntriesDictionary = new Dictionary<Type, Dictionary<int, ManagedEntry>>();
    public static Dictionary<Type, Dictionary<int, ManagedEntry>> ManagedEntriesDictionary
    { 
        get
        {
            instance.Init();
            return _ManagedEntriesDictionary;
        } 
    }


    private static void PutJsonAssetInDictionary(UnityEngine.Object asset)
    {
        if (asset == null)
        {
            Debug.LogError("null asset");
            return;
        }

        Type tAsset = asset.GetType();

        // Assets without a public field named data are skipped without any log.
        FieldInfo fInfoData = tAsset.GetField("data");
        if (fInfoData == null)
        {
            return;
        }

        object objJson = fInfoData.GetValue(asset);

        FieldInfo fInfoPath = tAsset.GetField("path");
        string path = (string)fInfoPath.GetValue(asset);

        // A later asset with the same path replaces the earlier data.
        _JsonData[path] = objJson;

        Type tJson = objJson.GetType();
        FieldInfo fInfoEntries = tJson.GetField("entries");
        // Any array type has System.Array as its base type, so only array-typed entries fields are
        // indexed.
        if (fInfoEntries != null && fInfoEntries.FieldType.BaseType == typeof(Array))
        {
            Type tEntry = fInfoEntries.FieldType.GetElementType();
            if (tEntry.IsSubclassOf(typeof(ManagedEntry)))
            {
                Array arr = (Array)fInfoEntries.GetValue(objJson);
                for (int idx = 0; idx < arr.Length; ++idx)
                {
                    ManagedEntry managedEntry = (ManagedEntry)arr.GetValue(idx);

					bool validId = IsValidId(managedEntry.id);
					bool idInUse = IsIdInUse(managedEntry.id);

					// IsIdInUse checks the ManagedEntry table, which holds every indexed entry, so
					// ids clash across all types and assets. If two entries both carry id 5, the
					// second one is given a new id.
					if (!validId || idInUse)
					{
						GeneratedPlugin.DebugLogError("Bad ID found (" + managedEntry.id + " " + (validId ? "id in use" : "invalid id") + ") when loading element " + idx + " from path \"" + path + "\", generating new id...");
						managedEntry.id = GetNewId();
					}

					CatalogEntry(tEntry, managedEntry);
                }
            }
        }
    }

    /// <summary>
    /// Climbs the base-type chain from the array's element type. For B deriving from A deriving
    /// from ManagedEntry, the entry lands under B, A and ManagedEntry, and the loop ends because
    /// ManagedEntry's base type fails both tests.
    /// </summary>
    private static void CatalogEntry(Type type, ManagedEntry e)
    {
        while (type.IsSubclassOf(typeof(ManagedEntry)) || type == typeof(ManagedEntry))
        {
            if (!_ManagedEntriesDictionary.ContainsKey(type))
            {
                _ManagedEntriesDictionary[type] = new Dictionary<int, ManagedEntry>();
            }

            _ManagedEntriesDictionary[type][e.id] = e;

            type = type.BaseType;
        }
    }

	internal virtual void ReadNonSyncedJsonFiles ()
	{
        foreach (var file in JsonAssetDictionary.NonSyncJsonDictionary.Keys) 
		{
			ReadJsonFile (file);
		}
    }
	#endregion

    #region id generation

    public static bool IsValidId(int id)
    {
        // Zero and negative ids are invalid.
        return id >= 1;
    }

    public static bool IsIdInUse(int id)
    {
        // Non-positive ids count as used, so GetNewId rejects them too.
        if (id < 1)
        {
            return true;
        }

        if (_ManagedEntriesDictionary.ContainsKey(typeof(ManagedEntry)) &&
            _ManagedEntriesDictionary[typeof(ManagedEntry)].ContainsKey(id))
        {
            return true;
        }
        return false;
    }

    public static int GetNewId()
    {
        System.Random r = new System.Random();

        // Next yields values from 0 up to int.MaxValue minus one, and the loop redraws on 0 or on
        // a collision.
        int id = r.Next();
        while (!IsValidId(id) || IsIdInUse(id))
        {
            id = r.Next();
        }

        return id;
    }
    #endregion

    #region editor

    private static void ReadJsonFile(string path)
    {
        // The split is case-sensitive. "Assets/resources/items/sword" gives two parts and loads
        // "items/sword". A path with two separators logs an error but still loads its second part,
        // while a path with no separator returns here.
        string[] parts = path.Split(new string[] { "/resources/" }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 2)
        {
            GeneratedPlugin.DebugLogError ("improperly formatted path " + path);
            if (parts.Length < 2)
            {
                return;
            }
        }

        UnityEngine.Object o = Resources.Load(parts[1]);

        // The null asset is still passed on, and PutJsonAssetInDictionary logs it again and
        // ignores it.
        if (o == null)
        {
            GeneratedPlugin.DebugLogError("unable to laod asset " + path + " with relative path " + parts[1]);
        }

        PutJsonAssetInDictionary(o);
    }
    #endregion

    #region imediate load used for editor
    internal static bool isLoaded = false;


    public static void EditorReadAllJsonFiles()
    {
        EditorReadAllJsonFiles(false);
    }

    public static void EditorReadAllJsonFiles(bool forceLoad)
    {
        // Only runs outside play mode.
        if (Application.isPlaying)
            return;

        if (isLoaded && !forceLoad)
            return;

        isLoaded = true;

        // These getters run Init first, so on a fresh instance the files may be read by Init, then
        // cleared and read again below.
        JsonData.Clear();
        ManagedEntriesDictionary.Clear();

		foreach (string file in JsonAssetDictionary.NonSyncJsonDictionary.Keys) {
			ReadJsonFile (file);
		}
	}
	#endregion
}
