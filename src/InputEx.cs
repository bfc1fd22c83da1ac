using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Wraps Input for the UI. UpdateInput hands each pointer (the mouse, or each touch) to
/// MUISystem.CheckInput; while it does, the mouse members answer for that pointer. A consumed
/// click or wheel reads as nothing for the rest of the frame. Keys and buttons sent by on-screen
/// controls count as pressed until they are sent up.
/// </summary>
public static class InputEx
{
	private static int currentTouch = -1;
	private static int consumedFrame = -1;
	private static int wheelConsumedFrame = -1;
	private static HashSet<KeyCode> sentKeys = new HashSet<KeyCode>();
	private static HashSet<string> sentButtons = new HashSet<string>();

	public static Vector3 mousePosition
	{
		get
		{
			if (Input.touchCount > 0)
			{
				return Input.touches[currentTouch >= 0 ? currentTouch : 0].position;
			}
			return Input.mousePosition;
		}
	}

	public static bool GetMouseButtonDown(int button)
	{
		if (consumedFrame == Time.frameCount)
		{
			return false;
		}
		if (Input.touchCount > 0)
		{
			return button == 0 && Input.touches[currentTouch >= 0 ? currentTouch : 0].phase == TouchPhase.Began;
		}
		return Input.GetMouseButtonDown(button);
	}

	public static bool GetMouseButtonUp(int button)
	{
		if (consumedFrame == Time.frameCount)
		{
			return false;
		}
		if (Input.touchCount > 0)
		{
			TouchPhase phase = Input.touches[currentTouch >= 0 ? currentTouch : 0].phase;
			return button == 0 && (phase == TouchPhase.Ended || phase == TouchPhase.Canceled);
		}
		return Input.GetMouseButtonUp(button);
	}

	public static float GetAxis(string axisName)
	{
		if (axisName == "Mouse ScrollWheel" && wheelConsumedFrame == Time.frameCount)
		{
			return 0;
		}
		return Input.GetAxis(axisName);
	}

	public static bool GetKey(KeyCode key)
	{
		return sentKeys.Contains(key) || Input.GetKey(key);
	}

	public static bool GetButton(string buttonName)
	{
		return sentButtons.Contains(buttonName);
	}

	public static void ConsumeMouseButtons()
	{
		consumedFrame = Time.frameCount;
	}

	public static void ConsumeMouseWheel()
	{
		wheelConsumedFrame = Time.frameCount;
	}

	public static void SendKeyDown(KeyCode key)
	{
		sentKeys.Add(key);
	}

	public static void SendKeyUp(KeyCode key)
	{
		sentKeys.Remove(key);
	}

	public static void SendButtonDown(string buttonName)
	{
		sentButtons.Add(buttonName);
	}

	public static void SendButtonUp(string buttonName)
	{
		sentButtons.Remove(buttonName);
	}

	/// <summary>
	/// Hands the mouse, or each touch (up to the UI's five pointers), to the UI system.
	/// </summary>
	public static void UpdateInput()
	{
		int pointers = Mathf.Min(Input.touchCount, 5);
		if (pointers == 0)
		{
			MUISystem.instance.CheckInput(0);
			return;
		}
		for (int i = 0; i < pointers; i++)
		{
			currentTouch = i;
			MUISystem.instance.CheckInput(i);
		}
		currentTouch = -1;
	}
}
