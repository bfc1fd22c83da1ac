// Stand-in for the Unity engine: asset bundle serving the main asset the host registered for its file name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		Object asset;
		bool unloaded;

		AssetBundle()
		{
		}

		/// <summary>Not Unity API: what a bundle file (name without directory, e.g. "foo.unity3d") holds.</summary>
		public static void Register(string fileName, Object mainAsset)
		{
			registered[fileName] = mainAsset;
		}

		/// <summary>The bundle for a downloaded file, or null when nothing is registered for it.</summary>
		internal static AssetBundle Open(string fileName)
		{
			Object asset;
			if (!registered.TryGetValue(fileName, out asset))
				return null;
			AssetBundle bundle = new AssetBundle();
			bundle.name = fileName;
			bundle.asset = asset;
			return bundle;
		}

		public Object mainAsset
		{
			get { return unloaded ? null : asset; }
		}

		/// <summary>Marks the bundle unloaded; loaded assets stay as they are.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			unloaded = true;
		}
	}
}
