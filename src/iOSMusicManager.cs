/*
 * Drives in-game music on the attached AudioSource. Cues start through PlayMusicCue or the
 * ChangeMusic coroutines, and Update then runs the fade-in, fade-out and duck ramps from shared
 * fields, debounces track skips and advances a MusicPlaylist when nothing is playing. The
 * coroutines set fadeOut and wait for Update to clear it before they swap clips. cueTimer counts
 * only while beginCueTimer is set. Once iPodIsMusicPlaying or mediaPlayerIsPlaying is seen,
 * useiTunes is stored and game music is stopped every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 67

/// <summary>
/// IO s music manager.
/// </summary>
[RequireComponent (typeof (AudioSource))]
public class iOSMusicManager : MonoBehaviour {
 	
	/// <summary>
	/// Not used.
	/// </summary>
	const float IPOD_UPDATE_TIME = 3;

	/// <summary>
    /// Initial setup for level music object
    /// </summary>
	public float initialVolume = 0.75f;
	public bool cueLoop = false;
	public float fadeInTime  = 0f;
	public float waitTime = 0f;
	
	//makes sure there is only one iOSMusicManager
    public static iOSMusicManager instance{ get { return Singleton<iOSMusicManager>.instance; } }

	/// <summary>
	/// This is the level the duck recovery climbs from; BeginDuckMusic and the ChangeMusic
	/// coroutines set it.
	/// </summary>
	float curVolume = 0f; 

	AudioClip curCue = null;
	/// <summary>
	/// prevCue is what PlayPrevCue plays; it is refreshed from lastCue when a new cue loads or a
	/// skip starts.
	/// </summary>
	internal AudioClip lastCue = null;
	AudioClip prevCue = null;

	[System.NonSerializedAttribute()]
	public List<string> playedTracks = new List<string>();
	
	[System.NonSerializedAttribute()]
	internal	string curSong = string.Empty;
	[System.NonSerializedAttribute()]
	internal bool fadeIn = false;
	[System.NonSerializedAttribute()]
	internal	bool fadeOut = false;
	bool duckMusic = false;
	[System.NonSerializedAttribute()]
	internal	bool beginCueTimer = false;
	/// <summary>
	/// Blocks repeated SkipTrack calls until Update has counted minSkipTime, one second, since the
	/// last accepted skip.
	/// </summary>
	bool isSkippingTrack = false;
	[System.NonSerializedAttribute()]
	internal	bool inAirMusicFX = false;
	[System.NonSerializedAttribute()]
	 internal	bool endAirMusicFx = false;
    [System.NonSerializedAttribute()]
    internal bool useMusicPlaylist = false;
    public bool useiTunes = false;
	public static bool iPodIsMusicPlaying = false;
	public static bool mediaPlayerIsPlaying = false;
	[System.NonSerializedAttribute()]
	internal	bool iTunesSongChanged = false;
	
	float fadeTimer = 0f;
	[System.NonSerializedAttribute()]
	internal	float fadeOutTime = 0f;
	/// <summary>
	/// duckPct is the fraction cut when a duck starts, and duckTime is how long the cut holds
	/// before the volume climbs back.
	/// </summary>
	float duckPct = 0.6f;
	float duckTimer = 0f;
	float duckTime = 0;
	[System.NonSerializedAttribute()]
	internal	float cueTimer = 0f;
	float skipTimer = 0f;
	float minSkipTime = 1.0f;
	[System.NonSerializedAttribute()]
	internal	float cueLength = 0;
	[System.NonSerializedAttribute()]
	internal	float curCueTime = 0;
	
	Dictionary<string,string> song = new Dictionary<string, string>();

	GameObject PlaylistObj = null;
    MusicPlaylist playlist = null;
	
	[System.NonSerializedAttribute()]
	internal	float timeLastFrame = 0f;
	bool musicPaused = false;


	internal void Awake()
	{

	}

     /// <summary>
     /// Makes the cue current, plays it through PlayMusicCue and records its length; the cue timer
     /// stays stopped unless PlayMusicCue starts it.
     /// </summary>
     internal void LoadNewCue(AudioClip cue, string cueName)
	{
        beginCueTimer = false;

		curCue = cue; // This guy set to the current cue
		
                // prevCue changes only when lastCue is set and differs from it, so a null lastCue
                // keeps the earlier previous cue.
                if(lastCue != null && prevCue != lastCue)
		{
			prevCue = lastCue;
		}

		if( cue != null)
		{
            PlayMusicCue(cue, waitTime);

			cueLength = cue.length;	
		}
		else
		{
			GeneratedPlugin.DebugLogWarning("cue is null");
		}
	}

	internal void PlayPrevCue()
	{
		// Before any cue was replaced there is no previous one to go back to.
		if(prevCue == null)
			return;

		// curCue is not updated here, so a second call plays the original cue again and repeated
		// calls alternate between the two.
		PlayMusicCue(prevCue,waitTime);

		prevCue = curCue; // This guy set to the cue that was overwritten
	}

	internal void SkipTrack()
	{
		if(!isSkippingTrack)
		{
			isSkippingTrack = true;
			
			prevCue = lastCue; // This guy set to the last cue, so we can't back up and play the last played track
			
			beginCueTimer = false;
			cueTimer = 0;
			song.Clear();
			
			// song is rebuilt on each skip from the name of the clip on SoundManager's audio
			// source.
			song.Add("SongName", SoundManager.instance.audio.clip.name);
            if (useMusicPlaylist)
            {
                // With useMusicPlaylist off, a skip only resets the timer and records the song.
                PlaylistObj = GameObject.Find("Audio/Music"); // Creates reference to the game object housing the playlist asset
                if (PlaylistObj != null)
                {
                    playlist = (MusicPlaylist)PlaylistObj.GetComponentInChildren(typeof(MusicPlaylist)); // Create reference to the asset

                    if (playlist != null)
                    {
                        playlist.PlayNewCue();
                    }
                    else
                    {
                        GeneratedPlugin.DebugLogError("couldn't find MusicPlaylist");
                    }
                }
                else
                {
                    GeneratedPlugin.DebugLogError("couldn't find " + PlaylistObj);

                }
            }
		}
	}
	
	internal void RestartTrack()
	{
		beginCueTimer = false;
		cueTimer = 0;
		
		// While paused, the timer is reset but playback waits for PauseMusic to resume it.
		if(!musicPaused)
			SoundManager.PlayAudioSource( audio );
	}
	
	/// <summary>
	/// Toggles between states: it pauses a playing source and stops the cue timer, or else plays
	/// and restarts the timer. With useiTunes set it does nothing.
	/// </summary>
	internal void PauseMusic()
	{
		if(!useiTunes)
		{				
			if (audio.isPlaying) 
				{
					audio.Pause();
					musicPaused = true;

					beginCueTimer = false;
				}
				else
				{
					SoundManager.PlayAudioSource( audio );
					musicPaused = false;
					
							beginCueTimer = true;
				}
			}
		}
		
	
    	public void iPodUpdate()
	{
	}
	
	void Update()
	{
		if( fadeIn )
		{
			fadeTimer += Time.deltaTime;
				
			if(fadeInTime >= 0)
			{
				// Linear ramp: with fadeInTime 2 and fadeTimer 1, volumeCap is 0.5. A fadeInTime
				// of 0 sets initialVolume at once.
				float volumeCap = fadeInTime > 0 ? 1.0f - ((fadeInTime - fadeTimer) / fadeInTime) : 1.0f;
				audio.volume = initialVolume * volumeCap;
			}

			if(audio.volume >= initialVolume)
			{
				fadeIn = false;
				fadeTimer = 0f;
			}

		}


		// Linear fade to silence: volumeCap runs from 2 down to 1, so the volume goes from
		// initialVolume to 0; with fadeOutTime 2 at fadeTimer 1 it is half of initialVolume.
		if( fadeOut )
		{	
			fadeTimer += Time.deltaTime;
			
			if(fadeTimer <= fadeOutTime)
			{
				float volumeCap = 1.0f - ((fadeTimer - fadeOutTime) / fadeOutTime);
				audio.volume = (initialVolume * volumeCap) - initialVolume;
				
				// Clearing fadeOut, here or once the time runs out, releases a ChangeMusic
				// coroutine that is waiting on it.
				if(audio.volume <= .05)
				{	
					audio.Stop ();
					fadeOut = false;
					fadeTimer = 0;

				}
			}
			else
			{
				fadeOut = false;
				
				audio.Stop ();
				
				fadeTimer = 0f;
			}
			
		}
		
		
		// Ducking is skipped while the stored music volume is 0. On the first frame the volume
		// drops by duckPct, so 0.75 with 0.6 becomes 0.3.
		if(duckMusic && PlayerPrefs.GetFloat("Music Volume") > 0.0f)
		{
			if(duckTimer == 0.0f)
			{
				audio.volume -= (audio.volume * duckPct);
			}
			
			duckTimer += Time.deltaTime;
			// After duckTime the volume steps up 0.02 per frame from curVolume; going from 0.3 to
			// an initialVolume of 0.75 takes 23 frames, and then the volume is pinned there.
			if(duckTimer >= duckTime)
			{
				curVolume += .02f;
				audio.volume = curVolume;
			 
				if(audio.volume >= initialVolume)
				{
					audio.volume = initialVolume;
					duckMusic = false;
					duckTimer = 0.0f;
				
				}
		
			}
		}
		
		
		if(isSkippingTrack)
		{
			skipTimer += Time.deltaTime;	
			
			if(skipTimer >= minSkipTime)
			{
				isSkippingTrack = false;
				skipTimer = 0f;
			}
		}
		
  

		// timeLastFrame holds cueTimer from before this frame's increment, so the two differ only
		// while the cue timer is running.
		timeLastFrame = cueTimer;
		
		if(beginCueTimer)
			cueTimer += Time.deltaTime;
		
		if(iPodIsMusicPlaying || mediaPlayerIsPlaying)
		{
			if(!useiTunes)
            {
                useiTunes = true;
				PlayerPrefs.SetString("useItunes", "true");
			}
			
		}
		
		if(useiTunes)
		{
			if(gameObject.audio.isPlaying)
			{
				gameObject.audio.Stop();
			}
		}

       // The playlist auto-advances only when SoundManager's source is silent, the stored music
       // volume is above 0, the music is not paused, time is not frozen and the playlist is in
       // use.
       if (!useiTunes && !iPodIsMusicPlaying 
			&& !mediaPlayerIsPlaying 
			&& !SoundManager.instance.audio.isPlaying
			&& PlayerPrefs.GetFloat("Music Volume") > 0.0f
			&& !musicPaused 
			&& Time.timeScale != 0.0f
            && useMusicPlaylist)
        {
            PlaylistObj = GameObject.Find("Audio/Music"); // Creates reference to the game object housing the playlist asset
            if (PlaylistObj != null)
            {
                playlist = (MusicPlaylist)PlaylistObj.GetComponentInChildren(typeof(MusicPlaylist)); // Create reference to the asset

                if (playlist != null)
                {
                       if(!playlist.cuePlaying && timeLastFrame != cueTimer
                          && playlist.canStart)
                    {
                        playlist.PlayNewCue();
                    }
                }
            }
        }
	}

	void iTunesSongChangedCallback()
	{
		iTunesSongChanged = true;
	}

    /// <summary>
    /// Any playing clip is stopped first; the new one starts only if its data is ready, and
    /// otherwise the clip is assigned but nothing plays.
    /// </summary>
    public void PlayMusicCue(AudioClip stream, float delayTime)
    {
		audio.clip = stream;


        if (audio.isPlaying)
        {
            audio.Stop();
        }

        if (!audio.isPlaying && audio.clip.isReadyToPlay) {
			
			audio.ignoreListenerVolume = true;
            if (cueLoop)
            {
                audio.loop = true;
            }
            else
            {
                audio.loop = false;
            }
			
			
			// With a fade-in and a nonzero stored volume, playback starts at 0 and Update ramps it
			// up.
			if (fadeInTime > 0 && (PlayerPrefs.GetFloat("Music Volume") > 0.0f))
            {
				audio.volume = 0.0f;
				fadeIn = true;
				
				if(!musicPaused)
				{
					SoundManager.PlayAudioSource( audio );
					cueTimer = 0.0f;	
					beginCueTimer = true;
				}
			}
			else
			{										
				// Without a fade, the stored music volume is used, or 0.75 if none is saved.
				audio.volume = PlayerPrefs.GetFloat("Music Volume", 0.75f);
				
				if(this.gameObject.audio.clip.name == "MainMenuLoop")
				{
					this.gameObject.audio.clip = null;
				}
				
				if(!musicPaused && (Time.timeScale != 0.0f))
				{
					SoundManager.PlayAudioSource( audio );
					cueTimer = 0.0f;
					beginCueTimer = true;
				}
			}
		}
    }

    /// <summary>
    /// Menu music always loops and ignores the listener volume, and it leaves the cue timer alone.
    /// </summary>
    public void PlayMenuMusic(AudioClip cue)
    {	
		audio.clip = cue;
			curCue = cue;
		if(audio.isPlaying)
		audio.Stop();
		audio.loop = true;
			
		audio.ignoreListenerVolume = true;
		SoundManager.PlayAudioSource( audio );
	}
	
	public void PlayMenuMusic(AudioClip cue, float _fadeInTime)
    {	
		audio.clip = cue;
		curCue = cue;
		
		if(audio.isPlaying)
			audio.Stop();
		
		audio.loop = true;
			
		// A fade-in starts only for a positive time, and it also replaces fadeInTime for later
		// cues.
		if(_fadeInTime > 0)
		{
			fadeInTime = _fadeInTime;
			fadeIn = true;
		}
	
		audio.ignoreListenerVolume = true;
		SoundManager.PlayAudioSource( audio );
	}
	

		
	/// <summary>
	/// Both Trigger methods only start their coroutine, so the call returns before the switch
	/// finishes.
	/// </summary>
	public void TriggerChange(AudioClip cue, float fadeOut, float fadeIn, float newVol, bool isLoop)
	{
		StartCoroutine(ChangeMusic(cue, fadeOut, fadeIn, newVol, isLoop));		
	}
	
	public void TriggerChangeNoStream(AudioClip _cue, float _FadeOut, float _FadeIn, float newVol, bool isLoop)
	{
		StartCoroutine(ChangeMusicNoStream(_cue, _FadeOut, _FadeIn, newVol, isLoop));		
	}

	
	public IEnumerator ChangeMusic( AudioClip stream, float newFadeOut, float _fadeInTime, float newVol, bool loop)
	{
		fadeInTime = _fadeInTime;
		fadeOutTime = newFadeOut;
		
			 
			// With a fade-out, the coroutine yields each frame until Update's fade clears fadeOut;
			// without one the clip stops at once.
			if( audio.isPlaying )
			{ 
				curVolume = initialVolume;

				if( fadeOutTime > 0 )
				{
					fadeOut = true;
 
                       while (fadeOut==true)            
                        {
                            yield return 0;
                        }

				}
				else
				{
					audio.Stop();
				}
			}

		
			// The new clip plays only if it is non-null and ready. newVol applies only without a
			// fade-in, because a fade-in climbs to initialVolume instead.
			audio.clip = stream;

			if( audio.isPlaying == false && audio.clip != null && audio.clip.isReadyToPlay)
				{
					audio.ignoreListenerVolume = true;
					if( loop )
					{
						audio.loop = true;
					}
					else
					{
						audio.loop = false;
					}
					
					if( fadeInTime > 0 )
					{ 
						audio.volume = 0;
						fadeIn = true;
                        SoundManager.PlayAudioSource(audio);

						}
					else
					{ 
						audio.volume = newVol;
                        SoundManager.PlayAudioSource(audio);
					}
				}
		
	}
	
	public IEnumerator ChangeMusicNoStream( AudioClip newCue, float fadeOutTime, float fadeInTime, float newVol, bool loop)
	{	
		// Update runs the fades from the fields, which these parameters hide.
		this.fadeOutTime = fadeOutTime;
		this.fadeInTime = fadeInTime;

		
		
			if( audio.isPlaying )
			{
				curVolume = initialVolume;

				if( fadeOutTime > 0 )
				{
					fadeOut = true;

						   while (fadeOut==true)            
						    {
						        yield return 0;
						    }
				}
				else
				{
					audio.Stop();
				}
			}

		
		
		audio.clip = newCue;

			if( !audio.isPlaying && audio.clip && audio.clip.isReadyToPlay)
				{
					audio.ignoreListenerVolume = true;
					if( loop )
					{
						audio.loop = true;
					}
					else
					{
						audio.loop = false;
					}
					
					if( fadeInTime > 0 )
					{ 
						audio.volume = 0;
						fadeIn = true;
                        SoundManager.PlayAudioSource(audio);
					}
					else
					{
						audio.volume = newVol;
                        SoundManager.PlayAudioSource(audio);
					}
				}
		
		
   
	}
	
	
	// Begins ducking the music bed on the iOSMusicManager
	public void BeginDuckMusic(float duckAmount, float time)
	{	
		
		// For example, duckAmount 0.6 with initialVolume 0.75 sets the recovery start, curVolume,
		// to 0.3.
		duckPct = duckAmount;
		curVolume = initialVolume - (initialVolume * duckAmount);
		duckTime = time;
		duckTimer = 0.0f;
		duckMusic = true;
		
	}
	
}
