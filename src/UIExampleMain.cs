using UnityEngine;



/*
 *  This is the central hub of our example UI.  It changes screens by turning them off and on, etc.
 */
public class UIExampleMain : MonoBehaviour
{
	#region Singleton stuff
	/*
	 * This is a standard Singleton finder
	 * 
	 * if you are pulling a script from another game object, do something like this:
  	 * 
	        SomeClass var = SomeClass.instance;
	    
	    This will cause the binding to happen if there is an object with the script on it. 
	    To reference simple static variables, no instance is actually needed, but this is how custom GetAccessors work
	  
	 */
	private static UIExampleMain _instance;
	/// <summary>
	/// Found lazily with FindObjectOfType and then cached; a destroyed object compares equal to
	/// null, so the lookup runs again.
	/// </summary>
	public static UIExampleMain instance
	{
		get
		{
			// If _instance hasn't been set yet. (or the variable is cleaned for some reason)
    		if(UIExampleMain._instance == null)
    		{
      			// Set objManager to the script based on this object's type.  Useful for Singletons.
      			// You don't have to search the game world for stuff that already exists in the scene
      			// You know what object its attached to because of what type it is.  Converting it over
      			// So we grab the first object we can find that matches that is attached to an active object in the game world.
      			UIExampleMain._instance = FindObjectOfType(typeof(UIExampleMain)) as UIExampleMain;              
    		}
			// This is null when no active UIExampleMain exists, and callers that use it directly
			// would then throw.
			return UIExampleMain._instance;
		}
	}
	#endregion

	public UIButtonsScreen buttonsScreen;
	/// <summary>
	/// Every back button enables this screen, so it must be assigned in the inspector.
	/// </summary>
	public UIMainScreen mainScreen;		// Lol, main screen
	public UITextScreen textScreen;
	public UIAnchoringScreen anchoringScreen;
	public UIListsScreen listsScreen;
	public UIWindowsScreen windowsScreen;	// Example of using a window with MUI, its just a MUIScreen

	// Dialog box / window.  You might want to have this setup to have a generic dialog box you can show.
	public MUIScreen dialog;				
	/*
		Different ways to set up a dialog box, where a derived dialog class needs custom functionality,
		or the dialog you want to have set up generically with callbacks and info.
	*/
	public void SetupDialog(string title, string body, string button1, string button2)
	{
		// The call does nothing if no dialog is assigned.
		if(dialog == null) { return; }
		
		// Each text child is optional, and a missing or non-BitmapTextRenderer child is left
		// untouched.
		BitmapTextRenderer titleText = dialog["DialogTitleText"] as BitmapTextRenderer;	
		if(titleText != null)
		{
			titleText.text = title;
		}
		
		BitmapTextRenderer message = dialog["DialogMessageText"] as BitmapTextRenderer;
		if(message != null)
		{
			message.text = body;
		}
		
	}

}
