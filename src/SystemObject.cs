using UnityEngine;

/*
 * Derive from this class if your object might need to put some stuff on the screen,
 * or will require a loading screen.
 */


public class SystemObject : MonoBehaviour
{
	/// <summary>
	/// Static and empty, so calling it at any time changes nothing.
	/// </summary>
	public static void RefreshAssets()
	{
	}
	
	/**
	 * 
	 * Device specific overrides.
	 * 
	 */
	public static void SwitchToIphone()
	{
		return;
	}
}
