/*
 * Pause overlay shown during a race. OnEnable fills in currency, distance, place and elapsed time
 * from the World singleton. The buttons resume, restart or quit to the main menu, and each
 * unpauses the world first. The login buttons use the same wasLoggedIn pairing as the main screen:
 * they are set once in Start and then swapped by MUIUpdate only when the login state changes.
 */
using UnityEngine;
using LitJson;

public class UIPauseMenu : MUIScreen {
	bool wasLoggedIn = false;
	
	protected void Start() {
		if( !initialized ) {
			Init();
		}
		
		this["BtnResume"].AddClickCallback( OnResumeClicked );
		this["BtnRestart"].AddClickCallback( OnRestartClicked );
		this["BtnMainMenu"].AddClickCallback( OnMainMenuClicked );
		this["BGButtonLoggedIn"].AddClickCallback( OnBtnShowOverlay );
		this["BGButtonLogin"].AddClickCallback( OnBtnShowOverlay );
		
		switch( BGUser.loginState ){
			case "logged-in":
				this["BGButtonLogin"].SetEnabled(false);
				this["BGButtonLoggedIn"].SetEnabled(true);
				wasLoggedIn = true;
				break;
			case "logged-out":
			case "logged-in-expired":
				this["BGButtonLogin"].SetEnabled(true);
				this["BGButtonLoggedIn"].SetEnabled(false);
				wasLoggedIn = false;
				break;
		}
	}
	
	void OnEnable(){
        // Read once per enable, so these values stay fixed while the menu is open; World.instance
        // and its player must exist by then.
        this["DiamondsCurrentTotal"].SetText ( InventoryManager.instance.GetBaseCurrency().ToString() );
        this["CurrentDistanceTotal"].SetText(((int)World.instance.player.rpdistance).ToString());
		
        // Place counts the player after the ghosts ahead of them. Example: 4 ghosts with 2 past
        // the player reads "3 / 5".
        this["CurrentPlace"].SetText( (World.instance.ghostsPastPlayer+1).ToString() + " / " + (World.instance.ghosts.Count+1).ToString() );
		
		// The elapsed seconds are turned into display text by FormattedTimeString.
		float timeFloat = World.instance.GetCurrentTime();
		string timeString = FormattedTimeString.GetStringForSeconds( timeFloat );
        this["CurrentTime"].SetText( timeString );
	}
	
	private void OnResumeClicked( MUIElement elem ) {
		World.instance.UnPause();
		SetEnabled( false );
		Progression.instance.inGame.SetEnabled( true );
	}
	
	/// <summary>
	/// Unpause first so the restarted world does not start paused.
	/// </summary>
	private void OnRestartClicked( MUIElement elem ) {
		World.instance.UnPause();
		World.instance.Restart();
		SetEnabled( false );
		Progression.instance.inGame.SetEnabled( true );
	}
	
	private void OnMainMenuClicked( MUIElement elem ) {
		// Unpause comes first here too, so a world quit from pause is not left paused.
		World.instance.UnPause();
        SetEnabled(false);
		// Track 0 is set on both routes back to the menu, here and in the results screen, while
		// the results screen's restart picks track 1.
		SpinOrDieMusicPlayer.instance.track = 0;
		World.instance.StopWorld();
        Progression.instance.mainScreen.SetEnabled(true);
		// The main screen is enabled and the in-game screen disabled together, then the camera
		// returns to its menu state.
		Progression.instance.inGame.SetEnabled(false);
		BikeCamera.instance.SetState(BikeCamera.State.Menu);
	}
	
	private void OnBtnShowOverlay(MUIElement elem){
        Debug.Log ("Showing QuaveRex overlay");
		BGUser.ShowOverlay ();
    }
	
	/// Update the user's login state
	///
	/// Unity Messages invoked:
	/// * Update
	public override void MUIUpdate()
    {
		base.MUIUpdate();
		
		if( !UnityEngine.Application.isPlaying || !gameObject.active ){
			return;
		}
		
		switch( BGUser.loginState ){
			case "logged-in":
				if( !wasLoggedIn ){
					this["BGButtonLogin"].SetEnabled(false);
					this["BGButtonLoggedIn"].SetEnabled(true);
					wasLoggedIn = true;
				}
				break;
			case "logged-out":
			case "logged-in-expired":
				if( wasLoggedIn ){
					this["BGButtonLogin"].SetEnabled(true);
					this["BGButtonLoggedIn"].SetEnabled(false);
					wasLoggedIn = false;
				}
				break;
		}
    }
}
