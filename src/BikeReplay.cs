/*
 * Holds a recorded run: its events, time-to-distance samples, starting lane and victory result.
 * toDict flattens it for storage and splits the samples into two parallel lists, and fromDict
 * rebuilds it from that form. trim returns a copy whose samples are at least a quarter second
 * apart.
 */
using System;
using System.Collections.Generic;

public class BikeReplay
{
  public List<BikeEvent> events = new List<BikeEvent>();
  public Dictionary<float, float> extraDistance = new Dictionary<float, float>();
  public int startingLane;
  public float victoryTime;
  public bool victory;

  public BikeReplay()
  {
  }

  /// <summary>
  /// The event list and sample dictionary are new containers, but the BikeEvent objects inside them
  /// are shared with the source.
  /// </summary>
  public BikeReplay(BikeReplay cpy)
  {
    this.startingLane = cpy.startingLane;
    this.victory = cpy.victory;
    this.victoryTime = cpy.victoryTime;
    this.events = new List<BikeEvent>(cpy.events);
    this.extraDistance = new Dictionary<float, float>(cpy.extraDistance);
  }

  public Dictionary<string, object> toDict()
  {
    List<object> eventList = new List<object>();
    foreach (BikeEvent bikeEvent in this.events)
      eventList.Add(bikeEvent.toDict());
    // Both lists are filled in one pass over the dictionary, so index i of each belongs to the
    // same sample.
    List<float> distanceTimes = new List<float>();
    List<float> distancePositions = new List<float>();
    foreach (KeyValuePair<float, float> keyValuePair in this.extraDistance)
    {
      distanceTimes.Add(keyValuePair.Key);
      distancePositions.Add(keyValuePair.Value);
    }
    return new Dictionary<string, object>() { { "startingLane", this.startingLane }, { "victory", this.victory }, { "victoryTime", this.victoryTime }, { "events", eventList }, { "distanceTimes", distanceTimes }, { "distancePos", distancePositions } };
  }

  public BikeReplay trim()
  {
    BikeReplay bikeReplay = new BikeReplay(this);
    Dictionary<float, float> keptSamples = new Dictionary<float, float>();
    List<KeyValuePair<float, float>> samples = new List<KeyValuePair<float, float>>(this.extraDistance);
    // Sorting is needed because dictionary order is not guaranteed and the gap test below assumes
    // ascending times.
    samples.Sort((lhs, rhs) => lhs.Key.CompareTo(rhs.Key));
    float lastKeptTime = -1f;
    foreach (KeyValuePair<float, float> keyValuePair in samples)
    {
      // Keeps the first sample, then only samples at least 0.25 after the last kept one, so times
      // 0.0, 0.1, 0.3, 0.5 and 0.6 keep 0.0, 0.3 and 0.6.
      if (lastKeptTime == -1f || (double) keyValuePair.Key - (double) lastKeptTime >= 0.25)
      {
        lastKeptTime = keyValuePair.Key;
        keptSamples[keyValuePair.Key] = keyValuePair.Value;
      }
    }
    bikeReplay.extraDistance = keptSamples;
    return bikeReplay;
  }

  public static BikeReplay fromDict(Dictionary<string, object> dict)
  {
    BikeReplay bikeReplay = new BikeReplay();
    object obj = null;
    dict.TryGetValue("startingLane", out obj);
    bikeReplay.startingLane = (int) Util.CastToDouble(obj);
    dict.TryGetValue("victory", out obj);
    bikeReplay.victory = (bool) obj;
    dict.TryGetValue("victoryTime", out obj);
    bikeReplay.victoryTime = (float) Util.CastToDouble(obj);
    dict.TryGetValue("distanceTimes", out obj);
    // The lists must arrive as List<object>, and the List<float> values toDict stores would not
    // pass this cast. Positions are read by the times' index, so the positions list must be at
    // least as long.
    List<object> distanceTimes = (List<object>) obj;
    dict.TryGetValue("distancePos", out obj);
    List<object> distancePositions = (List<object>) obj;
    for (int index = 0; index < distanceTimes.Count; ++index)
    {
      float time = (float) Util.CastToDouble(distanceTimes[index]);
      float pos = (float) Util.CastToDouble(distancePositions[index]);
      bikeReplay.extraDistance[time] = pos;
    }
    dict.TryGetValue("events", out obj);
    foreach (Dictionary<string, object> dictionary in (List<object>) obj)
      bikeReplay.events.Add(BikeEvent.fromDict(dictionary));
    return bikeReplay;
  }
}
