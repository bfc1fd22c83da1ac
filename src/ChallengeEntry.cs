/*
 * One challenge row in a UI list, holding its icon, type, currency reward and score target.
 * Refresh fills a spawned template's heading and details tokens, picking the complete or
 * incomplete text from ChallengeManager's state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ChallengeEntry : ListEntryData
{
	[RequireType(typeof(Texture2D))]
	public AssetManagerRef icon;
	public ChallengeType type;
	public int currencyAwarded;
	public int requiredScore = 1;
	public string descriptionIncomplete = string.Empty;
	public string descriptionComplete = string.Empty;

	protected override Transform CreateIfValid()
	{
		return (Transform)UnityEngine.Object.Instantiate(AssetManager.instance.GetAsset<Transform>("ChallengeEntry"));
	}

	public override void Refresh(Transform t)
	{
		bool isComplete = ChallengeManager.instance.IsComplete(id);
		Dictionary<string,object> tokens = new Dictionary<string, object>();
		tokens["heading"] = displayName;
		tokens["details"] = isComplete ? descriptionComplete : descriptionIncomplete;
		Util.DoReplacements (t, tokens);

		MUIScreen screen = t.GetComponent<MUIScreen>();
		if (screen != null)
		{
			// The Complete element is enabled only once IsComplete reports that the stored score
			// equals requiredScore.
			screen["Complete"].SetEnabled(isComplete);
		}
	}

}
