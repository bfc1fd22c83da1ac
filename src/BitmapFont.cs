using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A distance-field bitmap font read from its data file, a text file in the BMFont text layout:
/// "info size=..", "common lineHeight=.. base=.. scaleW=.. scaleH=.. pages=..", an optional
/// "params scale=.. alphaMin=.. alphaMax=.. outlineMin=.. outlineMax=.. color=r,g,b
/// outlineColor=r,g,b" line, then "char id=.. x=.. y=.. width=.. height=.. xoffset=.. yoffset=..
/// xadvance=.. page=.." and "kerning first=.. second=.. amount=.." lines. Metrics are in pixels of
/// the font's own size. The page textures are blank placeholders made here.
/// </summary>
[System.Serializable]
public class BitmapFont
{
	public TextAsset fontData;
	public int numPages;
	public Texture2D[] textures;
	public Texture2D[] controlTextures;
	public float fontSize;
	public float originalFontSize;
	public float lineSpacing;
	public float capToBaselineHeight;
	public BitmapFontCreationParams creationParams;

	int scaleW;
	int scaleH;
	// The glyph and kerning tables are not serialized; Reload builds them from fontData.
	Dictionary<char, BitmapCharInfo> chars = new Dictionary<char, BitmapCharInfo>();
	Dictionary<int, int> kernings = new Dictionary<int, int>();

	/// <summary>
	/// For the serializer, which copies the fields of a font held by a cloned text renderer.
	/// </summary>
	BitmapFont()
	{
	}

	public BitmapFont(TextAsset fontData)
	{
		this.fontData = fontData;
		Reload();
		textures = new Texture2D[numPages];
		controlTextures = new Texture2D[numPages];
		for (int i = 0; i < numPages; ++i)
		{
			textures[i] = new Texture2D(scaleW, scaleH, TextureFormat.Alpha8, false);
			textures[i].name = fontData.name + "_" + i;
			controlTextures[i] = new Texture2D(scaleW, scaleH, TextureFormat.Alpha8, false);
			controlTextures[i].name = fontData.name + "_ctrl_" + i;
		}
	}

	/// <summary>
	/// Parses fontData again. The data counts yoffset down from the top of the line; the glyphs
	/// keep it as the height of their bottom edge above the baseline, which is how BitmapText lays
	/// them out. The cap height is that of 'H'.
	/// </summary>
	public void Reload()
	{
		chars.Clear();
		kernings.Clear();
		creationParams = null;
		int baseline = 0;
		foreach (string line in fontData.text.Split('\n'))
		{
			string[] parts = line.Split(new char[] { ' ', '\t', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				continue;
			Dictionary<string, string> v = new Dictionary<string, string>();
			for (int i = 1; i < parts.Length; ++i)
			{
				int eq = parts[i].IndexOf('=');
				if (eq > 0)
					v[parts[i].Substring(0, eq)] = parts[i].Substring(eq + 1).Trim('"');
			}
			switch (parts[0])
			{
			case "info":
				fontSize = ToFloat(v["size"]);
				originalFontSize = fontSize;
				break;
			case "common":
				lineSpacing = ToFloat(v["lineHeight"]);
				baseline = ToInt(v["base"]);
				scaleW = ToInt(v["scaleW"]);
				scaleH = ToInt(v["scaleH"]);
				numPages = ToInt(v["pages"]);
				break;
			case "params":
				creationParams = new BitmapFontCreationParams();
				creationParams.scale = ToFloat(v["scale"]);
				creationParams.alphaMin = ToFloat(v["alphaMin"]);
				creationParams.alphaMax = ToFloat(v["alphaMax"]);
				creationParams.outlineMin = ToFloat(v["outlineMin"]);
				creationParams.outlineMax = ToFloat(v["outlineMax"]);
				creationParams.color = ToColor(v["color"]);
				creationParams.outlineColor = ToColor(v["outlineColor"]);
				break;
			case "char":
				BitmapCharInfo info = new BitmapCharInfo();
				info.region = new Rect(ToInt(v["x"]), ToInt(v["y"]), ToInt(v["width"]), ToInt(v["height"]));
				info.UVRegion = new Rect(info.region.x / scaleW, info.region.y / scaleH, info.region.width / scaleW, info.region.height / scaleH);
				info.xOffset = ToInt(v["xoffset"]);
				info.yOffset = baseline - ToInt(v["yoffset"]) - ToInt(v["height"]);
				info.xAdvance = ToInt(v["xadvance"]);
				info.Page = ToInt(v["page"]);
				chars[(char)ToInt(v["id"])] = info;
				break;
			case "kerning":
				kernings[ToInt(v["first"]) << 16 | ToInt(v["second"])] = ToInt(v["amount"]);
				break;
			}
		}
		BitmapCharInfo cap = chars['H'];
		capToBaselineHeight = cap.region.height + cap.yOffset;
	}

	/// <summary>
	/// Null for a character the font lacks.
	/// </summary>
	public BitmapCharInfo GetCharInfo(char c)
	{
		BitmapCharInfo info;
		chars.TryGetValue(c, out info);
		return info;
	}

	/// <summary>
	/// The glyph's pixel region on its page; empty for a character the font lacks.
	/// </summary>
	public Rect GetRegion(char c)
	{
		BitmapCharInfo info = GetCharInfo(c);
		return info != null ? info.region : new Rect();
	}

	/// <summary>
	/// All zero for a character the font lacks, so it takes no room.
	/// </summary>
	public void GetOffsets(char c, out int xOffset, out int yOffset, out int xAdvance)
	{
		BitmapCharInfo info = GetCharInfo(c);
		xOffset = info != null ? info.xOffset : 0;
		yOffset = info != null ? info.yOffset : 0;
		xAdvance = info != null ? info.xAdvance : 0;
	}

	public int GetKerningAmount(char first, char second)
	{
		int amount;
		kernings.TryGetValue(first << 16 | second, out amount);
		return amount;
	}

	static int ToInt(string s)
	{
		return int.Parse(s, CultureInfo.InvariantCulture);
	}

	static float ToFloat(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static Color ToColor(string s)
	{
		string[] c = s.Split(',');
		return new Color(ToFloat(c[0]), ToFloat(c[1]), ToFloat(c[2]), 1.0f);
	}
}
