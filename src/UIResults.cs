/*
 * Shows the end-of-race results. SetupResults computes the score, records a ghost, updates the
 * saved lifetime totals and reports the score to the leaderboard service. The reply's callback
 * runs SetUpResultsContinue, which fills the list and scrolls to the player's row. OnEnable stops
 * the world and turns motion blur on. Update counts the timer down to play the results sound after
 * 0.3 s and to turn the blur off once the list is built. OnDisable clears the list and cancels a
 * pending report.
 */
using System;
using UnityEngine;
using System.IO;
using LitJson;

public class UIResults : MUIScreen
{
	/// <summary>
	/// Row prefab taken from Pool by createEntry, once per leaderboard entry.
	/// </summary>
	public Transform listPrefab;
	
	private Progression progression;
	/// <summary>
	/// Found among the children the first time results are set up and reused after that; if none
	/// exists, SetUpResultsContinue logs an error and builds nothing.
	/// </summary>
	private MUIList list = null;
	// Used to give it time to bleed in before starting audio.
	private float timer = 0.3f;
	
	public GameObject MotionBlur;
	
	public AudioClip resultsOn;
	/// <summary>
	/// Set once the results sound has fired for this showing, so it plays once per enable; cleared
	/// in OnDisable.
	/// </summary>
	bool isPlaying;
	
	bool wasLoggedIn = false;
	
	/// <summary>
	/// For cancelling the BG posting qualification score
	/// </summary>
    BGUser.BGCancel cancelReportScore;
	
	/// <summary>
	/// Cleared on restart and on return to the menu.
	/// </summary>
	internal static bool did_rank = false;

    /// <summary>
    /// Set when the leaderboard list is built; together with the timer it gates turning off the
    /// motion blur.
    /// </summary>
    bool results_done = false;

    protected override void Awake() {
        base.Awake();
        
        if( !initialized ) {
            Init();
        }
        
        progression = Progression.instance;
        
        this["Retry"].AddClickCallback( OnRestartClicked );
        this["MainMenu"].AddClickCallback( OnMainMenuClicked );
        this["Store"].AddClickCallback( OnBtnStoreClicked );
        timer = 0.3f;
    }

