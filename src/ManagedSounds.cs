/*
 * At Start, passes each clip to SoundManager.ManageSound with the count at the same index. If the
 * two arrays differ in length, it logs an error and registers nothing.
 */
using UnityEngine;

public class ManagedSounds : MonoBehaviour {
    public AudioClip[] clipList;
    public int[] clipCountList;

    void Start() {
        if (clipList.Length != clipCountList.Length) {
            GeneratedPlugin.DebugLogError("clipList should have the same length as clipCountList");
            return;
        }

        for (int pos = 0; pos < clipList.Length; pos++) {
            SoundManager.ManageSound(clipList[pos], clipCountList[pos]);
        }
    }
}
