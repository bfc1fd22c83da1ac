/*
 * Keeps a list of Unity objects inside a ScriptableObject so extra objects can be stored and
 * serialized together with a bundle.
 */
using UnityEngine;
using System.Collections.Generic;

//------------------------------------------------------------------
//------------------------------------------------------------------
//------------------------------------------------------------------
// Shader & Animation clip bundles require additional contents

public class BundleContents : ScriptableObject
{
    public List<UnityEngine.Object> assets = new List<UnityEngine.Object>();
}
