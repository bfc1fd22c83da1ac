using UnityEngine;

/// <summary>
/// Hands the back key (Escape) to the registered callbacks, in the order they were added, until one
/// returns true to say it took the key.
/// </summary>
public class AndroidBackButtonManager : MonoBehaviour
{
	public delegate bool PauseCallback();

	public static PauseCallback pauseCallback;

	void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape) || pauseCallback == null)
			return;
		foreach (PauseCallback callback in pauseCallback.GetInvocationList())
		{
			if (callback())
				break;
		}
	}
}
