/*
 * Builds standard dialogs on top of the base dialog queue. Init registers the three configured
 * prefabs with the asset manager and keeps their names. Each Do method packs message, title,
 * button callbacks and button texts into a string-keyed dictionary and passes it to DoDialog,
 * which sets aside any dialog on screen, opens the new one and returns its id. WaitForDialog gives
 * callers a coroutine that ends once no dialog is active.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DialogManager : DialogManagerBase
{
	#region Dialog prefabs
	public Transform StatusDialogPrefab;
	public Transform OneButtonDialogPrefab;
	public Transform TwoButtonDialogPrefab;
	
	private string StatusDialogName;
	private string OneButtonDialogName;
	private string TwoButtonDialogName;
	#endregion
	
	public static DialogManager instance
	{
		get {
			return Singleton<DialogManager>.instance;
		}
	}
	
	/// <summary>
	/// Init runs only once; later calls return at once. A null prefab leaves its name unset, and
	/// the matching Do method then passes that unset name to DoDialog.
	/// </summary>
	private bool isInitialized = false;
	public void Init()
	{
		if( isInitialized )
			return;
		
		if( StatusDialogPrefab != null )
			StatusDialogName = Util.GetNameAndPutInAssetManager( StatusDialogPrefab );
		
		if( OneButtonDialogPrefab != null )
			OneButtonDialogName = Util.GetNameAndPutInAssetManager( OneButtonDialogPrefab );
		
		if( TwoButtonDialogPrefab != null )
			TwoButtonDialogName = Util.GetNameAndPutInAssetManager( TwoButtonDialogPrefab );
		
		isInitialized = true;
	}
	
	#region Do dialogs
	public int DoStatusDialog( string message )
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		// The status dialog carries only a message and no button data, so nothing here closes it;
		// callers close it by id.
		data[ "message" ] = message;
		
		return DoDialog( StatusDialogName, data );
	}
	
	public int DoOneButtonDialog( string message, string title, MUIClickCallback dialogOKCallback )
	{
		return DoOneButtonDialog( message, title, dialogOKCallback, "OK" );
    }

    public int DoOneButtonDialog( string message, string title, MUIClickCallback dialogOKCallback, string okayButtonText )
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["message"] = message;
        data["title"] = title;
        // DoReplacementsDialog wraps this callback, so pressing the button closes the dialog, runs
        // the callback, then opens the next listed dialog.
        data["ok_button"] = new MUIButton.ButtonReplacementData( dialogOKCallback, null );
        data["okbuttontext"] = okayButtonText;

        return DoDialog(OneButtonDialogName, data);
    }
	
	public int DoTwoButtonDialog( string message, string title, MUIClickCallback dialogOKCallback )
	{
		// No cancel callback is given, but the wrapper still closes the dialog and refreshes when
		// cancel is pressed.
		return DoTwoButtonDialog( message, title, dialogOKCallback, "OK", null, "Cancel" );
	}

    public int DoTwoButtonDialog(string message, string title, MUIClickCallback dialogOKCallback, string okayButtonText, MUIClickCallback dialogCanceledCallback, string cancelButtonText)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["message"] = message;
        data["title"] = title;
        data["ok_button"] = new MUIButton.ButtonReplacementData( dialogOKCallback, null );
        data["okbuttontext"] = okayButtonText;
        data["cancel_button"] = new MUIButton.ButtonReplacementData( dialogCanceledCallback, null );
        data["cancelbuttontext"] = cancelButtonText;

        return DoDialog(TwoButtonDialogName, data);
    }
	
	#endregion
	
	/// <summary>
	/// Yields one frame per loop while activeDialog is set, so the coroutine ends on the first
	/// frame with no dialog.
	/// </summary>
	IEnumerator DialogWaiter()
	{
		while( activeDialog != null )
		{
			yield return (0);
		}
	}

    /// <summary>
    /// Yield the returned Coroutine to resume only after the current dialog is gone.
    /// </summary>
    public Coroutine WaitForDialog()
	{
		return StartCoroutine( DialogWaiter() );
	}
}
