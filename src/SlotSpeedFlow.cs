/*
 * Scrolls the main texture of a child renderer by uvAnim units per second, 10 along V by default,
 * while the object is active.
 */
using UnityEngine;

public class SlotSpeedFlow : MonoBehaviour
{
  public Vector2 uvAnim = new Vector2(0.0f, 10f);
  private Renderer ren;
  private GameObject obj;
  private string tex;
  private Vector2 uvCurrent;

  public SlotSpeedFlow()
  {
    this.tex = "_MainTex";
    this.uvCurrent = Vector2.zero;
  }

  private void OnEnable()
  {
    this.ren = this.GetComponentInChildren<Renderer>();
    this.obj = this.gameObject;
  }

  private void LateUpdate()
  {
    if (!this.obj.active)
      return;
    this.uvCurrent += this.uvAnim * Time.deltaTime;
    // Renderer.material gives this renderer its own material instance.
    this.ren.material.SetTextureOffset(this.tex, this.uvCurrent);
  }
}
