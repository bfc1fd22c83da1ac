/*
 * Fades a light by its distance from the main camera: full starting intensity up to
 * startFadeDistance, falling linearly to endFadeDistance, and switched off beyond it.
 */
using UnityEngine;

public class LightDiminisher : MonoBehaviour
{
    float intensity;
    public float startFadeDistance = 10.0f;
    public float endFadeDistance = 40.0f;

    void Start()
    {
        intensity = light.intensity;
    }

    void Update()
    {
        if (Camera.main == null)
        {
            return;
        }

        float distance = (Camera.main.transform.position - transform.position).magnitude;

        if (distance >= endFadeDistance)
        {
            light.enabled = false;
        }
        else if (distance <= startFadeDistance)
        {
            light.enabled = true;
            light.intensity = intensity;
        }
        else
        {
            light.enabled = true;
            // With the defaults 10 and 40, a distance of 25 gives intensity * 15 / 30, which is
            // half the original.
            light.intensity = intensity * (endFadeDistance - distance) / (endFadeDistance - startFadeDistance);
        }
    }
}
