using UnityEngine;

//Controlling the pitch/volume
[AddComponentMenu("Audio/Amb One Shot Manager")]

//Creates an ambient game emitter
//If you add this to a game object, it'll fire off random ambient one shots from its list
public class AmbOneShotManager : MonoBehaviour {
	//This is the list of all the one shots
	public AudioClip[] ambientOneShots;
	/// <summary>
	/// Chosen in InitValues. It stays null until the first delay elapses with a non-empty list.
	/// </summary>
	private AudioClip ambientOneShot;
	private AudioLowPassFilter lpf;
	private GameObject _player;
	
	/*Priority, Pitch and Volume Settings*/
	//This is the priority of the ambient one shots, separating out the priority of things from
	//the default ambience manager object and this one.
	public int priority = 200;
	
	//the min volume of the one shot randomization will pickup
	public float minVol = 1f;
	
	//the max volume of the one shot randomization will pickup
	public float maxVol = 1f;
	
	//the min pitch of the one shot randomization will pickup
	public float minPitch = 1f;
	
	//the max pitch of the one shot randomization will pickup
	public float maxPitch = 1f;
	
	//Delay timer
	public float minDelay = 0f;
	/// <summary>
	/// Each new delay is drawn from minDelay..maxDelay after the first one fires.
	/// </summary>
	public float maxDelay = 5f;
	/// <summary>
	/// Only the first sound waits this fixed 1 s. The timer advances only while the player is in
	/// range and is not reset on leaving.
	/// </summary>
	private float delayTime = 1f;
	private float timer = 0f;

	/*Sound/LPF Settings*/
	//If this is true, the ambient one shot emitter will fire off with a randomized LPF setting
	//Set the frequencies that the LPF will be randomized between (MAKE SURE max is higher than min).
	//minLpf is the lowest frequency setting used in LPF'ing
	//maxLpf is the highest frequency setting used in LPF'ing
	public bool useLpf;
	public float minLpf = 5000;
	public float maxLpf = 22000;
	
	//Hearing distance settings
	public float minDistance = 5;
	/// <summary>
	/// Used both as the playback rolloff distance and as the per-axis range bound in Update.
	/// </summary>
	public float maxDistance = 60;
	
	/*Position Settings*/
	//This is the randomizing vector
	private Vector3 newPosition;
	
	//Offsets
	public Vector3 positionOffset = new Vector3(30f, 10f, 30f);
	/// <summary>
	/// Captured once in Awake, so moving the object later shifts neither the range check nor the
	/// spawn area.
	/// </summary>
	private Vector3 origPosition;
	
	/*Occlusion Settings*/
	private bool canBeOccluded;
	private AudioOcclusionObject occlusion;
	
	//Find the player if we don't have him cached already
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
	
	//This function sets up our values when the object wakes up
	private void Awake() {
		//Store the position, that hasn't been fed in with an offset
		origPosition = gameObject.transform.position;
		
		//Initialize the low pass filter against the game object
		lpf = gameObject.GetComponent<AudioLowPassFilter>();
		
		// No AudioLowPassFilter is required by attribute, so one is added when the object has none.
		if(lpf == null) {
			lpf = gameObject.AddComponent<AudioLowPassFilter>();
		}
		if(useLpf) {
			lpf.enabled = true;
		}
		else {
			lpf.enabled = false;
		}		
	
		//Check to see if this ambient one shot has an occlusion component
		if(gameObject.GetComponent<AudioOcclusionObject>() != null) {
			//Set the flags and component references
			canBeOccluded = true;
			// Occlusion is detected only in Awake. A component added later is not picked up.
			occlusion = gameObject.GetComponent<AudioOcclusionObject>();
		}
	}
		  
