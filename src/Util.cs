using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using Object = UnityEngine.Object;

/// <summary>
/// Shared helpers for lookups, replacements and conversions.
/// </summary>
public static class Util
{
	public static double CastToDouble(object value)
	{
		return Convert.ToDouble(value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Maps t in 0..1 onto the named curve.
	/// </summary>
	public static float Curve(float t, TimeCurve curve)
	{
		switch (curve)
		{
			case TimeCurve.Sin:
				return Mathf.Sin(t * Mathf.PI * 0.5f);
			case TimeCurve.Squared:
				return t * t;
			case TimeCurve.Sqrt:
				return Mathf.Sqrt(t);
			case TimeCurve.BackEase:
				return t * t * (2.70158f * t - 1.70158f);
			default:
				return t;
		}
	}

	/// <summary>
	/// Every T on the transform and below it, inactive objects included.
	/// </summary>
	public static List<T> GetAllComponents<T>(Transform t) where T : Component
	{
		return new List<T>(t.GetComponentsInChildren<T>(true));
	}

	public static Object FindExpensivelyObjectOfType(Type type)
	{
		return Object.FindObjectOfType(type);
	}

	public static Object[] FindExpensivelyObjectsOfType(Type type)
	{
		return Object.FindObjectsOfType(type);
	}

	public static Object ResourcesLoad(string path)
	{
		return Resources.Load(path);
	}

	public static Object ResourcesLoad(string path, Type type)
	{
		return Resources.Load(path, type);
	}

	/// <summary>
	/// Puts the transform's object in the AssetManager under its own name and returns the name.
	/// </summary>
	public static string GetNameAndPutInAssetManager(Transform t)
	{
		AssetManager.instance.AddAsset(t.gameObject);
		return t.name;
	}

	/// <summary>
	/// Calls Replace on each Replaceable under t whose key is in the dictionary.
	/// </summary>
	public static void DoReplacements(Transform t, Dictionary<string, object> replacements)
	{
		foreach (Replaceable r in t.GetComponentsInChildren<Replaceable>(true))
		{
			object replacement;
			if (replacements.TryGetValue(r.replacementKey, out replacement))
			{
				r.Replace(r.replacementKey, replacement);
			}
		}
	}

	public static void DoReplacements(Transform t, string key, object replacement)
	{
		Dictionary<string, object> replacements = new Dictionary<string, object>();
		replacements[key] = replacement;
		DoReplacements(t, replacements);
	}

	/// <summary>
	/// Walks the hierarchy itself rather than calling SetActiveRecursively.
	/// </summary>
	public static void SetActiveRecursivelyWithoutLeakingMemory(GameObject go, bool state)
	{
		go.active = state;
		foreach (Transform child in go.transform)
		{
			SetActiveRecursivelyWithoutLeakingMemory(child.gameObject, state);
		}
	}
}
