/*
 * Chooses and starts music cues on the shared SoundManager audio source through the
 * iOSMusicManager on the same object. Awake finds the AudioClipArray child named for the menu or
 * for the game. Start and Update call AttemptMusicManagerLoad, which fetches the manager, runs
 * Init and, in the menu, starts the first listed clip. In the game, Init copies the cue names into
 * the manager's playedTracks, and PlayNewCueCoroutine removes one at random, streams it and hands
 * it to the manager. Update issues the next cue once the source has stopped and the manager's cue
 * timer has run out, and a flag keeps at most one coroutine running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Audio/Music Playlist")]
public class MusicPlaylist : MonoBehaviour {
    public bool isMenu = false;

    /// <summary>
    /// This holds a single entry, keyed "song", with the name of the last cue issued. It is cleared
    /// before each Add, so a repeated key cannot make Add throw.
    /// </summary>
    private Dictionary<string, string> song = new Dictionary<string, string>();

    private bool init = false;

    private iOSMusicManager musicManager;

    /// <summary>
    /// cuePlaying is set when a cue is issued. Update clears it after the shared source has been
    /// silent for 0.5 s of unpaused time.
    /// </summary>
    internal bool cuePlaying = false;
    internal bool canStart = false;

    public float volume = 0.75f;
    public float waitTime = 2.0F;

    private float waitTimer = 0.0F;

    private AudioClipArray musicPlaylist;

    private bool isPlayNewCueCoroutine = false;

    void Start() {
        if (SoundManager.instance != null) {
            //If music is already playing, set volume for other tracks
            if (SoundManager.instance.audio.isPlaying && PlayerPrefs.GetFloat("Music Volume") > 0.0F) {
                SoundManager.instance.audio.volume = PlayerPrefs.GetFloat("Music Volume", 0.8F);
            }

            if (isMenu) {
                AttemptMusicManagerLoad();
                SoundManager.instance.audio.volume = PlayerPrefs.GetFloat("Music Volume", 0.8F);
                SoundManager.instance.audio.loop = true;
            } else {
                SoundManager.instance.audio.loop = false;
            }

            // Start runs after Awake, so musicPlaylist is already resolved here. With no playlist,
            // or an empty one, the shared source's clip is cleared.
            if ((musicPlaylist == null) || (musicPlaylist.soundCueStrings.Length == 0)) {
                SoundManager.instance.audio.clip = null;
            }
        }
    }
    
    // Gets Playlist component on awake so that other scripts can access the music playlist
    void Awake() {
        Transform musicPlaylistFind = null;
        if (isMenu) {
            // FindChild looks up a child of this transform by name. If the child is missing,
            // musicPlaylist stays null.
            musicPlaylistFind = transform.FindChild("MusicPlaylistMenu");
        } else {
            musicPlaylistFind = transform.FindChild("MusicPlaylistAll");
        }
        if (musicPlaylistFind != null) {
            musicPlaylist = musicPlaylistFind.GetComponent<AudioClipArray>();
        }
    }

    void Init() {
        init = true;

        if (!isMenu) {
            if (musicManager != null) {
                musicManager.useMusicPlaylist = true;
            }
            else {
                AttemptMusicManagerLoad();
            }

            // Refills the used-up tracks and runs the cue timer, so that Update issues the next cue.
            if ((musicManager != null) &&
                (musicPlaylist != null) &&
                (musicPlaylist.soundCueStrings.Length > 0) &&
                (musicManager.playedTracks.Count == 0)) {
                musicManager.playedTracks.AddRange(musicPlaylist.soundCueStrings);
                musicManager.beginCueTimer = true;
            }
        }
    }

    private void AttemptMusicManagerLoad() {
        if (SoundManager.instance == null) {
            return;
        }

        if (musicManager == null) {
            musicManager = (iOSMusicManager) SoundManager.instance.GetComponent(typeof(iOSMusicManager));
        }

        if (musicManager != null) {
            musicManager.initialVolume = volume;

            // Entering the menu switches the manager's in-air effect off and raises endAirMusicFx.
            if (isMenu && musicManager.inAirMusicFX) {
                musicManager.inAirMusicFX = false;
                musicManager.endAirMusicFx = true;
            }

            if (musicManager.useiTunes && isMenu) {
                // With useiTunes set, the menu only assigns the first listed clip to the source;
                // it does not play it here.
                SoundManager.instance.audio.clip = AssetManager.instance.GetAsset<AudioClip>(musicPlaylist.soundCueStrings[0], false);
            }

            if (!musicManager.useiTunes) {
                // Initialize music when music manager is first loaded.
                if (!init) {
                    Init();
                }
                                
                if (isMenu) {
                    if (musicManager.fadeOut) {
                        musicManager.fadeOut = false;
                    }

                    if (SoundManager.instance.audio.isPlaying) {
                        SoundManager.instance.audio.Stop();
                    }
                    SoundManager.instance.audio.volume = PlayerPrefs.GetFloat("Music Volume", 0.8F);
                    PlayNewCue();

                }
            }
        } else {
            GeneratedPlugin.DebugLogError("Cannot initialize and play music, iOSMusicManager is null");
        }
    }

    void Update() {
        if (SoundManager.instance != null) {
            // exit was kinda broken and in-game could end up playing main menu music
            if (SoundManager.instance.audio.clip && SoundManager.instance.audio.clip.name == "MainMenuLoop" && !isMenu) {
                SoundManager.instance.audio.Stop();
                SoundManager.instance.audio.clip = null;
            }
        }

        // A waitTime of 0 lets Update start on the first frame. Otherwise waitTimer counts up to
        // waitTime once and is reset to 0, so the same timer can later measure the 0.5 s silence.
        if (waitTime == 0) {
            canStart = true;
        }

        if (!canStart) {
            waitTimer += Time.deltaTime;
            if (waitTimer >= waitTime) {
                canStart = true;
                waitTimer = 0.0F;
            }
        }

        if (canStart) {
            // Until a manager is found, each frame retries the load and skips the rest of Update.
            if (musicManager == null) {
                AttemptMusicManagerLoad();
                return;
            }

            if (!musicManager.useiTunes) {
                // Once the manager has no tracks left in game, Init refills them.
                if ((musicManager.playedTracks.Count == 0) && !isMenu) {
                    init = false;
                    Init();
                }

                // Frames with Time.timeScale 0 are skipped, so a paused game does not count toward
                // the silence.
                if (SoundManager.instance.audio.isPlaying == false && cuePlaying && Time.timeScale != 0) {
                    waitTimer += Time.deltaTime;
                    if (waitTimer >= 0.5F) {
                        cuePlaying = false;
                        waitTimer = 0;
                    }
                }

                // A new game cue needs all of the following: a non-empty playlist, no cue marked
                // as playing, the manager's cueTimer at or past cueLength, a cueTimer that has
                // changed since the last frame, and a stopped source.
                if (musicPlaylist != null && (musicPlaylist.soundCueStrings.Length > 0) && (!cuePlaying) && 
                    (musicManager.cueTimer >= musicManager.cueLength) && (musicManager.timeLastFrame != musicManager.cueTimer) && 
                    (SoundManager.instance.audio.isPlaying == false) && !isMenu) {
                    PlayNewCue();
                }

                // Keypad plus issues the next cue at once.
                if (Input.GetKeyDown(KeyCode.KeypadPlus)) {
                    PlayNewCue();
                }

                // Keypad multiply toggles the music. It stops a playing source and saves volume 0;
                // if the source is stopped and the stored volume is 0 or less, it restarts the
                // source at 0.75 and saves that value.
                if (Input.GetKeyDown(KeyCode.KeypadMultiply) && (musicManager != null)) {
                    if (SoundManager.instance.audio.isPlaying == true) {
                        SoundManager.instance.audio.Stop();
                        PlayerPrefs.SetFloat("Music Volume", 0);
                    } else if (PlayerPrefs.GetFloat("Music Volume") <= 0) {
                        SoundManager.PlayAudioSource(SoundManager.instance.audio);
                        SoundManager.instance.audio.volume = 0.75f;
                        PlayerPrefs.SetFloat("Music Volume", 0.75f);
                    }
                }

                // Keypad divide asks the manager to restart the current track.
                if (Input.GetKeyDown(KeyCode.KeypadDivide)) {
                    musicManager.RestartTrack();
                }
            } // if (!musicManager.useiTunes) {
        } // if (canStart) {
    } // Update ()

    public void PlayNewCue() {
        // While a coroutine is still streaming, further calls are ignored.
        if (!isPlayNewCueCoroutine) {
            StartCoroutine(PlayNewCueCoroutine());
        }
    }

    public IEnumerator PlayNewCueCoroutine() {        
        isPlayNewCueCoroutine = true;
        if (musicPlaylist != null && (musicPlaylist.soundCueStrings.Length > 0)) {
            if (!isMenu) {
                string curCue = null;
                if (musicManager == null) { AttemptMusicManagerLoad(); }

                // randomly select from playlist if tracks remain
                if (musicManager.playedTracks.Count > 0) {
                    // The integer Random.Range excludes Count, so any remaining cue can be chosen.
                    // Removing it means each cue plays once until Init refills the list.
                    curCue = musicManager.playedTracks[Random.Range(0, musicManager.playedTracks.Count)];
                    musicManager.playedTracks.Remove(curCue);
                }

                // issue the cue
                if (curCue != null) {
                    // The cue is loaded as curCue plus ".mp3" through the bundle cache loader.
                    // GetAudioClip(false, true) asks for a 2D streaming clip.
                    WWW musicStream = BundleManager.instance.MakeCacheLoader(curCue + ".mp3", 0);
                    if (musicStream == null) {
                        GeneratedPlugin.DebugLogError("Failed to create music stream for " + curCue);
                        isPlayNewCueCoroutine = false;
                        yield break;
                    }

                    AudioClip streamedClip = musicStream.GetAudioClip(false, true);
                    // Waits one frame at a time until the streamed clip can play or the stream fails.
                    while (!streamedClip.isReadyToPlay && string.IsNullOrEmpty(musicStream.error)) { 
                        yield return 0;
                    }

                    // A failed stream is skipped: the next cue is issued once cuePlaying clears.
                    if (streamedClip.isReadyToPlay) {
                        musicManager.LoadNewCue(streamedClip, curCue);
                    }

                    song.Clear();
                    song.Add("song", curCue);
                }
            } else {
                // Menu
                if (musicPlaylist != null && (musicPlaylist.soundCueStrings != null)) {
                    // The menu always plays the first listed clip through the manager's
                    // PlayMenuMusic.
                    AudioClip menuClip = AssetManager.instance.GetAsset<AudioClip>(musicPlaylist.soundCueStrings[0], false);
                    if (menuClip != null) {
                        musicManager.PlayMenuMusic(menuClip);
                    }
                }
            }
            
            // cuePlaying is set even when no cue was chosen or the stream failed, so the next cue
            // waits for the 0.5 s silence check in Update.
            cuePlaying = true;
        }
        // The flag is cleared here and on the early failure path, so the next PlayNewCue can start
        // a new coroutine.
        isPlayNewCueCoroutine = false;
    }
}
