/*
 * Back-only screen: its one button hides it and re-enables the main screen through the shared
 * Progression.
 */
using UnityEngine;

public class UIOptions : MUIScreen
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
	}
}
