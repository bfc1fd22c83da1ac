// Stand-in for the Unity engine: texture size and settings, with pixels kept in memory (no GPU).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		// Pixel buffers by (face * 32 + mip level); a level never written reads as blank.
		readonly Dictionary<int, Color[]> pixels = new Dictionary<int, Color[]>();

		public int width { get; private set; }
		public int height { get; private set; }
		public FilterMode filterMode = FilterMode.Bilinear;

		internal Texture(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		internal Color[] ReadPixels(int face, int mip)
		{
			Color[] c;
			if (pixels.TryGetValue(face * 32 + mip, out c))
				return (Color[])c.Clone();
			return new Color[Math.Max(1, width >> mip) * Math.Max(1, height >> mip)];
		}

		internal void WritePixels(Color[] colors, int face, int mip)
		{
			pixels[face * 32 + mip] = (Color[])colors.Clone();
		}
	}
}
