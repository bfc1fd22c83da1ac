/*
 * Exercises the game's sound code inside the test player: pooled one-shots and their per-category
 * limits, looping sounds that duck the music, menu and race music with the option sliders, cached
 * playlists, fades, ambient loops and emitters, trigger and impact sounds, particle sounds and UI
 * clicks. Each test boots the game scene with Boot or BootToMainScreen. It then builds objects
 * inactive with Make, fills their fields, activates them and advances frames or seconds through
 * Player. Results are read mostly from AudioSource.played, a shared log of clip name and played
 * volume that Boot clears, and from the live sources and SoundManager's category tables.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests
{
	/// <summary>The game scene up to MasterObject's start, with an empty play log.</summary>
	static void Boot()
	{
		// Waiting for MasterObject first and clearing the log afterwards keeps sounds played
		// during boot out of every later Volumes check.
		TestPlayer.Boot("game");
		TestPlayer.RunUntil(() => MasterObject.initialized);
		AudioSource.played.Clear();
	}

	static void BootToMainScreen()
	{
		Boot();
		// The main screen counts as shown only once Progression exists and the screen is both
		// enabled and active; one more frame runs before the caller acts.
		TestPlayer.RunUntil(() => Progression.instance != null && Progression.instance.mainScreen.enabled && Progression.instance.mainScreen.gameObject.active);
		Player.Frame();
	}

	/// <summary>An inactive object, so fields can be set before its scripts wake.</summary>
	static GameObject Make(string name, Vector3 position, params System.Type[] components)
	{
		GameObject go = new GameObject(name);
		// Callers must set active to true themselves once their fields are filled.
		go.active = false;
		go.transform.position = position;
		foreach (System.Type t in components) go.AddComponent(t);
		return go;
	}

	static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, seconds); }

	static GameObject Play(AudioClip clip, SoundCategories cat, int priority)
	{
		// Only the category and priority vary; the sound is always at the origin with volume 1 and
		// pitch 1, and the last two arguments are the same 5 and 50 the first test passes.
		return SoundManager.PlayOneShot(clip, Vector3.zero, 1f, 1f, cat, priority, 5f, 50f);
	}

	static List<float> Volumes(string clip)
	{
		// Every logged volume for the named clip, in play order; an empty list means the clip
		// never played.
		return AudioSource.played.Where(p => p.Key == clip).Select(p => p.Value).ToList();
	}

	static AudioSource MenuAndRaceMusic()
	{
		// Reads the source of the first SpinOrDieMusicPlayer found; the menu and race test expects
		// this one source to carry both MenuMusic and RaceMusic.
		return ((SpinOrDieMusicPlayer)Object.FindObjectOfType(typeof(SpinOrDieMusicPlayer))).audio;
	}

	/// <summary>
	/// Clicks are run as console commands, with their output discarded.
	/// </summary>
	static void Click(string name) { Commands.Run("click " + name, TextWriter.Null); }

	static MUISlider Slider(string name)
	{
		// First throws when no slider has the name, so a renamed knob fails the test here.
		return ((MUISlider[])Object.FindObjectsOfType(typeof(MUISlider))).First(s => s.name == name);
	}

	static AudioSource QuietMusicBed()
	{
		// Stops whatever boot left on SoundManager's own source so the test can load its own bed
		// clip on that same source.
		SoundManager.instance.audio.Stop();
		return SoundManager.instance.audio;
	}

	[Fact]
	public void OneShotPlaysFromThePoolWithItsSettingsAndGoesBackWhenDone()
	{
		Boot();
		AudioClip clip = Clip("Hit", 0.25f);

		// Each argument is checked below: position (1,2,3), volume 0.5 in the log, pitch 2,
		// priority 90 and category Board.
		GameObject shot = SoundManager.PlayOneShot(clip, new Vector3(1, 2, 3), 0.5f, 2f, SoundCategories.Board, 90, 5f, 50f);

		Assert.NotNull(shot.GetComponent<PooledAudioOneShot>());
		Assert.True(shot.audio.isPlaying);
		Assert.Equal(new Vector3(1, 2, 3), shot.transform.position);
		Assert.Equal(new[] { 0.5f }, Volumes("Hit"));
		Assert.Equal(2f, shot.audio.pitch);
		Assert.Equal(90, shot.audio.priority);
		// activeSoundObjects and activeSoundCategories are parallel lists, so the shot's index in
		// one finds its category in the other.
		Assert.Equal(SoundCategories.Board, SoundManager.activeSoundCategories[SoundManager.activeSoundObjects.IndexOf(shot)]);
		Player.Wait(0.2f);
		Assert.False(shot.active);
		Assert.Equal(0, SoundManager.soundDetails[(int)SoundCategories.Board].curSounds);
		// FindObjectsOfTypeAll also counts inactive objects, so an unchanged total after the
		// second play shows that the returned shot was reused from the pool and not created.
		int made = Resources.FindObjectsOfTypeAll(typeof(PooledAudioOneShot)).Length;
		Assert.True(SoundManager.PlayOneShot(clip, Vector3.zero, SoundCategories.Board).audio.isPlaying);
		Assert.Equal(made, Resources.FindObjectsOfTypeAll(typeof(PooledAudioOneShot)).Length);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void FullCategoryEvictsTheLowestPriorityBelowTheNewSoundElseTheOldest()
	{
		Boot();
		AudioClip clip = Clip("Coin", 5f);
		SoundCategories cat = SoundCategories.Collectibles;
		GameObject oldest = Play(clip, cat, 50);
		// Ten frames make the first shot clearly the oldest.
		Player.Frames(10);
		// As in the engine, a higher number is a lower priority.
		GameObject low = Play(clip, cat, 90);
		// The fifth play finds the category full, since the final count of 4 is its limit. The new
		// sound has priority 65, and the lowest-priority sound below it is low at 90, so low is
		// evicted.
		GameObject[] kept = { Play(clip, cat, 60), Play(clip, cat, 70), Play(clip, cat, 65) };

		Assert.False(low.audio.isPlaying);
		// Now 50, 60, 70 and 65 play; none is a lower priority than 80, so the oldest, at 50, is
		// evicted instead.
		GameObject lowest = Play(clip, cat, 80);

		Assert.False(oldest.audio.isPlaying);
		Assert.All(kept.Append(lowest), s => Assert.True(s.audio.isPlaying));
		Assert.Equal(4, SoundManager.soundDetails[(int)cat].curSounds);
	}

	[Fact]
	public void ClipPastItsManagedLimitIsRefusedWithoutEvictingAnother()
	{
		Boot();
		AudioClip capped = Clip("Splash", 0.5f), other = Clip("Coin", 5f);
		ManagedSounds managed = Make("ManagedSounds", Vector3.zero, typeof(ManagedSounds)).GetComponent<ManagedSounds>();
		managed.clipList = new[] { capped };
		managed.clipCountList = new[] { 2 };
		// The clip lists are set before activation, and a frame passes so the limit of two Splash
		// clips is in force before any play.
		managed.gameObject.active = true;
		Player.Frame();
		SoundCategories cat = SoundCategories.Collectibles;
		// Two Splash and two Coin fill the category's four slots, and Splash is also at its own
		// limit of two.
		GameObject[] full = { Play(capped, cat, 80), Play(capped, cat, 80), Play(other, cat, 80), Play(other, cat, 80) };

		// Both overloads must return null for Splash without stopping any playing sound. After 0.6
		// s the 0.5 s Splash clips have ended and a new one is accepted.
		Assert.Null(SoundManager.PlayOneShot(capped, Vector3.zero, cat));
		Assert.Null(Play(capped, cat, 80));
		Assert.All(full, s => Assert.True(s.audio.isPlaying));
		Player.Wait(0.6f);
		Assert.NotNull(Play(capped, cat, 80));
	}

	[Fact]
	public void AddSoundPlaysOnItsObjectAndDucksTheMusicAndRemoveSoundStopsTheLoop()
	{
		Boot();
		AudioSource music = QuietMusicBed();
		music.clip = Clip("Bed", 60f);
		music.volume = 0.8f;
		music.Play();
		SoundInfo info = Make("Engine", Vector3.zero, typeof(AudioSource), typeof(SoundInfo)).GetComponent<SoundInfo>();
		info.objectToPlayOn = info.gameObject;
		info.audioClips = new[] { Clip("EngineLoop", 1f) };
		info.isLooping = true;
		// Equal minimum and maximum make the logged volume exactly 0.6.
		info.minVolume = info.maxVolume = 0.6f;
		info.duckMusic = true;
		info.duckPct = 0.5f;
		info.gameObject.active = true;

		SoundManager.instance.AddSound(info);
		Player.Frame();

		Assert.True(info.audio.isPlaying && info.audio.loop);
		Assert.Equal(new[] { 0.6f }, Volumes("EngineLoop"));
		// Ducking with duckPct 0.5 takes the bed from 0.8 to 0.4.
		Assert.Equal(0.4f, music.volume, 3);
		SoundManager.instance.RemoveSound(info);
		Player.Frame();
		Assert.False(info.audio.isPlaying);
	}

	[Fact]
	public void MenuAndRaceTracksFollowTheGameAndTheVolumesSetInOptions()
	{
		BootToMainScreen();
		AudioSource music = MenuAndRaceMusic();
		Assert.True(music.isPlaying);
		Assert.Equal("MenuMusic", music.clip.name);
		// The menu track starts at volume 0.8 before any option is changed.
		Assert.Equal(0.8f, music.volume);

		Click("BtnOptions");
		Slider("SliderMusicKnob").SetScrollValue(0.3f);
		Slider("SliderSFXKnob").SetScrollValue(0.5f);
		Player.Frame();
		Assert.Equal(0.3f, music.volume, 3);
		Assert.Equal(0.5f, AudioListener.volume, 3);
		EngineLoop.Quit();
		// The listener volume is reset to 1 before the restart, so the 0.5 read afterwards must
		// come from the saved SFX setting and not from the value left over.
		AudioListener.volume = 1f;
		TestPlayer.Restart("game");
		TestPlayer.RunUntil(() => Progression.instance != null && Progression.instance.mainScreen.enabled && Progression.instance.mainScreen.gameObject.active);
		Player.Frame();
		music = MenuAndRaceMusic();
		Assert.Equal(0.5f, AudioListener.volume, 3);
		Assert.Equal(0.3f, music.volume, 3);

		// Past the first game, so Play goes straight into a race.
		SaveDataInterface.Set("TotalGamesTotal", 1);
		Click("BtnPlay");
		Assert.Equal("RaceMusic", music.clip.name);
		// The race track is logged once at the slider's 0.3.
		Assert.Equal(new[] { 0.3f }, Volumes("RaceMusic"));
		MUIElement pause = Progression.instance.inGame["PauseButton"];
		// Clicking before the pause button is visible would miss it, so the test waits for it.
		TestPlayer.RunUntil(() => pause.enabled && pause.gameObject.active);
		Click("PauseButton");
		Click("BtnMainMenu");
		Player.Frame();
		Assert.True(music.isPlaying);
		Assert.Equal("MenuMusic", music.clip.name);
		Assert.Empty(EngineLoop.exceptions);
	}

	/// <summary>
	/// An in-game playlist as a level would hold it: "Audio/Music" with its cues in the child
	/// "MusicPlaylistAll"; each cue in the music cache with the given size (none for 0).
	/// </summary>
	static void Playlist(string[] cues, int[] bytes)
	{
		// Cue files go under persistentDataPath plus the bundle cache path as name + ".mp3". A
		// size of 0 writes no file, which leaves that cue missing.
		string cache = Path.Combine(Application.persistentDataPath, BundleManager.instance.localCachePath);
		Directory.CreateDirectory(cache);
		for (int i = 0; i < cues.Length; i++)
			if (bytes[i] > 0) File.WriteAllBytes(Path.Combine(cache, cues[i] + ".mp3"), new byte[bytes[i]]);
		GameObject playlist = Make("Music", Vector3.zero, typeof(MusicPlaylist));
		// Parenting under "Audio" gives the "Audio/Music" path a level holds.
		playlist.transform.parent = new GameObject("Audio").transform;
		AudioClipArray all = new GameObject("MusicPlaylistAll").AddComponent<AudioClipArray>();
		all.transform.parent = playlist.transform;
		all.soundCueStrings = cues;
		// Activation comes last, once the child and its cue names are in place.
		playlist.active = true;
	}

	[Fact]
	public void PlaylistStreamsEveryCueFromTheCacheBeforeAnyRepeats()
	{
		Boot();
		Playlist(new[] { "CueA", "CueB", "CueC" }, new[] { 16000, 48000, 16000 });
		AudioSource music = SoundManager.instance.audio;

		TestPlayer.RunUntil(() => music.isPlaying && music.clip.name == "CueB", 1200);
		// CueB, written as 48000 bytes, is expected to load as a 3 s clip.
		Assert.Equal(3f, music.clip.length);
		// Waiting for a fourth cue play means the first three entries must be three different
		// cues, so every cue plays once before any repeats.
		TestPlayer.RunUntil(() => AudioSource.played.Count(p => p.Key.StartsWith("Cue")) == 4, 1200);

		List<string> cues = AudioSource.played.Select(p => p.Key).Where(n => n.StartsWith("Cue")).ToList();
		Assert.Equal(3, cues.Take(3).Distinct().Count());
		// The playlist plays at the stored "Music Volume" setting.
		Assert.Equal(PlayerPrefs.GetFloat("Music Volume"), music.volume);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void PlaylistSkipsACueMissingFromTheCacheAndGoesOn()
	{
		Boot();
		Playlist(new[] { "CueA", "Gone" }, new[] { 16000, 0 });

		// CueA playing twice with Gone never logged shows that the playlist passed over the
		// missing file and wrapped round without an exception.
		TestPlayer.RunUntil(() => Volumes("CueA").Count == 2, 1200);
		Assert.Empty(Volumes("Gone"));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void MusicChangeFadesTheOldCueOutAndTheNewInOverTheGivenTimes()
	{
		Boot();
		AudioSource music = QuietMusicBed();
		iOSMusicManager manager = SoundManager.instance.GetComponent<iOSMusicManager>();
		float full = manager.initialVolume;
		music.clip = Clip("Bed", 60f);
		music.volume = full;
		music.Play();

		// Halfway through each one-second fade the volume is expected between 30% and 70% of
		// initialVolume, first on the old Bed and then on Next.
		manager.TriggerChangeNoStream(Clip("Next", 60f), 1f, 1f, 0.6f, true);
		Player.Wait(0.5f);
		Assert.True(music.isPlaying && music.clip.name == "Bed");
		Assert.InRange(music.volume, 0.3f * full, 0.7f * full);
		TestPlayer.RunUntil(() => music.isPlaying && music.clip.name == "Next");
		Player.Wait(0.5f);
		Assert.InRange(music.volume, 0.3f * full, 0.7f * full);
		Player.Wait(0.6f);
		// About 1.1 s after Next starts, it is at full volume and looping.
		Assert.True(music.volume >= full && music.loop);
	}

	[Fact]
	public void LoopSequencerFadesInAndMovesThroughItsBanksWithATransition()
	{
		Boot();
		GameObject go = Make("Loops", Vector3.zero, typeof(AudioSource), typeof(MusicLoopSequencer));
		MusicLoopSequencer seq = go.GetComponent<MusicLoopSequencer>();
		seq.loopA = new[] { Clip("LoopA", 0.5f) };
		seq.loopB = new[] { Clip("LoopB", 0.5f) };
		seq.transitionOneShot = new[] { Clip("Sting", 0.2f) };
		seq.initialDelay = 0f;
		seq.initialFadeIn = 0.25f;
		go.active = true;
		Player.Frame();

		Assert.True(go.audio.isPlaying);
		Assert.Equal("LoopA", go.audio.clip.name);
		Player.Wait(0.1f);
		// With a 0.25 s fade-in, 0.1 s in gives about 0.1 / 0.25 = 0.4 of full volume, inside the
		// 0.2 to 0.6 range.
		Assert.InRange(go.audio.volume, 0.2f, 0.6f);
		TestPlayer.RunUntil(() => go.audio.clip.name == "LoopB");
		Assert.Equal(1f, go.audio.volume);
		Player.Wait(2f);
		string[] seam = { "LoopA", "Sting", "LoopB" };
		// The first nine loop and sting plays must be LoopA, Sting, LoopB three times, so every
		// move from LoopA to LoopB is joined by the sting.
		Assert.Equal(seam.Concat(seam).Concat(seam), AudioSource.played.Select(p => p.Key).Where(n => n.StartsWith("Loop") || n == "Sting").Take(9));

		GameObject player = Make("MusicPlayer", Vector3.zero, typeof(AudioSource), typeof(MusicPlayer));
		player.GetComponent<MusicPlayer>().musicVolume = 0.5f;
		player.active = true;
		Player.Frame();
		// MusicPlayer scales its own musicVolume by the stored setting: 0.5 times "Music Volume".
		Assert.Equal(0.5f * PlayerPrefs.GetFloat("Music Volume"), player.audio.volume, 3);
	}

	[Fact]
	public void AmbientLoopFadesInWithinRangeDucksUnderMusicAndStopsOutside()
	{
		Boot();
		AudioSource music = QuietMusicBed();
		GameObject rider = new GameObject("Rider");
		rider.tag = "Player";
		GameObject go = Make("Surf", new Vector3(10, 0, 0), typeof(AudioSource), typeof(AmbLoopManager));
		AmbLoopManager amb = go.GetComponent<AmbLoopManager>();
		amb.ambientLoop = "";
		// The loop cue is set through Build.Set on the named field ambientLoopCue.
		Build.Set(amb, "ambientLoopCue", Clip("Surf", 2f));
		amb.fadeInTime = 0.5f;
		go.audio.maxDistance = 50f;
		go.audio.playOnAwake = false;
		// The Player-tagged rider is at the origin, 10 units from the source and within its
		// maxDistance of 50.
		go.active = true;

		TestPlayer.RunUntil(() => go.audio.isPlaying);
		Player.Wait(0.25f);
		// A quarter of a second into the 0.5 s fade the volume sits between 0.3 and 0.8; 0.5 s
		// later it is full.
		Assert.InRange(go.audio.volume, 0.3f, 0.8f);
		Player.Wait(0.5f);
		Assert.Equal(1f, go.audio.volume);
		AudioLowPassFilter lpf = go.GetComponent<AudioLowPassFilter>();
		Assert.False(lpf.enabled);
		// Outside the air state the filter is off and held at a cutoff of 14000.
		Assert.Equal(14000f, lpf.cutoffFrequency);

		music.clip = Clip("Bed", 60f);
		music.Play();
		Player.Frame();
		// Once music plays, the ambient loop drops to 1 minus the stored music volume.
		Assert.Equal(1f - PlayerPrefs.GetFloat("Music Volume"), go.audio.volume, 3);

		// Air state: the filter sweeps down, and on leaving it sweeps up from where it was.
		iOSMusicManager manager = SoundManager.instance.GetComponent<iOSMusicManager>();
		Build.Set(manager, "inAirMusicFX", true);
		Player.Wait(0.4f);
		Assert.True(lpf.enabled);
		float inAir = lpf.cutoffFrequency;
		Build.Set(manager, "inAirMusicFX", false);
		Build.Set(manager, "endAirMusicFx", true);
		Player.Frame();
		// After the air state ends, the cutoff starts near the swept-down value and moves back
		// toward 14000 rather than jumping there.
		Assert.InRange(lpf.cutoffFrequency, inAir - 500f, 14000f);

		// At x = 100 the rider is 90 units away, past the maxDistance of 50, so the loop stops.
		rider.transform.position = new Vector3(100, 0, 0);
		Player.Frame();
		Assert.False(go.audio.isPlaying);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void AmbientOneShotsFallAroundThePlayerAndOccludedOnesAreQuieterAndLowPassed()
	{
		Boot();
		new GameObject("Rider").tag = "Player";
		GameObject go = Make("Birds", Vector3.zero, typeof(AudioLowPassFilter), typeof(AudioOcclusionObject), typeof(AmbOneShotManager));
		AmbOneShotManager amb = go.GetComponent<AmbOneShotManager>();
		amb.ambientOneShots = new[] { Clip("Bird", 0.05f) };
		amb.maxDelay = 0.05f;
		amb.useLpf = true;
		// Equal limits make every bird's cutoff exactly 8000.
		amb.minLpf = amb.maxLpf = 8000f;
		go.active = true;

		List<Vector3> places = new List<Vector3>();
		for (int i = 0; i < 300; i++)
		{
			Player.Frame();
			foreach (PooledAudioOneShot s in Birds())
			{
				places.Add(s.transform.position);
				Assert.Equal(8000f, s.GetComponent<AudioLowPassFilter>().cutoffFrequency);
			}
		}
		// Over 300 frames the birds must land on both sides of the player in x and behind it in z,
		// so positions are spread around the player and not fixed at one offset.
		Assert.Contains(places, p => p.x < 0);
		Assert.Contains(places, p => p.x > 0);
		Assert.Contains(places, p => p.z < 0);

		AudioOcclusionObject occlusion = go.GetComponent<AudioOcclusionObject>();
		occlusion.isOccluded = true;
		occlusion.volumePct = 0.5f;
		occlusion.lpfCutoff = 1000f;
		// Clearing the log first means only plays made while occluded are counted: volume 0.5 and
		// a cutoff of 1000.
		AudioSource.played.Clear();
		TestPlayer.RunUntil(() => AudioSource.played.Count > 0);
		Assert.Equal(new[] { 0.5f }, Volumes("Bird"));
		Assert.Contains(Birds(), b => b.audio.volume == 0.5f && b.GetComponent<AudioLowPassFilter>().cutoffFrequency == 1000f);
	}

	[Fact]
	public void ShellLoopsAndEmittersWithoutAFilterPlay()
	{
		Boot();
		QuietMusicBed();
		new GameObject("Rider").tag = "Player";
		// Unlike the previous test, the emitter has no low-pass filter or occlusion component, yet
		// birds must still play.
		GameObject birds = Make("Birds", Vector3.zero, typeof(AmbOneShotManager));
		birds.GetComponent<AmbOneShotManager>().ambientOneShots = new[] { Clip("Bird", 0.05f) };
		GameObject[] shells = { Make("Shell", Vector3.zero, typeof(AudioSource), typeof(AmbLoopManager)), Make("ShellNoFade", Vector3.zero, typeof(AudioSource), typeof(AmbLoopManager)) };
		foreach (GameObject go in shells)
		{
			AmbLoopManager amb = go.GetComponent<AmbLoopManager>();
			amb.isShellScene = true;
			// Only "Shell" fades in; "ShellNoFade" starts at full volume.
			amb.fadeIn = go.name == "Shell";
			amb.ambientLoop = "";
			Build.Set(amb, "ambientLoopCue", Clip(go.name, 2f));
			go.audio.playOnAwake = false;
		}
		birds.active = shells[0].active = shells[1].active = true;

		TestPlayer.RunUntil(() => shells[1].audio.isPlaying && shells[0].audio.isPlaying);
		Player.Wait(0.2f);
		// Partway through its fade the fading shell sits between 0.2 and 0.8, and 0.5 s later both
		// shells play at 1.
		Assert.InRange(shells[0].audio.volume, 0.2f, 0.8f);
		Player.Wait(0.5f);
		Assert.All(shells, s => Assert.True(s.audio.isPlaying && s.audio.volume == 1f));
		TestPlayer.RunUntil(() => Birds().Any());
		Assert.Empty(EngineLoop.exceptions);
	}

	static IEnumerable<PooledAudioOneShot> Birds()
	{
		// Playing Bird clips on pooled one-shots, used to find the emitter's sounds.
		return ((PooledAudioOneShot[])Object.FindObjectsOfType(typeof(PooledAudioOneShot))).Where(s => s.audio.isPlaying && s.audio.clip.name == "Bird");
	}

	[Fact]
	public void TriggerBoxesAndImpactsPlayTheirSounds()
	{
		Boot();
		GameObject gate = Make("Gate", Vector3.zero, typeof(SoundTrigger));
		SoundTrigger trigger = gate.GetComponent<SoundTrigger>();
		trigger.soundCue = new[] { Clip("Gate", 0.5f) };
		trigger.useSkaterVelocity = false;
		// With skater velocity off and equal volume limits, the gate logs exactly 0.7.
		trigger.minVol = trigger.maxVol = 0.7f;
		GameObject horn = Make("Horn", Vector3.zero, typeof(SoundTriggerBunny));
		horn.GetComponent<SoundTriggerBunny>().soundCue = new[] { Clip("Horn", 0.5f) };
		GameObject crate = Make("Crate", Vector3.zero, typeof(RigidBodySound));
		crate.GetComponent<RigidBodySound>().soundCue = new[] { Clip("Thud", 1f) };
		gate.active = horn.active = crate.active = true;
		Player.Frame();

		// The trigger and collision messages are sent directly to the components, without any
		// physics step.
		EngineLoop.SendMessage(trigger, "OnTriggerEnter", gate.collider);
		EngineLoop.SendMessage(horn.GetComponent<SoundTriggerBunny>(), "OnTriggerEnter", gate.collider);
		Collision hit = new Collision { relativeVelocity = new Vector3(0, 0, 15) };
		EngineLoop.SendMessage(crate.GetComponent<RigidBodySound>(), "OnCollisionEnter", hit);

		Assert.True(gate.audio.isPlaying);
		Assert.Equal(new[] { 0.7f }, Volumes("Gate"));
		// The horn plays as a pooled one-shot placed at the main camera.
		Assert.Contains((PooledAudioOneShot[])Object.FindObjectsOfType(typeof(PooledAudioOneShot)), s => s.audio.isPlaying && s.audio.clip.name == "Horn" && s.transform.position == Camera.main.transform.position);
		Assert.True(crate.audio.isPlaying);
		// An impact at relative speed 15 is expected to play at pitch 0.6 and volume 0.9.
		Assert.Equal(0.6f, crate.audio.pitch, 3);
		// A second impact while the first sounds plays over it as a one-shot.
		Player.Wait(0.3f);
		EngineLoop.SendMessage(crate.GetComponent<RigidBodySound>(), "OnCollisionEnter", hit);
		Assert.Equal(new[] { 0.9f, 0.9f }, Volumes("Thud"));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void TimedSequenceRepeatsAndDelayedEffectFadesInAfterItsWait()
	{
		Boot();
		GameObject clock = Make("Clock", Vector3.zero, typeof(TimedSequence));
		TimedSequence timed = clock.GetComponent<TimedSequence>();
		timed.soundCue = new[] { Clip("Tick", 0.1f) };
		timed.initialDelay = 0.2f;
		// Ticks start after 0.2 s and repeat every 0.5 s. About 1.45 s pass before the tick count
		// is read, covering ticks at 0.2, 0.7 and 1.2 s.
		timed.triggerTime = 0.5f;
		GameObject cues = Make("Chimes", Vector3.zero, typeof(AudioClipArray));
		cues.GetComponent<AudioClipArray>().soundCue = new[] { Clip("Chime", 3f) };
		// The clip array is registered in AssetManager so the effect can look it up.
		AssetManager.instance.assets["chimes"] = cues;
		GameObject chime = Make("Chime", Vector3.zero, typeof(DelayedSoundEffect));
		DelayedSoundEffect delayed = chime.GetComponent<DelayedSoundEffect>();
		delayed.soundEffect = "Chimes";
		delayed.minWaitTime = delayed.maxWaitTime = 0.5f;
		delayed.fadeIn = true;
		delayed.fadeInTime = 0.5f;
		clock.active = chime.active = true;

		TestPlayer.RunUntil(() => chime.audio.isPlaying);
		// The chime starts near silence, is about half volume 0.25 s into its 0.5 s fade, and is
		// full after that while its 3 s clip still plays.
		Assert.InRange(chime.audio.volume, 0f, 0.1f);
		Player.Wait(0.25f);
		Assert.InRange(chime.audio.volume, 0.4f, 0.6f);
		Player.Wait(0.7f);
		Assert.Equal(3, Volumes("Tick").Count);
		Assert.Single(Volumes("Chime"));
		Assert.True(chime.audio.volume >= 1f && chime.audio.isPlaying);
	}

	[Fact]
	public void ParticleSoundsPlayWhileEmittingFadeAfterAndOneShotPlaysOnEachActivation()
	{
		Boot();
		GameObject sparks = Make("Sparks", Vector3.zero, typeof(ParticleEmitter), typeof(ParticleEmitterSound));
		sparks.GetComponent<ParticleEmitterSound>().particleSound = new[] { Clip("Sizzle", 5f) };
		sparks.GetComponent<ParticleEmitterSound>().volume = 0.8f;
		GameObject smoke = Make("Smoke", Vector3.zero, typeof(ParticleSystem), typeof(ParticleSystemSound));
		smoke.GetComponent<ParticleSystemSound>().particleSound = new[] { Clip("Hiss", 5f) };
		GameObject pop = Make("Pop", Vector3.zero, typeof(ParticleSystemOneShotOnActive));
		pop.GetComponent<ParticleSystemOneShotOnActive>().soundCue = new[] { Clip("PopA", 0.1f), Clip("PopB", 0.1f) };
		sparks.active = smoke.active = pop.active = true;
		Player.Frames(2);

		Assert.True(sparks.audio.isPlaying && smoke.audio.isPlaying);
		Assert.Equal(new[] { 0.8f }, Volumes("Sizzle"));
		sparks.GetComponent<ParticleEmitter>().emit = false;
		smoke.GetComponent<ParticleSystem>().Stop();
		Player.Frames(30);
		// Thirty frames after emission stops, the sparks are expected between 0.4 and 0.6, and
		// both sources are silent 2 s later.
		Assert.InRange(sparks.audio.volume, 0.4f, 0.6f);
		Player.Wait(2f);
		Assert.False(sparks.audio.isPlaying || smoke.audio.isPlaying);

		pop.active = false;
		pop.active = true;
		pop.active = false;
		pop.active = true;
		// Across every Pop play the log must read exactly PopA then PopB.
		Assert.Equal(new[] { "PopA", "PopB" }, AudioSource.played.Select(p => p.Key).Where(n => n.StartsWith("Pop")));
	}

	[Fact]
	public void UiClicksAndChallengeCompletionPlayInTheInterfaceCategory()
	{
		BootToMainScreen();
		// Clears sounds played while the main screen came up, so the log starts with this test's
		// clicks.
		AudioSource.played.Clear();

		Click("BtnOptions");
		ChallengeManager.instance.SetScore("Tourist", 1000);

		// Opening options logs the hover and select sounds, then completing the challenge logs
		// ChallengeComplete at 0.7.
		Assert.Equal(new[] { "UIMouseOver", "UISelect", "ChallengeComplete" }, AudioSource.played.Select(p => p.Key));
		Assert.Equal(new[] { 0.7f }, Volumes("ChallengeComplete"));
		foreach (string clip in new[] { "UISelect", "ChallengeComplete" })
			Assert.Equal(SoundCategories.Interface, SoundManager.activeSoundCategories[SoundManager.activeSoundObjects.FindIndex(o => o.audio.clip != null && o.audio.clip.name == clip)]);
	}
}