    void Start() {
        timer = 0.3f;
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



    void Update() {
		if( !UnityEngine.Application.isPlaying ) {
			return;
		}
		
		// The timer starts at 0.3 on enable, so it crosses 0 after 0.3 s (sound) and -0.45 after
		// 0.75 s (blur may turn off).
		timer -= Time.deltaTime;

        if( !ShouldShowCreateMoment() ) {
            this["Store"].SetEnabled(false);
        }

        // Refreshed every frame from World's globalTimeSpan.
        this["NextRaceVar"].SetText( World.instance.globalTimeSpan.ToString() );

		//turn off the motion blur off after it's faded out
		if( timer < -0.45f && results_done ) {
			MotionBlur.SetActiveRecursively(false);
		}

        // isPlaying blocks repeats until the object goes inactive or OnDisable clears it.
        if( gameObject.active && !isPlaying && timer < 0 ) {
            isPlaying = true;
            SoundManager.PlayOneShot(resultsOn, Camera.mainCamera.transform.position, 1.0f, 1.0f, 0);
            Debug.Log( "Sound should have played" );
        } else if( !gameObject.active && isPlaying ) {
            isPlaying = false;
        }
        
        if( gameObject.active ){
            // Same transition-only login button swap as the other screens, done here only while
            // the object is active.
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

    void OnEnable() {
        if( !UnityEngine.Application.isPlaying ) {
            return;
        }

        progression = Progression.instance;

		// Stopping the world and switching to track 0 here means any path that shows this screen
		// ends the race and its music.
		World.instance.StopWorld();
		SpinOrDieMusicPlayer.instance.track = 0;
		// Turned on for the fade-in; Update turns it off once both the timer and results_done
		// allow.
		MotionBlur.SetActiveRecursively(true);
		timer = 0.3f;
        results_done = false;
	}
	
	/// <summary>
	/// Leaving before the leaderboard reply arrives cancels it, so the callback gets null and does
	/// not fill the list.
	/// </summary>
	void OnDisable(){
		if( !UnityEngine.Application.isPlaying ) {
			return;
		}
		
		isPlaying = false;
		if( list != null ) {
			list.Clear();
		}
		//End the qualification score reporting
		if( cancelReportScore != null ){
			Debug.Log( "Cancelling leaderboard request, because the user advanced out of the results screen before it finished." );
			cancelReportScore.Cancel();
		}
	}

    private void OnRestartClicked(MUIElement elem) {
        Debug.Log( "OnRestartClicked:" );
        Debug.Log( "usedHeapSize:" + UnityEngine.Profiler.usedHeapSize.ToString( "N0" ) );
        Debug.Log( "GetTotalMemory: " + System.GC.GetTotalMemory(true) );
        RestartGame();
    }
	
	private void OnMenuAdvance() {
		if(enabled)
			RestartGame();
	}
	
	/// <summary>
	/// Clearing crashed lets Restart go ahead after a death.
	/// </summary>
	private void RestartGame() {
		// Track 1 is selected before the world restarts.
		SpinOrDieMusicPlayer.instance.track = 1;
		
        // Force Restart on death
        World.instance.player.crashed = false;
		World.instance.Restart();
		SetEnabled( false );
		did_rank = false;
	}
	
    private void OnMainMenuClicked(MUIElement elem) {
        SetEnabled(false);
		World.instance.StopWorld();
        Progression.instance.mainScreen.SetEnabled(true);
        progression.inGame.SetEnabled(false);
        BikeCamera.instance.SetState( BikeCamera.State.Menu );
		did_rank = false;
    }
	
	private void OnBtnStoreClicked(MUIElement elem) {
        // This button creates the current moment through World; it does not open the store screen.
        World.instance.GetCurrentBGMoment().create();
    }
	
	private bool ShouldShowCreateMoment() {
		return true;
	}
	
	///<summary>
	///Updates the win/loss screen to reflect what the user has achieved in his/her last run
    /// victory - if the user won (reached the finish line)
	///</summary>
	public void SetupResults( bool victory ) {
        // ShouldShowCreateMoment returns true, so the button is shown here and Update never hides
        // it.
        this["Store"].SetEnabled( ShouldShowCreateMoment() );
		
		int distance = (int)World.instance.player.end_distance;
		
		// Reuse the list if already found; otherwise search the children.
		if( list == null ) {
			list = (MUIList)GetComponentInChildren( typeof(MUIList) );
		} else {
	        list.Clear();
		}
		Debug.Log( "highScoreNeedsUpdate" );
		
		MemoryStream stream = new MemoryStream();
		
		// Score is the whole-number distance plus, on a win, the time bonus bonus_factor /
		// victoryTime. Example: distance 1500, bonus_factor 6000 and victoryTime 30 give end_bonus
		// 200 and score 1700. A victoryTime of 0 or less skips the division, so end_bonus keeps
		// whatever value it already held.
		int score = distance;
		if( victory ){
			float victoryTime = World.instance.player.replay.victoryTime;
			if( victoryTime > 0 ) {
				World.instance.player.end_bonus = World.instance.player.bonus_factor / victoryTime;
			}
			score += (int)World.instance.player.end_bonus;
		}
		
		string screenName = BGUser.bgUserInfo.screenName;
		// A null screen name becomes empty so the ghost still gets a label.
		if (screenName == null)
			screenName = string.Empty;

        // The trimmed replay becomes a ghost tagged with the player's screen name.
        World.instance.AddGhost(World.instance.player.replay.trim(),screenName);
        
		// Needs end_bonus set.
		HandleBonusDisplay();
		// The run's coins are shown and added to the spendable currency; further down they are
		// also added to the lifetime total.
		this["DiamondsCurrentTotal"].SetText ( World.instance.player.coinCount.ToString() );
		InventoryManager.instance.AddBaseCurrency(World.instance.player.coinCount);
		
		// Each lifetime stat is read, increased and written back, and Save runs once after all of
		// them. A win adds one to both victories and finishes.
		int totalRoundVictories = (int)SaveDataInterface.Get("TotalRoundVictories");
		if( victory ) {
			SaveDataInterface.Set("TotalRoundVictories", totalRoundVictories+1);
			int totalFinishesTotal = (int)SaveDataInterface.Get("TotalFinishesTotal");
			SaveDataInterface.Set("TotalFinishesTotal", totalFinishesTotal+1);
		}
	
		int totalBBsEarned = World.instance.player.coinCount;
		int totalBBsTotal = (int)SaveDataInterface.Get("TotalDiamondsTotal");
		SaveDataInterface.Set("TotalDiamondsTotal", totalBBsEarned+totalBBsTotal);

		int roundDist = (int)World.instance.player.end_distance;
		int totalDist = (int)SaveDataInterface.Get("TotalDistanceTotal");
		SaveDataInterface.Set("TotalDistanceTotal", roundDist+totalDist);
		
        int roundNeedles = World.instance.threadingTheNeedle;
        int totalNeedles = (int)SaveDataInterface.Get("TotalNeedlesTotal");
        SaveDataInterface.Set("TotalNeedlesTotal", roundNeedles+totalNeedles);
        
		SaveDataInterface.Save();
		
		//Send qualification score of local run
		cancelReportScore = BGUser.ReportScore( score, ""+score, null, delegate(BGUser.BGLeaderboard leaderboard){
			cancelReportScore = null;
            World.instance.completeReplay();
            if (leaderboard == null || leaderboard.wasCancelled)
				return;
			
			Debug.Log("The ReportScore request completed.");
			
			SetUpResultsContinue( victory, score, leaderboard );
		});
	}
	
	private void SetUpResultsContinue( bool victory, int score, BGUser.BGLeaderboard leaderboard ){
        // Set before the list check, so the blur can fade out even when no list is found.
        results_done = true;
		if( list == null ) {
			list = (MUIList)GetComponentInChildren( typeof(MUIList) );
		} else {
	        list.Clear();
		}
		
		if( list == null ) {
			Debug.LogError( "No MUILIST object found! Add one!" );
			return;
		}
		
		
		double finalScore = score;
		int playerIndex = -1;
		// Find the player's existing row by user id; the first match wins.
		for(int j = 0; j < leaderboard.entries.Count; j++){
			BGUser.BGLeaderboardEntry element = leaderboard.entries[j];
			if(  element.userId == BGUser.bgUserInfo.userId ) {
				playerIndex = j;
				break;
			}
		}
		
		BGUser.BGLeaderboardEntry playerEntry = null;
		if( playerIndex != -1	){
			playerEntry = leaderboard.entries[playerIndex];
		}
		
		// A new row is added when the player has no row or the run's score differs from the stored
		// one; an equal score reuses the stored row as playerEntry. The new row is labelled "Your
		// Current Run" when the player was absent or the run is lower, and "YOUR NEW BEST!"
		// otherwise.
		if( playerIndex == -1 || leaderboard.entries[playerIndex].score != finalScore ){
			BGUser.BGLeaderboardEntry entry = new BGUser.BGLeaderboardEntry();
			entry.userId = BGUser.bgUserInfo.userId;
			if( playerIndex == -1 || finalScore < leaderboard.entries[playerIndex].score )
				entry.username = "Your Current Run";
			else
				entry.username = "YOUR NEW BEST!";
			
			entry.score = finalScore;
			entry.scoreText = finalScore.ToString( "0" );
			playerEntry = entry;
			
			//See where the entry should go
			int index = leaderboard.entries.Count;
			// Scanning downward leaves index at the lowest position whose score the run meets or
			// beats, or at Count if there is none. Example: scores 900, 500, 200 with a run of 600
			// give index 1, between 900 and 500.
			for( int j = leaderboard.entries.Count - 1; j >= 0; j-- ){
				if( entry.score >= leaderboard.entries[j].score ){
					index = j;
				}
			}
			
			leaderboard.entries.Insert( index, entry );
		}
		
		int rank = 1;
		for( int j = 0; j < leaderboard.entries.Count; j++ ){
			BGUser.BGLeaderboardEntry element = leaderboard.entries[j];
			// The displayed rank is the position after insertion, so rows below an inserted run
			// shift down by one.
			MUIScreen entry = createEntry( element.username, j+1 );
			if( entry == null ) {
				// A row the pool could not supply is skipped, but its number is still consumed, so
				// numbering stays tied to position.
				continue;
			}
			entry["Time"].SetText( element.scoreText );
			
			if( element == playerEntry ){
				// Scrolls so the player's row sits a little below the top. Example: row index 5 of
				// 20 gives (5 - 1.75) / 20 = 0.1625; the first two rows give a negative value,
				// which is clamped to 0.
				float pos = (j-1.75f) / leaderboard.entries.Count;
				if( pos < 0 )
					pos = 0;
				list.SetScrollValue( pos );
				Debug.Log( "list.SetScrollValue: " + pos );
			}
		}
	}
	
	/// <summary>
	/// Shows distance, bonus and their sum, using end_distance and end_bonus as they stand, each
	/// cut to a whole number.
	/// </summary>
	private void HandleBonusDisplay() {
		int bonus = (int)World.instance.player.end_bonus;
		this["Distance"].SetText( ((int)World.instance.player.end_distance).ToString() );
		this["TimeBonus"].SetText( bonus.ToString() );
		this["TotalScore"].SetText( (bonus + (int)World.instance.player.end_distance).ToString() );
	}
	
	/// <summary>
	/// Takes a row from Pool, adds it to the list, and fills in its name and rank; returns null,
	/// before anything is added, when Pool gives nothing.
	/// </summary>
	private MUIScreen createEntry( string name, int rank ) {
		Transform t = Pool.Instantiate(listPrefab, Vector3.zero, Quaternion.identity);
		
		if( t == null ) {
			return null;
		}
		
		list.AddListElement( t.gameObject );
		
		MUIScreen screen = (MUIScreen)t.gameObject.GetComponent( typeof(MUIScreen) );
		screen["Name"].SetText( name );
		screen["Rank"].SetText( rank.ToString() );
		screen["ResultsElemBackgroundActive"].SetAlpha(1);
		float num_offset = -258.4f;
		// The number badge widens and shifts right by 12 for each extra digit: one digit gives
		// scale 0.75 at -258.4, two digits 1.1 at -246.4, and three or more 1.45 at -234.4.
		if(rank < 10){
			screen["numberBG"].localScale.x = .75f;
			screen["numberBG"].transform.position = new Vector3(num_offset, screen["numberBG"].transform.position.y, screen["numberBG"].transform.position.z);
		}
		else if(rank < 100){
			screen["numberBG"].localScale.x = 1.1f;
			screen["numberBG"].transform.position = new Vector3(num_offset +12, screen["numberBG"].transform.position.y, screen["numberBG"].transform.position.z);
		}
		else{
			screen["numberBG"].localScale.x = 1.45f;
			screen["numberBG"].transform.position = new Vector3(num_offset +24, screen["numberBG"].transform.position.y, screen["numberBG"].transform.position.z);
		}
				
		return screen;
	}
	
	 private void OnBtnShowOverlay(MUIElement elem){
        Debug.Log ("Showing QuaveRex overlay");
		BGUser.ShowOverlay ();
    }
	
}
