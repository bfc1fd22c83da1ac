// Stand-in for the Unity engine: layer names (Unity's builtin layers plus the project's own).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 },
			{ "Hud", 8 }, { "UI Effects", 9 }
		};

		// -1 for an unknown name.
		public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out int layer) ? layer : -1;
	}
}
