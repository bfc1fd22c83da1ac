using System;
using UnityEngine;

/// <summary>
/// A fresh player: clears the engine, imports the shipped data, builds the prefabs, registers the
/// scenes and loads the first one. Frame also feeds the bike device, as its driver would.
/// </summary>
public static class Player
{
	public static void Boot(string scene, params string[] args)
	{
		EngineLoop.Reset();
		Importer.ImportJsonConfigs();
		Scenes.Register(args);
		EngineLoop.LoadScene(scene);
	}

	public static void Frame()
	{
		BGDevice.instance().Tick(EngineLoop.step);
		EngineLoop.Frame();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Frame();
	}

	public static void Wait(float seconds)
	{
		Frames(Math.Max(1, (int)Math.Round(seconds / EngineLoop.step)));
	}
}
