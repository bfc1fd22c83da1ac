/// <summary>
/// Slider for scroll inversion stored as InvertScroll in PlayerPrefs, 1 or -1, default 1.
/// </summary>
public class MouseScrollInversion : SliderBase
{
	/*Methods*/
	public override float GetSliderValue()
	{
		return UnityEngine.PlayerPrefs.GetInt("InvertScroll", 1);
	}		
	
	public override void OnSliderUpdated( float val )
	{
        // Values above 0.5 store 1; 0.5 or less stores -1.
        int invertVal = -1;
        if (val > 0.5f)
        {
            invertVal = 1;
        }
		UnityEngine.PlayerPrefs.SetInt("InvertScroll", invertVal);
	}	
}
