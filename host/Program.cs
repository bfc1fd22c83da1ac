using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: `host [scene] [args]`, then one command a line on standard input (see README).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : "game";
		if (!Scenes.Names.Contains(scene))
		{
			Console.Error.WriteLine("unknown scene '" + scene + "'; scenes: " + string.Join(", ", Scenes.Names));
			return 2;
		}
		string[] rest = args.Length > 1 ? args[1..] : new string[0];
		Player.Boot(scene, rest);
		Player.Frame();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (line == "quit") break;
			try { Commands.Run(line, Console.Out); }
			catch (Exception e) { Console.WriteLine("command failed: " + e.Message); }
		}
		EngineLoop.Quit();
		return 0;
	}
}

/// <summary>
/// The typed commands. Each one sets the input it stands for and runs the frames it takes.
/// </summary>
public static class Commands
{
	public static void Run(string line, TextWriter output)
	{
		string[] parts = line.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "frames": Player.Frames(int.Parse(arg)); break;
			case "wait": Player.Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
			case "click": Click(arg, output); break;
			case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
			case "swipe": Swipe(arg == "left" ? -40f : 40f); break;
			case "tap": Touches(TouchPhase.Began, TouchPhase.Ended); break;
			case "pedal": BGDevice.instance().SetVelocity(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); Player.Frame(); break;
			case "button":
				BGDevice.instance().PressButton(int.Parse(arg), true);
				Player.Frame();
				BGDevice.instance().PressButton(int.Parse(arg), false);
				Player.Frame();
				break;
			case "connect": BGDevice.instance().SetConnected(arg == "on"); Player.Frame(); break;
			case "login": BGUser.Login(arg); Player.Frame(); break;
			case "logout": BGUser.Logout(); Player.Frame(); break;
			case "gui": GUI.press = arg; Player.Frame(); if (GUI.press != null) output.WriteLine("no enabled OnGUI button '" + arg + "'"); GUI.press = null; break;
			case "screen": Screen(output); break;
			default: output.WriteLine("unknown command: " + parts[0]); break;
		}
	}

	/// <summary>Mouse over, down and up on the centre of the enabled UI element with that name
	/// ("NAME N": the Nth such element from the top, e.g. a list row's button).</summary>
	public static void Click(string name, TextWriter output)
	{
		int nth = 0, space = name.LastIndexOf(' ');
		if (space > 0 && int.TryParse(name.Substring(space + 1), out nth)) name = name.Substring(0, space);
		List<MUIElement> found = new List<MUIElement>();
		MUIElement target = null;
		foreach (MUIElement e in MUISystem.enabledElements.Values)
			if (e != null && e.name == name && e.enabled && e.gameObject.active && e.acceptsInput)
			{
				found.Add(e);
				if (target == null || e.transform.position.z < target.transform.position.z) target = e;
			}
		found.Sort((a, b) => b.transform.position.y.CompareTo(a.transform.position.y));
		if (nth > 0) target = nth <= found.Count ? found[nth - 1] : null;
		if (target == null)
		{
			output.WriteLine("no enabled element '" + name + "'");
			return;
		}
		Rect r = target.GetScreenBounds();
		Vector3 gui = target.transform.position + new Vector3(r.center.x, r.center.y, 0);
		Vector3 centre = new Vector3(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0);
		float scale = MUISystem.instance.ScreenToGUIPoint(centre + new Vector3(1, 0, 0)).x - MUISystem.instance.ScreenToGUIPoint(centre).x;
		Vector3 point = centre + new Vector3(gui.x / scale, gui.y / scale, 0);
		Input.SetMouse(point, false);
		Player.Frame();
		Input.SetMouse(point, true);
		Player.Frame();
		Input.SetMouse(point, false);
		Player.Frame();
	}

	static void Key(KeyCode key)
	{
		Input.SetKey(key, true);
		Player.Frame();
		Input.SetKey(key, false);
		Player.Frame();
	}

	static void Swipe(float dx)
	{
		Vector2 centre = new Vector2(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f);
		Input.SetTouches(new Touch { position = centre, phase = TouchPhase.Began });
		Player.Frame();
		Input.SetTouches(new Touch { position = centre + new Vector2(dx, 0), deltaPosition = new Vector2(dx, 0), phase = TouchPhase.Moved });
		Player.Frame();
		Touches(TouchPhase.Ended);
	}

	static void Touches(params TouchPhase[] phases)
	{
		Vector2 centre = new Vector2(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f);
		foreach (TouchPhase phase in phases)
		{
			Input.SetTouches(new Touch { position = centre, phase = phase });
			Player.Frame();
		}
		Input.SetTouches();
		Player.Frame();
	}

	/// <summary>Each enabled screen with its visible elements' names and texts, what OnGUI drew, and the sounds playing.</summary>
	public static void Screen(TextWriter output)
	{
		foreach (MUIScreen screen in (MUIScreen[])Object.FindObjectsOfType(typeof(MUIScreen)))
		{
			if (!screen.enabled || !screen.gameObject.active || screen.GetScreenParent() != screen) continue;
			output.WriteLine("[" + screen.name + "]");
			foreach (MUIElement e in Util.GetAllComponents<MUIElement>(screen.transform))
			{
				if (e == screen || !e.enabled || !e.gameObject.active) continue;
				BitmapTextRenderer text = e as BitmapTextRenderer;
				output.WriteLine("  " + e.name + (text != null && !string.IsNullOrEmpty(text.text) ? ": " + text.text.Replace("\n", "\\n") : ""));
			}
		}
		foreach (string drawn in GUI.drawn) output.WriteLine("gui " + drawn);
		foreach (AudioSource source in (AudioSource[])Object.FindObjectsOfType(typeof(AudioSource)))
			if (source.enabled && source.isPlaying && source.clip != null)
				output.WriteLine("audio " + source.clip.name + " volume " + source.volume.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + (source.loop ? " loop" : "") + " on " + source.name);
	}
}
