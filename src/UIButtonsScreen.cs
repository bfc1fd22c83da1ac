using UnityEngine;

/*
 * Any screens you add to your game have to derive from MUIScreen
 */
public class UIButtonsScreen : MUIScreen {
	
	// Hold this so we can get back to the main screen flow
	UIExampleMain mainUI = null;	
	
	/// <summary>
	/// The flag keeps Init from running twice, and the named lookups below need Init to have run
	/// first.
	/// </summary>
	protected void Start()
	{
		if (!this.initialized) {
			Init();
		}
		
		// Save this so we can get back to the main screen
		mainUI = UIExampleMain.instance;
		
		// All six buttons are passed as one group, and each name must resolve to a child element.
		MUIUtils.MakeRadioGroup(
			new MUIElement[] {
				this["BtnA"],
				this["BtnB"],
				this["BtnC"],
				this["BtnD"],
				this["BtnE"],
				this["BtnF"],
			}
		);
		
		// Each toggle is set up on its own, outside the radio group.
		MUIUtils.MakeToggle(this["TglBtnA"]);
		MUIUtils.MakeToggle(this["TglBtnB"]);
		MUIUtils.MakeToggle(this["TglBtnC"]);		
		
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
		SetEnabled(false);
		mainUI.mainScreen.SetEnabled(true);
	}	

	
	
}
