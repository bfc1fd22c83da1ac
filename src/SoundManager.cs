/*
 * Plays and throttles game sounds in a Unity scene, mostly by spawning pooled one-shot objects and
 * sometimes by driving an object's own AudioSource. Each pooled sound passes two limits: a
 * per-clip instance cap registered through ManageSound and checked in ManageSrc, and a
 * per-category cap in soundDetails that, once full, evicts a lower-priority sound or the one
 * furthest into its clip. Category-tracked sounds live in three parallel static lists sharing one
 * index per sound, so every add and every removal must touch all three, and removals go through
 * the queued indices in RemoveSounds. Update runs each frame to advance the voice and gate
 * cooldowns, drop finished SoundInfo entries and tracked sources, and drive the listener fade in
 * or out. The many static PlayOneShot overloads only fill in defaults and funnel into a few
 * terminal overloads, which fall back to AudioSource.PlayClipAtPoint when no SoundManager can be
 * found.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Prefab spawned through Pool for every pooled sound; the one-shot paths read both an
	/// AudioSource and a PooledAudioOneShot from each instance, so the prefab has to carry both.
	/// </summary>
	public Transform OneShotPrefab;
	/// <summary>
	/// Priority used when a caller gives none; in the eviction logic a larger number counts as a
	/// lower priority, matching the engine's AudioSource.priority.
	/// </summary>
	public const int defaultPriority = 80;
	/// <summary>
	/// Per-clip cap on simultaneous instances; only clips registered through ManageSound have one,
	/// and every other clip is unlimited.
	/// </summary>
	private static Dictionary<AudioClip,int> ManagedSounds = new Dictionary<AudioClip,int>();
	/// <summary>
	/// Sources currently counted against each clip's cap; the same list objects are also held in
	/// ManagedSoundsList so Update can prune them without walking the dictionary.
	/// </summary>
	private static Dictionary<AudioClip,List<AudioSource>> ManagedSoundsListDict = new Dictionary<AudioClip,List<AudioSource>>();
	private static List<List<AudioSource>> ManagedSoundsList = new List<List<AudioSource>>();
	/// <summary>
	/// Indexed by the category's integer value in CanPlayCategory, RemoveSounds and the play
	/// methods, so the entries must stay in enum order with one for each category below
	/// NumCategories; curSounds goes up when a sound starts and down when RemoveSounds drops it.
	/// </summary>
	public static SoundDetails[] soundDetails  = new SoundDetails[] {	new SoundDetails(SoundCategories.Collectibles, 60, 4), 
																		new SoundDetails(SoundCategories.Interface, 90, 8), 
																		new SoundDetails(SoundCategories.Skater, 60, 6), 
																		new SoundDetails(SoundCategories.Board, 80, 8)
																		};
	/// <summary>
	/// Entry i of this list, activeSoundObjects and activeSoundPriorities all describe the same
	/// sound, so the three lists always change together.
	/// </summary>
	public static List<SoundCategories> activeSoundCategories = new List<SoundCategories>();
	public static List<GameObject> activeSoundObjects = new List<GameObject>();
	public static List<int> activeSoundPriorities = new List<int>();
	/// <summary>
	/// Indices into the parallel lists waiting for RemoveSounds, which empties this list after each
	/// pass.
	/// </summary>
	public static List<int> removeActiveSounds = new List<int>();
	
	/// <summary>
	/// Registers a cap of number simultaneous instances for clip; re-registering logs an error but
	/// still goes on to replace the cap and start a new, empty tracked list.
	/// </summary>
	public static void ManageSound(AudioClip clip, int number)
	{
		if (ManagedSounds.ContainsKey(clip))
		{
			GeneratedPlugin.DebugLogError("this isn't supported yet!");
		}
		// The capacity only presizes the list; the tracked count starts at zero.
		List<AudioSource> managedList = new List<AudioSource>(number);
		ManagedSounds[clip] = number;
		ManagedSoundsListDict[clip] = managedList;
		ManagedSoundsList.Add(managedList);
	}
	
	
	private static SoundManager sInstance = null;

	/// <summary>
	/// Looks the manager up lazily and repeats the search on each access while none is cached; the
	/// missing-manager message is logged only once because soundManagerWarning stays set. A null
	/// result sends the static PlayOneShot overloads to their PlayClipAtPoint fallback.
	/// </summary>
	public static SoundManager instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = (SoundManager)Util.FindExpensivelyObjectOfType(typeof(SoundManager));
				if (sInstance == null && !soundManagerWarning)
				{
					GeneratedPlugin.DebugLog("Could not find SoundManager");
					soundManagerWarning = true;
				}
			}
        	
			return sInstance;
		}
	}

    /// <summary>
    /// Drops the cached reference on quit so the static field stops pointing at this object.
    /// </summary>
    void OnApplicationQuit()
    {
        sInstance = null;
    }

    /// <summary>
    /// On the first run, detected by the "SoundInit" pref not being "true", writes default SFX and
    /// music volumes and applies the SFX value to the listener; afterwards only the stored SFX
    /// volume is applied.
    /// </summary>
    void Awake()
    {
		if (PlayerPrefs.GetString("SoundInit") != "true")
		{
			PlayerPrefs.SetString("SoundInit", "true");
			PlayerPrefs.SetFloat("SFX Volume", 1);
			PlayerPrefs.SetFloat("Music Volume", 0.8f);
			// Reads back the value written just above, so the listener starts at 1 on the first
			// run.
			AudioListener.volume = PlayerPrefs.GetFloat("SFX Volume", 1);
			PlayerPrefs.SetString("useItunes", "false");
		}
		else
		{
			AudioListener.volume = PlayerPrefs.GetFloat("SFX Volume", 1);
		}
		
		SFXVolume.Clear();	
    }
	
	/// <summary>
	/// Voice cooldown: once something outside this class clears canPlayVoice, Update sets it again
	/// after minVoiceTimeBetweenBails seconds, 1.5 by default.
	/// </summary>
	internal bool canPlayVoice = true;
	internal float minVoiceTimeBetweenBails = 1.5f;
	/// <summary>
	/// Once gateTriggered is set, Update zeroes gateCounter and clears the trigger after this many
	/// seconds.
	/// </summary>
	internal float gateTimeThreshold = 3.0f;
	
	/// <summary>
	/// Shared by fade in and fade out, together with fadeBegun, which marks that initialVolume has
	/// been captured for the running fade.
	/// </summary>
	private float fadeTimer = 0.0f;
	private float initialVolume;
	internal float fadeInTime;
	internal float fadeOutTime;
	private bool fadeBegun = false;
	
	internal bool fadeIn = false;
	internal bool fadeOut = false;
	
	internal float voiceTimer = 0f;
	
	internal bool gateTriggered = false;
	internal int gateCounter = 0;
	internal float gateTimer = 0f;
	
	/// <summary>
	/// Default for bypassFx in the overloads that don't take one.
	/// </summary>
	internal static bool bypassEffects = false;
	
	/// <summary>
	/// SoundInfos passed to AddSound; removeThese collects entries to drop so soundInfos is not
	/// changed while Update iterates it, and RemoveSound only queues into it.
	/// </summary>
	List<SoundInfo> soundInfos = new List<SoundInfo>();
	List<SoundInfo> removeThese = new List<SoundInfo>();
	
	private Dictionary<string, string> SFXVolume = new Dictionary<string, string>();
	/// <summary>
	/// Value that Mute(false) puts back; it stays 1 unless Mute(true) was called first.
	/// </summary>
	float lastSFXVolume = 1f;
	
	/// <summary>
	/// Muting saves the SFX volume pref, not the listener's current volume, so unmuting during a
	/// fade restores the pref value rather than the mid-fade level.
	/// </summary>
	public void Mute(bool muted)
	{
		if(muted)
		{
			lastSFXVolume = PlayerPrefs.GetFloat("SFX Volume", 1f);
			AudioListener.volume = 0f;
		}
		else
		{
			AudioListener.volume = lastSFXVolume;
		}
	}
	
	/// <summary>
	/// Runs its body only when the instance getter has already cached this object; if nothing
	/// accessed it before Start, sInstance is still null and the method returns.
	/// </summary>
	void Start()
	{
		if (sInstance != this) return;
		
		// Captures the listener volume before the pref is applied; here a missing pref falls back
		// to 0, unlike the default of 1 used in Awake.
		initialVolume = AudioListener.volume;
		AudioListener.volume = PlayerPrefs.GetFloat("SFX Volume", 0);
	}
	
	/// <summary>
	/// Scratch list reused each frame to avoid allocating while pruning the per-clip lists.
	/// </summary>
	List<int> managedRemoveListIndices = new List<int>();
	void Update()
	{
		
		if (canPlayVoice == false)
		{
			voiceTimer += Time.deltaTime;
			if (voiceTimer >= minVoiceTimeBetweenBails)
			{
				canPlayVoice = true;
				voiceTimer = 0f;
			}
		}
		
		if (gateTriggered)
		{
			gateTimer += Time.deltaTime;
			if (gateTimer >= gateTimeThreshold)
			{
				gateTimer = 0f;
				gateCounter = 0;
				gateTriggered = false;
			}
		}
		
		// First pass marks infos whose object is destroyed or whose source has stopped; an object
		// with no AudioSource is left in the list.
		for (int i = 0; i < soundInfos.Count; i++)
		{
			SoundInfo soundInfo = soundInfos[i];
			if (soundInfo.objectToPlayOn == null || (soundInfo.objectToPlayOn.audio != null &&
				 soundInfo.objectToPlayOn.audio.isPlaying == false))
			{
				removeThese.Add(soundInfo);
			}
		}
		
		// Second pass stops looping sources that are still playing, which only happens for entries
		// queued by RemoveSound, since the first pass only marks stopped sources.
		for (int i = 0; i < removeThese.Count; i++)
		{
			SoundInfo soundInfo = removeThese[i];
			if (soundInfo.objectToPlayOn != null && soundInfo.objectToPlayOn.audio != null &&
				soundInfo.objectToPlayOn.audio.isPlaying == true &&
				soundInfo.objectToPlayOn.audio.loop == true)
			{
				soundInfo.objectToPlayOn.audio.Stop();
			}
			
			soundInfos.Remove(soundInfo);
		}
		
		removeThese.Clear();
		
		// Marks tracked sounds that are destroyed, deactivated or finished; indices are added in
		// ascending order, which RemoveSounds relies on when it removes from the back.
		for (int i = 0; i < activeSoundObjects.Count; i++)
		{
			if (activeSoundObjects[i] == null || activeSoundObjects[i].active == false || activeSoundObjects[i].audio.isPlaying == false)
			{	
				removeActiveSounds.Add(i);
			}
		}
		// Frees category slots before anything new is played later in the frame.
		RemoveSounds();
		
		
		// Fade in runs only while the SFX pref is above zero; the target volume is the pref value
		// captured on the first frame of the fade.
		if (fadeIn == true && PlayerPrefs.GetFloat("SFX Volume") > 0)
		{
			if (fadeBegun == false)
			{
				initialVolume = PlayerPrefs.GetFloat("SFX Volume", initialVolume);
				fadeBegun = true;
			}
			fadeTimer += Time.deltaTime;
			if (fadeInTime >= 0)
			{
				// Simplifies to fadeTimer / fadeInTime; with fadeInTime 2 and target 0.8, after
				// 0.5 s the progress is 0.25 and the listener volume 0.2.
				float progress = 1.0f - ((fadeInTime-fadeTimer) / fadeInTime);
				AudioListener.volume = Mathf.Clamp(initialVolume * progress, 0, 1);
			}
			// The fade ends when the volume reaches the pref, then snaps to the captured target
			// and resets the shared fade state.
			if (AudioListener.volume >= PlayerPrefs.GetFloat("SFX Volume"))
			{
				AudioListener.volume = initialVolume;
				fadeIn = false;
				fadeBegun = false;
				fadeTimer = 0.0f;
			}
		}
		
		// Fade out also needs the SFX pref above zero and starts from the listener volume at the
		// first frame, clamped to 0..1.
		if (fadeOut == true && PlayerPrefs.GetFloat("SFX Volume") > 0)
		{
			if (fadeBegun == false)
			{
				initialVolume = Mathf.Clamp(AudioListener.volume, 0, 1);
				fadeBegun = true;
			}
			fadeTimer += Time.deltaTime;
			if (fadeTimer <= fadeOutTime)
			{
				// Together with the next line this gives initialVolume * (1 - fadeTimer /
				// fadeOutTime); from 0.8 with fadeOutTime 2, after 0.5 s progress is 1.75 and the
				// volume 0.8 * 1.75 - 0.8 = 0.6, reaching 0 at 2 s.
				float progress = 1.0f - ((fadeTimer-fadeOutTime) / fadeOutTime);
				AudioListener.volume = Mathf.Clamp((initialVolume * progress) - initialVolume, 0, 1);
			}
			else
			{
				fadeOut = false;
				fadeBegun = false;
				// When the fade out ends, the listener is paused, which halts all audio, not just
				// the faded volume.
				AudioListener.pause = true;
				fadeTimer = 0.0f;
			}
		}
		
		
		// Prunes each per-clip list of destroyed or stopped sources, which frees instance slots
		// for ManageSrc.
		for (int i = 0; i < ManagedSoundsList.Count; i++)
		{
			List<AudioSource> managedSoundsList = ManagedSoundsList[i];
			for (int j = 0; j < managedSoundsList.Count; j++)
			{
				AudioSource soundSrc = managedSoundsList[j];
				
				if (soundSrc == null || soundSrc.isPlaying == false)
				{
					managedRemoveListIndices.Add(j);
				}
			}
			
			// Removes from the highest index down so earlier removals don't shift the indices
			// still waiting.
			for (int j = managedRemoveListIndices.Count - 1; j >= 0; j--)
			{
				managedSoundsList.RemoveAt(managedRemoveListIndices[j]);
			}
			managedRemoveListIndices.Clear();
		}
	}
	
	/// <summary>
	/// Walks the queued indices from the back so, with ascending input, larger indices go first and
	/// the smaller ones stay valid; indices out of range are skipped and curSounds is never left
	/// below zero.
	/// </summary>
	static void RemoveSounds()
	{
		for (int i = removeActiveSounds.Count - 1; i >= 0; i--)
		{
			int index = removeActiveSounds[i];

			if (index >= 0 && index < activeSoundObjects.Count)
			{
				int category = (int)activeSoundCategories[index];
				soundDetails[category].curSounds--;
				if (soundDetails[category].curSounds < 0)
				{
					soundDetails[category].curSounds = 0;
				}
				activeSoundObjects.RemoveAt(index);
				activeSoundCategories.RemoveAt(index);
				activeSoundPriorities.RemoveAt(index);
			}
		}
		removeActiveSounds.Clear();
	}

	/// <summary>
	/// When the target's source is already playing, the clip plays as a separate pooled one-shot at
	/// its position under the Default category and the target's source is left untouched; either
	/// way the info is tracked in soundInfos.
	/// </summary>
	public void AddSound(SoundInfo info)
	{
		if (info == null) return;

		if (info.objectToPlayOn == null)
		{
			GeneratedPlugin.DebugLogError("Error: SoundManager " + this.name + ": SoundInfo " + info.transform.name + " objectToPlayOn is null!");
			return;
		}
		if (info.objectToPlayOn.audio == null)
		{
			// Gives the target a source so the reads of .audio below find one.
			info.objectToPlayOn.AddComponent<AudioSource>();
		}
		if (info.objectToPlayOn.audio.isPlaying == true)
		{
			PlayOneShot(info.GetAudioClip(), info.objectToPlayOn.transform.position);
		}
		else
		{
			info.objectToPlayOn.audio.clip = info.GetAudioClip();
			info.objectToPlayOn.audio.loop = info.isLooping;
			// Any other rolloff value leaves the source's current mode.
			switch (info.rolloffType)
			{
			case SoundInfoRolloffMode.Linear:
				info.objectToPlayOn.audio.rolloffMode = AudioRolloffMode.Linear;
				break;
			case SoundInfoRolloffMode.Logarithmic:
				info.objectToPlayOn.audio.rolloffMode = AudioRolloffMode.Logarithmic;
				break;
			case SoundInfoRolloffMode.Custom:
				info.objectToPlayOn.audio.rolloffMode = AudioRolloffMode.Custom;
				break;
			}

			info.objectToPlayOn.audio.minDistance = info.minDistance;
			info.objectToPlayOn.audio.maxDistance = info.maxDistance;

			info.objectToPlayOn.audio.pitch = info.GetPitch();
			info.objectToPlayOn.audio.volume = info.GetVolume();
			// Goes through the per-clip cap; if the clip's cap is full, the source is configured
			// but not played, and Update drops the info on the next frame because its source is
			// not playing.
			SoundManager.PlayAudioSource(info.objectToPlayOn.audio);
			if (info.duckMusic)
			{
				// Ducks the music under the manager for the clip's length, looking it up among the
				// manager's children.
				iOSMusicManager music = instance.GetComponentInChildren<iOSMusicManager>();
				music.BeginDuckMusic(info.duckPct, info.objectToPlayOn.audio.clip.length);
			}
		}
		
		soundInfos.Add(info);
	}
	
	/// <summary>
	/// Only queues the info; it leaves soundInfos, and a looping source still playing is stopped,
	/// during the next Update.
	/// </summary>
	public void RemoveSound(SoundInfo info)
	{
		if (info == null) return;

		if (soundInfos.Contains(info))
		{
			removeThese.Add(info);
		}
	}
	#region PlayOneShot
	
	//2x AudioClip
	
	public GameObject PlayOneShotBunny(AudioClip clip, Vector3 pos, float volume, SoundCategories cat,
	                                       int priority, float minDistance, float maxDistance, bool bypassFx)
	{
        List<AudioSource> managedAudioSources = null;
        // The per-clip cap is checked before the category limit, so no sound is evicted for one
        // that is then refused. The list returned here is handed to PlayAudioSource, so ManageSrc
        // does not recount the cap a second time.
        if (!ManageSrc(clip, ref managedAudioSources) || !CanPlayCategory(cat, priority))
            return null;

		// Each sound gets its own pooled instance at pos, so one-shots never cut off each other's
		// sources.
		Transform onShotInstance = (Transform)Pool.Instantiate(OneShotPrefab, pos, Quaternion.identity);
		AudioSource src = onShotInstance.GetComponent<AudioSource>();
		src.clip = clip;
		src.volume = volume;
		src.priority = priority;
		src.rolloffMode = AudioRolloffMode.Linear;
		src.bypassEffects = bypassFx;
		src.minDistance = minDistance;
		src.maxDistance = maxDistance;
		// Interface sounds get no Doppler shift; all others use the full level.
		if (cat == SoundCategories.Interface) src.dopplerLevel = 0;
		else src.dopplerLevel = 1;
        
		PlayAudioSource(src, managedAudioSources);
		
		PooledAudioOneShot script = onShotInstance.GetComponent<PooledAudioOneShot>();
		// The kill time is the clip length; this overload does not set pitch, so the instance
		// keeps whatever pitch its source already has.
		script.killTime = clip.length;
		
		// If the Sound Category is Default, then that means we didn't assign a sound 
		// category to this sound.  Which means that this sound isn't restricted 
		// by the Global Sound Limitation System.
		if (cat != SoundCategories.Default)
		{
			soundDetails[(int)cat].curSounds += 1;
			// Tracking in the three parallel lists is what lets Update and the eviction methods
			// later lower curSounds again.
			activeSoundObjects.Add(onShotInstance.gameObject);
			activeSoundCategories.Add(cat);
			activeSoundPriorities.Add(priority);
		}
		
		return onShotInstance.gameObject;
	} 
	
	/// <summary>
	/// Same flow as the overload above but with pitch, logging when the category check refuses the
	/// sound.
	/// </summary>
	public GameObject PlayOneShotBunny(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat,
	                                       int priority, float minDistance, float maxDistance, bool bypassFx)
	{
		List<AudioSource> managedAudioSources = null;
		if (!ManageSrc(clip, ref managedAudioSources)) return null;
		if (!CanPlayCategory(cat, priority))
		{
			GeneratedPlugin.DebugLog("canplaycat failed");
			return null;
		}

		Transform onShotInstance = (Transform)Pool.Instantiate(OneShotPrefab, pos, Quaternion.identity);
		AudioSource src = onShotInstance.GetComponent<AudioSource>();
		src.clip = clip;
		src.volume = volume;
		src.pitch = pitch;
		src.priority = priority;
		src.bypassEffects = bypassFx;
		src.rolloffMode = AudioRolloffMode.Linear;
		
		src.minDistance = minDistance;
		src.maxDistance = maxDistance;
		
		if (cat == SoundCategories.Interface) src.dopplerLevel = 0;
		else src.dopplerLevel = 1;
        
		PlayAudioSource(src, managedAudioSources);
        
		PooledAudioOneShot script = onShotInstance.GetComponent<PooledAudioOneShot>();
		// Scales by pitch so the kill time matches real playback: a 3 s clip at pitch 2 finishes
		// in 1.5 s.
		script.killTime = clip.length / src.pitch;
		
		// If the Sound Category is Default, then that means we didn't assign a sound 
		// category to this sound.  Which means that this sound isn't restricted 
		// by the Global Sound Limitation System.
		if (cat != SoundCategories.Default)
		{
			soundDetails[(int)cat].curSounds += 1;
			
			activeSoundObjects.Add(onShotInstance.gameObject);
			activeSoundCategories.Add(cat);
			activeSoundPriorities.Add(priority);
		}
		
		return onShotInstance.gameObject;
	}
	
	/// <summary>
	/// Adds a low-pass filter on the pooled instance's lpf, enabled with the given cutoff before
	/// playback starts.
	/// </summary>
	public GameObject PlayOneShotBunny(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat,
	                                       int priority, float minDistance, float maxDistance, float cutoffFreq, bool bypassFx)
	{
		List<AudioSource> managedAudioSources = null;
		if (!ManageSrc(clip, ref managedAudioSources)) return null;
		if (!CanPlayCategory(cat, priority))
		{
			GeneratedPlugin.DebugLog("canplaycat failed");
			return null;
		}

		Transform onShotInstance = (Transform)Pool.Instantiate(OneShotPrefab, pos, Quaternion.identity);
		AudioSource src = onShotInstance.GetComponent<AudioSource>();
		src.clip = clip;
		src.volume = volume;
		src.pitch = pitch;
		src.priority = priority;
		src.bypassEffects = bypassFx;
		src.rolloffMode = AudioRolloffMode.Linear;
		
		src.minDistance = minDistance;
		src.maxDistance = maxDistance;
		
		PooledAudioOneShot script = onShotInstance.GetComponent<PooledAudioOneShot>();
		script.lpf.enabled = true;
		script.lpf.cutoffFrequency = cutoffFreq;
		
		if (cat == SoundCategories.Interface) src.dopplerLevel = 0;
		else src.dopplerLevel = 1;
        
		PlayAudioSource(src, managedAudioSources);
        
		
		script.killTime = clip.length / src.pitch;
		
		// If the Sound Category is Default, then that means we didn't assign a sound 
		// category to this sound.  Which means that this sound isn't restricted 
		// by the Global Sound Limitation System.
		if (cat != SoundCategories.Default)
		{
			soundDetails[(int)cat].curSounds += 1;
			
			activeSoundObjects.Add(onShotInstance.gameObject);
			activeSoundCategories.Add(cat);
			activeSoundPriorities.Add(priority);
		}
		
		return onShotInstance.gameObject;
	}

    /// <summary>
    /// Unlike the one-shot paths, only the category check runs before the instance is spawned; the
    /// per-clip cap is applied inside PlayAudioSource afterwards. No kill time is set, and the loop
    /// stays tracked until Update sees it stopped or deactivated.
    /// </summary>
    public GameObject PlayLoopingBunny(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat,
                                       int priority, float minDistance, float maxDistance)
    {
        if (!CanPlayCategory(cat, priority))
            return null;

        Transform onShotInstance = (Transform)Pool.Instantiate(OneShotPrefab, pos, Quaternion.identity);
        AudioSource src = onShotInstance.GetComponent<AudioSource>();
        src.clip = clip;
        src.volume = volume;
        src.pitch = pitch;
        src.priority = priority;
        src.rolloffMode = AudioRolloffMode.Linear;

        src.minDistance = minDistance;
        src.maxDistance = maxDistance;
        src.loop = true;

        if (cat == SoundCategories.Interface) src.dopplerLevel = 0;
        else src.dopplerLevel = 1;

        PlayAudioSource(src);

        // If the Sound Category is Default, then that means we didn't assign a sound 
        // category to this sound.  Which means that this sound isn't restricted 
        // by the Global Sound Limitation System.
        if (cat != SoundCategories.Default)
        {
            soundDetails[(int)cat].curSounds += 1;

            activeSoundObjects.Add(onShotInstance.gameObject);
            activeSoundCategories.Add(cat);
            activeSoundPriorities.Add(priority);
        }

        return onShotInstance.gameObject;
    }

	
	
	//1x AudioClip
	
	public static GameObject PlayOneShot(AudioClip clip)
	{
		return PlayOneShot(clip, Camera.main.transform.position, SoundCategories.Default, defaultPriority);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos)
	{
		return PlayOneShot(clip, pos, SoundCategories.Default, defaultPriority);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, int priority)
	{
		return PlayOneShot(clip, pos, SoundCategories.Default, priority);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, SoundCategories cat)
	{
		// Resolves to the overload taking volume, category, priority, distances and bypassFx, one
		// of the terminal overloads that call into the instance.
		return PlayOneShot(clip, pos, 1f, cat, defaultPriority, rolloffMinDistance,
		                   rolloffMaxDistance, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, SoundCategories cat, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, 1f, cat, defaultPriority, minDistance,
		                   maxDistance, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, SoundCategories cat, float minDistance, float maxDistance, bool bypassFx)
	{
		return PlayOneShot(clip, pos, 1f, cat, defaultPriority, minDistance,
		                   maxDistance, bypassFx);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, SoundCategories cat, int priority)
	{
		return PlayOneShot(clip, pos, 1f, cat, priority, rolloffMinDistance,
		                   rolloffMaxDistance, bypassEffects);
	}
	
	
	
	//2x AudioClip, float, Transform
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master,
	                                     float minDistance, float maxDistance)
	{
		// Resolves to the master-parenting overload with priority and distances, which plays
		// through the pitched path and then reparents.
		return PlayOneShot(clip, pos, volume, pitch, master, SoundCategories.Default, defaultPriority,
		                   minDistance, maxDistance);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master,
	                                     int priority, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, SoundCategories.Default, priority,
		                   minDistance, maxDistance);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, SoundCategories cat, int priority,
	                                     float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, 1f, cat, priority, minDistance, maxDistance, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, SoundCategories cat, int priority,
	                                     float minDistance, float maxDistance, bool bypassFx)
	{
		return PlayOneShot(clip, pos, 1f, cat, priority, minDistance, maxDistance, bypassFx);
	}
	
	
	
	//1x AudioClip, 1x float
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume)
	{
		return PlayOneShot(clip, pos, volume, SoundCategories.Default, defaultPriority,
		                   rolloffMinDistance, rolloffMaxDistance, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, int priority)
	{
		return PlayOneShot(clip, pos, volume, SoundCategories.Default, priority,
		                   rolloffMinDistance, rolloffMaxDistance, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, SoundCategories cat)
	{
		return PlayOneShot(clip, pos, volume, cat, defaultPriority, rolloffMinDistance, rolloffMaxDistance, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, SoundCategories cat,
	                                     float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, cat, defaultPriority, minDistance, maxDistance, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, SoundCategories cat,
	                                     float minDistance, float maxDistance, bool bypassFx)
	{
		return PlayOneShot(clip, pos, volume, cat, defaultPriority, minDistance, maxDistance, bypassFx);
	}
	
	/// <summary>
	/// Terminal overload without pitch. A null return means either that a cap refused the sound or
	/// that no manager exists and the clip was played with PlayClipAtPoint, which ignores category,
	/// priority, distances and effect bypass.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, SoundCategories cat,
	                                     int priority,
	                                     float minDistance, float maxDistance, bool bypassFx)
	{
		SoundManager instance = SoundManager.instance;
		
		if (instance != null)
		{
			return instance.PlayOneShotBunny(clip, pos, volume, cat, priority, minDistance, maxDistance, bypassFx);
		}
		else
		{
			AudioSource.PlayClipAtPoint(clip, pos, volume);
			GeneratedPlugin.DebugLog("Sound Manager: PlayClipAtPoint cannot pass Category info, no instance limiting for you, kid");
		}
		
		return null;
	}
	
	
	
	//1x AudioClip, 2x float, 1x Transform
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master)
	{
		// Resolves to the overload that parents the new object to master after using the default
		// rolloff distances.
		return PlayOneShot(clip, pos, volume, pitch, master, SoundCategories.Default, defaultPriority, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, 
	                                     int priority)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, SoundCategories.Default, priority, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, SoundCategories cat)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, cat, defaultPriority, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, 
	                                     SoundCategories cat, bool bypassFx)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, cat, defaultPriority, bypassFx);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, 
	                                     SoundCategories cat, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, cat, defaultPriority, 
		                   minDistance, maxDistance);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, 
	                                     SoundCategories cat, float minDistance, float maxDistance, float cutoffFreq)
	{
		// Resolves to the terminal overload with master and a low-pass cutoff.
		return PlayOneShot(clip, pos, volume, pitch, master, cat, defaultPriority, 
		                   minDistance, maxDistance, cutoffFreq, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, 
	                                     SoundCategories cat, float minDistance, float maxDistance, float cutoffFreq, bool bypassFx)
	{
		return PlayOneShot(clip, pos, volume, pitch, master, cat, defaultPriority, 
		                   minDistance, maxDistance, cutoffFreq, bypassFx);
	}
	
	/// <summary>
	/// Plays through the pitched terminal overload, then parents the object to master; setting
	/// Transform.parent keeps its world position, so it starts at pos and then moves with master.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, 
	                                     SoundCategories cat, int priority, bool bypassFx)
	{
		GameObject bunny = PlayOneShot(clip, pos, volume, pitch, cat, priority, rolloffMinDistance,
		                               rolloffMaxDistance, bypassFx);
		
		if (bunny == null) return null;

        bunny.transform.parent = master;
		
		return bunny;
	}

	/// <summary>
	/// As above but with explicit distances; a refused sound returns null before any parenting.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, 
	                                     SoundCategories cat, int priority, float minDistance, float maxDistance)
	{
		GameObject bunny = PlayOneShot(clip, pos, volume, pitch, cat, priority, minDistance,
		                               maxDistance);
		
		if (bunny == null) return null;

        bunny.transform.parent = master;
		
		return bunny;
	}
	
	
	/// <summary>
	/// Terminal overload for the low-pass path with master, handing the cutoff to the instance's
	/// filtered PlayOneShotBunny.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, Transform master, 
	                                     SoundCategories cat, int priority, float minDistance, float maxDistance, 
	                                     float cutoffFreq, bool bypassFx)
	{
		SoundManager instance = SoundManager.instance;
		
		if (instance != null)
		{
			return instance.PlayOneShotBunny(clip, pos, volume, pitch, cat, priority, minDistance, maxDistance,
			                                 cutoffFreq, bypassFx);
		}
		else
		{
			GeneratedPlugin.DebugLog("Sound Manager: PlayClipAtPoint cannot pass pitch or Category information!  What about frequency and attenuation?");
			AudioSource.PlayClipAtPoint(clip, pos, volume);
		}
		
		return null;
	}
	
	
	
	//1x AudioClip, 2x float
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch)
	{
		// Resolves to the pitched overload with priority and distances, which adds bypassEffects
		// and reaches the pitched terminal overload.
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, defaultPriority,
		                   rolloffMinDistance, rolloffMaxDistance);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch,
	                                     float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, defaultPriority,
		                   minDistance, maxDistance, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch,
	                                     int priority, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, priority,
		                   minDistance, maxDistance, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch,
	                                     float minDistance, float maxDistance, bool bypassFx)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, defaultPriority,
		                   minDistance, maxDistance, bypassFx);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, int priority)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, priority,
		                   rolloffMinDistance, rolloffMaxDistance);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat)
	{
		return PlayOneShot(clip, pos, volume, pitch, cat, defaultPriority,
		                   rolloffMinDistance, rolloffMaxDistance);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat,
	                                     float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, pitch, cat, defaultPriority,
		                   minDistance, maxDistance, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat,
	                                     int priority, float minDistance, float maxDistance)
	{
		return PlayOneShot(clip, pos, volume, pitch, cat, priority,
		                   minDistance, maxDistance, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat,
	                                     float minDistance, float maxDistance, bool bypassFx)
	{
		return PlayOneShot(clip, pos, volume, pitch, cat, defaultPriority, minDistance, maxDistance, bypassFx);
	}

	/// <summary>
	/// Terminal pitched overload; without a manager the fallback plays at the given volume with
	/// pitch and distances left at the engine defaults.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat,
	                                     int priority,
	                                     float minDistance, float maxDistance, bool bypassFx)
	{
		SoundManager instance = SoundManager.instance;
		
		if (instance != null)
		{
			return instance.PlayOneShotBunny(clip, pos, volume, pitch, cat, priority, minDistance, maxDistance, bypassFx);
		}
		else
		{
			GeneratedPlugin.DebugLog("Sound Manager: PlayClipAtPoint cannot pass pitch or Category information! What about attenuation?");
			AudioSource.PlayClipAtPoint(clip, pos, volume);
		}
		
		return null;
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch,
	                                     float minDistance, float maxDistance, float cutoffFreq)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, defaultPriority,
		                   minDistance, maxDistance, cutoffFreq, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch,
	                                     float minDistance, float maxDistance, float cutoffFreq, bool bypassFx)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, defaultPriority,
		                   minDistance, maxDistance, cutoffFreq, bypassFx);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch,
	                                     int priority, float minDistance, float maxDistance, float cutoffFreq)
	{
		return PlayOneShot(clip, pos, volume, pitch, SoundCategories.Default, priority,
		                   minDistance, maxDistance, cutoffFreq, bypassEffects);
	}
	
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat,
	                                     float minDistance, float maxDistance, float cutoffFreq)
	{
		return PlayOneShot(clip, pos, volume, pitch, cat, defaultPriority,
		                   minDistance, maxDistance, cutoffFreq, bypassEffects);
	}

	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat,
	                                     float minDistance, float maxDistance, float cutoffFreq, bool bypassFx)
	{
		return PlayOneShot(clip, pos, volume, pitch, cat, defaultPriority, minDistance, maxDistance, cutoffFreq, bypassFx);
	}

	/// <summary>
	/// Terminal pitched overload with a low-pass cutoff; the fallback drops the filter as well.
	/// </summary>
	public static GameObject PlayOneShot(AudioClip clip, Vector3 pos, float volume, float pitch, SoundCategories cat,
	                                     int priority, float minDistance, float maxDistance, float cutoffFreq, bool bypassFx)
	{
		SoundManager instance = SoundManager.instance;
		
		if (instance != null)
		{
			return instance.PlayOneShotBunny(clip, pos, volume, pitch, cat, priority, minDistance, maxDistance, cutoffFreq, bypassFx);
		}
		else
		{
			GeneratedPlugin.DebugLog("Sound Manager: PlayClipAtPoint cannot pass pitch or Category information!  What about frequency and attenuation?");
			AudioSource.PlayClipAtPoint(clip, pos, volume);
		}
		
		return null;
	}
	#endregion
	
	/// <summary>
	/// Acts only when the object's source still holds clip, so a handle whose pooled object now
	/// plays a different clip is left alone; the kill time is zeroed and the script's Update is
	/// called at once instead of waiting for the next frame.
	/// </summary>
	public static void KillBunny(GameObject bunny, AudioClip clip)
	{
		if (bunny != null && clip == bunny.audio.clip)
		{
			bunny.audio.Stop();
			PooledAudioOneShot shotScript = bunny.GetComponent<PooledAudioOneShot>();
			shotScript.killTime = 0;
			shotScript.Update();
		}
	}
	
	
    /// <summary>
    /// Distances used by overloads that take none; defaultRolloffMinDistance and
    /// defaultRolloffMaxDistance hold the starting values of the same pair.
    /// </summary>
    internal static float rolloffMinDistance = 5f;
    internal static float rolloffMaxDistance = 50f;
    internal static float defaultRolloffMinDistance = 5f;
    internal static float defaultRolloffMaxDistance = 50f;
	
	/// <summary>
	/// Category values outside 0..NumCategories-1 are always allowed. A full category first tries
	/// to evict a lower-priority sound, then the one furthest into its clip, and refuses only when
	/// neither finds a tracked sound of that category; eviction lowers curSounds, so after the new
	/// sound is counted the category is back at its cap.
	/// </summary>
	public static bool CanPlayCategory(SoundCategories cat, int priority)
	{
		if ((int)cat > -1 && (int)cat < (int)SoundCategories.NumCategories)
		{
			if (soundDetails[(int)cat].curSounds >= soundDetails[(int)cat].maxSounds)
			{
				if (RemoveLowerPrioritySoundByCategory(cat, priority))
				{
					return true;
				}
				
				if (RemoveOldestSoundByCategory(cat))
				{
					return true;
				}
				
				return false;
			}

			return true;
		}
		return true;
	}
	
	/// <summary>
	/// Example: with tracked priorities 60, 90, 90 and an incoming 80, both 90s qualify, and the
	/// first one found wins because a later equal value is not strictly greater.
	/// </summary>
	static bool RemoveLowerPrioritySoundByCategory(SoundCategories cat, int priority)
	{
		int removeIndex = -1;
		int lowestPri = -1;
		for (int i = 0; i < activeSoundPriorities.Count; i++)
		{
			// As in the engine, a higher number is a lower priority. Only a sound with strictly
			// lower priority than the incoming one is evicted, and the lowest of these is chosen.
			// Equal priority never evicts.
			if (activeSoundCategories[i] == cat && activeSoundPriorities[i] > priority && activeSoundPriorities[i] > lowestPri)
			{
				removeIndex = i;
				lowestPri = activeSoundPriorities[i];
			}
		}
		
		if (removeIndex != -1)
		{
			// The entry is still queued and removed when its object is already destroyed; only a
			// live source is stopped.
			if (activeSoundObjects[removeIndex] != null)
			{
				activeSoundObjects[removeIndex].audio.Stop();
			}
			removeActiveSounds.Add(removeIndex);
			RemoveSounds();
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Picks the source furthest into its clip by AudioSource.time rather than by start order; a
	/// destroyed entry is preferred over any live one by giving it a time of 1000000.
	/// </summary>
	static bool RemoveOldestSoundByCategory(SoundCategories cat)
	{
		int removeIndex = -1;
		float greatestTime = -1;
		for (int i = 0; i < activeSoundPriorities.Count; i++)
		{
			if (activeSoundCategories[i] == cat)
			{
				if (activeSoundObjects[i] == null)
				{
					removeIndex = i;
					greatestTime = 1000000;
				}
				else
				{
                    // For a looping source the time wraps back on each loop, so it may not be the
                    // one that started first.
                    float curTime = activeSoundObjects[i].audio.time;
					if (curTime > greatestTime)
					{
						removeIndex = i;
						greatestTime = curTime;
					}
				}
			}
		}
		
		if (removeIndex != -1)
		{
			if (activeSoundObjects[removeIndex] != null)
			{
				activeSoundObjects[removeIndex].audio.Stop();
			}
			removeActiveSounds.Add(removeIndex);
			RemoveSounds();
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Passing no list makes ManageSrc look up and apply the clip's cap itself.
	/// </summary>
	public static void PlayAudioSource(AudioSource src)
	{
		PlayAudioSource(src, null);
	}
	
	private static bool soundManagerWarning = false;

    //A managed audio source is an audio source that has a max limit on how many can be 
    //played so they won't clip.
    static bool ManageSrc(AudioClip clip, ref List<AudioSource> srcList)
	{
		// A null clip is refused with a warning and no list.
		if (clip == null)
		{
			srcList = null;
			GeneratedPlugin.DebugLogWarning("null audio clip!");
			return false;
		}

		// A list that is already given means the cap was checked before, so no second check is
		// made. An unregistered clip returns true with a null list and is not tracked. Example: a
		// clip capped at 3 with 3 playing sources is refused until Update prunes one that has
		// stopped.
		if (srcList == null)
		{
			if (ManagedSounds.ContainsKey(clip))
			{
				int maxInstances = ManagedSounds[clip];
				srcList = ManagedSoundsListDict[clip];
				int size = srcList.Count;

				if (size >= maxInstances)
				{
					srcList = null;
					return false;
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// A refused clip returns without playing; otherwise the source joins the tracked list before
	/// Play, so it counts against the cap from this call on.
	/// </summary>
	public static void PlayAudioSource(AudioSource src, List<AudioSource> srcList)
	{
		if (!ManageSrc(src.clip, ref srcList)) return;

        if (srcList != null)
			srcList.Add(src);
		src.Play();
	}
	
	/// <summary>
	/// Goes straight to AudioSource.PlayOneShot, skipping both the per-clip and the category limits
	/// and all tracking.
	/// </summary>
	public static void PlayAudioSourceOneShot(AudioSource src, AudioClip clip)
	{
		src.PlayOneShot(clip);
	} 
}
