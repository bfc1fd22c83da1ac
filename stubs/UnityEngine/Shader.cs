// Stand-in for the Unity engine: shaders known by name only (no GPU).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

		public static int globalMaximumLOD = int.MaxValue;

		Shader()
		{
		}

		/// <summary>The shader with that name (the same one for every call).</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!byName.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				byName[name] = shader;
			}
			return shader;
		}

		/// <summary>Nothing is drawn, so the texture is not kept.</summary>
		public static void SetGlobalTexture(string propertyName, Texture tex)
		{
		}
	}
}
