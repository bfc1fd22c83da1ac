using System;

/// <summary>
/// Headings for the data lists; no list shows a heading row, so the shipped file is empty.
/// </summary>
[Serializable]
public class ListHeadingData
{
}
