// Stand-in for the Unity engine: input state that the host or a test sets before a frame
// (SetKey, SetMouse, SetTouches, SetAxis are not Unity API). Presses last until released; the
// "down" and "up" edges last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Escape = 27, Space = 32, D = 100, F = 102, O = 111, S = 115,
		KeypadDivide = 267, KeypadMultiply = 268, KeypadPlus = 270, RightArrow = 275, LeftArrow = 276
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touchList = new Touch[0];

		public static bool multiTouchEnabled = true;

		public static Vector3 mousePosition { get; private set; }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static bool GetMouseButton(int button) { return mouseHeld[button]; }

		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }

		public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

		public static float GetAxis(string name)
		{
			float v;
			// An axis that was never set reads as 0 here, while Unity throws an ArgumentException
			// for an axis name not set up in its input manager.
			return axes.TryGetValue(name, out v) ? v : 0f;
		}

		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

		public static int touchCount { get { return touchList.Length; } }

		public static Touch GetTouch(int index) { return touchList[index]; }

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && held.Add(key)) down.Add(key);
			else if (!pressed && held.Remove(key)) up.Add(key);
		}

		/// <summary>Moves the pointer and sets the left button.</summary>
		public static void SetMouse(Vector3 position, bool pressed)
		{
			mousePosition = position;
			if (pressed && !mouseHeld[0]) mouseDown[0] = true;
			if (!pressed && mouseHeld[0]) mouseUp[0] = true;
			mouseHeld[0] = pressed;
		}

		public static void SetTouches(params Touch[] current) { touchList = current ?? new Touch[0]; }

		public static void SetAxis(string name, float value) { axes[name] = value; }

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
			axes.Remove("Mouse ScrollWheel");
		}
	}
}
