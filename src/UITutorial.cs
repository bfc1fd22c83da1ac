/*
 * Runs an on-screen riding tutorial as a timed state machine driven by MUIUpdate, advancing when
 * the expected BikeEvent kind arrives through SetEventKind. It picks one of two element arrays
 * depending on whether the device is connected, and swaps sets whenever that status changes. Each
 * success or timeout goes through SwitchState twice: once to enter Transition, then again after
 * maxTransStateTimer to apply the next step. After the final step it leaves tutorial mode and
 * opens either the in-game screen or the main menu.
 */
using UnityEngine;

public class UITutorial : MUIScreen {
	/// <summary>
	/// Order matters: the prompt for a state is elements[2 + (int)state], so SwipeRight uses index
	/// 2, SwipeLeft 3, Tap 4 and HoldAndTurn 5.
	/// </summary>
	enum TutorialState {SwipeRight, SwipeLeft, Tap, HoldAndTurn, Done, Transition};
	internal float stateTimer;
	public MUIElement[] RegularElements;
	public MUIElement[] BGelements;
	/// <summary>
	/// Active set: index 0 is shown on success, index 1 on timeout, and later indices are the
	/// per-state prompts.
	/// </summary>
	MUIElement[] elements;
	bool is_in_goji_mode = false;
	bool goji_toggle;
	TutorialState state;
	TutorialState nextState;
	public float maxStateTime = 10.0f;
	public float maxTransStateTimer = 3.0f;
	bool has_started = false;
	bool gotHold = false;
	bool gotRight = false;
	bool gotLeft = false;
	/// <summary>
	/// Static so outside code can post input through SetEventKind; it is reset to Brake on every
	/// init but not cleared after a match.
	/// </summary>
	internal static BikeEvent.Kind curEventKind = BikeEvent.Kind.Brake;

	public void OnEnable(){

		Debug.Log("UITutorial OnEnable");

		if (Progression.StaticLorlaLioDevice && Progression.StaticLorlaLioDevice.isConnected() || QuaveRexScreenManager.editorTesting) {
			TutorialInit (true);
		} else {
			TutorialInit (false);
		}

	}

	/// <summary>
	/// Hides both sets and restarts from SwipeRight, so a connection change mid-tutorial restarts
	/// progress from the first step.
	/// </summary>
	void TutorialInit(bool goji_mode){
		if (goji_mode) {

			elements = BGelements;
			foreach(MUIElement elem in RegularElements){
				elem.SetEnabled(false);				
			}
			is_in_goji_mode = true;

		} else {

			elements = RegularElements;
			foreach(MUIElement elem in BGelements){
				elem.SetEnabled(false);				
			}
			is_in_goji_mode = false;
		}
		stateTimer = 0;
		has_started = false;
		state = TutorialState.SwipeRight;
		nextState = TutorialState.SwipeRight;
		foreach (MUIElement elem in elements)
			elem.SetEnabled(false);
		curEventKind = BikeEvent.Kind.Brake;
	}

	void Start(){
	}
	
	void Update () {
	}

	internal static void SetEventKind(BikeEvent.Kind kind)
	{
		curEventKind = kind;
	}

