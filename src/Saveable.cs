/*
 * Base for components that keep their state in the shared save dictionary. Every key is prefixed
 * with the runtime class name and an underscore, so a Player subclass storing coins uses
 * Player_coins. SaveDataInterface calls Init and AddDefaults at setup, then Save and Load, all
 * empty here for subclasses to fill. AddFromObject, SetFromObject and GetObject spread an object
 * across one key per public field and rebuild it from those keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

public abstract class Saveable : MonoBehaviour
{
    string _className = null;
    string className
    {
        get
        {
            if (_className == null)
            {
                _className = GetType().Name + "_";
            }
            return _className;
        }
    }

    protected void AddDictionaryValue(string name, object val)
    {
        SaveDataInterface.Add(className + name, val);
    }

    protected void SetDictionaryValue(string name, object val)
    {
        SaveDataInterface.Set(className + name, val);
    }

    /// <summary>
    /// Reads the stored value directly, so the key must already be registered and hold a boxed int;
    /// otherwise the lookup or the cast throws.
    /// </summary>
    protected void Increment(string key)
    {
        string k = className + key;
        SaveDataInterface.Set(k, (int)SaveGameDefaults.dictionary[k] + 1);
    }

    protected object GetDictionaryValue(string name)
    {
        return GetDictionaryValue(name, SaveGameDefaults.dictionary);
    }

    protected object GetDictionaryValue(string name, Dictionary<string, object> dictIn)
    {
        return SaveDataInterface.Get(className + name, dictIn);
    }

    private delegate void UpdateDictionary(string name, object val);

    public virtual void Init()
    {

    }

    public virtual void AddDefaults()
    {

    }

    public virtual void Save()
    {

    }

    public virtual void Load()
    {

    }

    public void AddFromObject(object objectIn, string name)
    {
        UpdateDictionaryFromObject(objectIn, AddDictionaryValue, name);
    }

    public void SetFromObject(object objectIn, string name)
    {
        UpdateDictionaryFromObject(objectIn, SetDictionaryValue, name);
    }

    /// <summary>
    /// Keys join name, the type's full name and the field name with underscores: name stats on a
    /// Stats type with field hp gives stats_Stats_hp, stored as Player_stats_Stats_hp.
    /// </summary>
    private void UpdateDictionaryFromObject(object objectIn, UpdateDictionary callback, string name)
    {
        Type objectType = objectIn.GetType();
        foreach (FieldInfo field in objectType.GetFields())
        {
            if (field.IsPublic)
            {
                callback(name + "_" + objectType + "_" + field.Name, field.GetValue(objectIn));
            }
        }
    }

    public T GetObject<T>(string name) where T : new()
    {
        return GetObject<T>(name, SaveGameDefaults.dictionary);
    }

    public T GetObject<T>(string name, Dictionary<string, object> dictIn) where T : new()
    {
        // For reference types this creates a new instance. For value types it uses default(T),
        // boxed once so that SetValue fills the copy that is returned.
        object newT = ((default(T) == null) ? new T() : default(T));
        Type objectType = typeof(T);
        foreach (FieldInfo field in objectType.GetFields())
        {
            if (field.IsPublic)
            {
                string key = name + "_" + objectType + "_" + field.Name;
                // A null result, from an unknown key or a stored null, is logged and leaves the
                // field at its initial value.
                object o = GetDictionaryValue(key, dictIn);
                if (o != null)
                {
                    field.SetValue(newT, o);
                }
                else
                {
                    GeneratedPlugin.DebugLogError("can't convert object " + field.Name);
                }
            }
        }
        return (T)newT;
    }
}
