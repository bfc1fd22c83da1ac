/*
 * Ties a sound to a ParticleSystem. While the system plays, a stopped source restarts at volume
 * with a random pitch. After the system stops, the volume falls by volumeDecay on each frame, and
 * at 0.1 or below the source stops and a new random clip is chosen for the next run. The fade
 * therefore lasts a set number of frames, not a set time.
 */
using UnityEngine;

[AddComponentMenu("Audio/Particle System Sound")]
[RequireComponent(typeof(AudioSource))]
public class ParticleSystemSound : MonoBehaviour {
    private ParticleSystem emitter;

    public AudioClip[] particleSound;

    public float volume = 1.0F;
    public float volumeDecay = 0.01F;
    public float minPitch = 1.0F;
    public float maxPitch = 1.0F;

    private bool beginFadeOut = false;

    // Use this for initialization
    void Start() {
        emitter = GetComponent<ParticleSystem>();
        if (particleSound != null) {
            if (particleSound.Length > 0) {
                audio.clip = particleSound [Random.Range(0, particleSound.Length)];
                
            }
        }
    }

    // Update is called once per frame
    void Update() {
        // With no ParticleSystem on the object, Update returns at once, although Start may already
        // have set a clip.
        if (emitter == null) {
            return;
        }

        if (beginFadeOut) {
            float newVol = audio.volume;
            // From volume 1 with volumeDecay 0.01, the volume takes about 90 frames to reach 0.1.
            newVol = newVol - volumeDecay;
            audio.volume = newVol;

            // Only while the particles run; once they stop, the check below stops the quiet
            // source and picks the next clip.
            if (audio.volume <= 0.1F && emitter.isPlaying) {
                audio.Stop();
                beginFadeOut = false;
            }
        }

        if (!emitter.isPlaying) {
            beginFadeOut = true;

            if (audio.volume <= 0.1F && audio.isPlaying) {
                audio.Stop();
                beginFadeOut = false;

                if (particleSound != null) {
                    if (particleSound.Length > 0) {
                        audio.clip = particleSound [Random.Range(0, particleSound.Length)];
                    }
                }
            }
        }
        else {
            if (!audio.isPlaying) {
                audio.volume = volume;
                audio.pitch = Random.Range(minPitch, maxPitch);
                SoundManager.PlayAudioSource(audio);
                beginFadeOut = false;
            }
        }
    }
}
