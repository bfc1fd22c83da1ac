using UnityEngine;

/*
 * Any screens you add to your game have to derive from MUIScreen
 */
public class UIAnchoringScreen : MUIScreen {
	
	// Hold this so we can get back to the main screen flow
	UIExampleMain mainUI = null;	
	
	/// <summary>
	/// The flag keeps Init from running twice if it already ran before Start.
	/// </summary>
	protected void Start()
	{
		if (!this.initialized) {
			Init();
		}
		
		// Save this so we can get back to the main screen
		mainUI = UIExampleMain.instance;
		
		// In the init we setup all child elements (by name).  I cache the back button into a variable
		// for convenience, for this example make the back button "Back" and it will come back detected.
		// 
		this["BtnGoBack"].AddClickCallback( new MUIClickCallback(OnBtnGoBackClicked) );
	}
	
	/*
	 * If the back button of main screen is pressed then turn off this screen and turn back on main screen
	 */
	private void OnBtnGoBackClicked(MUIElement elem)
	{
		// mainUI is set in Start, so this needs Start to have run and a UIExampleMain in the
		// scene.
		SetEnabled(false);
		mainUI.mainScreen.SetEnabled(true);
	}
	
	
}
