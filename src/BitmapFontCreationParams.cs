using UnityEngine;

/// <summary>
/// The look a font style was made with: its world size and the distance-field thresholds and
/// colours that BitmapTextRenderer takes over unless overrideFontStyle is set.
/// </summary>
[System.Serializable]
public class BitmapFontCreationParams
{
	public float scale;
	public float alphaMin;
	public float alphaMax;
	public float outlineMin;
	public float outlineMax;
	public Color color;
	public Color outlineColor;
}
