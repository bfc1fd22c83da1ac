using UnityEngine;

public class MUISystemOptions : ScriptableObject {
	public const string RESOURCE_NAME = "MUISystemOptions";


	//Stuff that you can edit in the inspector:
	public int guiWidth = 960;
	public int guiHeight = 640;
	public bool showGizmo = true;
	public bool resizeWithScreen = true;
	
	public Texture2D blackoutTexture;
	public float uiVolume = 1.0f;
	
	public float globalLineLeading;
	
	public AudioClip uiMouseOver;
	public AudioClip uiSelect;
	
	//for some reason, calling instance multiple times in rapid succession in a resolution change
	//(OnChangeWindowSize) causes a hiccup (I guess it ends up loading again)
	// for now, agressively cache this crap..
	static MUISystemOptions _instance = null;
	/// <summary>
	/// Loaded from Resources on first access and kept in a static; if no asset named RESOURCE_NAME
	/// exists, the cast leaves null and the load is retried on every later access.
	/// </summary>
	public static MUISystemOptions instance { 
		get {
			if (_instance == null) {
				_instance = (Util.ResourcesLoad(RESOURCE_NAME, typeof(MUISystemOptions))) as MUISystemOptions;
			}
			return _instance;
		}
	}
	
}
