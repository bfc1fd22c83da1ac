/*
 * Binds a volume slider to the "Music Volume" PlayerPrefs key, which SpinOrDieMusicPlayer also
 * reads each frame; the optional AudioSource gets the new value immediately.
 */
using UnityEngine;

public class CMSliderMusic : SliderBase
{
  public Transform music_object;
  private AudioSource src;

  public override void Init()
  {
    if (this.music_object == null)
      return;
    this.src = this.music_object.GetComponent<AudioSource>();
  }

  public override float GetSliderValue()
  {
    return PlayerPrefs.GetFloat("Music Volume", 1f);
  }

  public override void OnSliderUpdated(float val)
  {
    if (this.src != null)
      this.src.volume = val;
    PlayerPrefs.SetFloat("Music Volume", val);
  }
}
