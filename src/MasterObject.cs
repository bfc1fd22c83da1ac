/*
 * Start-up object: the first instance survives scene loads and does set-up while duplicates
 * destroy themselves. It sets frame rate and no screen sleep, inits the dialog and bundle managers
 * if present, starts save data, logs system info, sets shader LOD, spawns prefabs, then sets the
 * static initialized flag.
 */
using UnityEngine;

public class MasterObject : MonoBehaviour
{
	public int frameRate = 60;
    public static bool initialized = false;

    #region Singleton access
    internal static MasterObject instance
    {
        get
        {
            return Singleton<MasterObject>.instance;
        }
    }
    #endregion

	void Start ()
	{
        // Any instance other than the singleton removes its whole GameObject and skips set-up.
        if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

		Application.targetFrameRate = frameRate;
		
		DontDestroyOnLoad( this );
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
        if (DialogManager.instance != null)
            DialogManager.instance.Init();
        if (BundleManager.instance != null)
            BundleManager.instance.Init();

        SaveDataInterface.Initialize(gameObject, false);

        SystemIdentifier.instance.LogSystemInfo();
		SystemIdentifier.instance.SetupShaderLOD();
		
		// Spawn PrefabSpawner's prefabs.
		if( PrefabSpawner.instance != null )
			PrefabSpawner.instance.Spawn();

        // Set last, so code polling the flag sees every step above done.
        initialized = true;
	}
}