	//This function resets our values after a certain amount of seconds
	private void InitValues() {
		//We only do this, if there actually are one shots in the master
		//amb one shot list.
		if(ambientOneShots != null && ambientOneShots.Length > 0) {
			//Reset timer
			timer = 0;
		
			//Reset the delayTime so we can have a new value upon creation
			delayTime = Random.Range(minDelay, maxDelay);
		
			//Determine the spawning position
			newPosition.x = Random.Range(-positionOffset.x, positionOffset.x);
			// x and z span minus to plus the offset (-30 to 30 with the defaults) around
			// origPosition. y spans 0 to positionOffset.y.
			newPosition.y = Random.Range(0, positionOffset.y);
			newPosition.z = Random.Range(-positionOffset.z, positionOffset.z);
		
			//Finally, add the new vector positions because we've satisfied the random conditional
			newPosition = origPosition + newPosition;		
		
			//Assign the lpf frequency to our new vals if our preference is turned on
			if(useLpf && lpf != null) {
				// The cutoff is redrawn per sound and read back from lpf when playing. minLpf must
				// not exceed maxLpf.
				lpf.cutoffFrequency = Random.Range(minLpf, maxLpf);
			}
			
			//Set the one shot we'll use, generated from the array's possibilities
			ambientOneShot = ambientOneShots[Random.Range(0, ambientOneShots.Length)];
		}
	}
	
	//This function controls the position and pitch/volume of the sound as it moves through the level
	private void Update() {
		//Check to see if the player exist
		if(player != null) {
			// The same per-axis box test as the loop manager, centred on origPosition with
			// maxDistance.
			if((player.transform.position.x - origPosition.x <= maxDistance && 
			   player.transform.position.x - origPosition.x >= 0) ||
			   (player.transform.position.x - origPosition.x >= -maxDistance &&
			   player.transform.position.x - origPosition.x < 0)) {
				if((player.transform.position.y - origPosition.y <= maxDistance && 
				   player.transform.position.y - origPosition.y >= 0) ||
				   (player.transform.position.y - origPosition.y >= -maxDistance &&
				   player.transform.position.y - origPosition.y < 0)) {
					if((player.transform.position.z - origPosition.z <= maxDistance && 
					   player.transform.position.z - origPosition.z >= 0) ||
					   (player.transform.position.z - origPosition.z >= -maxDistance &&
					   player.transform.position.z - origPosition.z < 0)) {
						//Update our timer
						timer += Time.deltaTime;
						
						// InitValues resets timer only when the clip list is non-empty. An empty
						// list leaves ambientOneShot null, so nothing plays.
						if(timer >= delayTime) {
							//First, if we have to initialize, we'll do it now
							InitValues();
			
							//Play an ambient sound if there's a sound that is actually here
							if(ambientOneShot != null) {
								//Play out the ambient one shot as normal, first checking to see if LPF is enabled or not
								if(canBeOccluded == false) {
									if(useLpf) {
										// Passes the cutoff randomised in InitValues.
										SoundManager.PlayOneShot(ambientOneShot, newPosition, 
										Random.Range(minVol, maxVol), Random.Range(minPitch, maxPitch), priority, 
										minDistance, maxDistance, lpf.cutoffFrequency);
									}
									else {
										SoundManager.PlayOneShot(ambientOneShot, newPosition, 
										Random.Range(minVol, maxVol), Random.Range(minPitch, maxPitch), priority, 
										minDistance, maxDistance);	
									}
								}
								else if(occlusion.isOccluded == true) {
									//Otherwise, if this object is occluded, we play it the occluded way
									SoundManager.PlayOneShot(ambientOneShot, newPosition, 
									Random.Range(minVol, maxVol) * occlusion.volumePct, 
									Random.Range(minPitch, maxPitch), priority, 
									minDistance, maxDistance, occlusion.lpfCutoff);
								}
								else {
									//Otherwise, it's not occluded, so we play it the regular way
									if(useLpf) {
										// When not occluded, the sound plays the same way as when
										// no occlusion component exists.
										SoundManager.PlayOneShot(ambientOneShot, newPosition, 
										Random.Range(minVol, maxVol), Random.Range(minPitch, maxPitch), priority, 
										minDistance, maxDistance, lpf.cutoffFrequency);
									}
									else {
										SoundManager.PlayOneShot(ambientOneShot, newPosition, 
										Random.Range(minVol, maxVol), Random.Range(minPitch, maxPitch), priority, 
										minDistance, maxDistance);	
									}
								}
							}
						}
					}
				}
			}			
		}
	}
	
	private void OnDrawGizmos() {
		//Draw icons
		Gizmos.DrawIcon(gameObject.transform.position, "Amb1Shot.tif");		//Ambient one shot manager
	}
}
