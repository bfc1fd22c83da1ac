/*
 * Provides a lazily found, cached static instance and a flag recording whether the guest option
 * was pressed; Awake does nothing.
 */
using UnityEngine;

public class ProgressionFBLogin : MonoBehaviour
{
  private static ProgressionFBLogin _instance;
  internal bool guest_been_pressed;

  public static ProgressionFBLogin instance
  {
    get
    {
      if (ProgressionFBLogin._instance == null)
        ProgressionFBLogin._instance = Object.FindObjectOfType(typeof (ProgressionFBLogin)) as ProgressionFBLogin;
      return ProgressionFBLogin._instance;
    }
  }

  public void Awake()
  {
  }
}
