/*
 * Drives the title menu. Start wires each button to a handler. Most handlers hide this screen and
 * enable a sibling screen held by the shared Progression singleton; the shown sibling screens'
 * back buttons re-enable it. Play and Tutorial instead restart the World singleton and move the
 * bike camera into its game transition. The login and logged-in buttons are shown as a pair, and
 * wasLoggedIn records which one is up so MUIUpdate only touches them when the reported login state
 * changes.
 */
using UnityEngine;
using LitJson;

///This class contains specifically code required for the Main Screen (aka the big screen with a bike riding )
///on it that is shown when "Spin or Die" first loads
public class UIMainScreen : MUIScreen
{
	private Progression progression;
	
	/// <summary>
	/// Mirrors which of the two login buttons is shown; the update pass compares against it so the
	/// buttons swap only on a transition.
	/// </summary>
	bool wasLoggedIn = false;
	
	protected void Start() {
		// Outside play mode nothing is wired and the cached Progression stays null.
		if( !UnityEngine.Application.isPlaying ) {
			return;
		}
		
		if( !initialized ) {
			Init();
		}
		
		progression = Progression.instance;
		
		this["BtnPlay"].AddClickCallback( OnBtnPlayClicked );
		this["BtnObjectives"].AddClickCallback( OnBtnObjectivesClicked );
		this["BtnStore"].AddClickCallback( OnBtnStoreClicked );
		this["BtnOptions"].AddClickCallback( OnBtnOptionsClicked );
		this["BtnStats"].AddClickCallback( OnBtnStatsClicked );
		this["BtnAbout"].AddClickCallback( OnBtnAboutGameClicked );
		this["BtnMoreGames"].AddClickCallback( OnBtnMoreGamesClicked );
		this["BGButtonLoggedIn"].AddClickCallback( OnBtnShowOverlay );
		this["BGButtonLogin"].AddClickCallback( OnBtnShowOverlay );
		this["BtnTutorial"].AddClickCallback( OnBtnTutorialClicked );
		this["BtnMoments"].AddClickCallback( OnBtnMomentsClicked );
		
		// Any login state other than these three leaves both buttons and the flag as they were.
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
				// Example: the state turns from logged-out to logged-in while wasLoggedIn is
				// false, so the buttons swap once and the flag stops later frames from repeating
				// it.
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
	
	private void OnBtnPlayClicked(MUIElement elem){
		PlayGame();
	}
	
	private void OnBtnMomentsClicked(MUIElement elem){
		BGUser.ShowMoments();
	}

	/// <summary>
	/// Ignored while this component is disabled, so an advance input from elsewhere does not
	/// restart the world.
	/// </summary>
	private void OnMenuAdvance(){
		if(enabled)
			PlayGame();
	}

	private void PlayGame() {
		// Without a world there is nothing to start, so the menu stays up and enabled.
		if( World.instance == null ){
			return;
		}
		
		SetEnabled(false);
		
		// World.Restart counts each game, so TotalGamesTotal is 0 only before the first race.
		bool forceTutorial = (int) SaveDataInterface.Get("TotalGamesTotal") == 0;
		World.instance.SetTutorial(forceTutorial);
		World.instance.Restart();
		BikeCamera.instance.SetState(BikeCamera.State.TransToGame);
	}
	
	private void OnBtnTutorialClicked(MUIElement elem){
		if( World.instance == null ){
			return;
		}
		
		SetEnabled(false);
		
		// Unlike PlayGame, this forces the tutorial no matter how many games were played.
		World.instance.SetTutorial(true);
		World.instance.Restart();
		BikeCamera.instance.SetState(BikeCamera.State.TransToGame);
	}
	
	/// <summary>
	/// Most sibling-screen handlers follow one pattern: hide this menu, then enable the target
	/// screen held by Progression.
	/// </summary>
	private void OnBtnObjectivesClicked(MUIElement elem) {
		SetEnabled(false);
		progression.objectives.SetEnabled(true);
	}
	
	private void OnBtnStoreClicked(MUIElement elem) {
		SetEnabled(false);
		progression.store.SetEnabled(true);
	}
	
	private void OnBtnOptionsClicked(MUIElement elem) {
		SetEnabled(false);
		progression.options.SetEnabled(true);
	}
	
	private void OnBtnStatsClicked(MUIElement elem) {
		SetEnabled(false);
		progression.stats.SetEnabled(true);
	}
	
	private void OnBtnMoreGamesClicked(MUIElement elem) {
		SetEnabled(false);
		progression.moreGames.SetEnabled(true);
	}
	
	 private void OnBtnShowOverlay(MUIElement elem){
        Debug.Log ("Showing QuaveRex overlay");
		BGUser.ShowOverlay ();
    }
	
	private void OnBtnAboutGameClicked(MUIElement elem) {
		SetEnabled(false);
		progression.About.SetEnabled(true);
	}
	
}
