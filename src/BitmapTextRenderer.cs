/*
 * Draws a text string as a mesh on a child "uiText" object, one textured quad per character, with
 * one material per font page. MUIEnable sets up the child, mesh and font and records "old" copies
 * of the inputs. Each MUIUpdate, RebuildIfNeeded compares the current fields with those copies and
 * redoes only what changed, then marks bounds dirty. The changes it handles are font or scale
 * (reload the font), outline or distance-field values (rebuild the materials), and text, layout,
 * colour or clip (rebuild the mesh). TextStyle is a separate serializable record of style values
 * for a from/to range of characters.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TextStyle
{
	public int from;
	public int to;
	public string font;
	public string trueFont = null;
	public float size;
	public float[] color = null;
	public float leading;
	public int tracking;
	public float baselineShift;
	public bool allCaps;
	public float scaleHorz = 100.0f;
	public float scaleVert = 100.0f;

	public TextStyle()
	{
	}

	/// <summary>
	/// Deep-copies the colour array and substitutes three zeros when the source has none; trueFont
	/// is not copied and keeps its null default.
	/// </summary>
	public TextStyle(TextStyle style)
	{
		this.from = style.from;
		this.to = style.to;
		this.font = style.font;		
		this.size = style.size;
		if (style.color != null)
		{
			this.color = new float[style.color.Length];
			for (int i = 0; i != this.color.Length; ++i)
				this.color [i] = style.color [i];
		}
		else
			this.color = new float[3];
		this.leading = style.leading;
		this.tracking = style.tracking;
		this.baselineShift = style.baselineShift;		
		this.allCaps = style.allCaps;
		this.scaleHorz = style.scaleHorz;
		this.scaleVert = style.scaleVert;
	}
	
	/// <summary>
	/// Each channel is written as two hex digits, so channel values 255, 0, 16 give "FF0010". Fewer
	/// than three channels gives "000000".
	/// </summary>
	public string GetColorHex()
	{
		if (color != null && color.Length > 2)
			return ((int)color [0]).ToString("X2") + ((int)color [1]).ToString("X2") + ((int)color [2]).ToString("X2");
		else
			return "000000";
	}
}

[ExecuteInEditMode]
public class BitmapTextRenderer : MUIElement
{
	public string text = string.Empty;
	public UnityEngine.TextAlignment align = TextAlignment.Left;
	public TextVAlignment vAlign = TextVAlignment.Top;
	public int maxWidth = 0;
	public float additionalLineLeading = 0.0f;
	public bool overrideFontStyle = false;
	public Color color = Color.white;
	public Color outlineColor = Color.white;
	/// <summary>
	/// These thresholds and the outline colour go into every page's material descriptor; changing
	/// any of them rebuilds the materials rather than the mesh.
	/// </summary>
	public float distFieldAlphaMin = 0.46f;
	public float distFieldAlphaMax = 0.54f;
	public float distFieldOutlineMin = 0.46f;
	public float distFieldOutlineMax = 0.54f;
	public const float DIST_FIELD_MIN = 0.46f;
	public const float DIST_FIELD_MAX = 0.54f;
	[HideInInspector]
	public string fontStyle;
	[HideInInspector]
	public Vector2 worldScale = new Vector2(18.0f, 18.0f);
	[HideInInspector]
	public float fontScale = 18.0f;
	public Rect clipRect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
	[HideInInspector]
	public float actualWidth = 0.0f; // does not include clipping
	/// <summary>
	/// Static, so BitmapText.InitBuffers runs once for the first enable and again whenever play
	/// mode is entered or left, not once per renderer.
	/// </summary>
	static bool isPlayingLastFrame = false;
	static bool firstFrame = true;
	
	[HideInInspector]
	[SerializeField]
	BitmapFont font;
	Mesh textMesh;
	BitmapText bitmapText;
	GameObject objText;
	Vector3[] vertices;
	Vector2[] uvs;
	Color[] colors;
	int[] triangles;
	
	/// <summary>
	/// Values last applied to the mesh or materials. oldVAlign starts at Bottom while vAlign
	/// defaults to Top, so the first check after the font loads flags a text rebuild.
	/// </summary>
	string oldText = null;
	string oldFontStyle = null;
	bool oldOverrideFontStyle = false;
	TextVAlignment oldVAlign = TextVAlignment.Bottom;
	Vector2 oldWorldScale;
	Color oldOutlineColor;
	float oldDistFieldAlphaMin = 0.0f;
	float oldDistFieldAlphaMax = 0.0f;
	float oldDistFieldOutlineMin = 0.0f;
	float oldDistFieldOutlineMax = 0.0f;
	Rect oldClipRect = new Rect();	
	bool fontInitialized = false;
	MeshRenderer mr;
	/// <summary>
	/// One descriptor per font page; each is given back to MUIMaterialManager when replaced or when
	/// the renderer is destroyed.
	/// </summary>
	MUISpriteMaterialDesc[] materialDescs = new MUISpriteMaterialDesc[1];

	protected override void MUIEnable()
	{
        // In play mode an already set-up renderer keeps its child, mesh and font and only applies
        // pending changes; in edit mode every enable repeats the full setup.
        if (initialized && Application.isPlaying)
        {
            RebuildIfNeeded();
            return;
        }
		bitmapText = new BitmapText();
		if (isPlayingLastFrame != Application.isPlaying || firstFrame)
		{
			BitmapText.InitBuffers(1024, 16);
			isPlayingLastFrame = Application.isPlaying;
			firstFrame = false;
		}
        
		// try to find it as a child first, in case it was serialized from another instance
		if (objText == null)
		{
			Transform t = this.transform.FindChild("uiText");
			if (t != null)
				objText = t.gameObject;
		}
        
		// if that doesn't work, create new
		if (objText == null)
		{
			objText = new GameObject("uiText");
			objText.transform.parent = this.transform;
			objText.transform.localPosition = Vector3.zero;
			objText.hideFlags = HideFlags.HideInInspector;
		}
        
	
        
		mr = (MeshRenderer)objText.GetComponent(typeof(MeshRenderer));
		if (mr == null)
			mr = objText.AddComponent<MeshRenderer>();
			
		MeshFilter mf = (MeshFilter)objText.GetComponent(typeof(MeshFilter));
		if (mf == null)
			mf = objText.AddComponent<MeshFilter>();
	    
		// Every enable gives the child a new mesh; the mesh from an earlier enable is destroyed.
		if (textMesh != null)
			DestroyImmediate(textMesh);
		textMesh = new Mesh();
		textMesh.name = "fontMesh";
		mf.sharedMesh = textMesh;
        
		if (!isWorldElement)
		{
			gameObject.layer = LayerMask.NameToLayer("Hud");
			objText.layer = LayerMask.NameToLayer("Hud");
		}
		
		if (!overrideFontStyle)
		{
	        UpdatePropertiesFromFontStyle();
		}
	        
        
	        
		// Clears the font when there is no style or the font lost its data. Without a font,
		// UpdateFont's non-editor path logs an error instead of reloading it.
		if (string.IsNullOrEmpty(fontStyle))
			font = null;
		
		if (font != null && font.fontData == null)
			font = null;
		
		// A zero scale is skipped because UpdateTextMesh divides the font's original size by each
		// worldScale component.
		if (!string.IsNullOrEmpty(fontStyle) && worldScale.x > 0.0f && worldScale.y > 0.0f)
		{
			UpdateFont();
	        
			if (fontInitialized)
				UpdateTextMesh();
		}		
		
		// Records the inputs just applied so the first RebuildIfNeeded does not rebuild for them
		// again.
		oldText = text;
		oldFontStyle = fontStyle;
		oldWorldScale = worldScale;
		oldOutlineColor = outlineColor;
		oldDistFieldAlphaMin = distFieldAlphaMin;
		oldDistFieldAlphaMax = distFieldAlphaMax;
		oldDistFieldOutlineMin = distFieldOutlineMin;
		oldDistFieldOutlineMax = distFieldOutlineMax;
		oldClipRect = clipRect;
		
		base.MUIEnable();
	}
	
	/// <summary>
	/// Only acts in the editor; a font that fails to load is logged and base.PrimeResources is
	/// skipped.
	/// </summary>
	public override void PrimeResources()
	{
		if (!Application.isEditor)
			return;		
		
		if (!string.IsNullOrEmpty(fontStyle))
		{
			font = BitmapFonts.instance.GetFont(fontStyle);
	    
			if (font == null)
			{
				GeneratedPlugin.DebugLog("FONT ERROR: Cannot load font \"" + fontStyle + "\"!");
				return;
			}
		}
		else
			font = null;
		
		base.PrimeResources();
	}
	
 	protected override void OnDestroy()
	{
		if (materialDescs != null)
		{
			for (int i = 0; i < materialDescs.Length; ++i)
			{
				if (materialDescs[i] != null)
					MUIMaterialManager.ReleaseMaterial(materialDescs[i]);
			}
		}
		if (textMesh != null)
			DestroyImmediate(textMesh);
		base.OnDestroy();
	}
	
	/// <summary>
	/// Each character needs 4 vertices and 6 triangle indices. Buffers only grow; when a shorter
	/// text reuses them, trailing indices are zeroed so leftover triangles collapse onto vertex 0.
	/// For example, "Hello" used 30 indices, so "Hi" keeps 12 and zeroes 12 through 29.
	/// </summary>
	void ResizeBuffers(string text)
	{
		long verticesPerChar = 4;
		long indicesPerChar = 6;
        
		int numChars = text.Length;
        
		if (vertices == null || (verticesPerChar * numChars) > vertices.Length)
		{
			vertices = new Vector3[verticesPerChar * numChars];
			uvs = new Vector2[verticesPerChar * numChars];
			colors = new Color[verticesPerChar * numChars];
			triangles = new int[indicesPerChar * numChars];
		} else
		{
			for (int i = (int)(indicesPerChar * numChars); i < triangles.Length; ++i)
			{
				triangles[i] = 0;
			}
		}
	}
	
	/// <summary>
	/// The new descriptors and materials are created and assigned to the renderer before the
	/// previous descriptors are released. With no font, the renderer gets no materials and a single
	/// empty descriptor slot.
	/// </summary>
	void UpdateMaterials()
	{
		MUISpriteMaterialDesc[] oldMatDesc = materialDescs;
		
		if (font != null)
		{
			materialDescs = new MUISpriteMaterialDesc[font.numPages];
			Material[] materials = new Material[font.numPages];
			for (int i = 0; i < font.numPages; ++i)
			{
				materialDescs[i] = new MUISpriteMaterialDesc(font.textures[i], font.controlTextures[i], distFieldAlphaMin, distFieldAlphaMax, distFieldOutlineMin, distFieldOutlineMax, color, outlineColor);
				materials[i] = MUIMaterialManager.GetMaterial(materialDescs[i]);
			}
			mr.sharedMaterials = materials;
		} else
		{
			materialDescs = new MUISpriteMaterialDesc[1];
			mr.sharedMaterials = new Material[0];
		}
		
		if (oldMatDesc != null)
		{
			for (int i = 0; i < oldMatDesc.Length; ++i)
			{
				if (oldMatDesc[i] != null)
					MUIMaterialManager.ReleaseMaterial(oldMatDesc[i]);
			}
		}
	}
	
	/// <summary>
	/// fontInitialized stays false on any failure, which blocks mesh and material work in
	/// RebuildIfNeeded until a later font change succeeds. The editor, unless simulating a build,
	/// fetches the font again by style name; elsewhere the existing font object is reloaded.
	/// </summary>
	void UpdateFont()
	{
		fontInitialized = false;
        
		// reload the font in case it's changed
		if (Application.isEditor && !MUISystem.simulateBuild)
		{
			font = BitmapFonts.instance.GetFont(fontStyle);
	    
			if (font == null)
			{
				GeneratedPlugin.DebugLog("FONT ERROR: Cannot load font \"" + fontStyle + "\"!");
				return;
			}
		}
		else
		{
			if (font != null)
			{
				font.Reload();
			}
			else
			{
				GeneratedPlugin.DebugLog("TEXT RENDERER: Cannot reload font!! Element: " + name + ". Font style: " + fontStyle);
				return;
			}
		}
	    
		UpdateMaterials();
		
		fontInitialized = true;
	}
    
	/// <summary>
	/// Requires a loaded font. The glyph scale is the font's original size over worldScale, so a
	/// 36-unit font at worldScale (18, 18) gets (2, 2).
	/// </summary>
	void UpdateTextMesh()
	{
		bitmapText.font = font;
		bitmapText.color	= color;
	    
		bitmapText.align	= align;
		bitmapText.width	= maxWidth;
		bitmapText.additionalLineLeading = additionalLineLeading + MUISystemOptions.instance.globalLineLeading;
		bitmapText.height = 0.0f;
		bitmapText.fontScale = new Vector2(font.originalFontSize / worldScale.x, font.originalFontSize / worldScale.y);
		
		// A rect with zero width and zero height means no clipping; any other rect clips, in
		// coordinates set by Clip.
		if (clipRect.width != 0.0f || clipRect.height != 0.0f)
		{
			bitmapText.clip = true;
			bitmapText.objClipLimitLeft = clipRect.xMin;
			bitmapText.objClipLimitRight = clipRect.xMax;
			bitmapText.objClipLimitBottom = clipRect.yMin;
			bitmapText.objClipLimitTop = clipRect.yMax;
		} else
			 bitmapText.clip = false;
		
	    
		ResizeBuffers(text);
		
		bitmapText.UpdateMeshBuffers(text, 0.0f, 0.0f, vertices, uvs, colors, triangles);
		actualWidth = bitmapText.actualWidth;
		
		// Each glyph's four UVs are scaled by 1 about its first corner and offset by 0, so they stay
		// where BitmapText put them.
		for (int i = 0; i < text.Length; ++i)
		{
			Vector2 uvAdjust = bitmapText.UVs[i * 4];
			for (int j = 0; j < 4; ++j)
			{
				bitmapText.UVs[i * 4 + j] -= uvAdjust;
				bitmapText.UVs[i * 4 + j].x *= 1.0f;
				bitmapText.UVs[i * 4 + j].y *= 1.0f;
				bitmapText.UVs[i * 4 + j].x += 0.0f + uvAdjust.x * 1.0f;
				bitmapText.UVs[i * 4 + j].y += 1.0f - (1.0f - uvAdjust.y) * 1.0f;
			}
		}
		
		// Vertices are assigned before triangles because Unity rejects triangle indices that point
		// past the current vertex count.
		textMesh.vertices = bitmapText.vertices;
		textMesh.uv = bitmapText.UVs;
		textMesh.colors = bitmapText.colors;
		textMesh.triangles = bitmapText.triangles;
		textMesh.RecalculateBounds();
	}
	
	/// <summary>
	/// The clipped rect comes from the mesh bounds; the unclipped rect comes from BitmapText. When
	/// maxWidth is set, the unclipped rect is widened to a band centred on 0, e.g. maxWidth 200
	/// gives -100 to 100.
	/// </summary>
	protected override void UpdateCollisionBounds()
	{
		Rect clippedRect = GetBounds();
		float left = clippedRect.xMin; 
		float width = clippedRect.width;
		
		Rect cbs = new Rect(left, clippedRect.yMin, width, clippedRect.height);
		Rect ncbs = bitmapText.nonClippedBounds;
		float leftLimit = ncbs.xMin;
		float rightLimit = ncbs.xMax;
		if (maxWidth > 0)
		{
			leftLimit = -maxWidth * 0.5f;
			rightLimit = maxWidth * 0.5f;
		}
		ncbs = new Rect(leftLimit, ncbs.yMin, rightLimit - leftLimit, ncbs.height);
		SetCollisionBounds(cbs, ncbs);
	}
	
	protected override void UpdateScale()
	{
		worldScale = GetWorldScale() * fontScale;
		base.UpdateScale();
	}
	
	protected override void UpdateAlpha()
	{
		// Only alpha follows the world alpha; RebuildIfNeeded then sees color differ from
		// BitmapText's copy (a mesh rebuild) and outlineColor differ from its old value (a
		// material rebuild).
		color.a = GetWorldAlpha();
		outlineColor.a = GetWorldAlpha();
		base.UpdateAlpha();
	}	
	
	/// <summary>
	/// Runs MUIEnable first if the renderer was never set up, so objText exists before it is shown
	/// or hidden, then applies pending changes.
	/// </summary>
	protected override void SetEnabledInternal(bool enabled)
	{
		base.SetEnabledInternal(enabled);
		
		if (!initialized)
			MUIEnable();
		
		if (objText != null)
			objText.active = enabled;
        
		UpdateDirty();
		RebuildIfNeeded();
	}
	
	protected override Transform GetAnchorChild()
	{
		if (objText == null)
			return null;
		else
			return objText.transform;
	}
	
	/// <summary>
	/// Needs a loaded font and a known style. Copies the style's scale, thresholds and RGB colours
	/// and keeps the current alpha values; UpdateScale recomputes worldScale from the new
	/// fontScale.
	/// </summary>
	void UpdatePropertiesFromFontStyle()
	{
		if (string.IsNullOrEmpty(fontStyle) || font == null)
			return;
		
		BitmapFontCreationParams fp = BitmapFonts.instance.GetFontParams(fontStyle);
		if (fp != null)
        {
            fontScale = fp.scale;
			UpdateScale();
			
            distFieldAlphaMin = fp.alphaMin;
            distFieldAlphaMax = fp.alphaMax;
            distFieldOutlineMin = fp.outlineMin;
            distFieldOutlineMax = fp.outlineMax;
            color.r = fp.color.r;
            color.g = fp.color.g;
            color.b = fp.color.b;
            outlineColor.r = fp.outlineColor.r;
            outlineColor.g = fp.outlineColor.g;
            outlineColor.b = fp.outlineColor.b;
		}
	}
	
	public override void SetText(string text)
	{
		this.text = text;
	}
    
	/// <summary>
	/// Example: at position (10, 20), a clip rect at (5, 30) with unclipped bounds yMin -8 and
	/// height 16 becomes x = 5 - 10 = -5 and y = 30 - 20 + (-8 - 8) = -6.
	/// </summary>
	public override void Clip(Rect wpClippingRect)
	{
		// we need to normalize the clipping region coords
		// first, get the bounds of the unclipped bitmaptext, so we know that (0,0) starts the first line
		// (this is how the clipping region is specified)
		Rect nonClippedBounds = GetNonClippedCollisionBounds();

		Vector3 wp = transform.position;
		Rect normalizedWpClippingRect = new Rect(wpClippingRect.x - wp.x, wpClippingRect.y - wp.y + (nonClippedBounds.yMin - (nonClippedBounds.height * 0.5f)), wpClippingRect.width, wpClippingRect.height);

		clipRect = normalizedWpClippingRect;
		
		base.Clip(wpClippingRect);
	}
	
	/// <summary>
	/// In play mode disabled or inactive renderers skip all work; in edit mode updates run
	/// regardless so the inspector edits show up.
	/// </summary>
	public override void MUIUpdate()
	{
		if (Application.isPlaying)
		{
			if (!enabled || !gameObject.active)
				return;
		}
		
		if (!initialized)
			MUIEnable();
        
		RebuildIfNeeded();
		
		base.MUIUpdate();
	}
	
	/// <summary>
	/// Font and scale checks always run, but text and material checks need fontInitialized, since
	/// BitmapText and the materials exist only after a font has loaded.
	/// </summary>
	void RebuildIfNeeded()
	{
		bool fontChanged = false;
        
		if (fontStyle != oldFontStyle)
		{
			oldFontStyle = fontStyle;
			fontChanged = true;
		}
		
		if (worldScale != oldWorldScale)
		{
			oldWorldScale = worldScale;
			fontChanged = true;
		}
		
		bool matsChanged = false;
		bool textChanged = false;
		
		if (fontInitialized)
		{
			if (oldText != text)
			{
				oldText = text;
				textChanged = true;
			}
	
			// Alignment, width, leading and colour are compared against BitmapText's own copies
			// rather than old fields.
			if (bitmapText.align != align)
			{
				bitmapText.align = align;
				textChanged = true;
			}
			if (oldVAlign != vAlign)
			{
				oldVAlign = vAlign;
				textChanged = true;
			}
			if (bitmapText.width != maxWidth)
			{
				bitmapText.width = maxWidth;
				textChanged = true;
			}
			if (bitmapText.additionalLineLeading != additionalLineLeading + MUISystemOptions.instance.globalLineLeading)
			{
				bitmapText.additionalLineLeading = additionalLineLeading + MUISystemOptions.instance.globalLineLeading;
				textChanged = true;
			}
			if (bitmapText.color != color)
			{
				bitmapText.color = color;
				textChanged = true;
			}
			if (oldOutlineColor != outlineColor)
			{
	            oldOutlineColor = outlineColor;
	            matsChanged = true;
			}
			if (oldDistFieldAlphaMin != distFieldAlphaMin)
			{
	            oldDistFieldAlphaMin = distFieldAlphaMin;
	            matsChanged = true;
			}
			if (oldDistFieldAlphaMax != distFieldAlphaMax)
			{
	            oldDistFieldAlphaMax = distFieldAlphaMax;
	            matsChanged = true;
			}
			if (oldDistFieldOutlineMin != distFieldOutlineMin)
			{
	            oldDistFieldOutlineMin = distFieldOutlineMin;
	            matsChanged = true;
			}
			if (oldDistFieldOutlineMax != distFieldOutlineMax)
			{
	            oldDistFieldOutlineMax = distFieldOutlineMax;
	            matsChanged = true;
			}
			if (oldClipRect != clipRect)
			{
				oldClipRect = clipRect;
				textChanged = true;
			}
		}
		
		if (oldOverrideFontStyle != overrideFontStyle)
		{
			oldOverrideFontStyle = overrideFontStyle;
			fontChanged = true;
		}
	    
	    
		if (matsChanged)
		{
			// Without overrideFontStyle, the style's values are copied back over the thresholds
			// and colours before the materials are rebuilt, so hand edits to them do not stick.
			if (!overrideFontStyle)
			{
			    UpdatePropertiesFromFontStyle();
			}
			UpdateMaterials();
		}
	    
		if (fontChanged)
		{
			if (!overrideFontStyle)
			{
			    UpdatePropertiesFromFontStyle();
			}
	        
			if (!string.IsNullOrEmpty(fontStyle))
			{
				UpdateFont();
	            
				if (fontInitialized)
				{
					UpdateTextMesh();
					SetDirty(MUIDirtyUpdate.Bounds);
				}
			}
			else
			{
				if (materialDescs != null)
				{
					for (int i = 0; i < materialDescs.Length; ++i)
					{
						if (materialDescs[i] != null)
							MUIMaterialManager.ReleaseMaterial(materialDescs[i]);
					}
				}
				materialDescs = new MUISpriteMaterialDesc[1];
				mr.sharedMaterials = new Material[0];
			}
		}
        
		if (textChanged && fontInitialized)
		{
			UpdateTextMesh();
			SetDirty(MUIDirtyUpdate.Bounds);
		}
	}
	
	/// <summary>
	/// Uses the mesh's local-space bounds, which cover only the drawn glyphs after clipping; with
	/// no mesh yet it returns an empty rect.
	/// </summary>
	public Rect GetBounds()
	{
		if (textMesh != null)
		{
			return new Rect(
	            textMesh.bounds.min.x,
	            textMesh.bounds.min.y,
	            textMesh.bounds.size.x,
	            textMesh.bounds.size.y);
		} else
			return new Rect();
	}
    
	new public GameObject DbgGetTextObject()
	{
		return objText;
	}
	
	/// <summary>
	/// Only a key matching replacementKey changes the text, and the replacement is shown through
	/// its ToString.
	/// </summary>
	public override void Replace(string keyIn, object replacement)
	{
		if (string.Equals(replacementKey, keyIn))
		{
			SetText(replacement.ToString());
		}
	}
}
