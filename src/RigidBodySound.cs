/*
 * Plays a random clip from soundCue when the rigidbody collides, and sets volume and pitch either
 * from impact speed or from the min/max ranges. Update counts the time since the last sound and
 * reopens playback after minTimeInterval, while OnCollisionEnter closes it again after each sound.
 * If the AudioSource is busy, a one-shot is sent through SoundManager instead of interrupting it.
 * With triggerAlways off, only the first collision counts.
 */
using UnityEngine;

/// <summary>
/// Plays an AudioSource on a rigidbody when it collides with another collider unobtrusively.
/// If a sound is already playing, an extra one-shot is played instead of interrupting it.
/// </summary>

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Audio/Rigidbody Sound")]
public class RigidBodySound : MonoBehaviour
{
    public AudioClip[] soundCue;

    /// <summary>
    /// Seconds since the last sound in triggerAlways mode; it is reset to zero each time a sound is
    /// played.
    /// </summary>
    private float timer = 0f;
    private float speed = 0f;
    /// <summary>
    /// Set by the first collision when triggerAlways is off and never cleared, so that mode plays
    /// at most once per component.
    /// </summary>
    private bool triggered = false;

    //Options
    public bool triggerAlways = true;
    public float minTimeInterval = 0.25f;
    public bool useObjectVelocity = true;

    //Tweakers
    public float minPitch = 1.0f;
    public float maxPitch = 1.0f;
    public float minVolume = 1.0f;
    public float maxVolume = 1.0f;

    private bool canPlay = true;

    private void Start()
    {
        // Any volume range other than the default turns off speed-based shaping, so the inspector
        // ranges are used instead; this check runs only once, at start.
        if (minVolume != 1 || maxVolume != 1)
        {
            useObjectVelocity = false;
        }
    }

    void OnEnable()
    {
        // The AudioSource is registered with AudioSourceCollector while enabled and removed again
        // in OnDisable, so the two calls stay paired.
        AudioSourceCollector.AddSource(this.gameObject.audio);
    }

    private void OnDisable()
    {
        AudioSourceCollector.RemoveSource(this.gameObject.audio);
    }

    private void Update()
    {
        timer += Time.deltaTime;

        // canPlay reopens once enough time has passed; timer keeps counting until a played sound
        // resets it.
        if (timer >= minTimeInterval)
            canPlay = true;
    }

    private void OnCollisionEnter(Collision col)
    {
        speed = col.relativeVelocity.magnitude;

        if (triggerAlways && canPlay)
        {
            // Very light contacts below 0.1 are ignored and do not start the cooldown.
            if (speed >= 0.1f)
            {
                if (soundCue != null && soundCue.Length > 0)
                {
                    //Play sound without interrupting current one. One shot nothing fancy.
                    if (this.audio.isPlaying == false)
                    {
                        this.audio.clip = soundCue[Random.Range(0, soundCue.Length)];
                        if (useObjectVelocity)
                        {
                            // Speed 3 gives a volume of 1 - 0.5 = 0.5, raised to the 0.7 floor,
                            // and speed 10 gives 0.85. Pitch falls as speed rises: speed 3 gives
                            // 1.3 - 0.45 = 0.85, and speed 10 gives -0.2, raised to 0.6.
                            this.audio.volume = Mathf.Clamp(1f - 1.5f / speed, 0.7f, 1.2f);
                            float p = 1.3f - (speed / 2) * 0.3f;
                            this.audio.pitch = Mathf.Clamp(p, 0.6f, 1.3f);
                        }
                        else
                        {
                            this.audio.volume = Random.Range(minVolume, maxVolume);
                            this.audio.pitch = Random.Range(minPitch, maxPitch);
                        }
                        SoundManager.PlayAudioSource(this.audio);

                    }
                    else if (this.audio.isPlaying == true)
                    {
                        //Play another sound without interrupting playing one
                        float vol = 1f;
                        float pitch = 1f;
                        if (useObjectVelocity)
                        {
                            vol = Mathf.Clamp(1f - 1.5f / speed, 0.7f, 1f);
                            pitch = 1.3f - (speed / 2) * 0.3f;
                            pitch = Mathf.Clamp(pitch, 0.6f, 1.3f);
                        }
                        else
                        {
                            vol = Random.Range(minVolume, maxVolume);
                            pitch = Random.Range(minPitch, maxPitch);
                        }
                        // The one-shot is layered on top, so the clip already playing is not cut
                        // off; its volume clamp tops out at 1 rather than 1.2.
                        SoundManager.PlayOneShot(soundCue[Random.Range(0, soundCue.Length)], this.gameObject.transform.position, vol, pitch);
                    }
                    
                    // The cooldown starts only when a clip was actually chosen.
                    canPlay = false;
                    timer = 0;
                }
            }
        }
        else if (!triggerAlways)
        { 
            //Just play once
            if (!triggered)
            {
                // This is set before the clip check, so even with no clips the first collision
                // uses up the single play.
                triggered = true;
                if (soundCue != null && soundCue.Length > 0)
                {
                    this.audio.clip = soundCue[Random.Range(0, soundCue.Length)];
                    if (useObjectVelocity)
                    {
                        // Speed is not filtered here, so a slow hit such as 0.5 gives 1 - 3 = -2,
                        // which is raised to 0.6.
                        this.audio.volume = Mathf.Clamp(1.0f - (1.5f / speed), 0.6f, 1f);
                    }
                    else
                    {
                        this.audio.volume = Random.Range(minVolume, maxVolume);
                    }
                    // Pitch is always random in this mode, even when useObjectVelocity is on.
                    this.audio.pitch = Random.Range(minPitch, maxPitch);
                    SoundManager.PlayAudioSource(this.audio);
                }
            }
        }
        
    }


}
