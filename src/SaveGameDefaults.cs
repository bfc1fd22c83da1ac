/*
 * Static table of initial save values. Add lets other code register more keys but refuses any key
 * already present.
 */
using System.Collections.Generic;

public class SaveGameDefaults
{
	public static Dictionary<string, object> dictionary = new Dictionary<string, object>
	{
		{"PausedDateTime", (string.Empty)},
		{"TotalGamesTotal", 0},
		{"TotalDistanceTotal", 0},
		{"TotalDiamondsTotal", 0},
		{"TotalFinishesTotal", 0},
		{"TotalRoundVictories", 0},
		{"TotalNeedlesTotal", 0},
		{"TotalPowerupsTotal", 0},
		{"CurrentLeadboardId", 0}
	};

	public static void Add(string key, object value)
	{
		// A duplicate key logs an error and keeps the first value.
		if (dictionary.ContainsKey(key))
		{
			GeneratedPlugin.DebugLogError("You must have unique keys.  Check saveable classes and SaveGameDefaults dictionary for existing values");
			return;
		}
		dictionary[key] = value;
	}

}
