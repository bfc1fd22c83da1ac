using UnityEngine;

public class RealTimeManager : MonoBehaviour
{
    private static RealTimeManager instance = null;
    /// <summary>
    /// Created lazily on first access on a new GameObject, so no scene setup is needed.
    /// </summary>
    internal static RealTimeManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject();
                instance = go.AddComponent<RealTimeManager>();
                go.name = "TimeManager";

                // Seeds a 0.02 second delta so reads before the first LateUpdate are not zero, and
                // starts the clock now so the first LateUpdate measures one frame.
                instance.realDeltaTime = 0.02f;
                instance.lastTime = Time.realtimeSinceStartup;
            }

            return instance;
        }
    }

    internal float realDeltaTime { get; private set; }
    private float lastTime;


    void Start()
    {

    }

    void LateUpdate()
    {
        // Measured with realtimeSinceStartup, so it ignores Time.timeScale and keeps running while
        // the game is paused.
        realDeltaTime = Time.realtimeSinceStartup - lastTime;
        lastTime = Time.realtimeSinceStartup;
    }

}
