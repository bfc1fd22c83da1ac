using UnityEngine;

/// <summary>
/// Where each texture asset sits on a shared atlas sheet: names[i] covers texCoords[i], in pixels
/// with the origin at the top left of the sheet.
/// </summary>
public class MUIAtlasData : ScriptableObject
{
	public string[] names;
	public Rect[] texCoords;

	/// <summary>
	/// An unknown name gives an empty rectangle.
	/// </summary>
	public Rect GetTexCoord(string name)
	{
		int i = System.Array.IndexOf(names, name);
		return i >= 0 ? texCoords[i] : new Rect();
	}
}
