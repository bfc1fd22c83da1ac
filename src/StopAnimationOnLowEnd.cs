/*
 * Disables this object's animation on devices reported as low-end graphics.
 */
using UnityEngine;

public class StopAnimationOnLowEnd : MonoBehaviour
{
  private void Start()
  {
    if (!SystemIdentifier.instance.IsLowEndGraphicsDevice())
      return;
    this.animation.enabled = false;
  }
}
