using System;

/// <summary>
/// Automatic build settings; the game reads none of them, so the shipped file is empty.
/// </summary>
[Serializable]
public class AutobuildData
{
}
