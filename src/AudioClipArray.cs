using UnityEngine;

/// <summary>
/// Holds clips and their name strings. Nothing here keeps the two arrays the same length.
/// </summary>
[AddComponentMenu("Audio/AudioClip Array")]

public class AudioClipArray : MonoBehaviour {
	//Simply uses an array of AudioClips and allows them to be used
	public AudioClip[] soundCue;
	public string[] soundCueStrings;
}
