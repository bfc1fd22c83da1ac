// Stand-in for the encrypted preferences plug-in: stores plainly through PlayerPrefs (no encryption, no key).
using System.Collections;
using LitJson;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
	public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
	public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
	public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
	public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
	public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }
	public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
	public static bool GetBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }

	/// <summary>Stored as a JSON object; ints stay ints and floats are written with a decimal point, so both read back as their own type.</summary>
	public static void SetDictionary(string key, Hashtable table)
	{
		JsonWriter w = new JsonWriter();
		w.WriteObjectStart();
		foreach (DictionaryEntry e in table)
		{
			w.WritePropertyName(e.Key.ToString());
			if (e.Value is int) w.Write((int)e.Value);
			else if (e.Value is float) w.Write((double)(float)e.Value);
			else if (e.Value is bool) w.Write((bool)e.Value);
			else w.Write((string)e.Value);
		}
		w.WriteObjectEnd();
		PlayerPrefs.SetString(key, w.ToString());
	}

	public static Hashtable GetDictionary(string key, Hashtable defaultValue)
	{
		if (!PlayerPrefs.HasKey(key))
			return defaultValue;
		JsonData d = JsonMapper.ToObject(PlayerPrefs.GetString(key, "{}"));
		Hashtable table = new Hashtable();
		foreach (string k in d.Keys)
		{
			JsonData v = d[k];
			if (v.IsInt) table[k] = (int)v;
			else if (v.IsDouble) table[k] = (float)(double)v;
			else if (v.IsBoolean) table[k] = (bool)v;
			else table[k] = (string)v;
		}
		return table;
	}
}
