using UnityEngine;

/// <summary>
/// One glyph of a BitmapFont. Regions have their origin at the top left of the page texture;
/// yOffset is the height of the glyph's bottom edge above the baseline (negative for descenders).
/// </summary>
[System.Serializable]
public class BitmapCharInfo
{
	public Rect UVRegion;
	public Rect region;
	public int xOffset;
	public int yOffset;
	public int xAdvance;
	public int Page;
}
