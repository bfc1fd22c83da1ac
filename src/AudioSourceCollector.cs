using UnityEngine;
using System.Collections.Generic;

//since Unity doesn't let you pause a single AudioClip (I think iOS does, via AudioSource.Pause)
//use a central manager to do it.       

[RequireComponent(typeof(AudioSource))] 
public class AudioSourceCollector {
    static List<AudioSource> sources = new List<AudioSource>();

    public static void AddSource(AudioSource src) { sources.Add(src); }
    public static void RemoveSource(AudioSource src) { sources.Remove(src); }

    /// <summary>
    /// Destroyed sources are dropped here by moving the last entry into their slot, so list order
    /// is not kept. PlayAll only skips them.
    /// </summary>
    public static void PauseAll() { for (int i = 0; i < sources.Count;) { if (sources[i] == null) { sources[i] = sources[sources.Count - 1]; sources.RemoveAt(sources.Count - 1); continue; } sources[i].Pause(); i++; } }
    public static void PlayAll() { for (int i = 0; i < sources.Count; i++) { if (sources[i] == null) continue; SoundManager.PlayAudioSource(sources[i]); } }
}
