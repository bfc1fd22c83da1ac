using System;

/// <summary>
/// Settings for asking the player for a review; the game reads none of them, so the shipped file is empty.
/// </summary>
[Serializable]
public class ReviewSettingsData
{
}
