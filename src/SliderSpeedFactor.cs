using UnityEngine;

public class SliderSpeedFactor : SliderBase
{
    private static float speedFactor = 1.0f;

    public static float SpeedFactor
    {
        get
        {
            // Rereads PlayerPrefs on every get and maps the slider range 0..1 to 0.75..1.25, so
            // the default of 0.5 gives 1.0. The setter stores its value there as well.
            speedFactor = 0.75f + PlayerPrefs.GetFloat("Speed Factor", 0.5f) * 0.5f;
            return speedFactor;
        }
        set{
            speedFactor = value;
            PlayerPrefs.SetFloat("Speed Factor", (value - 0.75f) / 0.5f);
        }
    }

    public override float GetSliderValue()
    {
        return PlayerPrefs.GetFloat("Speed Factor", 0.5f);
    }

    public override void OnSliderUpdated(float val)
    {
        speedFactor = 0.75f + val * 0.5f;
		PlayerPrefs.SetFloat("Speed Factor", val);
    }

    private void Start()
    {
        speedFactor = 0.75f + PlayerPrefs.GetFloat("Speed Factor", 0.5f) * 0.5f;
    }

}
