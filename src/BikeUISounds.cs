/*
 * Holds a finish-line audio clip; Start and Update do nothing.
 */
using UnityEngine;

public class BikeUISounds : MonoBehaviour
{
  public AudioClip finishLine;

  private void Start()
  {
  }

  private void Update()
  {
  }
}
