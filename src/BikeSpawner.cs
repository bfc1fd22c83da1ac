/*
 * Instantiates the world prefab, then runs the base spawning coroutine and waits for it, so the
 * world exists before spawning starts.
 */
using System.Collections;
using UnityEngine;

public class BikeSpawner : ProgressionSpawner
  {
    public UnityEngine.Transform world;

    protected override IEnumerator SpawnProgression()
    {
      UnityEngine.Object.Instantiate(this.world);
      yield return this.StartCoroutine(this.BaseSpawnProgression());
    }
  }
