using UnityEngine;

/// <summary>
/// Sound controller for Triggering Audio
/// </summary>

[RequireComponent (typeof (BoxCollider))]
[RequireComponent (typeof (AudioSource))]
[AddComponentMenu("Audio/Sound Trigger")]
public class SoundTrigger : MonoBehaviour {

	/// <summary>
	/// Clips are picked at random from this array on each trigger; an empty or null array plays
	/// nothing.
	/// </summary>
	public AudioClip[] soundCue;						//Audio Clip to be Played
	public bool triggerContinuouslyWhenInside = false;	//If this sound should retrigger every X seconds while a skater is inside
	public bool triggerAlwaysOnEnter = true;			//If this sound should re-trigger every time someone enters the area. Useful for continuous 'hits'
	public float minTimeBetweenTriggers = .33f;			//The minumum time to wait before retriggering the sound
    public bool useLpf = false;
    private AudioLowPassFilter lpf;

	public bool useSkaterVelocity = true;				//Is the velocity of the skater be used to calculate the volume?

	GameObject _player = null;
	GameObject player{
		get{
			// Looked up lazily and cached; the tag search repeats each frame until a "Player"
			// object exists.
			if( _player == null )
			{
				_player = GameObject.FindWithTag("Player");
			}
			
			return _player;
		}
	}
	
	/// <summary>
    /// Various levels for specific volume controls
    /// </summary>
	public float minPitch = 1.0f;
	public float maxPitch = 1.0f;
	public float minVol = 1.0f;
	public float maxVol = 1.0f;
    public float minLpf = 5000.0f;
    public float maxLpf = 22000.0f;
		
	float speed = 0.0f;
	float timer = 0.0f;
	bool triggered = false;
	bool inTrigger = false;
	bool canPlaySound = true;
	

	/// <summary>
	/// Null until the first frame a player is found, so the first speed sample is zero instead of a
	/// jump from the origin.
	/// </summary>
	GameObject playerLastFrame = null;
	Vector3 oldPosition = Vector3.zero;
	
	void Start()
	{
        if (useLpf)
        {
            lpf = gameObject.GetComponent<AudioLowPassFilter>();

            if (lpf == null)
            {
                lpf = gameObject.AddComponent<AudioLowPassFilter>();
            }
        }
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
		// Velocity calculation of Player skater //
		if( player != null )
		{
			if( playerLastFrame == null )
			{
				speed = 0f;
				oldPosition = player.transform.position;
			}
			else
			{
				Vector3 newPosition = player.transform.position;
				// Distance moved per second, which the volume curves below expect.
				speed = (newPosition - oldPosition).magnitude / Time.deltaTime;
				oldPosition = newPosition;
			}
			playerLastFrame = player;		
		}		
		
		// The timer keeps running even when nothing plays, so the first entry after a long pause
		// can trigger at once.
		timer += Time.deltaTime;
		
		if( timer >= minTimeBetweenTriggers )
		{
			canPlaySound = true;
		}
		
		if(timer >= minTimeBetweenTriggers && triggerContinuouslyWhenInside && inTrigger)
		{		
			canPlaySound = true;
			
			if(soundCue != null && soundCue.Length > 0 && canPlaySound)
			{
				canPlaySound = false;
				timer = 0;

				audio.clip = soundCue[Random.Range(0, soundCue.Length)];

				if(player != null && useSkaterVelocity)
				{
					// Example: speed 3 gives 1 - 0.5 = 0.5; a speed of zero gives negative
					// infinity, which the clamp lifts to 0.4.
					audio.volume = Mathf.Clamp(1.0f - (1.5f/speed), 0.4f, 0.9f);
				}
				else
				{
					audio.volume = Random.Range(minVol, maxVol);
				}
				audio.pitch = Random.Range(minPitch, maxPitch);
                if (useLpf)
                {
                    // Requires Start to have run with useLpf set; turning useLpf on later leaves
                    // lpf null.
                    lpf.cutoffFrequency = Random.Range(minLpf, maxLpf);
                }

				SoundManager.PlayAudioSource( audio );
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

				audio.clip = soundCue[Random.Range(0, soundCue.Length)];

				// Uses playerLastFrame rather than player, so before the first Update the random
				// volume range is used.
				if(playerLastFrame != null && useSkaterVelocity)
				{
					// On entry the floor is 0.6 and the ceiling 1.0, louder than the continuous
					// retrigger range.
					audio.volume = Mathf.Clamp(1.0f - (1.5f/speed), 0.6f, 1.0f);
				}
				else
				{

					audio.volume = Random.Range(minVol, maxVol);
				}
				audio.pitch = Random.Range(minPitch, maxPitch);
                if (useLpf)
                {
                    lpf.cutoffFrequency = Random.Range(minLpf, maxLpf);
                }

				SoundManager.PlayAudioSource( audio );
			}
		}
		else if(!triggered)
		{
			triggered = true;
			
			if(soundCue != null && soundCue.Length > 0)
			{
				audio.clip = soundCue[Random.Range(0, soundCue.Length)];

				if(player != null && useSkaterVelocity)
				{
					audio.volume = Mathf.Clamp(1.0f - (1.5f/speed), 0.5f, 1.0f);
				}
				else
				{
					audio.volume = Random.Range(minVol, maxVol);
				}
				audio.pitch = Random.Range(minPitch, maxPitch);
                if (useLpf)
                {
                    lpf.cutoffFrequency = Random.Range(minLpf, maxLpf);
                }

				SoundManager.PlayAudioSource( audio );
			}
		}
	}
	
	void OnTriggerExit()
	{
		inTrigger = false;
	}
}
