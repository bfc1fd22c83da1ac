/*
 * Instantiates each listed asset at the origin with no rotation and parents it to this object.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour
{
    [RequireType( typeof( Transform ) )]
	public AssetManagerRef[] prefabs;
	
	internal static PrefabSpawner instance
	{
		get
		{
			return Singleton<PrefabSpawner>.instance;
		}
	}
	
	public void Spawn()
	{
		// Each entry is used as a string asset name.
		foreach( string prefabName in prefabs )
		{
			Transform t = AssetManager.instance.GetAsset<Transform>( prefabName, false );
			
			// A missing asset is logged and skipped, and the rest still spawn.
			if( t == null )
			{
				GeneratedPlugin.DebugLogError( "Unable to spawn " + prefabName );
			}
			else
			{
				Transform newObj = (Transform)Instantiate( t, Vector3.zero, Quaternion.identity );
				newObj.parent = transform;
			}
		}
	}
}
