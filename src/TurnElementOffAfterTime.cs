/*
 * Each time the component is enabled it restarts a countdown of time seconds, after which it
 * disables its MUIElement.
 */
using UnityEngine;

public class TurnElementOffAfterTime : MonoBehaviour
{
	public float time = 3.0f;
	float timer;
	MUIElement myElement;
	
	void Start ()
	{
		myElement = GetComponent<MUIElement>();
	}
	
	void OnEnable ()
	{
		timer = time;
	}
	
	void Update ()
	{
		timer -= Time.deltaTime;
		if (timer <= 0)
		{
			myElement.SetEnabled(false);
		}
	}
}
