/*
 * Each test either boots the host game (BootToMainScreen, or Race for a running race) and drives
 * it with Do commands and Player frames, or resets the bare engine with EngineLoop.Reset, builds
 * inactive objects with Make, sets their fields, activates them and steps EngineLoop frames.
 * Private members of game classes are read by reflection with the Any flags. The screen size,
 * which one test changes on the process-wide engine, is put back afterwards.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestPlayer;

/// <summary>
/// The small components that scenes hold: each does its work in the host's scene that holds it, or
/// (world dressing and low-end switches, which no host scene holds) on objects set up here.
/// ButtonIconSwitcher's hint is in SdkTests; ChallengeNotifier's notice in ProgressTests.
/// </summary>
public class ComponentTests
{
	/// <summary>
	/// Reaches private and static members such as World's player field and RealTimeManager's
	/// Instance and realDeltaTime.
	/// </summary>
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// Reports a low-end graphics device, so scene objects can be run as on weak hardware.
	/// </summary>
	class LowEndIdentifier : SystemIdentifier
	{
		public override bool IsLowEndGraphicsDevice() { return true; }
	}

	/// <summary>A race after the first game, in the chase view.</summary>
	static void Race()
	{
		BootToMainScreen();
		SaveDataInterface.Set("TotalGamesTotal", 1);
		Do("click BtnPlay");
		// Waits for the camera's Game state so key presses reach a running race.
		TestPlayer.RunUntil(() => BikeCamera.instance.GetState() == BikeCamera.State.Game);
	}

	/// <summary>Frames on the bare engine (the objects set up here need no device).</summary>
	static void Wait(float seconds) { EngineLoop.Frames((int)System.Math.Round(seconds / EngineLoop.step)); }

	/// <summary>An inactive object on the bare engine, so fields can be set before its scripts wake.</summary>
	static GameObject Make(string name, params System.Type[] components)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		foreach (System.Type t in components) go.AddComponent(t);
		return go;
	}

	[Fact]
	public void BikePicksAFlipBookForEachEventAndTheBookSwapsItsMeshFrames()
	{
		Race();
		// After one RightArrow press exactly one FlipBook is expected active; waiting one
		// book.speed interval must show a different mesh frame.
		Transform rider = ((Component)World.instance.GetType().GetField("player", Any).GetValue(World.instance)).transform;
		Do("key RightArrow");
		FlipBook book = Assert.Single(rider.GetComponentsInChildren<FlipBook>(), b => b.gameObject.active);
		Assert.Equal("6_MoveRight", book.name);
		MeshFilter frame = Assert.Single(book.GetComponentsInChildren<MeshFilter>(), f => f.gameObject.active);
		Player.Wait(book.speed);
		Assert.NotSame(frame, Assert.Single(book.GetComponentsInChildren<MeshFilter>(), f => f.gameObject.active));
	}

	[Fact]
	public void MainScreenShowsTheVersion()
	{
		BootToMainScreen();
		Assert.Contains("VersionString: Ver. " + CurrentBundleVersion.version, Screen());
	}

	[Fact]
	public void TutorialPromptTurnsItselfOffAfterItsTime()
	{
		BootToMainScreen();
		UITutorial tutorial = Progression.instance.Tutorial;
		// The tutorial hides its prompts itself when it moves on after 3 s; here it waits longer.
		tutorial.maxTransStateTimer = 5f;
		Do("click BtnTutorial");
		Player.Wait(0.5f);
		Do("swipe right");
		// The swipe comes 0.5 s in; TutGreat is still up 2.9 s after it and gone 0.2 s later, so
		// the prompt hides about 3 s after the swipe, before the 5 s timer set above.
		Player.Wait(2.9f);
		Assert.True(Visible(tutorial["TutGreat"]));
		Player.Wait(0.2f);
		Assert.False(Visible(tutorial["TutGreat"]));
		Assert.False(Visible(tutorial["TutSwipeLeft"]));
	}

	[Fact]
	public void OptionsRowShowsTheDeviceButtonHintsOnlyWithTheDeviceAndTakesThemBack()
	{
		BootToMainScreen();
		Do("click BtnOptions");
		QuaveRexSlider row = Progression.instance.options["SliderMusic"].GetComponent<QuaveRexSlider>();
		GameObject general = QuaveRexScreenManager.instance.upDownIndicator.gameObject;
		// Nothing in src calls Activate or Deactivate, so the test calls them on the host's row.
		row.Activate();
		Assert.Equal(0, row.upIndicator.childCount);
		// Before "connect on" Activate adds no hint under upIndicator; with the device connected
		// it shows the three button icons and DONE and hides the general indicator, and Deactivate
		// removes the icons, empties backText and shows the general indicator again.
		Do("connect on");
		row.Activate();
		string shown = Screen();
		foreach (string hint in new[] { "BGButtonX(Clone)", "BGButtonY(Clone)", "BGButtonB(Clone)", "SliderMusicBackText: DONE" }) Assert.Contains(hint, shown);
		Assert.Equal("BGButtonX(Clone)", row.upIndicator.GetChild(0).name);
		Assert.False(general.active);
		row.Deactivate();
		Assert.DoesNotContain("BGButton", Screen());
		Assert.Equal("", row.backText.text);
		Assert.True(general.active);
	}

	[Fact]
	public void SystemIdentifierAnswersFromTheScreenAndLiftsTheShaderLimit()
	{
		// Set low first so the check below shows the identifier raising it to int.MaxValue during
		// boot.
		Shader.globalMaximumLOD = 200;
		BootToMainScreen();
		SystemIdentifier id = SystemIdentifier.instance;
		Assert.IsType<BikeSystemIdentifier>(id);
		Assert.Equal(int.MaxValue, Shader.globalMaximumLOD);
		Assert.False(id.IsLowEndGraphicsDevice() || id.IsLowMemoryDevice() || id.IsPhoneBestGuess());
		try
		{
			// Each row is width, height and expected kind: 0 none, 1 iPad, 2 retina, 3 the 3GS
			// size that also counts as a phone; for 960x640 only IsRetinaResolution is expected
			// true.
			foreach (int[] size in new[] { new[] { 1280, 720, 0 }, new[] { 1024, 768, 1 }, new[] { 960, 640, 2 }, new[] { 480, 320, 3 } })
			{
				UnityEngine.Screen.width = size[0];
				UnityEngine.Screen.height = size[1];
				Assert.Equal(new[] { size[2] == 1, size[2] == 2, size[2] == 3, size[2] == 3 }, new[] { id.IsIpadResolution(), id.IsRetinaResolution(), id.Is3GSResolution(), id.DeterminePhoneBestGuess() });
			}
		}
		finally
		{
			// The screen size is static, so it goes back to 1280x720, the first row's size, for
			// later tests.
			UnityEngine.Screen.width = 1280;
			UnityEngine.Screen.height = 720;
		}
	}

	[Fact]
	public void LowEndObjectHiderAndStopAnimationOnLowEndActOnlyOnALowEndDevice()
	{
		foreach (System.Type identifier in new[] { typeof(BikeSystemIdentifier), typeof(LowEndIdentifier) })
		{
			EngineLoop.Reset();
			GameObject[] scene = { Make("SystemIdentifier", identifier), Make("Tree"), Make("Hider", typeof(LowEndObjectHider)), Make("Flag", typeof(Animation), typeof(StopAnimationOnLowEnd)) };
			scene[1].tag = "hide_on_low_end";
			GameObject leaves = new GameObject("Leaves");
			leaves.transform.parent = scene[1].transform;
			// Leaves is parented while Tree is still inactive, then everything is activated
			// together and one frame runs; with LowEndIdentifier the tree, its child and the flag
			// animation are all expected off.
			foreach (GameObject go in scene) go.active = true;
			EngineLoop.Frame();
			bool shown = identifier == typeof(BikeSystemIdentifier);
			Assert.Equal(new[] { shown, shown, shown }, new[] { scene[1].active, leaves.active, scene[3].animation.enabled });
		}
	}

	[Fact]
	public void RealTimeManagerGivesTheFramesRealTimeAlsoWhilePaused()
	{
		Race();
		object manager = typeof(RealTimeManager).GetProperty("Instance", Any).GetValue(null);
		PropertyInfo delta = typeof(RealTimeManager).GetProperty("realDeltaTime", Any);
		Player.Frame();
		Assert.Equal(EngineLoop.step, (float)delta.GetValue(manager), 4);
		Do("click PauseButton");
		Player.Frame();
		// Time.Advance sets deltaTime to step * timeScale, so zero here means the pause set
		// timeScale to 0, while realDeltaTime still equals a full step, as realtimeSinceStartup
		// moves by the unscaled step.
		Assert.Equal(0f, Time.deltaTime);
		Assert.Equal(EngineLoop.step, (float)delta.GetValue(manager), 4);
	}

	[Fact]
	public void AnalyticsManagerSavesThePreferencesWhenTheApplicationPauses()
	{
		BootToMainScreen();
		PlayerPrefs.SetFloat("Music Volume", 0.25f);
		// The pause broadcast is expected to save the preferences, so the value is still there
		// after Restart.
		EngineLoop.Broadcast("OnApplicationPause", true);
		TestPlayer.Restart("game");
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("Music Volume", 1f));
	}

	[Fact]
	public void RotatorTurnsItsObjectEachFrame()
	{
		EngineLoop.Reset();
		Rotator rotator = Make("Spinner", typeof(Rotator)).GetComponent<Rotator>();
		rotator.angle = Vector3.up;
		rotator.speed = 2f;
		rotator.gameObject.active = true;
		EngineLoop.Frames(10);
		// Rotation is per frame, not per second: speed 2 over 10 frames gives 20 degrees about the
		// up axis whatever the step length.
		Assert.Equal(20f, rotator.transform.eulerAngles.y, 2);
	}

	[Fact]
	public void LightDiminisherFadesItsLightBetweenItsDistancesFromTheCamera()
	{
		EngineLoop.Reset();
		GameObject camera = Make("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		Light lamp = Make("Lamp", typeof(Light), typeof(LightDiminisher)).light;
		lamp.intensity = 0.8f;
		camera.active = lamp.gameObject.active = true;
		// The camera stays at the origin, so each distance is the lamp's z; at 25 the light is
		// halved to 0.4, at 5 it is back at 0.8, so intensity is worked from the original value
		// rather than the last one, and at 50 the light is off.
		foreach (float[] at in new[] { new[] { 25f, 0.4f }, new[] { 5f, 0.8f }, new[] { 50f, 0f } })
		{
			lamp.transform.position = new Vector3(0, 0, at[0]);
			EngineLoop.Frame();
			Assert.Equal(at[1] > 0, lamp.enabled);
			if (lamp.enabled) Assert.Equal(at[1], lamp.intensity, 4);
		}
	}

	[Fact]
	public void SlotSpeedFlowScrollsAndMaterialSorterReordersTheirRenderersOwnMaterial()
	{
		EngineLoop.Reset();
		Material shared = new Material((Shader)null);
		GameObject flow = Make("Flow", typeof(SlotSpeedFlow));
		Renderer strip = new GameObject("Strip").AddComponent<MeshRenderer>();
		strip.transform.parent = flow.transform;
		Renderer glass = Make("Glass", typeof(MeshRenderer), typeof(MaterialSorter)).renderer;
		strip.sharedMaterial = glass.sharedMaterial = shared;
		flow.active = glass.gameObject.active = true;
		Wait(0.5f);
		// Both components act on each renderer's own material copy: the strip's offset reaches 5
		// after 0.5 s and the glass queue 3001, while the shared material keeps offset zero and
		// queue 2000.
		Assert.Equal(5f, strip.material.GetTextureOffset("_MainTex").y, 3);
		Assert.Equal(3001, glass.material.renderQueue);
		Assert.Equal(Vector2.zero, shared.GetTextureOffset("_MainTex"));
		Assert.Equal(2000, shared.renderQueue);
	}

	[Fact]
	public void TriggerAnimHoldsItsFirstFrameAndHidesItsMeshesForItsDelayThenPlays()
	{
		EngineLoop.Reset();
		TriggerAnim trigger = Make("Pop", typeof(Animation), typeof(TriggerAnim)).GetComponent<TriggerAnim>();
		trigger.animation.AddClip(new AnimationClip { name = "PopUp", length = 2f }, "PopUp");
		trigger.animName = "PopUp";
		trigger.delay = 0.5f;
		MeshRenderer mesh = new GameObject("Mesh").AddComponent<MeshRenderer>();
		mesh.transform.parent = trigger.transform;
		trigger.gameObject.active = true;
		// Before the 0.5 s delay the clip already counts as playing but is held at time 0 with the
		// child mesh hidden; 0.3 s later the mesh shows and the clip has run about 0.2 s, with a
		// frame's slack either way.
		Wait(0.4f);
		Assert.True(trigger.animation.IsPlaying("PopUp"));
		Assert.Equal(0f, trigger.animation["PopUp"].time);
		Assert.False(mesh.enabled);
		Wait(0.3f);
		Assert.True(mesh.enabled);
		Assert.InRange(trigger.animation["PopUp"].time, 0.1f, 0.3f);
	}

	[Fact]
	public void ScreenEffectTextPlaysItsClipsOrSkipsThemWithoutAnAnimation()
	{
		foreach (bool animated in new[] { true, false })
		{
			EngineLoop.Reset();
			GameObject banner = animated ? Make("Banner", typeof(ScreenEffect), typeof(Animation), typeof(ScreenEffectText)) : Make("Banner", typeof(ScreenEffect), typeof(ScreenEffectText));
			if (animated) banner.animation.AddClip(new AnimationClip { name = "On", length = 1f }, "On");
			banner.active = true;
			ScreenEffectText text = banner.GetComponent<ScreenEffect>().GetText();
			text.onAnim = text.offBadAnim = text.offGoodAnim = "On";
			// All three calls run on both variants; without an Animation component they must not
			// throw and the on clip counts as complete at once, while the 1 s clip is still
			// running.
			text.PlayOffBadAnim();
			text.PlayOffGoodAnim();
			text.PlayOnAnim();
			Assert.Equal(!animated, text.IsOnAnimComplete());
		}
	}

	[Fact]
	public void DelayedEmitterStartStartsItsEmitterAfterItsDelay()
	{
		EngineLoop.Reset();
		GameObject sparks = Make("Sparks", typeof(ParticleEmitter), typeof(DelayedEmitterStart));
		sparks.GetComponent<DelayedEmitterStart>().delay = 0.5f;
		sparks.active = true;
		// 0.4 s falls short of the 0.5 s delay, and 0.6 s in all is past it.
		Wait(0.4f);
		Assert.False(sparks.GetComponent<ParticleEmitter>().emit);
		Wait(0.2f);
		Assert.True(sparks.GetComponent<ParticleEmitter>().emit);
	}

	[Fact]
	public void AudioSourceCollectorPausesAndResumesOnlyTheSourcesThatWerePlaying()
	{
		BootToMainScreen();
		AudioSource music = ((SpinOrDieMusicPlayer)Object.FindObjectOfType(typeof(SpinOrDieMusicPlayer))).audio;
		AudioSource engine = new GameObject("Engine").AddComponent<AudioSource>(), idle = new GameObject("Idle").AddComponent<AudioSource>();
		engine.clip = AudioClip.Create("Engine", 5f);
		idle.clip = AudioClip.Create("Thud", 1f);
		engine.Play();
		AudioSourceCollector.AddSource(engine);
		AudioSourceCollector.AddSource(idle);
		Player.Wait(0.5f);
		AudioSourceCollector.PauseAll();
		Assert.False(music.isPlaying || engine.isPlaying);
		// The music player resumes its own track at once; the engine stays paused at its time.
		Player.Frame();
		Assert.True(music.isPlaying);
		float musicAt = music.time;
		// PlayAll leaves the music's position as it was, resumes engine at the 0.5 s where it
		// paused, and does not start idle, which was not playing when paused.
		AudioSourceCollector.PlayAll();
		Assert.Equal(musicAt, music.time, 3);
		Assert.True(engine.isPlaying);
		Assert.Equal(0.5f, engine.time, 2);
		Assert.False(idle.isPlaying);
	}
}
