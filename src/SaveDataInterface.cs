/*
 * Keeps the game's save data as key-value pairs in SaveGameDefaults.dictionary and moves them to
 * and from EncryptedPlayerPrefs. The static entry points forward to virtual instance methods
 * reached through the singleton, so a subclass can change each step. Initialize must run first: it
 * collects the Saveable components under a GameObject, registers the timestamp and save-count
 * keys, lets each Saveable register its defaults, can overwrite stored data with those defaults,
 * then loads. Add registers a key, Set only changes registered keys, and Get reads one; the
 * registered value's runtime type decides how it is stored and read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This manages the loading of all saveable components and manages a static, virtually global memory of key value pairs
/// </summary>
public class SaveDataInterface : MonoBehaviour
{
    public const string TIMESTAMP_IDENTIFIER = "SaveDataInterface_timestamp";
    public const string SAVECOUNT_IDENTIFIER = "SaveDataInterface_savecount";

    protected int savecount;

    public static SaveDataInterface instance
    {
        get { return Singleton<SaveDataInterface>.instance; }
    }

    /// <summary>
    /// Filled by _Initialize; Save and Load walk it, so they need Initialize to have run first.
    /// </summary>
    private static Saveable[] SaveableArray = null;

    public static void Initialize(GameObject o, bool deleteSaveData)
    {
        instance._Initialize(o, deleteSaveData);
    }

    protected virtual void _Initialize(GameObject o, bool deleteSaveData)
    {
        SaveableArray = o.GetComponentsInChildren<Saveable>();

        // The timestamp is the current time as an OLE Automation date value in days, stored as a
        // float.
        Add(TIMESTAMP_IDENTIFIER, (float)System.DateTime.Now.ToOADate());
        Add(SAVECOUNT_IDENTIFIER, 0);

        foreach (Saveable saveObject in SaveableArray)
        {
            saveObject.Init();
            saveObject.AddDefaults();
        }

        // Saving right after the defaults were registered writes those defaults over every stored
        // value, so the Load that follows reads them back.
        if (deleteSaveData)
        {
            GeneratedPlugin.DebugLogWarning("Deleting save data");
            Save();
        }
        Load();
    }

    public static void Save()
    {
        instance._Save();
    }

    protected virtual void _Save()
    {
        Set(TIMESTAMP_IDENTIFIER, (float)System.DateTime.Now.ToOADate());

        // The count comes from the last Load; if incrementing gives 0, as it does from -1, it is
        // stored as 1 instead.
        ++savecount;
        if (savecount == 0)//can't have a savecount of 0
            savecount = 1;
        Set(SAVECOUNT_IDENTIFIER, savecount);

        // Saveables write into the dictionary first so the loop below persists their current
        // values.
        foreach (Saveable saveObject in SaveableArray)
        {
            saveObject.Save();
        }
        //save anything not registered as Saveable Game Objects
        foreach (KeyValuePair<string, object> kvp in SaveGameDefaults.dictionary)
        {
            SaveKVP(kvp.Key, kvp.Value);
        }
    }

    /// <summary>
    /// Picks the EncryptedPlayerPrefs setter by the value's exact runtime type; any other type,
    /// including a Hashtable subclass, is logged and not stored. A null value throws at GetType.
    /// </summary>
    private static void SaveKVP(string s, object o)
    {
        if (o.GetType() == typeof(System.Int32))
        {
            EncryptedPlayerPrefs.SetInt(s, (int)o);
            return;
        }
        if (o.GetType() == typeof(System.Single))
        {
            EncryptedPlayerPrefs.SetFloat(s, (float)o);
            return;
        }
        if (o.GetType() == typeof(System.String))
        {
            EncryptedPlayerPrefs.SetString(s, (string)o);
            return;
        }
        if (o.GetType() == typeof(System.Boolean))
        {
            EncryptedPlayerPrefs.SetBool(s, (bool)o);
            return;
        }
        if (o.GetType() == typeof(System.Collections.Hashtable))
        {
            EncryptedPlayerPrefs.SetDictionary(s, (System.Collections.Hashtable)o);
            return;
        }

        GeneratedPlugin.DebugLogError("Unsupported type for key " + s + " type " + o.GetType());
    }

    public static void Load()
    {
        instance._Load();
    }

    protected virtual void _LoadInternal()
    {
        //CAREFULL! Not to modify the Dictionary in this loop or you get Error, instead copy and modify the copy!
        Dictionary<string, object> copy = new Dictionary<string, object>(SaveGameDefaults.dictionary);

        foreach (KeyValuePair<string, object> kvp in copy)
        {
            LoadKVP(kvp.Key, kvp.Value);
        }
    }

    protected virtual void _Load()
    {
        _LoadInternal();

        // The cast needs the save count key to be registered as an int, which _Initialize does
        // before calling Load; it is read after the stored values are loaded.
        savecount = (int)Get(SAVECOUNT_IDENTIFIER);

        // Saveables load after the dictionary is refreshed, so they read the stored values rather
        // than the defaults.
        foreach (Saveable saveObject in SaveableArray)
        {
            saveObject.Load();
        }
    }

    /// <summary>
    /// Reads each key with the getter matching its registered type, passing the registered value as
    /// the default, and writes the result back through Set; a key with no stored value keeps its
    /// default. Unsupported types are logged and left unchanged.
    /// </summary>
    private static void LoadKVP(string s, object o)
    {
        if (o.GetType() == typeof(System.Int32))
        {
            Set(s, EncryptedPlayerPrefs.GetInt(s, (int)o));
            return;
        }
        if (o.GetType() == typeof(System.Single))
        {
            Set(s, EncryptedPlayerPrefs.GetFloat(s, (float)o));
            return;
        }
        if (o.GetType() == typeof(System.String))
        {
            Set(s, EncryptedPlayerPrefs.GetString(s, (string)o));
            return;
        }
        if (o.GetType() == typeof(System.Boolean))
        {
            Set(s, EncryptedPlayerPrefs.GetBool(s, (bool)o));
            return;
        }
        if (o.GetType() == typeof(System.Collections.Hashtable))
        {
            Set(s, EncryptedPlayerPrefs.GetDictionary(s, (System.Collections.Hashtable)o));
            return;
        }

        GeneratedPlugin.DebugLogError("Loading Unsupported type for key " + s + " type " + o.GetType());
    }

    public static void Add(string key, object value)
    {
        SaveGameDefaults.dictionary[key] = value;
    }

    public static void Set(string key, object value)
    {
        //check if the key exists for security
        if (!SaveGameDefaults.dictionary.ContainsKey(key))
        {
            GeneratedPlugin.DebugLogError("Setting unknown save data key " + key + ". You must set the key and default in SaveGameDefaults.h");
            return;
        }

        SaveGameDefaults.dictionary[key] = value;
    }

    public static object Get(string key)
    {
        return Get(key, SaveGameDefaults.dictionary);
    }

    /// <summary>
    /// An unknown key is logged and yields null, the same result as a registered key holding null.
    /// </summary>
    public static object Get(string key, Dictionary<string, object> dictIn)
    {
        if (!dictIn.ContainsKey(key))
        {
            GeneratedPlugin.DebugLogError("Getting unknown save data key " + key + ". You must set the key and default in SaveGameDefaults.h");
            return null;
        }
        return dictIn[key];
    }

    /// <summary>
    /// Copies every pair into a new Hashtable and drops the objectId, updatedAt and createdAt keys
    /// from that copy; the input dictionary is not changed and absent keys are ignored.
    /// </summary>
    public static Hashtable DictionaryToHashtable(Dictionary<string, object> dict)
    {
        Hashtable h = new Hashtable();

        foreach (KeyValuePair<string, object> kvp in dict)
        {
            h[kvp.Key] = kvp.Value;
        }

        h.Remove("objectId");
        h.Remove("updatedAt");
        h.Remove("createdAt");

        return h;
    }

    /// <summary>
    /// Merges the Hashtable into dict, overwriting matching keys. Doubles are converted to the type
    /// of the registered default: with an int default 3.0 becomes 3, and Convert.ToInt32 rounds 2.5
    /// to 2 (to even). Doubles for unregistered keys, or whose default is neither float nor int,
    /// stay doubles.
    /// </summary>
    public static void HashtableToDictionary(Dictionary<string, object> dict, Hashtable h)
    {
        foreach (DictionaryEntry kvp in h)
        {
            object o = kvp.Value;

            //parse confuses int and floats when it puts them into hashtables
            if (o.GetType() == typeof(double))
            {
                if (SaveGameDefaults.dictionary.ContainsKey((string)kvp.Key))
                {
                    if(SaveGameDefaults.dictionary[(string)kvp.Key].GetType() == typeof(float))
                    {
                        o = System.Convert.ToSingle(o);
                    }
                    else if(SaveGameDefaults.dictionary[(string)kvp.Key].GetType() == typeof(int))
                    {
                        o = System.Convert.ToInt32(o);
                    }
                }
                else
                {
                    GeneratedPlugin.DebugLogWarning("Save Data Key " + (string)kvp.Key + " that was downloaded from parse doesn't exist anymore");
                }
            }
            
            dict[(string)kvp.Key] = o;
        }
    }
}
