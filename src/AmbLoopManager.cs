using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add an AudioSource, which every `audio` access in this class relies
/// on.
/// </summary>
[AddComponentMenu("Audio/Amb Loop Manager")]

[RequireComponent (typeof (AudioSource))]

//Creates an ambient loop emitter
//If you add this to a game object, it'll fire off the ambient loop with the specified name
public class AmbLoopManager : MonoBehaviour {
	//This is the ambient loop clip we'll play
	internal AudioClip ambientLoopCue;
	
	/*Pitch & Volume Settings*/
	//If this is TRUE, there'll be an amb loop that is the same as what is fed into the phone shell scene
	public bool isShellScene;
	
	//If this is TRUE, this amb loop gets ducked against the music player
	public bool allowDynamicDucking = true;

	//the min volume of the loop randomization will pickup
	public float minVolume = 1f;
	
	//the max volume of the loop randomization will pickup
	public float maxVolume = 1f;
	
	//this keeps track of the specific volume that was randomized
	private float initialVolume = 1f;
	
	//the min pitch of the loop randomization will pickup
	public float minPitch = 1f;
	
	//the max pitch of the loop randomization will pickup
	public float maxPitch = 1f;
	
	//the naming string of the ambient loop we'll use
	public string ambientLoop;
	/// <summary>
	/// Overwritten in Init from audio.maxDistance. It is used as a per-axis bound, not a radius.
	/// </summary>
	internal float maxDistance = 100;
	
	//if true, then the loop fades in (using fadeInTime)
	public bool fadeIn = true;
	
	/// <summary>
	/// The ramp divides by this, so it only runs when the value is above 0.
	/// </summary>
	public float fadeInTime = 0.5f;
	private float fadeInTimer = 0f;
	
	//delay time
	internal bool delayComplete;
	/// <summary>
	/// The delay ends on the first frame delayTimer exceeds this. With 0.1, that takes at least 0.1
	/// s of frames.
	/// </summary>
	internal float delayTime = 0.1f;
	internal float delayTimer;
	
	/*LPF Settings*/
	//cutoffFreq is the lowest frequency the LPF will go down to.
	//originalFreq will be the corresponding freq for the regular pitch/freq of the object.
	//resonance is the resonance value (Q).
	//curFreq is the current freq the LPF is at.
	//inAirFX will be the bool checker used to see if the player is Jumping, Falling, or Swinging.
	//endAirFX is the bool checker used to see if we're ending one of the above aerial states.
	//airFXTimer is the timer to check if it's in one of the above aerial states.
	//airFXTransitionTime is the timer used to cross-fade (lerp) on and off for the ending/starting equations.
	internal bool inAirFX;
	internal bool endAirFX;
	internal float airFXTimer;
	/// <summary>
	/// Both the entry and exit filter ramps use this length, in seconds.
	/// </summary>
	private float airFXTransitionTime = 0.85f;
	/// <summary>
	/// Cutoff used whenever the filter is reset or switched on.
	/// </summary>
	private float originalFreq = 14000;
	private float resonance = 0.5f;
	/// <summary>
	/// Floor for the entry ramp, applied after the cutoff is computed.
	/// </summary>
	private float cutoffFreq = 250;
	private float curFreq = 20000;
	private AudioLowPassFilter lpf;
	private GameObject _player;
	private GameObject musicPlayerObject;
	private iOSMusicManager musicManager;
	private Animation ambientAnim;
	/// <summary>
	/// Set once Init has run. Init is deferred until MasterObject.initialized is true.
	/// </summary>
	private bool isInitialzed;
	
	/// <summary>
	/// FindWithTag returns null while no object is tagged "Player", so the lookup is retried on
	/// every access until one is found.
	/// </summary>
	private GameObject player {
		get {
			//Find the player gameobject
			if(_player == null) {
				//Cache it!
				_player = GameObject.FindWithTag("Player");
			}
			return _player;
		}
	}
	
