// Stand-in for the Unity engine: mesh renderer (no rendering).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
