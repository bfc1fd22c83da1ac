/*
 * Serializable container whose entries array ChallengeManager.Init loads into its lookup tables.
 */
using System;

[Serializable]
public class ChallengeData
{
	public ChallengeEntry[] entries;
}
