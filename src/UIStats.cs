/*
 * Lifetime statistics screen. On each enable it reads the saved totals and shows them along with
 * an average distance per game. Its back button returns to the main screen.
 */
using UnityEngine;

public class UIStats : MUIScreen
{
	private Progression progression;
	
	protected void Start() {
		if( !initialized ) {
			Init();
		}
		
		progression = Progression.instance;
		
		this["BtnGoBack"].AddClickCallback( OnBtnGoBackClicked );
    }

    void OnEnable(){
        // Values are read on enable only, so they reflect the totals saved before the screen
        // opened.
        this["DiamondsCurrentTotal"].SetText ( InventoryManager.instance.GetBaseCurrency().ToString() );
        
		this["TotalGamesTotal"].SetText(((int)SaveDataInterface.Get("TotalGamesTotal")).ToString());
        this["TotalDistanceTotal"].SetText(((int)SaveDataInterface.Get("TotalDistanceTotal")).ToString());
		this["TotalDiamondsTotal"].SetText(((int)SaveDataInterface.Get("TotalDiamondsTotal")).ToString());
		this["TotalFinishesTotal"].SetText(((int)SaveDataInterface.Get("TotalFinishesTotal")).ToString());
		this["TotalRoundVictories"].SetText(((int)SaveDataInterface.Get("TotalRoundVictories")).ToString());
		
		int totalGamesTotal = (int)SaveDataInterface.Get("TotalGamesTotal");
		// With no games the average shows "0" and no division happens; otherwise it is truncated,
		// so 2500 over 3 games shows 833.
		if (totalGamesTotal > 0) {
			int totalDistanceTotal = (int)SaveDataInterface.Get("TotalDistanceTotal");
			float avgDistance = (float)totalDistanceTotal / (float)totalGamesTotal;
			this["AvgDistance"].SetText( ((int)avgDistance).ToString() );
		} else {
			this["AvgDistance"].SetText( "0" );
		}
	}
	
	private void OnBtnGoBackClicked(MUIElement elem) {
		SetEnabled(false);
		progression.mainScreen.SetEnabled(true);
	}
}
