/*
 * Sets the global AudioListener volume, which scales all game audio, and stores it under SFX
 * Volume.
 */
using UnityEngine;

public class SliderSFX : SliderBase
{
    public override float GetSliderValue()
    {
        return PlayerPrefs.GetFloat("SFX Volume", 1.0f);
    }

    public override void OnSliderUpdated(float val)
    {
        AudioListener.volume = val;
        PlayerPrefs.SetFloat("SFX Volume", val);
    }
}