	//This function performs any necessary common initialization
	private void Init() {
		if(audio != null) {
			//Set the clip on the audio object
			if(ambientLoopCue != null) {
				audio.clip = ambientLoopCue;
			}
			
			//Randomize the pitch of the loop sample
			audio.pitch = Random.Range(minPitch, maxPitch);
			
			//Set the loop flag on the audio object
			audio.loop = true;
			
			//Set the audio's maxDistance (for use all around the code)
			maxDistance = audio.maxDistance;
		}
		
		//Find the music manager object (checking the volume of music)
		if(SoundManager.instance != null) {
			// Cached here and again in Update if it was still null, for ducking and the air-state
			// filter.
			musicManager = SoundManager.instance.GetComponent<iOSMusicManager>();
			musicPlayerObject = musicManager.gameObject;
		}
		
		//If the asset manager exists, then
		if(AssetManager.instance != null) {
			//Set the loop we'll use, if there is a name set in the Inspector
			if(ambientLoop != string.Empty) {
				//Create the audio clip
				ambientLoopCue = AssetManager.instance.GetAsset<AudioClip>(ambientLoop);
			}
			
			//If this object has an LPF component, use that
			if(gameObject.GetComponent<AudioLowPassFilter>() != null) {
				// An existing filter is reused. The filter is only fetched or added while
				// AssetManager.instance exists.
				lpf = gameObject.GetComponent<AudioLowPassFilter>();
			}
			else {
				//Otherwise, we create an LPF component.
				lpf = gameObject.AddComponent<AudioLowPassFilter>();
			}
		}
		
		//Reset the Low Pass Filter, if it exists.
		if(lpf != null) {
			lpf.enabled = false;
			lpf.cutoffFrequency = originalFreq;
			lpf.lowpassResonaceQ = resonance;
		}
		
		//Check to see if this object has an animation component added to it and if there was an ambient loopcue set (since it could
		//be a shell scene ambient loop being put in to play).
		if(gameObject.GetComponent<Animation>() != null && ambientLoopCue != null) {
			//Get the animation component on our gameObject
			ambientAnim = GetComponent<Animation>();
			
			//Play the animation clip if the amb loop isn't intended to have a fadeIn (or delay) set up.
			if(!fadeIn && delayTime <= 0f) {
				// With a fade or delay pending, the animation is started later in Update instead.
				ambientAnim.Play();
			}
		}

		//Get the random volume (if they were set higher/lower), and set that as our starting volume
		initialVolume = Random.Range(minVolume, maxVolume);
	}
	
	//This function is called whenever this object is enabled
	private void OnEnable() {
		//Add this audio source to the list of sources to be tracked
		AudioSourceCollector.AddSource(gameObject.audio);
	}
	
	//This function is called whenever this object is disabled
	private void OnDisable() {
		//Remove this audio source from the list of sources to be tracked
		AudioSourceCollector.RemoveSource(gameObject.audio);
	}
	
