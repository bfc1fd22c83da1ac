/*
 * Boots the game scene to the main screen and checks that MasterObject is initialised,
 * TopDown_6Lanes is loaded, the play and login buttons are shown, the logged-in button is hidden,
 * and no exception was raised.
 */
using UnityEngine;
using Xunit;

public class StartupTests
{
	[Fact]
	public void GameSceneReachesTheMainScreenWithMasterObjectInitialised()
	{
		TestPlayer.Boot("game");
		TestPlayer.RunUntil(() => Progression.instance != null && Progression.instance.mainScreen.enabled && Progression.instance.mainScreen.gameObject.active);
		Player.Frames(2);

		Assert.True(MasterObject.initialized);
		Assert.Equal("TopDown_6Lanes", EngineLoop.loadedLevel);
		Assert.True(Visible(Progression.instance.mainScreen["BtnPlay"]));
		Assert.True(Visible(Progression.instance.mainScreen["BGButtonLogin"]));
		Assert.False(Visible(Progression.instance.mainScreen["BGButtonLoggedIn"]));
		Assert.Empty(EngineLoop.exceptions);
	}

	static bool Visible(MUIElement e)
	{
		return e.enabled && e.gameObject.active;
	}
}
