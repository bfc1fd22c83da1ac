// Stand-in for the Unity engine: 2D texture with its pixels kept in memory (no GPU).
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		/// <summary>A blank texture (the host makes placeholder textures with this).</summary>
		public Texture2D(int width, int height) : base(width, height)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : base(width, height)
		{
			this.mipmap = mipmap;
		}

		readonly bool mipmap = true;

		/// <summary>Levels down to 1x1 when the texture has mipmaps, else 1.</summary>
		public int mipmapCount
		{
			get
			{
				int count = 1;
				for (int size = System.Math.Max(width, height); mipmap && size > 1; size >>= 1) count++;
				return count;
			}
		}

		public Color[] GetPixels(int miplevel)
		{
			return ReadPixels(0, miplevel);
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			WritePixels(colors, 0, miplevel);
		}

		/// <summary>Nothing to upload.</summary>
		public void Apply(bool updateMipmaps)
		{
		}
	}
}
