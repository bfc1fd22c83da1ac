/*
 * Ties a settings value to the first MUISlider under this object: subclasses supply the stored
 * value and handle changes, and this class pushes the value into the slider and forwards its
 * change events.
 */
using UnityEngine;

public abstract class SliderBase : MonoBehaviour
{
    public string heading = string.Empty;
    private MUISlider slider;

    public virtual void Init()
    {

    }

    public abstract float GetSliderValue();
    public abstract void OnSliderUpdated(float val);

    /// <summary>
    /// Awake calls OnEnable itself to show the value at once; Unity then calls OnEnable again when
    /// the object is enabled.
    /// </summary>
    private void Awake()
    {
        Init();
        MUISlider[] sliders = transform.GetComponentsInChildren<MUISlider>(true);
        if (sliders.Length == 0)
        {
            GeneratedPlugin.DebugLogError(name + ": No MUISlider components found in children!");
            return;
        }
        else if (sliders.Length > 1)
        {
            GeneratedPlugin.DebugLogWarning(name + ": Too many MUISlider components found in children! What do I do!?");
        }
        slider = sliders[0];
        slider.AddCallback(SliderUpdated);

        OnEnable();
    }

    private void OnEnable()
    {
        slider.SetScrollValue(GetSliderValue());
        Util.DoReplacements(transform, "sliderheading", heading);
    }

    /// <summary>
    /// Only SliderChanged events are forwarded; others return false.
    /// </summary>
    private bool SliderUpdated(MUIElement element, MUIEvent ev)
    {
        if (ev == MUIEvent.SliderChanged)
        {
            OnSliderUpdated(slider.GetScrollValue());
            return true;
        }
        return false;
    }
}
