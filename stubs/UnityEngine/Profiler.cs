// Stand-in for the Unity engine: memory figure from the .NET garbage collector.
using System;

namespace UnityEngine
{
	public static class Profiler
	{
		public static uint usedHeapSize
		{
			get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
		}
	}
}
