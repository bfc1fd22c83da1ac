using System;

/// <summary>
/// Analytics settings; the game reads none of them, so the shipped file is empty.
/// </summary>
[Serializable]
public class AnalyticsSettingsData
{
}
