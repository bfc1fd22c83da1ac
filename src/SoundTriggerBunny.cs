/*
 * Plays a random clip from soundCue through SoundManager at the main camera's position when a
 * collider enters this trigger. A timer re-arms canPlaySound after minTimeBetweenTriggers.
 * Continuous mode replays while something stays inside, and with triggerAlwaysOnEnter off only the
 * first entry ever plays. While the component is enabled, the GameObject's audio source is
 * registered with AudioSourceCollector.
 */
using UnityEngine;

/// <summary>
/// Sound controller to trigger Audio
/// </summary>
[RequireComponent (typeof (BoxCollider))]
[AddComponentMenu("Audio/Sound Trigger - Bunny")]
public class SoundTriggerBunny : MonoBehaviour {

	public AudioClip[] soundCue;
	public bool triggerContinuouslyWhenInside = false;
	public bool triggerAlwaysOnEnter = true;
	public float minTimeBetweenTriggers = .33f;

	/// <summary>
    /// Various levels for specific volume controls
    /// </summary>
	public float minPitch = 1.0f;
	public float maxPitch = 1.0f;
	public float minVol = 1.0f;
	public float maxVol = 1.0f;
	public float minDistance = 5.0f;
	public float maxDistance = 80.0f;
		
	float timer = 0.0f;
	bool triggered = false;
	bool inTrigger = false;
	bool canPlaySound = true;
	
	void Start()
	{
		
	}

       void OnEnable()
    {	
		AudioSourceCollector.AddSource(gameObject.audio);
	}
	
       void OnDisable()
    {
		AudioSourceCollector.RemoveSource(gameObject.audio);
	}
	void Update()
	{
		timer += Time.deltaTime;
		
		// With the default .33, an entry at 0 s plays, a re-entry at 0.2 s is silent and one at
		// 0.4 s plays again.
		if( timer >= minTimeBetweenTriggers )
		{
			canPlaySound = true;
		}
		
		// canPlaySound is set true just above, so here the timer alone decides.
		if(timer >= minTimeBetweenTriggers && triggerContinuouslyWhenInside && inTrigger)
		{		
			canPlaySound = true;
			
			if(soundCue != null && soundCue.Length > 0 && canPlaySound)
			{
				canPlaySound = false;
				timer = 0;
				SoundManager.PlayOneShot(soundCue[Random.Range(0, soundCue.Length)], Camera.main.transform.position, Random.Range(minVol, maxVol), Random.Range(minPitch, maxPitch), minDistance, maxDistance );
			}
		}
	}
	
	void OnTriggerEnter()
	{
		inTrigger = true;
		
		if(triggerAlwaysOnEnter)
		{
			if(soundCue != null && soundCue.Length > 0 && canPlaySound)
			{
				canPlaySound = false;
				timer = 0;
				SoundManager.PlayOneShot(soundCue[Random.Range(0, soundCue.Length)], Camera.main.transform.position, Random.Range(minVol, maxVol), Random.Range(minPitch, maxPitch), minDistance, maxDistance );
			}
		}
		else if(!triggered)
		{
			// This latch is never reset, so the sound plays once for the component's lifetime.
			triggered = true;
			
			if(soundCue != null && soundCue.Length > 0)
			{
				// Unlike the other calls, this one also passes the camera transform and the Skater
				// category.
				SoundManager.PlayOneShot(soundCue[Random.Range(0, soundCue.Length)], Camera.main.transform.position, Random.Range(minVol, maxVol), Random.Range(minPitch, maxPitch), Camera.main.transform, SoundCategories.Skater, minDistance, maxDistance );
			}
		}
	}
	
	void OnTriggerExit()
	{
		inTrigger = false;
	}
}
