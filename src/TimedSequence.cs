/*
 * Plays a random clip after initialDelay, or at once when the delay is 0, then again every
 * triggerTime seconds. InitAudio zeroes the timer, so with the defaults plays fall at 1, 6 and 11
 * seconds.
 */
using UnityEngine;

/// <summary>
/// Controller for Triggering Timed Audio
/// </summary>

[RequireComponent (typeof (AudioSource))]
[AddComponentMenu("Audio/Timed Audio Sequence")]
public class TimedSequence : MonoBehaviour {
	
	public AudioClip[] soundCue;
	public float triggerTime = 5f;
	public float initialDelay = 1f;
	
	float timer = 0f;
	bool delayFinished = false;
	
	void Start()
	{
		// Only an exact 0 skips the wait; Update handles any other delay.
		if(initialDelay == 0)
		{
			InitAudio();	
			delayFinished = true;
		}
	}
	
	void Update()
	{
		if(!delayFinished)
		{
			timer += Time.deltaTime;
			
			if(timer >= initialDelay)
			{
				InitAudio();	
				delayFinished = true;
			}
		}
		else
		{
		 	timer += Time.deltaTime;

			if(timer >= triggerTime)
			{
				InitAudio();	
			}
		}
	}
	
	void InitAudio()
	{
		timer = 0f;
		if(soundCue.Length > 0 && soundCue != null)
		{
			audio.clip = soundCue[Random.Range(0,soundCue.Length)];
			SoundManager.PlayAudioSource( audio );
		}
	}
	
   
}
