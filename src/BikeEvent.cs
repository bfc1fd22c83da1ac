/*
 * Stores one timestamped replay event and converts it to and from a string-keyed dictionary, with
 * the kind kept as its enum name.
 */
using System;
using System.Collections.Generic;

public class BikeEvent
{
  public BikeEvent.Kind kind;
  public float time;

  public BikeEvent()
  {
  }

  public BikeEvent(BikeEvent.Kind kind, float time)
  {
    this.kind = kind;
    this.time = time;
  }

  public Dictionary<string, object> toDict()
  {
    return new Dictionary<string, object>()
    {
      {
        "kind",
        this.kind.ToString()
      },
      {
        "time",
        this.time
      }
    };
  }

  public static BikeEvent fromDict(Dictionary<string, object> dict)
  {
    BikeEvent bikeEvent = new BikeEvent();
    object obj = null;
    dict.TryGetValue("kind", out obj);
    // Parsing by name means renaming a Kind member breaks stored data while reordering members
    // does not; a missing or unknown "kind" makes Enum.Parse throw.
    bikeEvent.kind = (BikeEvent.Kind) Enum.Parse(typeof (BikeEvent.Kind), (string) obj);
    dict.TryGetValue("time", out obj);
    bikeEvent.time = (float) Util.CastToDouble(obj);
    return bikeEvent;
  }

  public enum Kind
  {
    AutoPedal,
    Crash,
    Idle,
    Pedal,
    ManualJump,
    MoveLeft,
    MoveRight,
    Brake,
    Finished,
    BoostBasic,
    BoostPremium,
  }
}
