/*
 * Sets this object's MUIImage texture to match the connected controller's hardware version, once
 * at Start and again each time BGDevice reports a connection.
 */
using System;
using UnityEngine;

public class ButtonIconSwitcher : MonoBehaviour
{
  public MUITextureAsset textureForBGHW_1;
  public MUITextureAsset textureForBGHW_2;

  private void Start()
  {
    this.ApplyTexture(BGDevice.instance().controllerVersion());
  }

  private void Awake()
  {
    BGDevice.instance().EvtConnection += new BGDevice.BoolDelegate(this.OnConnection);
  }

  private void OnDestroy()
  {
    // Unsubscribing with a new delegate instance works because delegates compare equal by target
    // and method.
    BGDevice.instance().EvtConnection -= new BGDevice.BoolDelegate(this.OnConnection);
  }

  public void OnConnection(bool isconnected)
  {
    if (!isconnected)
      return;
    this.ApplyTexture(BGDevice.instance().controllerVersion());
  }

  private void ApplyTexture(int version)
  {
    MUIImage image = this.GetComponent<MUIImage>();
    // Versions other than 1 or 2, a missing MUIImage or an unset texture leave the image
    // unchanged.
    if (version == 1)
    {
      if (image == null || this.textureForBGHW_1 == null)
        return;
      image.SetImageTexture(this.textureForBGHW_1);
    }
    else
    {
      if (version != 2 || image == null || this.textureForBGHW_2 == null)
        return;
      image.SetImageTexture(this.textureForBGHW_2);
    }
  }
}
