/*
 * Maps a 0 to 1 slider linearly onto a stored sensitivity from 1 to 10.
 */
using UnityEngine;

public class MouseSensitivity : SliderBase
{
	/*Members*/		
	private float maxSensitivity = 10;
	private float minSensitivity = 1;

	/*Methods*/
	public override float GetSliderValue()
	{
		float sensValue = UnityEngine.PlayerPrefs.GetFloat("Mouse Sensitivity", 0.3f );
		
		// Example: a stored 5.5 gives (5.5 - 1) / 9 = 0.5; the 0.3 default gives about -0.078.
		return (sensValue - minSensitivity)/ (maxSensitivity - minSensitivity);
	}		
	
	public override void OnSliderUpdated( float val )
	{
		val = Mathf.Clamp01( val );
		
		// Example: a slider at 0.5 stores 5.5.
		float sensitivity = Mathf.Lerp(minSensitivity, maxSensitivity, val );
		UnityEngine.PlayerPrefs.SetFloat("Mouse Sensitivity", sensitivity);
	}
}
