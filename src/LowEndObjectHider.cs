/*
 * On low-end devices, deactivates at start each active object tagged hide_on_low_end; inactive
 * objects are not found.
 */
using UnityEngine;

public class LowEndObjectHider : MonoBehaviour
{
    void Start()
    {
        if (SystemIdentifier.instance.IsLowEndGraphicsDevice())
        {
            GameObject[] hideOnLowEndObjects = GameObject.FindGameObjectsWithTag("hide_on_low_end");

            foreach (GameObject obj in hideOnLowEndObjects)
            {
                Util.SetActiveRecursivelyWithoutLeakingMemory(obj, false);
            }
        }
    }
}
