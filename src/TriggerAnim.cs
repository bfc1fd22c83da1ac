/*
 * On each enable, hides the child meshes and holds the named animation at its first frame. After
 * delay seconds it shows the meshes and plays the animation at normal speed.
 */
using System.Collections;
using UnityEngine;

public class TriggerAnim : MonoBehaviour
{
  public string animName;
  public float delay;
  private MeshRenderer[] mrs;

  private void OnEnable()
  {
    this.mrs = this.GetComponentsInChildren<MeshRenderer>();
    foreach (MeshRenderer meshRenderer in this.mrs)
      meshRenderer.enabled = false;
    this.StartCoroutine(this.animationCoroutine());
  }

  private IEnumerator animationCoroutine()
  {
    this.animation.Play(this.animName);
    // Speed 0 keeps the clip paused at time 0 during the wait.
    this.animation[this.animName].speed = 0.0f;
    this.animation[this.animName].time = 0.0f;
    yield return new WaitForSeconds(this.delay);
    foreach (MeshRenderer mr in this.mrs)
      mr.enabled = true;
    this.animation[this.animName].speed = 1f;
  }
}
