/*
 * Back-only screen that returns to the main screen and logs heap and managed memory on the way;
 * GC.GetTotalMemory(true) forces a collection before measuring, so each click pays for a full
 * collection.
 */
using UnityEngine;

public class UIObjectives : MUIScreen
{
	private Progression progression;
	
	protected void Start() {
		if( !initialized ) {
			Init();
		}
		
		progression = Progression.instance;
		
		this["BtnGoBack"].AddClickCallback( OnBtnGoBackClicked );
	}
	
	private void OnBtnGoBackClicked(MUIElement elem) {
		SetEnabled(false);
		progression.mainScreen.SetEnabled(true);
		
		Debug.Log( "OnBtnGoBackClicked:" );
		Debug.Log( "usedHeapSize:" + UnityEngine.Profiler.usedHeapSize.ToString( "N0" ) );
		Debug.Log( "GetTotalMemory: " + System.GC.GetTotalMemory(true) );
	}
}
