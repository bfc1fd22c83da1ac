using UnityEngine;

/*
 * Any screens you add to your game have to derive from MUIScreen
 */
public class UIWindowsScreen : MUIScreen {
	
	// Hold this so we can get back to the main screen flow
	UIExampleMain mainUI = null;	
	
	protected void Start()
	{
		// The flag keeps Init from running twice, and the named lookups below need Init to have
		// run first.
		if (!this.initialized) {
			Init();
		}
		
		// Save this so we can get back to the main screen
		mainUI = UIExampleMain.instance;
		
		// In the init we setup all child elements (by name).
		// 
		// You should know what "BtnGoBack" is by know
		this["BtnGoBack"].AddClickCallback( new MUIClickCallback(OnBtnGoBackClicked) );
		
		// "MUIScreen" is derived from "MUIElement", so we can cast the
		// classes back to MUIScreen which is what the window is.
		// "TestWindow" is an MUIScreen and we are calling it. 
		// We are actually setting the new window size here
		this["BtnButton400x500"].AddClickCallback( new MUIClickCallback(OnBtn400x500Clicked) );
		// Each button sets a fixed size, so clicking it again changes nothing.
		this["BtnButton500x300"].AddClickCallback( new MUIClickCallback(OnBtn500x300Clicked) );
	}
	
	/*
	 * Set new window size
	 */
	private void OnBtn400x500Clicked(MUIElement elem)
	{
		// The as-cast yields null if TestWindow is not an MUIScreen, and the resize is then
		// skipped.
		MUIScreen ms = (this["TestWindow"] as MUIScreen);
		if(ms != null)
		{
			ms.boundsWidth = 400;
			ms.boundsHeight = 500;
		}
	}
	
	/*
	 * Set new window size
	 */
	private void OnBtn500x300Clicked(MUIElement elem)
	{
		// Same null check as above, so a non-screen TestWindow is left alone.
		MUIScreen ms = (this["TestWindow"] as MUIScreen);
		if(ms != null)
		{
			ms.boundsWidth = 500;
			ms.boundsHeight = 300;
		}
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
