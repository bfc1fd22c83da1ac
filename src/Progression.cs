/*
 * Central menu object holding a reference to each UI screen, which other screens use to switch
 * views. Its static instance is found on first access and then cached. At start, a coroutine waits
 * for spawning and MasterObject setup to finish before it enables the main screen.
 */
using System;
using System.Collections;
using UnityEngine;

public class Progression : MonoBehaviour
{
  internal static bool self_req_sent = false;
  private static Progression _instance = null;
  public UIMainScreen mainScreen;
  public UIObjectives objectives;
  public UIStats stats;
  public UIStore store;
  public UIOptions options;
  public UIMoreGames moreGames;
  public UIResults results;
  public UIInGame inGame;
  public UIAbout About;
  public UICredits Credits;
  public UIPauseMenu Pause;
  public UITutorial Tutorial;

  public static Progression instance
  {
    get
    {
      if (Progression._instance == null)
        Progression._instance = UnityEngine.Object.FindObjectOfType(typeof (Progression)) as Progression;
      return Progression._instance;
    }
  }

  public static BGDevice StaticLorlaLioDevice
  {
    get
    {
      // BGUser.Init runs on every access, before the device instance is returned.
      BGUser.Init();
      return BGDevice.instance();
    }
  }

  public void Start()
  {
    this.StartCoroutine(this.DelayedStart());
  }

  public IEnumerator DelayedStart()
  {
    while (!ProgressionSpawner.instance.finishedSpawning || !MasterObject.initialized)
      yield return 0;
    BGUser.ReadyToShowLogin();
    this.mainScreen.SetEnabled(true);
  }
}
