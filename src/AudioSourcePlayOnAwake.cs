using UnityEngine;

/// <summary>
/// Starts the object's audio source through SoundManager when the object wakes, so the per-clip
/// limits apply. Objects that delay their sound (DelayedSoundEffect) must not carry it.
/// </summary>
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Audio/Audio Source Play On Awake")]
public class AudioSourcePlayOnAwake : MonoBehaviour
{
	void Awake()
	{
		SoundManager.PlayAudioSource(audio);
	}
}
