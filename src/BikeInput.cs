/*
 * Turns keyboard keys, touch gestures and BGDevice hardware events into BikeEvent kinds on the
 * Bike component of the same object. Hardware buttons and velocity arrive through handlers
 * subscribed in Start and removed in OnDestroy, while keys and touches are polled in Update.
 * Pedalling fires Pedal on a press and then AutoPedal whenever the hold outlasts the bike's
 * autoPedalRepeat interval. Sideways moves come from arrow keys, hardware buttons or horizontal
 * swipes.
 */
using UnityEngine;
using System.Collections.Generic;

public class BikeInput : MonoBehaviour
{
	
	internal enum SwipeType
	{
		None, 
		Right, 
		Left
	}

	Bike theBike;
	/// <summary>
	/// Time of the last Pedal or AutoPedal sent from here, shared by the keyboard and all touches.
	/// </summary>
	float lastPedalTime;
	
	/// <summary>
	/// Swipe direction already fired for each touch, keyed by its index in Input.touches, so one
	/// drag moves the bike once per direction.
	/// </summary>
	internal Dictionary<int, SwipeType> touchSwipeType = new Dictionary<int, SwipeType>();
	internal float minSwipeDelta = 12.5f; //6f with 640x480 resolution
	/// <summary>
	/// Seconds since the last swipe; once this passes swipeTime, a touch's recorded direction is
	/// cleared and it can swipe the same way again.
	/// </summary>
	float swipeTimer = 0f;
	public float swipeTime = 0.25f;

	
	// Use this for initialization
	void Start () 
	{
		theBike = GetComponent<Bike>();

		BGDevice.instance().EvtButton += OnButton;
		BGDevice.instance().EvtVelocity += OnVelocity;
	}

	// A replaced bike stops listening, so the device does not drive bikes that are gone.
	void OnDestroy()
	{
		BGDevice.instance().EvtButton -= OnButton;
		BGDevice.instance().EvtVelocity -= OnVelocity;
	}

    void OnVelocity(float currentVelocity)
    {
        Debug.LogError("XXXXXXX velocity " + currentVelocity);

        // Hardware speed reaches the bike only while the camera is in Game, and only positive
        // readings count as a pedal stroke; in any other state the speed is forced to 0.
        if (BikeCamera.instance.GetState() == BikeCamera.State.Game)
        {
            theBike.currentVelocityFromHw = currentVelocity * SliderSpeedFactor.SpeedFactor;
            if (currentVelocity > 0) theBike.last_pedal_time = World.instance.GetCurrentTime();
        }
        else
        {
            theBike.currentVelocityFromHw = 0;
        }
    }
  void OnButton(bool ispressed, int buttonID)
    {
        // Only presses act: buttons 1 and 2 move left, 3 and 4 move right, and any other id is
        // ignored.
        if (ispressed)
        {
            if (buttonID == 1 || buttonID == 2)
            {
                theBike.GetInputEvent(BikeEvent.Kind.MoveLeft);

                Debug.Log("left");
            }

            if (buttonID == 3 || buttonID == 4)
            {

                theBike.GetInputEvent(BikeEvent.Kind.MoveRight);
                Debug.Log("right");
            }
        }
    }

    // Update is called once per frame
	protected void Update()
	{
		// Holding Space repeats AutoPedal; with autoPedalRepeat at 0.5, a press at 10.0 pedals and
		// the hold fires again on the first frame after 10.5.
		if (Input.GetKeyDown(KeyCode.Space))
		{
			theBike.GetInputEvent(BikeEvent.Kind.Pedal);
			lastPedalTime = Time.time;
		}
		else if (Input.GetKey(KeyCode.Space)
		         && (Time.time - lastPedalTime) > theBike.autoPedalRepeat)
		{
			theBike.GetInputEvent(BikeEvent.Kind.AutoPedal);
			lastPedalTime = Time.time;
		}
		
		if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.S))
		{
			theBike.GetInputEvent(BikeEvent.Kind.MoveLeft);
		}
		if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.F))
		{
			theBike.GetInputEvent(BikeEvent.Kind.MoveRight);
		}
		if (Input.GetKeyDown(KeyCode.D))
		{
			theBike.GetInputEvent(BikeEvent.Kind.Brake);
		}
		
		if (Input.multiTouchEnabled)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (!touchSwipeType.ContainsKey(i))
					touchSwipeType.Add(i, SwipeType.None);
				
				if (touchSwipeType[i] != SwipeType.None)
				{
					swipeTimer += Time.deltaTime;
					if (swipeTimer > swipeTime)
					{
						touchSwipeType[i] = SwipeType.None;
					}
				}
				
				Touch t = Input.touches[i];
				if (t.phase == TouchPhase.Moved)
				{
					// A swipe needs at least minSwipeDelta pixels of horizontal motion within a
					// single frame, so a delta of -15 fires MoveLeft while -10 does nothing.
					Vector2 d = t.deltaPosition;
					
					// Left swipe
					if (d.x <= -minSwipeDelta && touchSwipeType[i] != SwipeType.Left)
					{
						theBike.GetInputEvent(BikeEvent.Kind.MoveLeft);
						touchSwipeType[i] = SwipeType.Left;
						swipeTimer = 0f;
					}
					// Right swipe
					else if (d.x >= minSwipeDelta && touchSwipeType[i] != SwipeType.Right)
					{
						theBike.GetInputEvent(BikeEvent.Kind.MoveRight);
						touchSwipeType[i] = SwipeType.Right;
						swipeTimer = 0f;
					}
				} 
				
				// A new touch pedals at once; a held or dragged touch auto-pedals on the same
				// timer as the keyboard.
				if (t.phase == TouchPhase.Began)
				{
					theBike.GetInputEvent(BikeEvent.Kind.Pedal);
					lastPedalTime = Time.time;
				}
				else if (t.phase == TouchPhase.Stationary || t.phase == TouchPhase.Moved)
				{
					if ((Time.time - lastPedalTime) > theBike.autoPedalRepeat)
					{
						theBike.GetInputEvent(BikeEvent.Kind.AutoPedal);
						lastPedalTime = Time.time;
					}
				}
				else if (t.phase == TouchPhase.Ended)
				{
					// Clear our swipe bit before we're unable.
					touchSwipeType[i] = SwipeType.None;
				}
			}
		}
	}
}
