using System;

/// <summary>
/// Build settings; the game reads none of them, so the shipped file is empty.
/// </summary>
[Serializable]
public class BuildDataSettings
{
}
