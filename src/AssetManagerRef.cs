/*
 * Wraps an asset name so it can be serialized and compared. Equality and hashing use only the
 * name, with ordinal case-sensitive string comparison, while AssetManager lowercases the name on
 * lookup.
 */
using System;
using UnityEngine;

//------------------------------------------------------------------
//------------------------------------------------------------------
//------------------------------------------------------------------
/// <summary>
/// Ref to an asset that can be dynamically loaded.
/// </summary>

[System.Serializable]
public class AssetManagerRef
{
    private UnityEngine.Object _object;
    public string name = "";

    public AssetManagerRef()
    {
    }

    public AssetManagerRef(string nameIn)
    {
        name = nameIn;
    }


    public override bool Equals(object obj)
    {
        AssetManagerRef amR = (AssetManagerRef)obj;
        return this == amR;
    }

    public override int GetHashCode()
    {
        // Hashes the same name that == compares, so equal refs hash alike.
        return name.GetHashCode();
    }

    public static bool operator ==(AssetManagerRef a, AssetManagerRef b)
    {
        // If both are null, or both are same instance, return true.
        if (ReferenceEquals(a, b))
        {
            return true;
        }

        // Reaching here means the references differ, so at most one is null, and a single null
        // side is unequal.
        if ((object)a == null)
        {
            return false;
        }

        if ((object)b == null)
        {
            return false;
        }

        return a.name == b.name;
    }

    public static bool operator !=(AssetManagerRef a, AssetManagerRef b)
    {
        return !(a == b);
    }

    /// <summary>
    /// These implicit conversions let a ref and a plain name stand in for each other;
    /// GetAsset(AssetManagerRef) passes on only the name.
    /// </summary>
    public static implicit operator string(AssetManagerRef amr)
    {
        return amr.name;
    }

    public static implicit operator AssetManagerRef(string name)
    {
        return new AssetManagerRef(name);
    }
}
