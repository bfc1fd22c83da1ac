/*
 * Exposes references to the in-game results and HUD screens through a static instance found with
 * FindObjectOfType on first access and then cached.
 */
using UnityEngine;

public class InGameProgression : MonoBehaviour
{
  private static InGameProgression _instance;
  public UIResults results;
  public UIInGame inGameHud;

  public static InGameProgression instance
  {
    get
    {
      if (InGameProgression._instance == null)
        InGameProgression._instance = Object.FindObjectOfType(typeof (InGameProgression)) as InGameProgression;
      return InGameProgression._instance;
    }
  }
}
