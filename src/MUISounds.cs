using UnityEngine;

public class MUISounds : MonoBehaviour
{
    [HideInInspector]
    public AudioClip uiMouseOver;
    [HideInInspector]
    public AudioClip uiSelect;

    /// <summary>
    /// Min and max distances only 1 apart give UI sounds a near-flat rolloff, so they play at about
    /// the same loudness wherever they are placed.
    /// </summary>
    internal float uiMinDistance = 499;
    internal float uiMaxDistance = 500;
    
    private static MUISounds _instance;
    
    /// <summary>
    /// MUI Sounds singleton.
    /// </summary>
    public static MUISounds instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = MUISystem.instance.GetComponent<MUISounds>();
                if (_instance == null)
                {
                    _instance = MUISystem.instance.gameObject.AddComponent<MUISounds>();
                }
            }
    
            return _instance;
        }
    }


    // Plays a sound in the UI category.
    public void PlayUISound(AudioClip clip)
    {
        // A null or destroyed clip is ignored, but Camera.main is read without a null check, so
        // these overloads need a camera tagged MainCamera to exist.
        if (clip)
        {
            SoundManager.PlayOneShot(clip, Camera.main.transform.position, SoundCategories.Interface,
                                     uiMinDistance, uiMaxDistance, true);
        }
    }

    // Plays a sound in the UI category.
    public void PlayUISound(AudioClip clip, Vector3 pos)
    {
        if (clip)
        {
            SoundManager.PlayOneShot(clip, pos, SoundCategories.Interface, uiMinDistance, uiMaxDistance, true);
        }
    }

    // Plays a sound in a specified category.
    public void PlayUISound(AudioClip clip, SoundCategories cat)
    {
        if (clip)
        {
            SoundManager.PlayOneShot(clip, Camera.main.transform.position, cat, uiMinDistance, uiMaxDistance, true);
        }
    }

    // Plays a sound at a specified volume.
    public void PlayUISound(AudioClip clip, float volume)
    {
        if (clip)
        {
            SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, SoundCategories.Interface,
                                     uiMinDistance, uiMaxDistance, true);
        }
    }

    // Plays a sound at a specified volume and with a specified pitch.
    public void PlayUISound(AudioClip clip, float volume, float pitch)
    {
        if (clip)
        {
            SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, pitch, SoundCategories.Interface,
                                     uiMinDistance, uiMaxDistance, true);
        }
    }

    // Plays a sound in a specified category and with a specified priority.
    public void PlayUISound(AudioClip clip, SoundCategories cat, int priority)
    {
        if (clip)
        {
            SoundManager.PlayOneShot(clip, Camera.main.transform.position, cat, priority, uiMinDistance, uiMaxDistance, true);
        }
    }

    // Plays a sound at a specified volume in a specified category.
    public void PlayUISound(AudioClip clip, float volume, SoundCategories cat)
    {
        if (clip)
        {
            SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, cat, uiMinDistance, uiMaxDistance, true);
        }
    }

    // Plays a sound at a specified volume and with a specified priority.
    public void PlayUISound(AudioClip clip, float volume, SoundCategories cat, int priority)
    {
        if (clip)
        {
            SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, cat, priority, uiMinDistance, uiMaxDistance, true);
        }
    }

    // Plays a sound at a specified volume and with a specified pitch.
    public void PlayUISound(AudioClip clip, float volume, float pitch, SoundCategories cat)
    {
        // Unlike the other overloads, this one also returns silently when no main camera exists.
        if (clip != null && Camera.main != null)
        {
            SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, pitch, cat,
                                     uiMinDistance, uiMaxDistance, true);
        }
    }

    // Plays a sound at a specified volume and with a specified pitch.
    public void PlayUISound(AudioClip clip, float volume, float pitch, SoundCategories cat, int priority)
    {
        if (clip)
        {
            SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, pitch, cat, priority, uiMinDistance, uiMaxDistance, true);
        }
    }

    // Plays a sound at a specified volume and with a specified pitch.
    public void PlayUISound(AudioClip clip, float volume, float pitch, Transform master)
    {
        // The master transform is passed through to SoundManager; the sound is still positioned at
        // the main camera.
        if (clip)
        {
            SoundManager.PlayOneShot(clip, Camera.main.transform.position, volume, pitch,
                                     master, SoundCategories.Interface, true);
        }
    }
}
