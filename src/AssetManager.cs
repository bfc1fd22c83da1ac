/*
 * Keeps a table of Unity objects keyed by name, built from a serialized array, and resolves
 * lookups by name. When the table has no entry, a lookup falls back to Util.ResourcesLoad. The
 * static instance property finds the component once and runs Initialize, which lowercases every
 * key, so every lookup lowercases the requested name too. AddAsset extends the table at runtime,
 * and StoreAssets writes the table back to the serialized array that the next Initialize rebuilds
 * from. Transform lookups accept a GameObject entry and a "parent+child" form that picks a direct
 * child by name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;
using Multiplayer;

//------------------------------------------------------------------
//------------------------------------------------------------------
//------------------------------------------------------------------
// Dynamic loader for asset bundles
//

public class AssetManager : MonoBehaviour
{
    public const string resourceDir = "Assets/AssetManager/Resources/";
    private static AssetManager sInstance;

    public UnityEngine.Object[] allAssets;

    public Dictionary<string, UnityEngine.Object> assets;

    private bool initialized = false;

    internal bool simulateWeb = true;

	public static AssetManager instance
    {
        get
        {
            // Lookup and Initialize run only when no instance is cached. GetAsset and AddAsset
            // read assets without a null check, so Initialize must have run before either is
            // called.
            if (sInstance == null)
            {
                sInstance = (AssetManager)Util.FindExpensivelyObjectOfType(typeof(AssetManager));
                sInstance.Initialize();
            }
            return sInstance;
        }
    }

    public void Initialize()
    {
        // Returns early only when a table already exists. Otherwise the table is rebuilt from
        // allAssets, so entries added at runtime and not saved by StoreAssets are lost.
        if (initialized)
        {
            if (assets != null)
                return;
        }

        assets = new Dictionary<string, UnityEngine.Object>();

        foreach (var asset in allAssets)
        {
            if (asset != null)
            {
                // Keys are lowercased, so "Board" and "board" collide. The first one in the array
                // is kept, and the later one only logs a warning.
                if (!assets.ContainsKey(asset.name.ToLower()))
                {
                    assets.Add(asset.name.ToLower(), asset);
                }
                else
                {
                    GeneratedPlugin.DebugLogWarning(asset.name.ToLower() + " is in the assetmanager twice.");
                }
            }
        }
        initialized = true;
    }

    protected object GetAsset<T>(T obj, string name, Type type) where T : UnityEngine.Object
    {
        // The public overload lowercases the name before calling this, so resource loading
        // receives the lowercase name.
        if (obj == null)
            obj = Util.ResourcesLoad(name, type) as T;


        return obj;
    }

    public T GetAsset<T>(AssetManagerRef amr) where T : UnityEngine.Object
    {
        return GetAsset<T>(amr.name);
    }

    public T GetAsset<T>(string name) where T : UnityEngine.Object
    {
        return GetAsset<T>(name, true);
    }

    public T GetAsset<T>(string name, bool isRequired) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(name))
            return null;

        name = name.ToLower();

        T obj = null;
        if (assets.ContainsKey(name))
        {
            // A GameObject entry requested as Transform is returned as its transform. Any other
            // type mismatch gives null from the as cast and falls through to the resource load.
            if (assets[name].GetType() == typeof(GameObject) && typeof(T) == typeof(Transform))
            {
                var assetObject = ((GameObject)assets[name]);
                obj = assetObject.transform as T;
            }
            else
                obj = assets[name] as T;
        }

                
        obj = GetAsset<T>(obj, name, typeof(T)) as T;

        if (obj == null && typeof(T) == typeof(Transform))
        {
            // Example: "Board+Wheel" becomes "board+wheel", with parent "board" and child "wheel".
            // The parent's transform comes from the table or from resources, and only its direct
            // children are compared by lowercase name.
            int index = name.IndexOf('+');
            if (index > -1)
            {
                string childname = name.Substring(index + 1);
                name = name.Substring(0, index);

                if (assets.ContainsKey(name))
                {
                    obj = (assets[name] is GameObject ? ((GameObject)assets[name]).transform : assets[name]) as T;
                }

                obj = GetAsset<T>(obj, name, typeof(T)) as T;

                Transform bundleParent = obj as Transform;

                if (obj != null)
                {
                    foreach (Transform child in bundleParent)
                    {
                        if (child.name.ToLower() == childname)
                            return child as T;
                    }
                    // The parent was found but no child matched, so the result is null.
                    obj = null;
                }
                else
                {
                    GeneratedPlugin.DebugLog("couldn't find " + name);
                }
            }
        }


        // After a '+' split, the logged name is only the parent part.
        if (obj == null && isRequired)
            GeneratedPlugin.DebugLogError("couldn't find asset " + name);

        return obj;
    }

    internal void AddAsset(UnityEngine.Object o)
    {
        string lowerName = o.name.ToLower();
        // A duplicate keeps the existing entry. The warning is skipped when BundleManager.instance
        // exists and has ignoreDuplicateAssetWarning set.
        if (assets.ContainsKey(lowerName))
        {
            if (BundleManager.instance == null || !BundleManager.instance.ignoreDuplicateAssetWarning)
            {
                GeneratedPlugin.DebugLogWarning("loading asset: " + lowerName + " twice.");
            }
            return;
        }

        assets.Add(o.name.ToLower(), o);
    }

    public void StoreAssets()
    {
        // Copies the current table values, including runtime additions, into the serialized array
        // in dictionary order.
        allAssets = new UnityEngine.Object[assets.Values.Count];
        assets.Values.CopyTo(allAssets, 0);
    }
}
