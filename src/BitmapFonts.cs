using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The fonts by style name. A font is read from its data file Resources/Fonts/&lt;name&gt; on first
/// use and kept; a name with no data file gives null, and is looked up again on the next call.
/// </summary>
public class BitmapFonts
{
	public const string RESOURCE_PATH = "Fonts/";

	static BitmapFonts _instance = null;
	public static BitmapFonts instance
	{
		get
		{
			if (_instance == null)
				_instance = new BitmapFonts();
			return _instance;
		}
	}

	Dictionary<string, BitmapFont> fonts = new Dictionary<string, BitmapFont>();

	public BitmapFont GetFont(string name)
	{
		BitmapFont font;
		if (!fonts.TryGetValue(name, out font))
		{
			TextAsset data = Resources.Load(RESOURCE_PATH + name) as TextAsset;
			if (data == null)
				return null;
			font = new BitmapFont(data);
			fonts[name] = font;
		}
		return font;
	}

	/// <summary>
	/// Null when the font is missing or its data file has no params line.
	/// </summary>
	public BitmapFontCreationParams GetFontParams(string name)
	{
		BitmapFont font = GetFont(name);
		return font != null ? font.creationParams : null;
	}
}
