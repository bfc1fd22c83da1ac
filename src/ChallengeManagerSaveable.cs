/*
 * Keeps challenge scores in a Hashtable keyed by the id's decimal string and moves that table in
 * and out of the save dictionary under the ChallengeData key. AddDefaults or Load must assign the
 * table before GetScore, SetScore or ContainsKey run.
 */
using System;
using System.Collections;

public class ChallengeManagerSaveable : Saveable
{
	const string SAVE_DATA_KEY = "ChallengeData";

	public static Hashtable challengeSaveData = null;

	public static ChallengeManagerSaveable instance
	{
		get 
		{
			return Singleton<ChallengeManagerSaveable>.instance;
		}
	}

	public override void AddDefaults()
	{
		challengeSaveData = new Hashtable() ;
		AddDictionaryValue(SAVE_DATA_KEY, challengeSaveData);
	}
	
	public override void Save()
	{
		SetDictionaryValue(SAVE_DATA_KEY, challengeSaveData);
	}
	
	public override void Load()
	{
		challengeSaveData = (Hashtable)GetDictionaryValue(SAVE_DATA_KEY);
	}

	public int GetScore(int id)
	{
		string key = id.ToString();
		if (challengeSaveData.ContainsKey(key))
		{
			// Convert.ToInt32 turns the boxed stored value into an int, and an absent key reads as
			// 0.
			return Convert.ToInt32(challengeSaveData[key]);
		}
		return 0;
	}

	public void SetScore(int id, int score)
	{
		string key = id.ToString();
		if (challengeSaveData.ContainsKey(key))
		{
			challengeSaveData[key] = score;
		}
		else
		{
			challengeSaveData.Add(key, score);
		}
	}

	public bool ContainsKey(int id)
	{
		string key = id.ToString();
		return challengeSaveData.ContainsKey(key);
	}
}
