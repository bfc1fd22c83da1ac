/*
 * Plays the music clip chosen by track, restarting it whenever it stops, and keeps the AudioSource
 * volume equal to the saved "Music Volume" preference.
 */
using UnityEngine;

[RequireComponent(typeof (AudioSource))]
public class SpinOrDieMusicPlayer : MonoBehaviour
{
  public AudioClip[] MusicTracks;
  public float musicVolume = 1f;
  internal int track;
  private int tempTrack;

  internal static SpinOrDieMusicPlayer instance
  {
    get
    {
      return Singleton<SpinOrDieMusicPlayer>.instance;
    }
  }

  private void Update()
  {
    // A track change stops playback so the branch below starts the new clip.
    if (this.tempTrack != this.track)
    {
      this.audio.Stop();
      this.tempTrack = this.track;
    }
    float savedVolume = PlayerPrefs.GetFloat("Music Volume", 1f);
    if (this.audio.volume != savedVolume)
      this.audio.volume = savedVolume;
    // Tracks 0 and 1 map to the first two clips; any other value leaves the music stopped.
    if (this.track == 0 && !this.audio.isPlaying)
    {
      this.audio.clip = this.MusicTracks[0];
      this.audio.Play();
    }
    else
    {
      if (this.track != 1 || this.audio.isPlaying)
        return;
      this.audio.clip = this.MusicTracks[1];
      this.audio.Play();
    }
  }

  private void OnEnable()
  {
    AudioSourceCollector.AddSource(this.gameObject.audio);
  }

  private void OnDisable()
  {
    AudioSourceCollector.RemoveSource(this.gameObject.audio);
  }
}
