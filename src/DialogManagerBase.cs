/*
 * Keeps one active dialog plus a list of waiting or set-aside dialogs, each a DialogData holding
 * prefab name, id and replacement data, and while shown its pooled instance and MUIElement.
 * DoDialog replaces whatever is on screen and pushes the old dialog back onto the list;
 * DoNotification instead waits behind an active one. OpenDialog instantiates from the pool and
 * applies the replacements, and OpenNextDialog takes the last list entry, so the list acts as a
 * stack. Ids come from one static counter shared by every subclass.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogData
{
    public string prefabName;
    /// <summary>
    /// Stays -1 until DoDialog or DoNotification assigns an id.
    /// </summary>
    public int id = -1;

    public Transform transform;
    public Transform prefab;
    public MUIElement element;
    public Dictionary<string, object> replacementData;
}

public class DialogManagerBase : MonoBehaviour
{
    /// <summary>
    /// Once the list grows past this, its oldest entry at index 0 is dropped.
    /// </summary>
    private const int MAX_NUMBER_OF_DIALOGS = 20;

    protected DialogData activeDialog;
    private List<DialogData> dialogList = new List<DialogData>();

    #region Dialog data
    /// <summary>
    /// Static, so DialogManager and NotificationManager draw ids from the same counter.
    /// </summary>
    private static int lastId = 0;
    #endregion


    #region Public methods
    /// <summary>
    /// Closing the active dialog discards it for good and opens nothing; a listed dialog is only
    /// removed, first match only. An unknown id does nothing.
    /// </summary>
    public void CloseDialog( int id )
    {
        if (activeDialog != null && activeDialog.id == id)
        {
            CloseDialog(true);
        }
        else
        {
            for (int i = 0; i < dialogList.Count; i++)
            {
                if (dialogList[i].id == id)
                {
                    dialogList.RemoveAt(i);
                    break;
                }
            }
        }
    }

    public int DoNotification( string prefabName, Dictionary<string, object> data )
    {
        // Example: with lastId 4 the notification gets id 5 and lastId becomes 5.
        int id = lastId + 1;

        DialogData dialog = new DialogData();
        dialog.prefabName = prefabName;
        dialog.replacementData = data;
		dialog.id = id;

        // With a dialog showing, the notification waits in the list until Refresh or a wrapped
        // button opens it.
        if (activeDialog != null)
        {
            dialogList.Add(dialog);
        }
        else
        {
            OpenDialog(dialog);
        }
        lastId = id;

        return id;
    }

    public int DoDialog(string prefabName, Dictionary<string, object> data)
    {
        // Passing false puts the displaced dialog back on the list, so it reopens once the new one
        // closes.
        CloseDialog(false);

        // Mathf.Max keeps ids at 1 or above.
        int id = Mathf.Max(1, lastId + 1);

        DialogData dialog = new DialogData();
        dialog.prefabName = prefabName;
        dialog.replacementData = data;
        dialog.id = id;

        // If the prefab is missing, OpenDialog opens the next listed dialog instead, yet this id
        // is still returned.
        OpenDialog(dialog);
        lastId = id;

        return id;
    }

    public void UpdateDialogData(int id, string key, object val)
    {
        // The active dialog is redrawn at once; a listed dialog only stores the value, which is
        // applied when it is reopened.
        if (activeDialog != null && activeDialog.id == id)
        {
            activeDialog.replacementData[key] = val;
            DoReplacementsDialog(activeDialog.element.transform, activeDialog.replacementData);
        }
        else
        {
            for (int i = 0; i < dialogList.Count; i++)
            {
                if (dialogList[i].id == id)
                {
                    dialogList[i].replacementData[key] = val;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// true discards the dialog and false keeps it on the list; either way nothing is shown until
    /// Refresh.
    /// </summary>
    public void CloseDialog(bool closeForever)
    {
        CloseDialog(activeDialog, closeForever);
        activeDialog = null;
    }
    public void Refresh()
    {
        if (activeDialog == null)
        {
            OpenNextDialog();
        }
    }
    #endregion

    #region Private methods

    private void CloseDialog( DialogData dialog, bool closeForever )
    {
        if (dialog == null)
            return;

        // The set-aside dialog goes to the end of the list, so OpenNextDialog reopens it first.
        // Example: adding a 21st entry drops the entry at index 0.
        if (!closeForever)
        {
            dialogList.Add(dialog);
            if (dialogList.Count > MAX_NUMBER_OF_DIALOGS)
            {
                dialogList.RemoveAt(0);
            }
        }

        // Clearing element and transform makes a later reopen build a new pooled instance.
        dialog.element.SetEnabled(false);
        dialog.element = null;

		Pool.Destroy( dialog.transform.gameObject, dialog.prefab );
        dialog.transform = null;
    }

    protected void OpenDialog(DialogData data)
    {
        Transform prefab = AssetManager.instance.GetAsset<Transform>( data.prefabName );
        // A dialog whose asset is missing is not kept; control passes to the next listed dialog.
        if( prefab == null )
        {
            OpenNextDialog();
            return;
        }

        data.prefab = prefab;

        data.transform = Pool.Instantiate( prefab, prefab.position, prefab.rotation );
        data.element = data.transform.GetComponent<MUIElement>();
        data.element.SetEnabled(true);
        // Callbacks are cleared before the replacements install the new button callbacks.
        data.element.ClearCallbacksRecursively();

        DoReplacementsDialog(data.element.transform, data.replacementData);

        // set this last, so that the Update function uses fully initialized data properly.
        activeDialog = data;
    }

    protected void OpenNextDialog()
    {
        if( dialogList.Count > 0 )
        {
            // Takes the most recently added entry.
            DialogData data = dialogList[ dialogList.Count - 1 ];
            dialogList.Remove( data );
            OpenDialog( data );
        }
    }

    #endregion

    public static void DoReplacementsDialog( Transform t, Dictionary<string, object> replacements )
    {
        // Wrap each MUIButton's callback so the dialog is closed first and the next queued one opened afterwards.
        foreach( object objReplacement in replacements.Values )
        {
            // Only exact ButtonReplacementData values are wrapped; every value must be non-null,
            // since GetType is called on each.
            if( objReplacement.GetType() == typeof( MUIButton.ButtonReplacementData ) )
            {
                MUIButton.ButtonReplacementData rep = (MUIButton.ButtonReplacementData)objReplacement;
                MUIClickCallback callback = rep.callback;
                // Order matters: closing first frees the slot, so a callback that opens its own
                // dialog shows it, and Refresh then does nothing because a dialog is active.
                rep.callback = ( elem ) =>
                {
                    DialogManager.instance.CloseDialog( true );
                    if( callback != null )
                        callback( elem );
                    DialogManager.instance.Refresh();
                };
            }
        }

        Util.DoReplacements( t, replacements );
    }

    public bool DialogActive()
    {
        // True while any dialog is active.
        return ( activeDialog == null ) ? false : true;
    }
}
