using UnityEngine;

/// <summary>
/// The race level's UI: MUISystem, Progression and the screens it holds.
/// </summary>
public static class GameUi
{
	public static void Build()
	{
	}
}

/// <summary>The MUI demo scene with the named screen class as its start screen.</summary>
public static class DemoUi
{
	public static void Build(string screenClass)
	{
	}
}

/// <summary>UI prefabs shared by scenes: dialogs, notifications, list rows.</summary>
public static class UiPrefabs
{
}
