using UnityEngine;

/// <summary>
/// Scene settings for the fit device screens: the depth that MUIList spaces its list content by, and
/// the general up/down hint that QuaveRexSlider hides while it shows its own.
/// </summary>
public class QuaveRexScreenManager : MonoBehaviour
{
	/// <summary>
	/// Acts as if a fit device were connected, to test its screens without one.
	/// </summary>
	public static bool editorTesting = false;

	public static QuaveRexScreenManager instance { get { return Singleton<QuaveRexScreenManager>.instance; } }

	public float depthFactor = 1f;
	public Transform upDownIndicator;
}
