// Stand-in for the Unity engine: Java class handle; never called on a desktop player, every call answers default.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
