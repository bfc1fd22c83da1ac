/*
 * Runs the race HUD. OnEnable offers the 100m and 500m head-start buttons when their items are in
 * stock. MUIUpdate refreshes coins, rank and time each frame, hides the head starts after
 * SkipAheadDisplayTime and shows the pause button once the race starts. When a run ends,
 * ActivateResults either starts a revive countdown or switches to the results screen.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIInGame : MUIScreen
{
  /// <summary>
  /// Starting just under 4 makes the countdown show 3, 2 and 1 for about a second each before the
  /// loop stops at 1.
  /// </summary>
  internal const float ReviveTime = 3.999f;
  public BitmapTextRenderer txtDistanceTravelled;
  public BitmapTextRenderer txtDistanceTravelledShadow;
  private Progression progression;
  private bool pause_button_active;
  /// <summary>
  /// Seconds of race time after which the head-start buttons are hidden.
  /// </summary>
  public float SkipAheadDisplayTime = 5f;
  /// <summary>
  /// Rank from the previous frame, used so the first-place sound plays only on the frame the player
  /// reaches first.
  /// </summary>
  private int lastRanking = 1;
  internal float ReviveTimer = -1f;

  protected void Start()
  {
    if (!Application.isPlaying)
      return;
    if (!this.initialized)
      this.Init();
    this.progression = Progression.instance;
    this["PauseButton"].AddClickCallback(new MUIClickCallback(this.OnPauseClicked));
    // Fills the time-string cache for 0:00 to 2:59 so the HUD does not build those strings during
    // the race.
    for (int seconds = 0; seconds < 180; ++seconds)
      FormattedTimeString.GetStringInDictionary(seconds);
    this["Btn_Revive"].SetEnabled(false);
  }

  private void OnEnable()
  {
    AndroidBackButtonManager.pauseCallback += new AndroidBackButtonManager.PauseCallback(this.BackCallback);
    this["Btn_100m"].SetEnabled(true);
    this["ConsumableTotal_100m"].SetEnabled(true);
    this["Btn_500m"].SetEnabled(true);
    this["ConsumableTotal_500m"].SetEnabled(true);
    // OnEnable runs on every show, so old click handlers are cleared before they are added again.
    this["Btn_100m"].ClearCallbacksRecursively();
    this["Btn_500m"].ClearCallbacksRecursively();
    this["Btn_100m"].AddClickCallback(new MUIClickCallback(this.On100mClicked));
    this["ConsumableTotal_100m"].SetText(InventoryManager.instance.GetItemCount(1234826359).ToString());
    this["Btn_500m"].AddClickCallback(new MUIClickCallback(this.On500mClicked));
    this["ConsumableTotal_500m"].SetText(InventoryManager.instance.GetItemCount(597017330).ToString());
    // A head start with no items in stock stays hidden for this run.
    if (InventoryManager.instance.GetItemCount(1234826359) <= 0)
    {
      this["Btn_100m"].SetEnabled(false);
      this["ConsumableTotal_100m"].SetEnabled(false);
    }
    if (InventoryManager.instance.GetItemCount(597017330) <= 0)
    {
      this["Btn_500m"].SetEnabled(false);
      this["ConsumableTotal_500m"].SetEnabled(false);
    }
    this["Btn_Revive"].ClearCallbacksRecursively();
    this["Btn_Revive"].AddClickCallback(new MUIClickCallback(this.OnButtonRevive));
    this["Btn_Revive"].SetEnabled(false);
    this["Countdown"].SetEnabled(false);
    this["PauseButton"].SetEnabled(false);
    this.pause_button_active = false;
  }

  private void OnDisable()
  {
    AndroidBackButtonManager.pauseCallback -= new AndroidBackButtonManager.PauseCallback(this.BackCallback);
  }

  private bool BackCallback()
  {
    // Returning false while paused leaves the back press unhandled here; otherwise it acts like
    // the pause button and reports the press as handled.
    if (World.instance.IsGamePaused())
      return false;
    this.OnPauseClicked(null);
    return true;
  }

  private void OnPauseClicked(MUIElement elem)
  {
    this.SetEnabled(false);
    if (World.instance.IsGamePaused())
      World.instance.UnPause();
    else
      World.instance.Pause();
    Progression.instance.Pause.SetEnabled(true);
    Debug.Log("Pause button clicked!!!!!!!!");
  }

  private void On100mClicked(MUIElement elem)
  {
    int itemCount = InventoryManager.instance.GetItemCount(1234826359);
    // Spends one item, then hides both head-start buttons so only one head start is used per run.
    InventoryManager.instance.SetItemCount(1234826359, itemCount - 1);
    World.instance.player.ActivateHeadstartBasicBoost();
    this["Btn_100m"].SetEnabled(false);
    this["Btn_500m"].SetEnabled(false);
    this["ConsumableTotal_100m"].SetEnabled(false);
    this["ConsumableTotal_500m"].SetEnabled(false);
    Debug.Log("On100mClicked");
    ChallengeManager.instance.SetScore("Head Start Apprentice", 1);
  }

  private void On500mClicked(MUIElement elem)
  {
    int itemCount = InventoryManager.instance.GetItemCount(597017330);
    InventoryManager.instance.SetItemCount(597017330, itemCount - 1);
    World.instance.player.ActivateHeadstartPremiumBoost();
    this["Btn_100m"].SetEnabled(false);
    this["Btn_500m"].SetEnabled(false);
    this["ConsumableTotal_100m"].SetEnabled(false);
    this["ConsumableTotal_500m"].SetEnabled(false);
    Debug.Log("On500mClicked");
    ChallengeManager.instance.SetScore("Head Start Master", 1);
  }

  private void OnButtonRevive(MUIElement elem)
  {
    int itemCount = InventoryManager.instance.GetItemCount(626345063);
    // Spends one revive item and hides the button so one countdown spends at most one item.
    InventoryManager.instance.SetItemCount(626345063, itemCount - 1);
    World.instance.player.ActivateRevive();
    this["Btn_Revive"].SetEnabled(false);
  }

  public void ActivateResults(bool victory, bool allowRevive)
  {
    // A loss with revive allowed waits for the countdown; a win, or a loss with revive disallowed,
    // goes straight to results.
    if (!victory && allowRevive)
    {
      this.StartCoroutine(this.WaitForReviveChance());
    }
    else
    {
      Debug.Log("Should be showing results...");
      this.SetEnabled(false);
      this.progression.results.SetEnabled(true);
      this.progression.results.SetupResults(victory);
      World.instance.player.networkBusy = false;
      World.instance.player.crashed = false;
    }
  }

  public void Update()
  {
  }

  public override void MUIUpdate()
  {
    // Nothing updates outside play mode, before the world and player exist, or while the player is
    // crashed.
    if (!Application.isPlaying || World.instance == null || World.instance.player == null || World.instance.player.crashed)
      return;
    base.MUIUpdate();
    float currentTime = World.instance.GetCurrentTime();
    string stringForSeconds = FormattedTimeString.GetStringForSeconds(currentTime);
    this["Text_Coins"].SetText(World.instance.player.coinCount.ToString());
    // ghostsPastPlayer + 1 is shown as the rank out of all ghosts plus the player, so 0 with 3
    // ghosts reads "1 / 4".
    this["Text_Rank"].SetText((World.instance.ghostsPastPlayer + 1).ToString() + " / " + (World.instance.ghosts.Count + 1).ToString());
    this["Text_Time"].SetText(stringForSeconds);
    // The sound plays only after 100 distance and only when the rank changes to 1, not on every
    // frame spent in first place.
    if (World.instance.player.rpdistance > 100f && World.instance.ghostsPastPlayer + 1 == 1 && World.instance.ghostsPastPlayer + 1 != this.lastRanking)
      SoundManager.PlayOneShot(World.instance.firstPlaceSound);
    this.lastRanking = World.instance.ghostsPastPlayer + 1;
    if (World.instance.GetCurrentTime() > this.SkipAheadDisplayTime)
    {
      this["Btn_100m"].SetEnabled(false);
      this["ConsumableTotal_100m"].SetEnabled(false);
      this["Btn_500m"].SetEnabled(false);
      this["ConsumableTotal_500m"].SetEnabled(false);
    }
    // The pause button appears on the first frame that race time passes 0.1, and
    // pause_button_active stops it being enabled again.
    if (!this.pause_button_active && (double) World.instance.GetCurrentTime() > 0.100000001490116)
    {
      this["PauseButton"].SetEnabled(true);
      this.pause_button_active = true;
    }
    if (World.instance.player.meterDisplayActive)
    {
      // Each band names the milestone just passed, so a distance of 2500 shows "2000 Meters!"; at
      // 5000 or more the text is left as it was.
      if (World.instance.player.rpdistance < 2000f)
      {
        this.txtDistanceTravelled.text = "1000 Meters!";
        this.txtDistanceTravelledShadow.text = "1000 Meters!";
      }
      else if (World.instance.player.rpdistance < 3000f)
      {
        this.txtDistanceTravelled.text = "2000 Meters!";
        this.txtDistanceTravelledShadow.text = "2000 Meters!";
      }
      else if (World.instance.player.rpdistance < 4000f)
      {
        this.txtDistanceTravelled.text = "3000 Meters!";
        this.txtDistanceTravelledShadow.text = "3000 Meters!";
      }
      else if (World.instance.player.rpdistance < 5000f)
      {
        this.txtDistanceTravelled.text = "4000 Meters!";
        this.txtDistanceTravelledShadow.text = "4000 Meters!";
      }
      this.txtDistanceTravelled.SetEnabled(true);
      this.txtDistanceTravelledShadow.SetEnabled(true);
    }
    else
    {
      this.txtDistanceTravelled.SetEnabled(false);
      this.txtDistanceTravelledShadow.SetEnabled(false);
    }
  }

  private IEnumerator WaitForReviveChance()
  {
    World.instance.player.networkBusy = true;
    this.ReviveTimer = ReviveTime;
    this["Btn_Revive"].SetEnabled(true);
    this["Countdown"].SetEnabled(true);
    Debug.Log("Starting WaitForReviveChance...");
    // The loop ends when the timer reaches 1, the player is revived or the player finishes.
    while (this.ReviveTimer > 1f && !World.instance.player.wasRevived && !World.instance.player.finished)
    {
      this["Countdown"].SetText(((int) this.ReviveTimer).ToString());
      // MUIUpdate holds the HUD still while crashed, so the countdown redraws itself.
      this["Countdown"].MUIUpdate();
      this.ReviveTimer -= Time.deltaTime;
      yield return 0;
    }
    this.ReviveTimer = -1f;
    this["Countdown"].SetEnabled(false);
    World.instance.player.networkBusy = false;
    // With no revive, results are shown with revive disallowed so a second countdown cannot start.
    if (!World.instance.player.wasRevived || World.instance.player.finished)
    {
      Debug.Log("Should be showing results...");
      this.ActivateResults(false, false);
    }
  }
}
