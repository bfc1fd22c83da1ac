// Stand-in for the Unity engine: cube map with each face's pixels kept in memory (no GPU).
namespace UnityEngine
{
	public class Cubemap : Texture
	{
		public Cubemap(int size, TextureFormat format, bool mipmap) : base(size, size)
		{
		}

		public Color[] GetPixels(CubemapFace face, int miplevel)
		{
			return ReadPixels((int)face, miplevel);
		}

		public void SetPixels(Color[] colors, CubemapFace face, int miplevel)
		{
			WritePixels(colors, (int)face, miplevel);
		}

		/// <summary>Nothing to upload.</summary>
		public void Apply(bool updateMipmaps)
		{
		}
	}
}
