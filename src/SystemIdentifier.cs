/*
 * SystemIdentifier reports facts about the running device: it writes a block of SystemInfo, Screen
 * and connectivity values to the debug log, matches the view against exact pixel sizes, and
 * guesses whether the device is a phone. Callers reach it through the static instance property,
 * which hands off to the Singleton helper. The resolution checks use the main camera's pixel size
 * when a main camera exists and the screen size otherwise. The phone guess is worked out on the
 * first request and kept in two fields, and the low-end, low-memory and shader LOD members are
 * virtual so a subclass can change their answers.
 */
using UnityEngine;
using System;

/// <summary>
/// This class deals with anything that has to do with detecting system usage.
/// It's pretty useful.
/// </summary>
public class SystemIdentifier : MonoBehaviour {
	
	public static SystemIdentifier instance
	{
		get { return Singleton<SystemIdentifier>.instance; }
	}
	
	public virtual void LogSystemInfo()
	{
		// Each entry is a label, its value and a newline, all joined into one string and sent in a
		// single DebugLog call.
		GeneratedPlugin.DebugLog(
			"SystemInfo.deviceModel "                           + SystemInfo.deviceModel                           + "\n" +
			"SystemInfo.deviceName "                            + SystemInfo.deviceName                            + "\n" +
			"SystemInfo.deviceUniqueIdentifier "                + SystemInfo.deviceUniqueIdentifier                + "\n" +
			"SystemInfo.deviceUniqueIdentifier "                + SystemInfo.deviceUniqueIdentifier                + "\n" +
			"SystemInfo.graphicsDeviceID "                      + SystemInfo.graphicsDeviceID                      + "\n" +
			"SystemInfo.graphicsDeviceName "                    + SystemInfo.graphicsDeviceName                    + "\n" +
			"SystemInfo.graphicsDeviceVendor "                  + SystemInfo.graphicsDeviceVendor                  + "\n" +
			"SystemInfo.graphicsDeviceVendorID "                + SystemInfo.graphicsDeviceVendorID                + "\n" +
			"SystemInfo.graphicsDeviceVersion "                 + SystemInfo.graphicsDeviceVersion                 + "\n" +
			"SystemInfo.graphicsMemorySize "                    + SystemInfo.graphicsMemorySize                    + "\n" +
			"SystemInfo.graphicsPixelFillrate "                 + SystemInfo.graphicsPixelFillrate                 + "\n" +
			"SystemInfo.graphicsShaderLevel "                   + SystemInfo.graphicsShaderLevel                   + "\n" +
			"SystemInfo.operatingSystem "                       + SystemInfo.operatingSystem                       + "\n" +
			"SystemInfo.processorCount "                        + SystemInfo.processorCount                        + "\n" +
			"SystemInfo.processorType "                         + SystemInfo.processorType                         + "\n" +
			"SystemInfo.supportsImageEffects "                  + SystemInfo.supportsImageEffects                  + "\n" +
			"SystemInfo.supportsRenderTextures "                + SystemInfo.supportsRenderTextures                + "\n" +
			"SystemInfo.supportsShadows "                       + SystemInfo.supportsShadows                       + "\n" +
			"SystemInfo.supportsVertexPrograms "                + SystemInfo.supportsVertexPrograms                + "\n" +
			"SystemInfo.systemMemorySize "                      + SystemInfo.systemMemorySize                      + "\n" +
			"Screen.width "                                     + Screen.width                                     + "\n" +
			"Screen.height "                                    + Screen.height                                    + "\n" +
			"Application.internetReachability "                 + Application.internetReachability                 + "\n" +
			""       
		);
	}
	
	public virtual bool IsLowEndGraphicsDevice()
	{
		// This always returns false, so no device counts as low-end unless a subclass overrides
		// it.
		return false;
	}
	
