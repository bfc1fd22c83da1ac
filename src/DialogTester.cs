/*
 * Drives a dialog test: it waits for start-up, shows a status dialog for three seconds, closes it
 * by id, then twice opens four button dialogs in a row. Each DoDialog pushes the previous one onto
 * the list, so they come back last first as each is dismissed.
 */
using UnityEngine;
using System.Collections;

public class DialogTester : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		StartCoroutine( TestDialogs() );
	}
	
	IEnumerator TestDialogs()
	{
		// MasterObject sets this flag only at the end of its Start, so this polls once per frame.
		while( !MasterObject.initialized )
			yield return(0);
		
		int id = DialogManager.instance.DoStatusDialog( "Status test" );
		
		yield return new WaitForSeconds( 3f );
		
		DialogManager.instance.CloseDialog( id );

		
		for( int j = 0; j < 2; j++ )
		{
            DialogManager.instance.DoOneButtonDialog( "Solo one button", "One", new MUIClickCallback( OneButtonOk ) );
			DialogManager.instance.DoOneButtonDialog( "Custom one button", "One", new MUIClickCallback( OneButtonOk ), "OKAAY" );


			DialogManager.instance.DoTwoButtonDialog( "two button", "two", new MUIClickCallback( TwoButtonOk ) );
			DialogManager.instance.DoTwoButtonDialog( "two button", "two", new MUIClickCallback( TwoButtonOk ), "OKK", new MUIClickCallback( TwoButtonCancel ), "NOOO" );
		}
	}
	
	/// <summary>
	/// Each callback only logs which button was pressed.
	/// </summary>
	void OneButtonOk( MUIElement element )
	{
		GeneratedPlugin.DebugLog( "OneButtonOk" );
	}
	
	void TwoButtonOk( MUIElement element )
	{
		GeneratedPlugin.DebugLog( "TwoButtonOk" );
	}
	
	void TwoButtonCancel( MUIElement element )
	{
		GeneratedPlugin.DebugLog( "TwoButtonCancel" );
	}
}
