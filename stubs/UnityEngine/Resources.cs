// Stand-in for the Unity engine: Resources serving what the host registers (Register is not Unity
// API) and, failing that, text files shipped in the Resources folder beside the program, as TextAssets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }

		/// <summary>A text asset made by the host's importer (not Unity API).</summary>
		public TextAsset(string name, string text)
		{
			this.name = name;
			this.text = text;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Folder of shipped resource files; by default "Resources" beside the program.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly HashSet<Object> loaded = new HashSet<Object>();

		public static void Register(string path, Object asset) { registered[path] = asset; }

		internal static void Clear() { registered.Clear(); loaded.Clear(); }

		/// <summary>A registered asset is in memory only once it has been loaded, as in the player.</summary>
		static bool InMemory(GameObject go)
		{
			Object root = go.transform.root.gameObject;
			return loaded.Contains(root) || !registered.ContainsValue(root);
		}

		public static Object Load(string path)
		{
			Object found;
			if (registered.TryGetValue(path, out found) && found != null)
			{
				loaded.Add(found);
				return found;
			}
			string dir = Path.GetDirectoryName(Path.Combine(root, path));
			string file = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string candidate in Directory.GetFiles(dir))
			{
				string name = Path.GetFileName(candidate);
				if (string.Equals(name, file, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(name), file, StringComparison.OrdinalIgnoreCase))
				{
					TextAsset asset = new TextAsset(Path.GetFileNameWithoutExtension(name), File.ReadAllText(candidate));
					registered[path] = asset;
					return asset;
				}
			}
			return null;
		}

		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}

		/// <summary>Every object of the type: scene objects active or not, prefabs and assets.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (List<GameObject> list in new List<GameObject>[] { EngineLoop.sceneObjects, EngineLoop.assetObjects })
				foreach (GameObject go in list)
				{
					if (go.destroyed || (go.isAsset && !InMemory(go))) continue;
					if (type.IsInstanceOfType(go)) found.Add(go);
					foreach (Component c in go.components)
						if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
				}
			foreach (Object o in EngineLoop.looseObjects)
				if (!o.destroyed && type.IsInstanceOfType(o)) found.Add(o);
			Array typed = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
			return (Object[])typed;
		}
	}
}