	// Should be used a lot now that the new MUIIphone4 stuff is in
	public virtual void SetupShaderLOD()
	{
		// Setting the cap to Int32.MaxValue removes any global shader LOD limit, so every
		// subshader level stays usable.
		Shader.globalMaximumLOD = Int32.MaxValue;
	}
	
	public virtual bool IsLowMemoryDevice()
	{
		return false;
	}
	
	
	// Helper to check main screen width for iPad
	public bool IsIpadResolution()
	{
		// If the Main camera is not set, don't count it as iPad
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		// The camera's pixel size can be smaller than the screen when its viewport covers only
		// part of it.
		if(Camera.mainCamera != null)
		{
			screenWidth = Camera.mainCamera.pixelWidth; 
			screenHeight = Camera.mainCamera.pixelHeight;
		}
		
		// iPad
		if (screenWidth == 1024 && screenHeight == 768)
			return true;
		
		// The match is exact and depends on orientation, so 768 by 1024 in portrait also ends
		// here.
		return false;
	}
	
	public bool IsRetinaResolution()
	{
		// If the Main camera is not set, don't count it as retina res.
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		if(Camera.mainCamera != null)
		{
			screenWidth = Camera.mainCamera.pixelWidth; 
			screenHeight = Camera.mainCamera.pixelHeight;
		}
		
		// Iphone 4
		if (screenWidth == 960 && screenHeight == 640)
			return true;
		
		// The same 960 by 640 pixels in portrait, 640 by 960, is not counted.
		return false;
	}
	
	
	public bool Is3GSResolution()
	{
		// If the Main camera is not set, don't count it as 3GS
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		if(Camera.mainCamera != null)
		{
			screenWidth = Camera.mainCamera.pixelWidth; 
			screenHeight = Camera.mainCamera.pixelHeight;
		}

		// Iphone 3GS
		if (screenWidth == 480 && screenHeight == 320)
			return true;
		
		// The same 480 by 320 pixels in portrait, 320 by 480, is not counted.
		return false;
	}
	
	
	/// <summary>
	/// Set to true once the guess below has been computed, so later calls reuse isPhoneBestGuess.
	/// </summary>
	bool haveDeterminedPhoneGuess = false;
	bool isPhoneBestGuess = false;
	public bool IsPhoneBestGuess()
	{
		// Only the first call does the work, and later screen changes do not update the answer.
		if (!haveDeterminedPhoneGuess)
		{
			isPhoneBestGuess = DeterminePhoneBestGuess();
			haveDeterminedPhoneGuess = true;
		}
		return isPhoneBestGuess;
	}
	
	
	public bool DeterminePhoneBestGuess()
	{
		// A landscape 480 by 320 screen has a height of 320 and is taken as a phone without
		// further checks.
		if (Screen.height < 500)
		{
			return true;
		}		
		
		// The iPhone branch is empty, so on iOS any height of 500 or more falls through to false.
		if (Application.platform == RuntimePlatform.IPhonePlayer){}
		else if (Application.platform == RuntimePlatform.Android)
		{
			// Each Java proxy is disposed when its using block ends.
			using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaClass metricsClass = new AndroidJavaClass("android.util.DisplayMetrics"))
			using (AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics"))
			using (AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject windowManager = activity.Call<AndroidJavaObject>("getWindowManager"))
			using (AndroidJavaObject defaultDisplay = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
			{
				// getMetrics fills the metrics object that is passed in rather than returning a
				// new one.
				defaultDisplay.Call("getMetrics", metrics);
				float metricX = metrics.Get<float>("xdpi");
				float metricY = metrics.Get<float>("ydpi");
				// The smaller of the two dpi values is used.
				float metric = metricX;
				if (metricY < metricX)
				{
					metric = metricY;
				}
				// Screen.height in pixels divided by dpi gives inches, e.g. 720 / 320 = 2.25,
				// which is under 4, while 1200 / 213 ≈ 5.6 is not.
				float widthInInches = Screen.height / metric;

				if (widthInInches < 4)
				{
					return true;
				}
			}
		}
		return false;
	}

}
