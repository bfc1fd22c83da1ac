/*
 * Holds inspector settings for one sound: the candidate clips, looping and music-ducking options,
 * a distance range, and volume and pitch ranges that the getters sample at random. Complete marks
 * the sound as done and IsComplete reports it, and nothing resets it.
 */
using UnityEngine;
using System;

[AddComponentMenu("Audio/Sound Info")]
public class SoundInfo : MonoBehaviour
{
    public GameObject objectToPlayOn;

	public SoundInfoTypeEnum soundType;
	public SoundInfoRolloffMode rolloffType;

    public AudioClip[] audioClips;
    public bool isLooping;
    public bool duckMusic = false;
    public float duckPct = 0.6f;

    private bool isComplete;

    public float minVolume = 1.0f;
    public float maxVolume = 1.0f;
    public float minPitch = 1.0f;
    public float maxPitch = 1.0f;

    public float minDistance = 5f;
    public float maxDistance = 100f;
    
    public AudioClip GetAudioClip()
    {
        // The integer Range excludes its upper bound, so the index stays within audioClips.
        return audioClips[UnityEngine.Random.Range(0, audioClips.Length)];

    }

    public float GetVolume()
    {
        return UnityEngine.Random.Range(minVolume, maxVolume);
    }

    public float GetPitch()
    {
        return UnityEngine.Random.Range(minPitch, maxPitch);
    }

    public void Complete()
    {
        isComplete = true;
    }

    public bool IsComplete()
    {
        return isComplete;
    }
}
