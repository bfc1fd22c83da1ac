/*
 * Closes notifications on a timer. Update times how long the same dialog stays active and, after
 * NotificationTime seconds, discards it and opens the next listed one.
 */
using UnityEngine;

public class NotificationManager : DialogManagerBase
{
    public float NotificationTime = 2f;
    protected DialogData currentNotification;
    private float currentNotificationTime = 0;

    #region Singleton transition
    public static NotificationManager instance
    {
        get
        {
            return Singleton<NotificationManager>.instance;
        }
    }
    #endregion


    private void Update()
    {
        if (activeDialog != null)
        {
            // A newly active dialog resets the timer, and counting starts the next frame; with the
            // 2 second default it closes after just over two seconds.
            if (currentNotification == activeDialog)
            {
                currentNotificationTime += Time.deltaTime;
                if (currentNotificationTime > NotificationTime)
                {
                    CloseDialog(true);
                    Refresh();
                }
            }
            else
            {
                currentNotification = activeDialog;
                currentNotificationTime = 0f;
            }
        }
    }
}
