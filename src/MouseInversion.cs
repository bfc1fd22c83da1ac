/// <summary>
/// Slider for Y inversion stored as InvertY in PlayerPrefs, 1 or -1, default 1.
/// </summary>
public class MouseInversion : SliderBase
{
	/*Methods*/
	public override float GetSliderValue()
	{
		return UnityEngine.PlayerPrefs.GetInt("InvertY", 1);
	}		
	
	public override void OnSliderUpdated( float val )
	{
        int invertVal = -1;
        // Values above 0.5 store 1; exactly 0.5 or less stores -1.
        if (val > 0.5f)
        {
            invertVal = 1;
        }
		UnityEngine.PlayerPrefs.SetInt("InvertY", invertVal);
	}	
}
