// Stand-in for the Unity engine: download cache kept as a record in memory; the licence check always refuses.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Caching
	{
		const long Capacity = 4L << 30;
		// Size in bytes of each cached download, by url and version.
		static readonly Dictionary<string, long> cached = new Dictionary<string, long>();

		public static bool enabled = true;

		public static long spaceOccupied
		{
			get
			{
				long sum = 0;
				foreach (long size in cached.Values)
					sum += size;
				return sum;
			}
		}

		public static long spaceFree
		{
			get { return Capacity - spaceOccupied; }
		}

		/// <summary>The cache licence is never granted.</summary>
		public static bool Authorize(string name, string domain, long size, string signature)
		{
			return false;
		}

		/// <summary>The cache licence is never granted.</summary>
		public static bool Authorize(string name, string domain, long size, int expiration, string signature)
		{
			return false;
		}

		public static bool CleanCache()
		{
			cached.Clear();
			return true;
		}

		public static bool IsVersionCached(string url, int version)
		{
			return cached.ContainsKey(url + "#" + version);
		}

		internal static void Add(string url, int version, long size)
		{
			cached[url + "#" + version] = size;
		}
	}
}
