/*
 * Bootstraps a scene in one coroutine: it makes sure a MasterObject exists, instantiating one from
 * Resources when none is found, waits until MasterObject.initialized is true, makes sure a camera
 * tagged MainCamera exists, then starts the progression coroutine. finishedSpawning turns true as
 * soon as that coroutine has been started, not when it ends. Subclasses can override SpawnCore or
 * SpawnProgression; the base progression preseeds through a PreseedManager on the same GameObject
 * when one is present.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This manages the loading and initialization of all the game objects
/// </summary>
public class ProgressionSpawner : MonoBehaviour
{
    protected bool _finishedSpawning = false;
    public static ProgressionSpawner instance { get { return Singleton<ProgressionSpawner>.instance; } }
    public bool finishedSpawning { get { return _finishedSpawning; } }

    private void Start()
    {
        StartCoroutine(SpawnCore());
    }

    /// <summary>
    /// Clears the finished flag and calls Start again, so a new SpawnCore run begins from the top.
    /// </summary>
    public void Reset()
    {
        _finishedSpawning = false;
        Start();
    }

    protected virtual IEnumerator SpawnCore()
    {
        MasterObject mo = (MasterObject)Util.FindExpensivelyObjectOfType(typeof(MasterObject));
        if(mo == null)
        {
            Object o = Instantiate(Resources.Load("Prefabs/MasterObject"));
            o.name = "MasterObject";
            if (o == null)
            {
                GeneratedPlugin.DebugLogError("Can't load Prefabs/MasterObject, it is required");
            }
        }

        GeneratedPlugin.DebugLog("Loaded MasterObject");

        // Polls once per frame; if MasterObject never sets initialized, the coroutine stays here
        // and finishedSpawning stays false.
        while (!MasterObject.initialized)
        {
            yield return 0;
        }

        GeneratedPlugin.DebugLog("Initialized MasterObject");

        bool foundMainCamera = false;
        // Resources.FindObjectsOfTypeAll also returns inactive cameras, so an inactive camera
        // tagged MainCamera still counts as found.
        Camera[] cameras = (Camera[])Resources.FindObjectsOfTypeAll(typeof(Camera));
        foreach (Camera c in cameras)
        {
            if (c.gameObject.tag == "MainCamera")
            {
                foundMainCamera = true;
                break;
            }
        }
        if (!foundMainCamera)
        {
            Object c = Instantiate(Resources.Load("Prefabs/Main Camera"));
            if (c == null)
            {
                GeneratedPlugin.DebugLogError("Can't load Prefabs/Main Camera, it is required");
            }
        }

        StartCoroutine("SpawnProgression");
        _finishedSpawning = true;
        yield break;
    }

    protected virtual IEnumerator SpawnProgression()
    {
        yield return StartCoroutine(BaseSpawnProgression());
    }

    protected IEnumerator BaseSpawnProgression()
    {
        //spawn stuff based on the progression manager info
        PreseedManager pm = GetComponent<PreseedManager>();
        if (pm != null)
        {
            pm.Preseed();
            while (!pm.IsPreseeded())
            {
                yield return 0;
            }
        }

		yield return 0;
    }
}
