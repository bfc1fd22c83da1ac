/*
 * Keeps one persistent instance: non-singleton copies skip setup, the kept one survives scene
 * loads, and PlayerPrefs are saved on pause or resume.
 */
using UnityEngine;

public class AnalyticsManager : MonoBehaviour 
{
	//makes sure there is only one AnalyticsManager
	public static AnalyticsManager instance { get { return Singleton<AnalyticsManager>.instance; } }
	
	private bool initted = false;
	
	static AnalyticsSettingsData analyticsSettingsData;
	
	public void Start()
	{
		if ( this != AnalyticsManager.instance ) return;
		
		DontDestroyOnLoad( this );
		
		initted = true;
	}

	void OnApplicationPause(bool paused)
	{
		PlayerPrefs.Save();
	}
}