	//This function controls the position and pitch/volume of the sound as it moves through the level
	private void Update() {
		//If the MasterObject doesn't yet exist, nothing will work, so don't even be here.
		if(!MasterObject.initialized) {
			// Init and all playback wait until MasterObject.initialized, so nothing sounds before
			// then.
			return;
		}
		
		if(!isInitialzed) {
			Init();
			
			//After initializing the values, set the isInitialized flag to true,
			//so we don't have to run Init every single time.
			isInitialzed = true;
		}

		//If there is a loop set, we can proceed with the distance to volume calculations
		if(ambientLoopCue != null) {
			//First, we want to delay this ambient loop.  This might be useful in situations when we
			//don't want all ambient loops going off at once.
			if(!delayComplete) {
				// While delaying, the return also skips ducking and the filter updates for this
				// frame.
				if(delayTime >= delayTimer) {
					//Update delay timer
					delayTimer += Time.deltaTime;
					return;
				}
				else {
					//delay complete, set flag
					delayComplete = true;
				}
			}
			
			//Check to see if musicManager doesn't exist, but the SoundManager instance does exist.
			//This would only happen if this object was spawned in later instead of at the beginning
			//of the very first load up of the game level.
			if(musicManager == null && SoundManager.instance != null) {
			    //Sync both values
				musicManager = SoundManager.instance.GetComponent<iOSMusicManager>();
			    // Needed when this object spawns after the sound manager already exists, since
			    // Init only runs once.
			    musicPlayerObject = musicManager.gameObject;
			}
			
			//Check to see if this ambient loop is of the shell scene.
			//We don't use distance checks here; only the fadeIn is handled.
			if(isShellScene) {
				// The shell branch acts while fadeIn is set or the loop is not playing. Once the fade
				// is done, a playing loop is left alone.
				if(fadeIn || audio.isPlaying == false) {
					//Start off by stopping animation because it will obstruct the audio source fades
					if(ambientAnim != null && ambientAnim.enabled) {
						// Disabled during the fade so the animation does not write over the volume
						// ramp.
						ambientAnim.enabled = false;
					}
					
					//Make sure the audio clip is set properly
					if(audio.clip == null) {
						audio.clip = ambientLoopCue;
					}
					
					//Check to see if this loop fades in and the SFX volume is set above 0
					if(fadeIn && PlayerPrefs.GetFloat("SFX Volume") > 0) {
						//Update fadeIn timer
						fadeInTimer += Time.deltaTime;
					
						//if the time it needs to fade in to is more than 0, then adjust the fade curve
						if(fadeInTime > 0) {
							//Set up a fadeIn curve so it's not instantaneous
							float fadeInControl = 1 - (fadeInTime - fadeInTimer) / fadeInTime;	
							// fadeInControl equals fadeInTimer / fadeInTime. With 0.5 s, after 0.2
							// s the volume is 0.4 * initialVolume.
							audio.volume = initialVolume * fadeInControl;
							
							//if there is an audio clip and it isn't playing yet, play it
							if(audio.clip != null && audio.isPlaying == false) {
								//Play out with the custom Play function, to account for phone settings
								SoundManager.PlayAudioSource(audio);
							}
						}
						
						//Check to see if we've reached the intended volume
						if(audio.volume >= initialVolume) {
							//Set the flag to false
							fadeIn = false;
							
							//Reset timer for future use
							fadeInTimer = 0;
							
							//Clamp the volume to the intended volume
							audio.volume = initialVolume;
							
							//resume animation on the ducking master
							if(ambientAnim != null) {
								// The animation is handed back volume control once the target is
								// reached.
								ambientAnim.enabled = true;
							}
						}
					}
					else {
						//Set the flag to false (in case this was later given a value over 0 and needed to not fade in)
						fadeIn = false;
						
						//Otherwise, simply set up the clip and prepare for playing.
						audio.clip = ambientLoopCue;
						
						//if there is an audio clip, move onto the next line of code
						if(audio.clip != null) {
							//resume animation on the ducking master
							if(ambientAnim != null) {
								// Without a fade, or when the SFX Volume is 0 or below, the ramp is
								// skipped and the loop starts at its current volume.
								ambientAnim.enabled = true;
							}
							
							//and play through audio source itself
							if(audio.isPlaying == false) {
								//Play out with the custom Play function, to account for phone settings
								SoundManager.PlayAudioSource(audio);
							}
						}
					}
				}
			}
			
			//Otherwise, this is the amb loop cue going through regular distance to volume calculations
			else if(player != null && ambientLoopCue != null) {
				// The range test is a box, not a sphere. With maxDistance 100, an offset of (90,
				// 5, 90) counts as in range although its length is about 127.
				bool playerInRange = false;
				
				//First, determine if player is within X, Y, and Z ranges, here we start off
				//by checking x, then we proceed with y, then z.
				if((player.transform.position.x - gameObject.transform.position.x <= maxDistance && 
				   player.transform.position.x - gameObject.transform.position.x >= 0) ||
				   (player.transform.position.x - gameObject.transform.position.x >= -maxDistance &&
				   player.transform.position.x - gameObject.transform.position.x < 0)) {
					// Same test for y.
					if((player.transform.position.y - gameObject.transform.position.y <= maxDistance && 
					   player.transform.position.y - gameObject.transform.position.y >= 0) ||
					   (player.transform.position.y - gameObject.transform.position.y >= -maxDistance &&
					   player.transform.position.y - gameObject.transform.position.y < 0)) {
						if((player.transform.position.z - gameObject.transform.position.z <= maxDistance && 
						   player.transform.position.z - gameObject.transform.position.z >= 0) ||
						   (player.transform.position.z - gameObject.transform.position.z >= -maxDistance &&
						   player.transform.position.z - gameObject.transform.position.z < 0)) {
						
							//Set up clip and call animation.
							if((audio.isPlaying == false || fadeIn) && Time.timeScale != 0) {
								//Check to see if this object is intended to fade in and the SFX volume is set above 0.
								if(fadeIn && PlayerPrefs.GetFloat("SFX Volume") > 0) {
									//Update fadeIn timer
									fadeInTimer += Time.deltaTime;
								
									//if the time it needs to fade in to is more than 0, then adjust the fade curve
									if(fadeInTime > 0) {
										//Set up a fadeIn curve so it's not instantaneous
										float fadeInControl = 1 - (fadeInTime - fadeInTimer) / fadeInTime;	
										// Same linear ramp as the shell branch: volume is
										// initialVolume * fadeInTimer / fadeInTime.
										audio.volume = initialVolume * fadeInControl;
										audio.clip = ambientLoopCue;
										
										//if there is an audio clip and it isn't playing yet, play it
										if(audio.clip != null && audio.isPlaying == false) {
											//Play out with the custom Play function, to account for phone settings
											SoundManager.PlayAudioSource(audio);
										}
									}
									
									//Check to see if we've reached the intended volume
									if(audio.volume >= initialVolume) {
										//Set the flag to false
										fadeIn = false;
									
										//Play the animation, if one exists
										if(ambientAnim != null) {
											// Play restarts the animation clip, while the ducking
											// code below only toggles enabled.
											ambientAnim.Play();
										}
									}
								}
								else {
									//Set the flag to false (in case this was later given a value over 0 and needed to not fade in)
									fadeIn = false;
									
									//Set the clip on the object's audiosource
									audio.clip = ambientLoopCue;
									
									//if there is an audio clip and it isn't playing yet, play it
									if(audio.clip != null && audio.isPlaying == false) {
										//Play out with the custom Play function, to account for phone settings
										SoundManager.PlayAudioSource(audio);
									}
									
									//Check to see if we need to call animation at this point
									if(ambientAnim != null) {
										//Play animation
										ambientAnim.Play();
									}
								}
							}

							//The player is in range, so don't shut off the loop
							playerInRange = true;
						}
					}
				}
				
				//If none of the ranges were met (player isn't within radius), and the audio source is still playing,
				//then we'll shut off the ambient loop.
				if(!playerInRange && audio.isPlaying == true) {
					//Stop the ambient loop
					audio.Stop();
				}
			}
			
			//Now check to see if the main music is playing and duck against it
			if(allowDynamicDucking) {				
				//Check to see if we're still in a fadeIn first, then
				if(fadeIn != true) {
					//First, check to see if there's no animation attached or the animation isn't enabled
					if(ambientAnim != null && ambientAnim.enabled != true || ambientAnim == null) {	
						//If music is playing, then we duck against the music volume
						if(musicPlayerObject != null && musicPlayerObject.audio.isPlaying == true) {
							//If the base volume of this object is at or below 0.6, we duck from full volume
							if(initialVolume <= 0.6f) {
								// Example: Music Volume 0.3 gives 0.7, whatever initialVolume is.
								audio.volume = 1 - PlayerPrefs.GetFloat("Music Volume");
							}
							
							//Otherwise, if it's above 0.6f, we duck from its own volume.
							else {
								// Example: initialVolume 0.9 with Music Volume 0.3 gives 0.6.
								audio.volume = initialVolume - PlayerPrefs.GetFloat("Music Volume");
							}
						}
						
						//If no music is playing, then things are much simpler!  We set audio.volume = initialVolume
						else {
							//Set volume to starting volume if no animations are found
							audio.volume = initialVolume;
						}
					}
				}
				
				//Check to see if the music player is playing and the user hasn't set the music in-game volume all the way down to 0.
				if(musicPlayerObject != null && musicPlayerObject.audio.isPlaying == true && PlayerPrefs.GetFloat("Music Volume") > 0) {
					//Turn off the ambient animation while the music plays
					if(ambientAnim != null && ambientAnim.enabled == true) {
						// The ducking block above only writes volume while the animation is absent
						// or disabled. Disabling it here lets that block take over from the next
						// frame.
						ambientAnim.enabled = false;
					}
					
					//After we've done the animation check, we then check to see if the music is supposed to fade out.
					if(SoundManager.instance.GetComponentInChildren<iOSMusicManager>().fadeOut && ambientAnim != null && ambientAnim.enabled == false) {
						//Slide in/Duck down the instance back
						ambientAnim.enabled = true;
					}
				}				
				else {
					//Before turning the animation component enabled, we should make sure that it exists and isn't enabled already.
					if(ambientAnim != null && ambientAnim.enabled == false) {
						//Slide out the Ambient Loop, and play the animation as normal.
						ambientAnim.enabled = true;
					}
				}
			}
			
			//Check to see if we're in an aerial state
			if(musicManager != null && lpf != null) {
				//Have to do this, or it's not going to work properly with checking bools
				if(musicManager.inAirMusicFX) {
					// Latched: it stays true until the check below clears it.
					inAirFX = true;
				}

				//If the object is in an aerial state
				if(inAirFX == true) {
					//If LPF is off, turn it on.
					if(lpf.enabled == false) {
						//Reset the cutoff freq to be safe.
						lpf.cutoffFrequency = originalFreq;
						
						//Set the flag and component.
						lpf.enabled = true;
					}
					
					//Update our equation timers
					airFXTimer += Time.deltaTime;
				
					//Starting up "bubbling" LPF
					if(airFXTimer <= airFXTransitionTime) {
						//Create a control curve, so we can transition the LPF value
						float airControl = 1 - (airFXTimer - airFXTransitionTime)/airFXTransitionTime;
						// Example with 14000 Hz and 0.85 s: at t 0 the control is 2 and the cutoff
						// 14000; at 0.425 s it is 7000; at 0.85 s it is held at the 250 Hz floor.
						lpf.cutoffFrequency = Mathf.Clamp(originalFreq * airControl - originalFreq, cutoffFreq, originalFreq);
					}
				
					//To keep it from going muddy, we clamp it down at a specified point.
					if(lpf.cutoffFrequency <= cutoffFreq) {
						// This floor is only applied while inAirFX is set.
						lpf.cutoffFrequency = cutoffFreq;
					}
				
					//Store the frequency we're currently at
					curFreq = lpf.cutoffFrequency;
					
					//Turn it off if it's not in an air fx state, and reset the timer
					if(musicManager.inAirMusicFX == false || musicManager.endAirMusicFx == true) {
						// The timer is zeroed so the exit ramp starts from 0.
						inAirFX = false;
						airFXTimer = 0;
					}
				}
				
				//Check to see if we're at the end of the air state.
				if(musicManager.endAirMusicFx == true && lpf != null && endAirFX == false) {
					// Latched until the exit ramp finishes and clears it.
					endAirFX = true;
				}
				
				//Check to see if the the bool flag for the end air fx is enabled and the LPF component is on.
				if(endAirFX == true && lpf.enabled == true) {
					//Start updating our timers
					airFXTimer += Time.deltaTime;
					
					//If our timer is less than the transition time, we keep processing. . .
					if(airFXTimer <= airFXTransitionTime) {
						//Create a control curve, so we can transition the LPF value
						float airControl = 1 - (airFXTransitionTime - airFXTimer)/airFXTransitionTime;
						// The cutoff is 14000 * airFXTimer / 0.85, never below curFreq: 7000 Hz at
						// 0.425 s, reaching 14000 at 0.85 s.
						lpf.cutoffFrequency = Mathf.Clamp(originalFreq * airControl, curFreq, originalFreq);
					}
					else {
						//Otherwise, if the timer has surpassed the transition time, then we clean up.
						//Reset the cutoff freq to be safe.
						lpf.cutoffFrequency = originalFreq;
						
						//Reset the timer.
						airFXTimer = 0;
						
						//Turn off the LPF
						lpf.enabled = false;
						
						//Turn off the endAirFX checker
						endAirFX = false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Editor-only toggle for the gizmo spheres.
	/// </summary>
	public bool showAttenuation;
	void OnDrawGizmos() {
		//Draw an icon indicating where we are in worldspace
		Gizmos.DrawIcon(gameObject.transform.position, "AmbLoop.tif");
		
		//Check to see if we should draw the attenuation radii
		if(showAttenuation) {
			//Draw out our conditions for this object's attenuation parameters
			//Inner Radius
			Gizmos.color = Color.gray;
			Gizmos.DrawWireSphere(gameObject.transform.position, audio.minDistance);

			//Outer Radius
			Gizmos.color = Color.yellow;
			// These spheres show the AudioSource rolloff radii, while playback in Update uses the
			// per-axis box test.
			Gizmos.DrawWireSphere(gameObject.transform.position, audio.maxDistance);
		}
	}
}
