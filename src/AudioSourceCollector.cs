using UnityEngine;
using System.Collections.Generic;

//since Unity doesn't let you pause a single AudioClip (I think iOS does, via AudioSource.Pause)
//use a central manager to do it.       

[RequireComponent(typeof(AudioSource))] 
public class AudioSourceCollector {
    static List<AudioSource> sources = new List<AudioSource>(), paused = new List<AudioSource>();

    public static void AddSource(AudioSource src) { sources.Add(src); }
    public static void RemoveSource(AudioSource src) { sources.Remove(src); }

    /// <summary>
    /// Destroyed sources are dropped here by moving the last entry into their slot, so list order
    /// is not kept. PlayAll resumes only the sources PauseAll paused that are still paused (Play
    /// would start or restart any other).
    /// </summary>
    public static void PauseAll() { for (int i = 0; i < sources.Count;) { if (sources[i] == null) { sources[i] = sources[sources.Count - 1]; sources.RemoveAt(sources.Count - 1); continue; } if (sources[i].isPlaying) { sources[i].Pause(); paused.Add(sources[i]); } i++; } }
    public static void PlayAll() { foreach (AudioSource src in paused) if (src != null && !src.isPlaying) SoundManager.PlayAudioSource(src); paused.Clear(); }
}
