/*
 * Reports the device as never low-end, so SetupShaderLOD on this type sets the global shader LOD
 * cap to int.MaxValue.
 */
using UnityEngine;

public class BikeSystemIdentifier : SystemIdentifier
  {
    public override bool IsLowEndGraphicsDevice()
    {
      return false;
    }

    public override void SetupShaderLOD()
    {
      if (this.IsLowEndGraphicsDevice())
        UnityEngine.Shader.globalMaximumLOD=200;
      else
        UnityEngine.Shader.globalMaximumLOD=int.MaxValue;
    }
  }
