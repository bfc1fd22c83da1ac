using UnityEngine;

/// <summary>
/// A component whose content can be swapped by key; Util.DoReplacements calls Replace on each one
/// under a transform whose replacementKey is given.
/// </summary>
public class Replaceable : MonoBehaviour
{
	public string replacementKey = string.Empty;

	public virtual void Replace(string key, object replacement)
	{
	}
}
