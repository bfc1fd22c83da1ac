using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;

/// <summary>
/// The engine's asset import: each shipped JSON config becomes its wrapper asset (the type that
/// JsonAssetDictionary names), with path and data set, served by Resources.Load under its file
/// name. Art and sound are blank placeholders made here.
/// </summary>
static class Importer
{
	public static void ImportJsonConfigs()
	{
		foreach (KeyValuePair<string, Type> entry in JsonAssetDictionary.NonSyncJsonDictionary)
		{
			string file = entry.Key.Substring(entry.Key.LastIndexOf("/resources/", StringComparison.Ordinal) + "/resources/".Length);
			string json = File.ReadAllText(Path.Combine(Resources.root, file));
			ScriptableObject wrapper = ScriptableObject.CreateInstance(entry.Value);
			FieldInfo data = entry.Value.GetField("data");
			entry.Value.GetField("path").SetValue(wrapper, entry.Key);
			data.SetValue(wrapper, JsonMapper.ToObject(json, data.FieldType));
			wrapper.name = file;
			Resources.Register(file, wrapper);
		}
	}

	static readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
	static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	/// <summary>A blank placeholder texture, one per name.</summary>
	public static Texture2D Texture(string name, int width, int height)
	{
		Texture2D t;
		if (!textures.TryGetValue(name, out t) || t == null)
		{
			t = new Texture2D(width, height);
			t.name = name;
			textures[name] = t;
		}
		return t;
	}

	/// <summary>A silent placeholder clip, one per name.</summary>
	public static AudioClip Clip(string name, float seconds)
	{
		AudioClip c;
		if (!clips.TryGetValue(name, out c) || c == null)
		{
			c = AudioClip.Create(name, seconds);
			clips[name] = c;
		}
		return c;
	}
}
