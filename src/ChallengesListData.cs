using System;

/// <summary>
/// The rows of the objectives list, in order, as references to their challenges.
/// </summary>
[Serializable]
public class ChallengesListData
{
	public ManagedEntryRef[] entries;
}
