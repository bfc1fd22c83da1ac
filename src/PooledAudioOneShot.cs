using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PooledAudioOneShot : MonoBehaviour {
    float timer = 0.0F;
    internal float killTime = 0.0F;
    internal AudioLowPassFilter lpf;

    /** Sets the low pass filter for the object. If the object currently does not have a low pass filter, it fetches the component from the game object. If the object does not have a low pass filter, it adds one. **/
    public void Awake() {
        lpf = this.gameObject.GetComponent<AudioLowPassFilter>();
        if (lpf == null) {
            lpf = this.gameObject.AddComponent<AudioLowPassFilter>();
        }
    }

    private void OnDisable() {
        AudioSourceCollector.RemoveSource(this.gameObject.audio);
    }

    /// <summary>
    /// Pooled objects are reused, so every setting a previous play may have changed is reset to
    /// defaults here.
    /// </summary>
    private void OnEnable() {
        AudioSourceCollector.AddSource(this.gameObject.audio);

        timer = 0.0F;
        audio.volume = 1.0F;
        audio.pitch = 1.0F;
        audio.priority = 128;

        if (lpf != null) {
            // A cutoff of 22000 Hz with the filter disabled means no low-pass filtering.
            lpf.cutoffFrequency = 22000.0F;
            lpf.enabled = false;
        }
        audio.bypassEffects = false;

        audio.minDistance = SoundManager.defaultRolloffMinDistance;
        audio.maxDistance = SoundManager.defaultRolloffMaxDistance;
    }

    public void Update() {
        // killTime defaults to 0, so an object left at that value is returned to the pool on its
        // first Update.
        if (killTime <= timer) {
            audio.clip = null;

            if (lpf != null) {
                lpf.cutoffFrequency = 22000.0F;
                lpf.enabled = false;
            }

            // The object is returned to the pool keyed by OneShotPrefab when it is set.
            if (SoundManager.instance.OneShotPrefab != null) {
                Pool.Destroy(this.gameObject, SoundManager.instance.OneShotPrefab);
            }
            else {
                Pool.Destroy(this.gameObject);
            }
        }

        timer += Time.deltaTime;
    }
}
