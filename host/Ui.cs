using UnityEngine;

/// <summary>
/// Builds MUI elements in code as a scene file holds them: each with the children and field values
/// that give it a size (a sized sprite, text in the shipped "Default" font, button bounds), on
/// placeholder art. Positions are GUI units from the parent (the GUI is 960x640, origin centred).
/// </summary>
public static class Ui
{
	public const string FontName = "Default";

	/// <summary>The MUI assets the engine loads from Resources by name: system options, button styles, text shader.</summary>
	static void RegisterResources()
	{
		if (Resources.Load(MUISystemOptions.RESOURCE_NAME) != null) return;
		MUISystemOptions options = ScriptableObject.CreateInstance<MUISystemOptions>();
		options.name = MUISystemOptions.RESOURCE_NAME;
		options.blackoutTexture = Importer.Texture("UIBlackout", 4, 4);
		options.uiSelect = Importer.Clip("UISelect", 0.2f);
		options.uiMouseOver = Importer.Clip("UIMouseOver", 0.1f);
		Resources.Register(MUISystemOptions.RESOURCE_NAME, options);
		MUIButtonStyles styles = ScriptableObject.CreateInstance<MUIButtonStyles>();
		styles.name = MUIButtonStyles.RESOURCE_NAME;
		Resources.Register(MUIButtonStyles.RESOURCE_NAME, styles);
		Resources.Register("Shaders/FRG_DistanceField", Shader.Find("FRG/DistanceField"));
	}

	/// <summary>The UI root of a scene: MUISystem with the MUISounds it requires (and the resources MUI loads).</summary>
	public static MUISystem System()
	{
		RegisterResources();
		return Build.Object("MUISystem", null, typeof(MUISystem), typeof(MUISounds)).GetComponent<MUISystem>();
	}

	/// <summary>A scene's main camera (MUISounds plays UI sounds where Camera.main is).</summary>
	public static Camera MainCamera()
	{
		Camera camera = Build.Object<Camera>("Main Camera", null);
		camera.gameObject.tag = "MainCamera";
		return camera;
	}

	public static T Element<T>(Transform parent, string name, float x, float y, float z = 0) where T : MUIElement
	{
		T e = Build.Object<T>(name, parent);
		e.transform.localPosition = new Vector3(x, y, z);
		e.originalPosition = e.transform.localPosition;
		return e;
	}

	/// <summary>A screen; rows, dialogs and windows give their own size, full screens take the GUI size.</summary>
	public static T Screen<T>(Transform parent, string name, int w = -1, int h = -1, float z = 0) where T : MUIScreen
	{
		T s = Element<T>(parent, name, 0, 0, z);
		s.boundsWidth = w;
		s.boundsHeight = h;
		return s;
	}

	/// <summary>Switched off as SetEnabled(false) leaves an element and all in it.</summary>
	public static T Off<T>(T e) where T : MUIElement
	{
		foreach (MUIElement x in e.GetComponentsInChildren<MUIElement>(true))
		{
			x.enabled = false;
			x.gameObject.active = false;
		}
		foreach (MUISprite s in e.GetComponentsInChildren<MUISprite>(true)) s.gameObject.active = false;
		return e;
	}

	public static T Key<T>(T e, string replacementKey) where T : Replaceable
	{
		e.replacementKey = replacementKey;
		return e;
	}

	public static MUITextureAsset Art(Texture2D texture)
	{
		MUITextureAsset asset = ScriptableObject.CreateInstance<MUITextureAsset>();
		asset.name = texture.name;
		asset.texture = texture;
		return asset;
	}

	/// <summary>An image w x h: its "uiSprite" child is sized, the texture (blank "UIPanel" if none) only shows.</summary>
	public static T Image<T>(Transform parent, string name, float x, float y, int w, int h, Texture2D texture = null) where T : MUIImage
	{
		T image = Element<T>(parent, name, x, y);
		image.textureAsset = Art(texture ?? Importer.Texture("UIPanel", 64, 64));
		Build.Object<MUISprite>("uiSprite", image.transform).imageSize = new Vector2(w, h);
		return image;
	}

	public static MUIImage Image(Transform parent, string name, float x, float y, int w, int h, Texture2D texture = null)
	{
		return Image<MUIImage>(parent, name, x, y, w, h, texture);
	}

	public static BitmapTextRenderer Text(Transform parent, string name, string text, float x, float y, TextAlignment align = TextAlignment.Center, int maxWidth = 0)
	{
		return Font(Element<BitmapTextRenderer>(parent, name, x, y), text, align, maxWidth);
	}

	static BitmapTextRenderer Font(BitmapTextRenderer r, string text, TextAlignment align, int maxWidth)
	{
		r.text = text;
		r.fontStyle = FontName;
		r.align = align;
		r.maxWidth = maxWidth;
		Build.Set(r, "font", BitmapFonts.instance.GetFont(FontName));
		return r;
	}

	/// <summary>A button w x h (custom bounds) with its label as the text shown in all states.</summary>
	public static MUIButton Button(Transform parent, string name, string text, float x, float y, int w = 240, int h = 60)
	{
		MUIButton b = Element<MUIButton>(parent, name, x, y);
		b.SetCustomBounds(true, -w * 0.5f, w * 0.5f, h * 0.5f, -h * 0.5f);
		if (!string.IsNullOrEmpty(text))
		{
			b.defaultText = text;
			b.fontStyle = FontName;
			Font(Build.Object<BitmapTextRenderer>("uiBtnTextAllStates", b.transform), text, TextAlignment.Center, w);
		}
		return b;
	}

	public static BitmapTextRenderer Label(MUIButton b)
	{
		return b.transform.FindChild("uiBtnTextAllStates").GetComponent<BitmapTextRenderer>();
	}

	/// <summary>A vertical list w x h hanging from its top-left corner, dragged by MUIListScroller; rows from listDataPath if given.</summary>
	public static MUIList List(Transform parent, string name, float x, float y, int w, int h, string listDataPath = null)
	{
		MUIList list = Element<MUIList>(parent, name, x, y);
		list.type = ListType.Vertical;
		list.verticalClipStart = VertClipType.Top;
		list.clippingWidth = w;
		list.clippingHeight = h;
		list.acceptsInput = true;
		list.ignoreDefaultInput = true;
		list.useMomentumScroller = true;
		list.gameObject.AddComponent<MUIListScroller>();
		if (listDataPath != null) list.gameObject.AddComponent<ListInitializer>().listDataPath = listDataPath;
		return list;
	}

	/// <summary>A slider knob that travels length units to the right, dragged by MUIListScroller.</summary>
	public static MUISlider Slider(Transform parent, string name, float x, float y, int length)
	{
		MUISlider s = Image<MUISlider>(parent, name, x, y, 40, 40);
		s.direction = MUISlideDirection.Right;
		s.maximumSlidePixels = length;
		s.usedForLists = false;
		s.gameObject.AddComponent<MUIListScroller>();
		return s;
	}

	/// <summary>A row (or dialog) prefab: a sized screen with a background and a collider for list layout.</summary>
	public static MUIScreen Panel(string name, int w, int h, float y = 0, float z = 0)
	{
		MUIScreen panel = Screen<MUIScreen>(null, name, w, h);
		panel.transform.position = new Vector3(0, y, z);
		panel.gameObject.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
		Image(panel.transform, "Background", 0, 0, w, h);
		return panel;
	}
}
