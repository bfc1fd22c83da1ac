/*
 * Plays a clip picked at random from an AudioClipArray asset after a random wait, with an optional
 * fade-in when the wait ends and an optional fade-out that finishes at sceneLength. Awake looks up
 * the asset once. OnEnable registers the AudioSource with AudioSourceCollector and calls Init,
 * which rolls the clip, pitch, volume and wait and resets the timer. Update advances that one
 * timer, which drives both the start and the fade-out, so both are measured from the last enable.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Audio/Delayed Sound Effect")]
public class DelayedSoundEffect : MonoBehaviour {
    public AudioClip[] SoundEffect;
    public string soundEffect;
    public string soundEffect3GS;
    public float minVol = 1.0F;
    public float maxVol = 1.0F;
    public float minPitch = 1.0F;
    public float maxPitch = 1.0F;
    public bool loopingSound = false;
    public float minWaitTime = 0.0F;
    public float maxWaitTime = 0.0F;

    public bool fadeIn = false;
    public float fadeInTime = 0f;
    public bool stopOnEnd = false;

    public bool fadeOutEnd = true;
    public float fadeOutTime = 0.0F;
    public float sceneLength = 0.0F;

    private float timer = 0.0F;
    private float waitTime = 0.0F;
    private bool soundTriggered = false;

    private Transform soundObj;
    private AudioClipArray soundObjArray;
    
    private float curVolume = 1.0F;
    private float initialVolume = 1.0F;

    protected GameObject DelayedSoundObject;

    public void Awake() {
        // If the asset is not found, soundObjArray stays null and Init changes nothing; Update
        // then plays whatever clip the AudioSource already holds, because the default wait of 0 is
        // reached on the first frame.
        soundObj = AssetManager.instance.GetAsset<Transform>(soundEffect);
        if (soundObj != null)
            soundObjArray = (AudioClipArray)soundObj.GetComponent(typeof(AudioClipArray));
    }

    private void OnEnable() {
        AudioSourceCollector.AddSource(this.gameObject.audio);
        Init();
    }
    private void OnDisable() {
        AudioSourceCollector.RemoveSource(this.gameObject.audio);
    }

    public void Init() {
        if (soundObjArray != null && soundObjArray.soundCue != null) {
            if (soundObjArray.soundCue.Length > 0) {
                // When any wait is set, playOnAwake is turned off so the source cannot start
                // before the delay. An AudioSourcePlayOnAwake component on the same object is
                // reported as an error.
                if ((minWaitTime > 0) || (maxWaitTime > 0)) {
                    audio.playOnAwake = false;

                    if (GetComponent(typeof(AudioSourcePlayOnAwake))) {
                        GeneratedPlugin.DebugLogError("gameObject " + name + " should not have an AudioSourcePlayOnAwake");
                    }
                }

                audio.clip = soundObjArray.soundCue[Random.Range(0, soundObjArray.soundCue.Length)];               
                audio.pitch = Random.Range(minPitch, maxPitch);
                audio.volume = Random.Range(minVol, maxVol);
                // initialVolume is the target of the fade-in, the scale of the fade-out and the
                // value restored after the fade-out ends.
                curVolume = audio.volume;
                initialVolume = curVolume;
                if (loopingSound) {
                    audio.loop = true;
                }
                
                // Float Random.Range includes both ends. With min and max both 0, waitTime is 0
                // and the sound starts on the first Update.
                waitTime = Random.Range(minWaitTime, maxWaitTime);

                timer = 0.0F;
                soundTriggered = false;
            }
        }
    }
    public void Update() {
        timer += Time.deltaTime;
        if ((timer >= waitTime) && !soundTriggered) {
            // The fade-in runs only while the stored SFX Volume is above zero. Otherwise, or with
            // fadeIn off, the sound starts at once at its rolled volume.
            if (fadeIn && PlayerPrefs.GetFloat("SFX Volume") > 0) {
                if (fadeInTime >= 0) {
                    // The ramp is measured from the end of the wait, when the sound starts. With
                    // fadeInTime 2 and 0.5 s after the wait, volume is 0.25 of initialVolume.
                    float pctDone = 1 - ((fadeInTime - (timer - waitTime)) / fadeInTime);
                    audio.volume = initialVolume * pctDone;
                    if (!audio.isPlaying) {
                        SoundManager.PlayAudioSource(audio);
                    }
                }
                // soundTriggered stays false during the fade and is set once the volume is reached.
                // fadeIn stays set, so the next enable fades in again.
                if (audio.volume >= initialVolume) {
                    soundTriggered = true;
                }
            } else {
                if (!audio.isPlaying) {
                    SoundManager.PlayAudioSource(audio);
                }
                soundTriggered = true;
            }
        }

        if (fadeOutEnd && sceneLength > 0 && PlayerPrefs.GetFloat("SFX Volume") > 0) {
            // For example, with sceneLength 10 and fadeOutTime 2 the fade starts at timer 8. At
            // timer 9, pctDone = 1 - (1 / 2) = 0.5, so the volume is half of initialVolume.
            float fadeStartTime = sceneLength - fadeOutTime;
            if (timer >= fadeStartTime) {
                if (fadeOutEnd && fadeOutTime >= 0) {
                    float pctDone = 1 - ((timer - fadeStartTime) / fadeOutTime);
                    audio.volume = initialVolume * pctDone;
                } else {
                    if (audio.isPlaying) {
                        audio.Stop();
                    } else {
                        SoundManager.KillBunny(DelayedSoundObject, audio.clip);
                    }
                }
            }
            // When the fade reaches zero, the source stops and its volume returns to initialVolume
            // so that a later play is not silent.
            if (audio.volume <= 0.0F) {
                audio.Stop();
                audio.volume = initialVolume;
            }

        }

        // stopOnEnd acts only with fadeOutEnd off: a playing source is stopped once timer reaches
        // sceneLength.
        if (stopOnEnd && !fadeOutEnd && (timer >= sceneLength) && audio.isPlaying) {
            audio.Stop();
        }
    }
}
