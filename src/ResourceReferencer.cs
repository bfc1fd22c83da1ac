/*
 * Registers every object in allAssets with AssetManager at Start.
 */
using UnityEngine;

public class ResourceReferencer : MonoBehaviour {
    public UnityEngine.Object[] allAssets;

	// Use this for initialization
	void Start () {
        AssetManager am = AssetManager.instance;
        for (int i=0;i< allAssets.Length;i++) {
            am.AddAsset(allAssets[i]);
        }
	}
}
