/*
 * Shows a notification and pays the challenge's currency reward each time ChallengeManager raises
 * challengeCompleted; Start subscribes DoChallengeNotification to that static event.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeNotifier : MonoBehaviour
{
	private const string NotificationPrefabName = "ChallengeEntry";

	public static ChallengeNotifier instance
	{
		get 
		{
			return Singleton<ChallengeNotifier>.instance;
		}
	}

	public void Start()
	{
		// Rewards are paid only through this handler.
		ChallengeManager.challengeCompleted += (DoChallengeNotification);
	}

	public void DoChallengeNotification(ChallengeEntry entry)
	{
        // The tokens use the same heading and details keys that ChallengeEntry.Refresh fills.
        Dictionary<string, object> pairs = new Dictionary<string, object>();
        pairs["heading"] = entry.displayName;
        pairs["details"] = entry.descriptionIncomplete;
		NotificationManager.instance.DoNotification(NotificationPrefabName, pairs);
		InventoryManager.instance.AddBaseCurrency(entry.currencyAwarded);
	}
}
