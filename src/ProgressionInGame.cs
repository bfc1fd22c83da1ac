/*
 * Holds the in-game HUD, results and pause screens and exposes a lazily found static instance.
 */
using UnityEngine;

public class ProgressionInGame : MonoBehaviour
{
  private static ProgressionInGame _instance;
  public UIResults results;
  public UIInGame inGame;
  public UIPauseMenu pauseMenu;

  public static ProgressionInGame instance
  {
    get
    {
      if (ProgressionInGame._instance == null)
        ProgressionInGame._instance = Object.FindObjectOfType(typeof (ProgressionInGame)) as ProgressionInGame;
      return ProgressionInGame._instance;
    }
  }

  public void Awake()
  {
    // Awake sets the starting state, in which only the HUD is shown.
    this.inGame.SetEnabled(true);
    this.results.SetEnabled(false);
    this.pauseMenu.SetEnabled(false);
  }
}
