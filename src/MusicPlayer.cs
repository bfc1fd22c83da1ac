/*
 * At Start, scales its AudioSource volume by the stored Music Volume, and registers the source
 * with AudioSourceCollector while it is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour {
    public float musicVolume = 1.0F;

    void Start() {
        // A volume already set on the AudioSource is used as the base only when musicVolume is
        // left at 1.
        if (audio.volume != 1.0F && musicVolume == 1.0F) {
            audio.volume = audio.volume * PlayerPrefs.GetFloat("Music Volume");
        } else {
            audio.volume = musicVolume * PlayerPrefs.GetFloat("Music Volume");
        }
    }
	
	void Update () {
	}
    
    private void OnEnable() {
        AudioSourceCollector.AddSource(this.gameObject.audio);
    }

    private void OnDisable() {
        AudioSourceCollector.RemoveSource(this.gameObject.audio);
    }
}
