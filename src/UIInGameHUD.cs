/*
 * Alternate HUD that shows coins, rank and race time. MUIUpdate reads these from World each frame,
 * while updateHud writes to text renderers that init must first look up by object name. It also
 * counts travelled distance in 500-unit steps.
 */
using System;
using UnityEngine;

public class UIInGameHud : MUIScreen
{
  private float levelTimer;
  private float nextRaceTimer;
  private string currentRank;
  private BitmapTextRenderer textCoinCount;
  private BitmapTextRenderer textLevelTimer;
  private BitmapTextRenderer textNextRaceTimer;
  private BitmapTextRenderer textCurrentRank;
  private float distanceTravelled;
  private int distanceMultiplier = 1;

  protected void Start()
  {
    if (this.initialized)
      return;
    this.Init();
  }

  public void init()
  {
    // GameObject.Find returns null for a missing name, which makes the GetComponent call throw
    // here.
    this.textCoinCount = GameObject.Find("Text_Coins").GetComponent<BitmapTextRenderer>();
    this.textLevelTimer = GameObject.Find("Text_Time").GetComponent<BitmapTextRenderer>();
    this.textCurrentRank = GameObject.Find("Text_Rank").GetComponent<BitmapTextRenderer>();
  }

  public void updateHud()
  {
    this.CalculateDistanceTravelled();
    this.textCoinCount.text = World.instance.player.coinCount.ToString();
    this.textCurrentRank.text = (World.instance.ghostsPastPlayer + 1).ToString() + " / " + (World.instance.ghosts.Count + 1);
    this.textLevelTimer.text = World.instance.GetCurrentTime().ToString("0.0");
  }

  private string ConvertTimeToString()
  {
    // Gives minutes within the hour, so 3725 seconds becomes "02:05".
    int minutes = Mathf.FloorToInt(World.instance.nextRaceTimer % 3600f / 60f);
    int seconds = Mathf.FloorToInt(World.instance.nextRaceTimer) % 60;
    return minutes.ToString("00") + ":" + seconds.ToString("00");
  }

  private void CalculateDistanceTravelled()
  {
    this.distanceTravelled += World.instance.distance;
    // Each call past 500 raises the multiplier by one and restarts the count at 0, dropping the
    // excess.
    if (this.distanceTravelled <= 500f)
      return;
    ++this.distanceMultiplier;
    this.distanceTravelled = 0.0f;
  }

  public override void MUIUpdate()
  {
    base.MUIUpdate();
    if (World.instance == null || World.instance.player == null)
      return;
    this["Text_Coins"].SetText(World.instance.player.coinCount.ToString());
    this["Text_Rank"].SetText((World.instance.ghostsPastPlayer + 1).ToString() + " / " + (World.instance.ghosts.Count + 1).ToString());
    // Adding seconds to a zero-time DateTime and formatting as "m:ss" wraps minutes at the hour,
    // so 125.7 gives "2:05" and 3725 also gives "2:05".
    DateTime midnight = new DateTime(1970, 1, 1, 0, 0, 0);
    DateTime raceTime = midnight.AddSeconds(World.instance.player.curTime);
    this["Text_Time"].SetText(raceTime.ToString("m:ss"));
  }
}
