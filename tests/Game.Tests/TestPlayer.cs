using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts a scene the way the host does, on a fresh save folder, logged out, with the bike idle.
/// </summary>
static class TestPlayer
{
	public static void Boot(string scene, params string[] args)
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Restart(scene, args);
	}

	static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

	/// <summary>The game's and the plug-ins' static fields as the program starts, collections copied.</summary>
	static readonly List<KeyValuePair<FieldInfo, object>> initialStatics = Snapshot();

	static List<KeyValuePair<FieldInfo, object>> Snapshot()
	{
		List<KeyValuePair<FieldInfo, object>> fields = new List<KeyValuePair<FieldInfo, object>>();
		foreach (Type t in typeof(MasterObject).Assembly.GetTypes().Concat(typeof(BGUser).Assembly.GetTypes()))
		{
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) fields.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
		}
		return fields;
	}

	static object Copy(object value)
	{
		if (value is Array)
		{
			Array copy = (Array)((Array)value).Clone();
			for (int i = 0; i < copy.Length; i++)
			{
				object item = copy.GetValue(i);
				if (item != null && item.GetType().IsClass && !(item is UnityEngine.Object) && !(item is string)) copy.SetValue(memberwiseClone.Invoke(item, null), i);
			}
			return copy;
		}
		if (value is ICollection && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
		return value;
	}

	/// <summary>
	/// A new start of the program on the same save folder: the game's static state is set back to
	/// its initial values and the saved preferences are read again from the file.
	/// </summary>
	public static void Restart(string scene, params string[] args)
	{
		EngineLoop.Reset();
		foreach (KeyValuePair<FieldInfo, object> field in initialStatics) field.Key.SetValue(null, Copy(field.Value));
		PlayerPrefs.Reload();
		Player.Boot(scene, args);
	}

	/// <summary>Runs frames until the condition holds, failing after the given number.</summary>
	public static void RunUntil(Func<bool> condition, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames && !condition(); i++) Player.Frame();
		if (!condition()) throw new Xunit.Sdk.XunitException("condition not reached in " + maxFrames + " frames");
	}

	public static bool Visible(MUIElement e) { return e.enabled && e.gameObject.active; }

	/// <summary>The game scene booted and run until its main screen is up and started.</summary>
	public static void BootToMainScreen()
	{
		Boot("game");
		ToMainScreen();
	}

	public static void ToMainScreen()
	{
		RunUntil(() => Progression.instance != null && Visible(Progression.instance.mainScreen));
		Player.Frame();
	}

	/// <summary>Runs a host command that must find its target.</summary>
	public static void Do(string command)
	{
		StringWriter w = new StringWriter();
		Commands.Run(command, w);
		Xunit.Assert.Equal("", w.ToString());
	}

	/// <summary>What the host's `screen` prints, after the command if one is given.</summary>
	public static string Screen(string command = null)
	{
		if (command != null) Do(command);
		StringWriter w = new StringWriter();
		Commands.Screen(w);
		return w.ToString();
	}
}
