// Stand-in for the Unity engine: holds the mesh an object shows (no rendering).
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}
}
