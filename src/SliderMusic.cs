/*
 * Music volume, stored under Music Volume with default 1, also applied live to the SoundManager's
 * audio source when one exists.
 */
using UnityEngine;

public class SliderMusic : SliderBase
{
    public override float GetSliderValue()
    {
        return PlayerPrefs.GetFloat("Music Volume", 1.0f);
    }

    public override void OnSliderUpdated(float val)
    {
        if(SoundManager.instance && SoundManager.instance.audio)
        {
            SoundManager.instance.audio.volume = val;
        }
        PlayerPrefs.SetFloat("Music Volume", val);
    }
}
