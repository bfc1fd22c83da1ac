/*
 * Waits frame by frame until MasterObject reports initialized, then spawns the start screen
 * through the pool.
 */
using System.Collections;
using UnityEngine;

public class Bootstrap : MonoBehaviour
{
	public MUIScreen startScreen;
	
	IEnumerator Start ()
	{
		while (!MasterObject.initialized)
			yield return 0;
			
		Transform t = startScreen.transform;
		Pool.Instantiate(t, t.position, t.rotation);
	}
}