	public override void MUIUpdate() {
		if (!Application.isPlaying) {
			return;
		}

		if(World.instance == null || World.instance.player == null || !World.instance.tutorial_mode){
			return;
		}

		// Unlike OnEnable, this check ignores editorTesting.
		if (Progression.StaticLorlaLioDevice && Progression.StaticLorlaLioDevice.isConnected() && !is_in_goji_mode) {

			TutorialInit(true);

		} else if (Progression.StaticLorlaLioDevice == null || !Progression.StaticLorlaLioDevice.isConnected()) {
			if (is_in_goji_mode) {

				TutorialInit(false);
			}
			
		}
		
		base.MUIUpdate();

		// Shows the SwipeRight prompt only once world time passes 0.1, and skips the state machine
		// until then.
		if (!has_started) {
			if (World.instance != null && World.instance.GetCurrentTime () > 0.1f) {
				has_started = true;
				elements [2].SetEnabled (true);
			} else {
				return;
			}
		}
		switch (state) {

		case TutorialState.SwipeRight:
			if (curEventKind == BikeEvent.Kind.MoveRight) {
				elements [0].SetEnabled (true);
				elements [2].SetEnabled (false);
				SwitchState (TutorialState.SwipeLeft);
			} else if (stateTimer >= maxStateTime) {
				elements [1].SetEnabled (true);
				elements [2].SetEnabled (false);
				SwitchState (TutorialState.SwipeRight);
				World.instance.StartWorld ();
			} else {
				stateTimer += Time.deltaTime;
			}
			break;
		case TutorialState.SwipeLeft:
			if (curEventKind == BikeEvent.Kind.MoveLeft) {
				elements [0].SetEnabled (true);
				elements [2].SetEnabled (false);
				SwitchState (TutorialState.Tap);
			} else if (stateTimer >= maxStateTime) {
				elements [1].SetEnabled (true);
				elements [2].SetEnabled (false);
				SwitchState (TutorialState.SwipeLeft);
				World.instance.StartWorld ();
			} else {
				stateTimer += Time.deltaTime;
			}
			break;
			
		case TutorialState.Tap:
			// Either a velocity above 40 or a Pedal event completes this step.
			if (World.instance.player.currentVelocityFromHw > 40) {
				elements [0].SetEnabled (true);
				elements [2].SetEnabled (false);
				SwitchState (TutorialState.Done);
			} else if (curEventKind == BikeEvent.Kind.Pedal) {
				elements [0].SetEnabled (true);
				elements [2].SetEnabled (false);
				if (Progression.StaticLorlaLioDevice && Progression.StaticLorlaLioDevice.isConnected() || QuaveRexScreenManager.editorTesting) {
					SwitchState (TutorialState.Done);
				} else {
					SwitchState (TutorialState.Done);
				}
			} else if (stateTimer >= maxStateTime) {
				elements [1].SetEnabled (true);
				elements [2].SetEnabled (false);
				SwitchState (TutorialState.Tap);
				World.instance.StartWorld ();
			} else {
				stateTimer += Time.deltaTime;
			}
			break;
		case TutorialState.HoldAndTurn:
			// The three flags build up across frames; the step completes on whichever event sets
			// the last of them.
			if (curEventKind == BikeEvent.Kind.Brake) {
				gotHold = true;
				if (gotHold && gotRight && gotLeft) {
					elements [0].SetEnabled (true);
					elements [2].SetEnabled (false);
					SwitchState (TutorialState.Done);
				}
			} else if (curEventKind == BikeEvent.Kind.MoveRight) {
				gotRight = true;
				if (gotHold && gotRight && gotLeft) {
					elements [0].SetEnabled (true);
					elements [2].SetEnabled (false);
					SwitchState (TutorialState.Done);
				}
			} else if (curEventKind == BikeEvent.Kind.MoveLeft) {
				gotLeft = true;
				if (gotHold && gotRight && gotLeft) {
					elements [0].SetEnabled (true);
					elements [2].SetEnabled (false);
					SwitchState (TutorialState.Done);
				}
			} else if (stateTimer >= maxStateTime) {
				elements [1].SetEnabled (true);
				elements [2].SetEnabled (false);
				SwitchState (TutorialState.Tap);
				gotHold = false;
				gotRight = false;
				gotLeft = false;
				World.instance.StartWorld ();
			} else {
				stateTimer += Time.deltaTime;
			}
			break;
		case TutorialState.Transition:
			if (stateTimer >= maxTransStateTimer) {
				SwitchState (nextState);
			} else {
				stateTimer += Time.deltaTime;
			}
			break;

			
		}

	}


	/// <summary>
	/// Called in two phases. From a normal state, it hides that state's prompt and records
	/// new_state as nextState. From Transition, it applies nextState; the new_state argument is
	/// only used when nextState is not Done.
	/// </summary>
	void SwitchState(TutorialState new_state){
		stateTimer = 0;
		if (state == TutorialState.Transition) {
			//switch state
			if (nextState == TutorialState.Done) {
				World.instance.tutorial_mode = false;
				SetEnabled (false);
				// A value of exactly 1 starts play in the game screen; any other count returns to
				// the menu.
				int totalGamesPlayed = (int)SaveDataInterface.Get ("TotalGamesTotal");
				if (totalGamesPlayed == 1) { // one game played
					Progression.instance.inGame.SetEnabled (true);
					World.instance.StartWorld ();
					
				} else {
					SpinOrDieMusicPlayer.instance.track = 0;
					World.instance.StopWorld ();
					Progression.instance.mainScreen.SetEnabled (true);
					BikeCamera.instance.SetState (BikeCamera.State.Menu);
				}
				gotHold = false;
				gotRight = false;
				gotLeft = false;
				// Resetting here means a later OnEnable or re-init starts cleanly even without
				// TutorialInit.
				state = TutorialState.SwipeRight;
			} else {
				state = new_state;
				elements [0].SetEnabled (false);
				elements [1].SetEnabled (false);
				// For example, nextState SwipeLeft (1) enables elements[3].
				elements [2 + (int)state].SetEnabled (true);
				World.instance.StartWorld ();
			}
		} else { 
			elements [2 + (int)state].SetEnabled (false);
			state = TutorialState.Transition;
			nextState = new_state;
			
		}
	}
}
