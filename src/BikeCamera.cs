/*
 * Drives the main camera through three states: a fixed menu pose, a timed hand-off, and a chase
 * view that follows the player at cameraOffset while looking at targetOffset. Other code switches
 * states through SetState, and Update applies the pose for the current state every frame. Entering
 * TransToGame starts the world transition and the panner animation, follows the animated panner,
 * and blends toward the chase view over the second half of transitionTime. It then switches itself
 * to Game and ends the world transition.
 */
using UnityEngine;

public class BikeCamera : MonoBehaviour
{
    public enum State
    {
        Menu,
        TransToGame,
        Game
    }

    /// <summary>
    /// Starts in Menu, so the camera holds the menu pose until SetState changes it.
    /// </summary>
    State state = State.Menu;
	public static BikeCamera instance { get { return Singleton<BikeCamera>.instance; } }
	public Transform menuCam;
	public Transform startCamPanner;
	public Transform animTransCamEnd;
	public Vector3 cameraOffset;
	public Vector3 targetOffset;
	public float menuFOV = 90f;
	public float gameFOV = 60f;
	public float transitionTime = 1.0f;
	
	/// <summary>
	/// Seconds spent in the current transition; it is reset only when the transition completes.
	/// </summary>
	float timer = 0;
	
	/// <summary>
	/// True once the current transition has started the world transition and the panner animation,
	/// so each transition starts them once.
	/// </summary>
	bool trans_active = false;
	
	bool anim_done = false;
	Quaternion cameraInit_rotation;
	Vector3 cameraInit_position;
 
	// Use this for initialization
	void Start()
	{
		Camera.mainCamera.fieldOfView = menuFOV;
		Camera.main.transform.position = menuCam.position;
		Camera.main.transform.rotation = menuCam.rotation;

        // On low-end devices only layer 0 gets a 200-unit cull distance; the other 31 layers stay
        // 0, which Unity treats as the camera's far clip plane.
        if (SystemIdentifier.instance.IsLowEndGraphicsDevice())
        {
            float[] baseDistances = new float[32];

            float distance = 200;
            baseDistances[0] = distance;// default layer
            camera.layerCullDistances = baseDistances;
        }
	}
	
	// Update is called once per frame
	void Update()
	{
		switch (state)
		{
		case State.Game:
			Camera.mainCamera.fieldOfView = gameFOV;
			if (World.instance && World.instance.player)
			{
				transform.position = World.instance.player.transform.position + cameraOffset;
				transform.LookAt(World.instance.player.transform.position + targetOffset);
			}
			break;
		case State.Menu:
			Camera.mainCamera.fieldOfView = menuFOV;
			transform.position = menuCam.position;
			transform.rotation = menuCam.rotation;
			break;
		case State.TransToGame:
			// The transition waits, without advancing the timer, until a player exists, since
			// every pose below is computed from it.
			if (World.instance.player == null)
				return;
			if (!trans_active)
			{
				World.instance.StartWorldTransition();
				startCamPanner.animation.Play();
				trans_active = true;
				anim_done = false;
			}
			

			
			// Completion snaps to the exact chase pose and field of view so Game starts without a
			// jump, and clears trans_active so a later TransToGame begins a fresh transition.
			if (timer >= transitionTime)
			{
				transform.position = World.instance.player.transform.position + cameraOffset;
				Camera.mainCamera.fieldOfView = gameFOV;
				transform.LookAt(World.instance.player.transform.position + targetOffset);
				state = State.Game;
				timer = 0;
				World.instance.EndWorldTransition();
				trans_active = false;
			}
			else
			{
				float t = Util.Curve(timer / transitionTime, TimeCurve.Linear);
				
				Vector3 bikeCamPos = (World.instance.player.transform.position + cameraOffset);
				Quaternion bikeCamRot = Quaternion.LookRotation(World.instance.player.transform.position + targetOffset - bikeCamPos);
				
				transform.position = startCamPanner.transform.position;
				transform.rotation = startCamPanner.transform.rotation;
				
				// The first half only follows the panner; in the second half k runs from 0 to 1,
				// so t of 0.75 gives k of 0.5 and, with the default 90 and 60, a field of view of
				// 75.
				if (t > 0.5f)
				{
					float k = 2.0f * t - 1.0f;	

					if (!anim_done)
					{
						cameraInit_position = transform.position;
						cameraInit_rotation = transform.rotation;
					}
					
					//modify fov
					Camera.mainCamera.fieldOfView = Mathf.Lerp(menuFOV, gameFOV, k);
					
					
					//modify rotation
					if (anim_done)
					{
					}
					// Each frame restarts from the panner pose, turns k of the way to the chase
					// rotation, and shifts the position by k times the gap between the chase
					// position and animTransCamEnd.
					transform.rotation = Quaternion.Slerp(transform.rotation, bikeCamRot, k);
					//modify position
					transform.position += (bikeCamPos - animTransCamEnd.position) * k;

				}

				// Advanced after posing, so the first frame of a transition is posed at a timer of
				// 0.
				timer += Time.deltaTime;
			}
			break;
		}
	}
	
	/// <summary>
	/// Setting TransToGame begins the hand-off on the next Update; timer is not cleared here.
	/// </summary>
	public void SetState(State new_state)
	{
		state = new_state;
	}
	
	public State GetState()
	{
		return state;
	}
}
