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
			case "drag": Drag(arg, output); break;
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
			case "request": BundleManager.instance.RequestLoadAssets(arg); Player.Frame(); break;
			case "level": BundleManager.instance.LoadLevel(arg); Player.Frame(); output.WriteLine("level loaded: " + EngineLoop.loadedLevel); break;
			case "screen": Screen(output); break;
			default: output.WriteLine("unknown command: " + parts[0]); break;
		}
	}

	/// <summary>Mouse over, down and up on the centre of the enabled UI element with that name
	/// ("NAME N": the Nth such element from the top, e.g. a list row's button).</summary>
	public static void Click(string name, TextWriter output)
	{
		MUIElement target = Find(name, output);
		if (target != null) Mouse(Centre(target));
	}

	/// <summary>"NAME [N] DX DY": the mouse over the centre of the element, pressed, moved DX,DY GUI
	/// units over ten frames while held, then released.</summary>
	public static void Drag(string arg, TextWriter output)
	{
		string[] words = arg.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length < 3)
		{
			output.WriteLine("drag takes NAME [N] DX DY");
			return;
		}
		Vector3 by = new Vector3(float.Parse(words[words.Length - 2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(words[words.Length - 1], System.Globalization.CultureInfo.InvariantCulture), 0);
		MUIElement target = Find(string.Join(" ", words, 0, words.Length - 2), output);
		if (target == null) return;
		Vector3 from = Centre(target);
		Vector3[] moves = new Vector3[10];
		for (int i = 0; i < moves.Length; i++) moves[i] = from + by * (i + 1) / moves.Length;
		Mouse(from, moves);
	}

	/// <summary>The enabled element that takes input with that name: the nearest, or the Nth from the top.</summary>
	static MUIElement Find(string name, TextWriter output)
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
		if (target == null) output.WriteLine("no enabled element '" + name + "'");
		return target;
	}

	static Vector3 Centre(MUIElement e)
	{
		Rect r = e.GetScreenBounds();
		return e.transform.position + new Vector3(r.center.x, r.center.y, 0);
	}

	/// <summary>Mouse over a point (GUI units), down, moved while held to each further point, up.</summary>
	public static void Mouse(Vector3 gui, params Vector3[] moves)
	{
		Input.SetMouse(Pixel(gui), false);
		Player.Frame();
		Input.SetMouse(Pixel(gui), true);
		Player.Frame();
		foreach (Vector3 to in moves)
		{
			gui = to;
			Input.SetMouse(Pixel(gui), true);
			Player.Frame();
		}
		Input.SetMouse(Pixel(gui), false);
		Player.Frame();
	}

	static Vector3 Pixel(Vector3 gui)
	{
		Vector3 centre = new Vector3(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0);
		float scale = MUISystem.instance.ScreenToGUIPoint(centre + new Vector3(1, 0, 0)).x - MUISystem.instance.ScreenToGUIPoint(centre).x;
		return centre + new Vector3(gui.x / scale, gui.y / scale, 0);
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

	/// <summary>Each enabled screen with its visible elements' names and texts (a slider's value, a button that is
	/// on; list rows wholly outside their list's view left out), what OnGUI drew, and the sounds playing.</summary>
	public static void Screen(TextWriter output)
	{
		foreach (MUIScreen screen in (MUIScreen[])Object.FindObjectsOfType(typeof(MUIScreen)))
		{
			if (!screen.enabled || !screen.gameObject.active || screen.GetScreenParent() != screen) continue;
			output.WriteLine("[" + screen.name + "]");
			foreach (MUIElement e in Util.GetAllComponents<MUIElement>(screen.transform))
			{
				if (e == screen || !e.enabled || !e.gameObject.active || OutsideItsList(e)) continue;
				BitmapTextRenderer text = e as BitmapTextRenderer;
				MUISlider slider = e as MUISlider;
				output.WriteLine("  " + e.name + (text != null && !string.IsNullOrEmpty(text.text) ? ": " + text.text.Replace("\n", "\\n") : "")
					+ (slider != null ? ": " + slider.GetScrollValue().ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : "")
					+ (e is MUIButton && e.isOn ? " (on)" : ""));
			}
		}
		foreach (string drawn in GUI.drawn) output.WriteLine("gui " + drawn);
		foreach (AudioSource source in (AudioSource[])Object.FindObjectsOfType(typeof(AudioSource)))
			if (source.enabled && source.isPlaying && source.clip != null)
				output.WriteLine("audio " + source.clip.name + " volume " + source.volume.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + (source.loop ? " loop" : "") + " on " + source.name);
	}

	/// <summary>Whether the element is in a list row whose sized parts all lie outside the list's view.</summary>
	static bool OutsideItsList(MUIElement e)
	{
		MUIElement row = e;
		for (Transform t = e.transform.parent; t != null; t = t.parent)
		{
			MUIElement up = t.GetComponent<MUIElement>();
			if (up == null) continue;
			MUIList list = up as MUIList;
			if (list == null)
			{
				row = up;
				continue;
			}
			Rect view = WorldBounds(list, list.GetCollisionBounds());
			foreach (MUIElement part in Util.GetAllComponents<MUIElement>(row.transform))
			{
				Rect b = WorldBounds(part, part.GetNonClippedCollisionBounds());
				if (b.width > 0 && b.height > 0 && b.xMin < view.xMax && b.xMax > view.xMin && b.yMin < view.yMax && b.yMax > view.yMin) return false;
			}
			return true;
		}
		return false;
	}

	static Rect WorldBounds(MUIElement e, Rect bounds)
	{
		return new Rect(e.transform.position.x + bounds.x, e.transform.position.y + bounds.y, bounds.width, bounds.height);
	}
}
