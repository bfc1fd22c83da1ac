/*
 * Tracks a progress score and a completion flag for each challenge, keyed by integer id and by
 * display name. Init builds the id and name tables from the loaded challenge JSON, and nothing is
 * scored until it finishes. Load then restores scores from the save dictionary and recomputes the
 * flags. AddScore and SetScore clamp and store a score, then raise challengeUpdated on progress,
 * or raise challengeCompleted and save once the target is reached. The name-based overloads do
 * nothing for challenges already flagged complete, and Save writes the scores back under the
 * ChallengeData key as a string-keyed Hashtable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class ChallengeManager : Saveable
{
	const string SAVE_DATA_KEY = "ChallengeData";

	public AudioClip challengeComplete;

	private static bool isInitialized = false;
	/// <summary>
	/// Holds the stored score for each challenge id. It stays null until AddDefaults or Load
	/// assigns it, and GetScore reads it directly.
	/// </summary>
	public static Dictionary<int, int> challengeSaveDataDict = null;
	static Dictionary<int, ChallengeEntry> challenges = new Dictionary<int, ChallengeEntry>();
	static Dictionary<string, int> challengesNames = new Dictionary<string, int>();
	/// <summary>
	/// Holds a completion flag for each display name; the name-based AddScore and SetScore check it
	/// before doing any work.
	/// </summary>
	static Dictionary<string, bool> challengesCompleted = new Dictionary<string, bool>();
	public delegate void ChallengeCompleted(ChallengeEntry entry);
	public delegate void ChallengeUpdated(ChallengeEntry entry, int score);

	public static event ChallengeUpdated challengeUpdated;
	public static event ChallengeCompleted challengeCompleted;

	public static ChallengeManager instance
	{
		get 
		{
			return Singleton<ChallengeManager>.instance;
		}
	}

	public override void Init ()
	{
		ChallengeData data = (ChallengeData)JsonManager.JsonData[JsonAssetDictionary.CHALLENGE_DATA];
		if(data == null)
		{
			Debug.LogError("unable to get " + JsonAssetDictionary.CHALLENGE_DATA);
			return;
		}

		challenges.Clear();
		for (int i=0; i<data.entries.Length; ++i)
		{
			// A repeated id returns before isInitialized is set, so every later score call stays a
			// no-op.
			if (challenges.ContainsKey(data.entries[i].id))
			{
					Debug.LogError("duplicate id found for challenge with id " + data.entries[i].id + ", .... aborting.");
					return;
			}
			challenges.Add(data.entries[i].id, data.entries[i]);
		}

		foreach (KeyValuePair<int, ChallengeEntry> pair in challenges)
		{
			challengesNames[pair.Value.displayName] = pair.Key;
			// IsComplete returns false here because isInitialized is still false, so every
			// challenge starts marked incomplete until Load reads the saved scores.
			challengesCompleted[pair.Value.displayName] = IsComplete(pair.Key);
		}

		isInitialized = true;
	}

	public bool IsComplete(int id)
	{
		if (!isInitialized)
		{
			return false;
		}

		if (!challenges.ContainsKey(id))
		{
			return false;
		}
		// Equality is enough because SetScore clamps scores to the range 0 to requiredScore. For
		// example, requiredScore 5 with a stored score of 5 counts as complete.
		return (GetScore(id) == challenges[id].requiredScore);
	}

	public void AddScore(string displayName, int deltaScore)
	{
		if (!isInitialized)
		{
			return;
		}

		if (challengesCompleted[displayName]) return;
		AddScore(GetIdFromDisplayName(displayName), deltaScore);
	}

	public void AddScore(int id, int deltaScore)
	{
		if (!isInitialized)
		{
			return;
		}
		SetScore(id, GetScore(id) + deltaScore);
	}

	public void SetScore(string displayName, int newScore)
	{
		if (!isInitialized)
		{
			return;
		}

		if (challengesCompleted[displayName]) return;
		SetScore (GetIdFromDisplayName(displayName), newScore);
	}

	public void SetScore(int id, int newScore)
	{
		if (!isInitialized)
		{
			return;
		}

		// Example: requiredScore 3, current score 2 and delta 4 give newScore 6, which clamps to 3
		// and completes the challenge; a negative result clamps to 0.
		int score = Mathf.Clamp(newScore, 0, challenges[id].requiredScore);
		// An unchanged score returns early, so no event fires and nothing is saved.
		if (score == GetScore(id))
		{
			return;
		}
		challengeSaveDataDict[id] = score;

		if (score == challenges[id].requiredScore)
		{
			// The sound is played only when a listener is attached; the flag and the save happen
			// either way.
			challengesCompleted[challenges[id].displayName] = true;
			if (challengeCompleted != null)
			{
				challengeCompleted(challenges[id]);
				if (challengeComplete != null && MUISounds.instance != null)
				{
					MUISounds.instance.PlayUISound(challengeComplete, 0.7f);
				}
			}
			SaveDataInterface.Save();
		}
		else if (challengeUpdated != null)
		{
			challengeUpdated(challenges[id], score);
		}
	}

	public int GetScore(int id)
	{
		if (challengeSaveDataDict.ContainsKey(id))
		{
			return challengeSaveDataDict[id];
		}
		return 0;
	}

	int GetIdFromDisplayName(string displayName)
	{
		if (!challengesNames.ContainsKey(displayName))
		{
			Debug.LogError("unable to find challenge " + displayName);
			return -1;
		}
		return challengesNames[displayName];
	}

	public override void AddDefaults()
	{
		challengeSaveDataDict = new Dictionary<int, int>() ;
		AddDictionaryValue(SAVE_DATA_KEY, ConvertToHashtable(challengeSaveDataDict));
	}

	public override void Save()
	{
		SetDictionaryValue(SAVE_DATA_KEY, ConvertToHashtable(challengeSaveDataDict));
	}

	public override void Load()
	{
		// Load replaces the whole dictionary and then refreshes the name-keyed flags. It must
		// follow Init for those flags to reflect saved scores, because IsComplete returns false
		// before then.
		challengeSaveDataDict = ConvertToDictionary((Hashtable)GetDictionaryValue(SAVE_DATA_KEY));
		foreach (KeyValuePair<int, ChallengeEntry> pair in challenges)
		{
			challengesCompleted[pair.Value.displayName] = IsComplete(pair.Key);
		}
	}

	Hashtable ConvertToHashtable(Dictionary<int, int> dictionary)
	{
		Hashtable returnValue = new Hashtable();

		foreach (KeyValuePair<int,int> pair in dictionary)
		{
			// Keys become strings, so id 12 with score 3 is stored as "12" mapped to 3;
			// ConvertToDictionary parses them back.
			returnValue[pair.Key.ToString()] = pair.Value;
		}
		return returnValue;
	}

	Dictionary<int, int> ConvertToDictionary(Hashtable hashtable)
	{
		Dictionary<int,int> returnValue = new Dictionary<int,int>();
		
		foreach (DictionaryEntry pair in hashtable)
		{
			// Convert.ToInt32 parses the string key and converts the boxed value, whatever numeric
			// type the save data holds.
			returnValue[Convert.ToInt32(pair.Key)] = Convert.ToInt32(pair.Value);
		}
		return returnValue;
	}
}
