/*
 * Each time the object is enabled, plays a one-shot at the main camera with random pitch and
 * volume, alternating between the first two clips of soundCue.
 */
using UnityEngine;

public class ParticleSystemOneShotOnActive : MonoBehaviour {
    public AudioClip[] soundCue;

    public float minPitch = 1.0F;
    public float maxPitch = 1.0F;
    public float minVolume = 1.0F;
    public float maxVolume = 1.0F;

    private int cueIndex;

    /// <summary>
    /// Because this flag is static, it is shared by every instance: the first enable of any
    /// instance plays nothing, and every later enable plays. cueIndex, by contrast, belongs to each
    /// instance.
    /// </summary>
    static bool hasPlayedOnce = false;
    void Start() {

    }

    void OnEnable() {
        if (hasPlayedOnce) {
            AudioClip tempClip = soundCue [cueIndex];
            float tempPitch = Random.Range(minPitch, maxPitch);
            float tempVolume = Random.Range(minVolume, maxVolume);
            SoundManager.PlayOneShot(tempClip, Camera.mainCamera.transform.position, tempVolume, tempPitch, 0);

            // cueIndex alternates between 0 and 1, so soundCue must hold at least two clips.
            if (cueIndex == 0) {
                cueIndex++;
            }
            else {
                cueIndex = 0;
            }
        }
        hasPlayedOnce = true;
    }
}
