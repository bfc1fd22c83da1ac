/*
 * Shows "Ver. " followed by the bundle version string on this object's BitmapTextRenderer at
 * Start, fetching the renderer once and caching it.
 */
using UnityEngine;

public static class CurrentBundleVersion
{
  public static readonly string version = "1.2.6(1264)";
}

public class VersionString : MonoBehaviour
{
  private BitmapTextRenderer bitmapTextRenderer;

  private BitmapTextRenderer BitmapTextRenderer
  {
    get
    {
      if (this.bitmapTextRenderer == null)
        this.bitmapTextRenderer = this.GetComponent<BitmapTextRenderer>();
      return this.bitmapTextRenderer;
    }
  }

  private void Start()
  {
    this.BitmapTextRenderer.SetText("Ver. " + CurrentBundleVersion.version);
  }

  private void Update()
  {
  }
}
