// J34: the debug tools work in a debug build (grant currency, skip the tutorial and levels, run a soak) and remove
// themselves in a release build, the default. DebugTimeControl answers the keypad in the editor only.
using System;
using UnityEngine;
using Xunit;

public class DebugToolsTests : LevelTest, IDisposable
{
	public new void Dispose()
	{
		Engine.IsDebugBuild = false;
		Engine.IsEditor = false;
		base.Dispose();
	}

	[Fact]
	public void InADebugBuildTheToolsGrantCoinsSkipTheTutorialAndLevelsRunASoakAndScaleTime()
	{
		Engine.IsDebugBuild = true;
		Boot(12f);
		Assert.Equal("HUDSimpleMenu", CurrentMenu());

		// The tutorial's skip button runs SkipStatic, then UIFlowController.ShowMainMenu (which needs J26's music).
		SkipTutorial.SkipStatic();
		Assert.True(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
		Assert.True(LevelController.GetLevelDefinition("OceanBriefing01").HasBeenCompleted);
		Assert.Equal("Ocean01", LevelController.CurrentLevel.name);

		// The debug buttons are on the pause menu, into the level the tutorial skipped to.
		GameModeController.StartStoryRun();
		Assert.True(RunUntil(InHud, 8f));
		Touches.Tap(GameObject.Find("PauseButton").transform.position);
		Assert.True(RunUntil(() => CurrentMenu() == "PauseMenu" && !UIMenuManager.GetInstance().Transitioning, 1f));
		var tools = Menu<Transform>("PauseMenu").Find("DebugTools");
		void Press(string tool, string button) => Touches.Press(tools.Find(tool + "/" + button));
		tools.GetComponentInChildren<SkipLevel>().UnlockAllLevels();
		Assert.True(LevelController.GetLevelDefinition("MoonBoss01").IsUnlocked);

		int coins = Stat(StatID.CurrencyCoins), gems = Stat(StatID.CurrencyGems), energy = Stat(StatID.CurrencyEnergy);
		Press("DebugBoostCoins", "BoostCoins");
		Press("DebugBoostCoins", "BoostEagles");
		Press("DebugBoostCoins", "BoostRevives");
		Assert.Equal((coins + 990, gems + 90, energy + 10), (Stat(StatID.CurrencyCoins), Stat(StatID.CurrencyGems), Stat(StatID.CurrencyEnergy)));

		// The soak test taps through the game's input, once the player's finger has been off the screen for five seconds.
		Press("DebugEnableSoakMode", "StartGameplaySoak");
		Assert.True(DebugSoakTest.IsEnabled);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.True(Engine.RunUntil(() => InputManager.inputData.Exists(t => t.type == InputData.InputDataType.SoakModeTouch), 8f, Frame));
		Assert.Equal("PauseMenu", CurrentMenu());
		Press("DebugEnableSoakMode", "StopSoak");
		Assert.False(DebugSoakTest.IsEnabled);

		Press("DebugEnableSoakMode", "DoubleTime");
		Assert.Equal(2f, TimeController.DebugTimeControl);
		Engine.IsEditor = true;
		Engine.SetKey(KeyCode.KeypadMinus, true);
		Engine.Step();
		Engine.SetKey(KeyCode.KeypadMinus, false);
		Engine.IsEditor = false;
		Assert.Equal(1.9f, TimeController.DebugTimeControl, 3);

		// Skip completes the mission and pops the menu on top: with no end podium set (DebugMajorMayhem.endPodiumPrefab) the
		// completion has already put the tally up, which goes, and the run ends in the armoury.
		Press("SkipLevel", "Skip");
		Assert.True(LevelController.CurrentLevel.HasBeenCompleted);
		Assert.True(RunUntil(() => CurrentMenu() == "ArmouryMenu", 10f));
	}

	[Fact]
	public void InAReleaseBuildTheToolsRemoveThemselvesAndTheSoakStaysOff()
	{
		Boot(12f);
		Assert.False(DebugMajorMayhem.IsDebugBuild);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<DebugBoostCoins>(true));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<DebugEnableSoakMode>(true));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<SkipLevel>(true));
		Assert.Null(UnityEngine.Object.FindObjectOfType<SkipTutorial>());
		Assert.False(UnityEngine.Object.FindObjectOfType<DebugSoakTest>().enabled);

		DebugSoakTest.StartGameplaySoak(false);
		DebugSoakTest.StartLoadingSoak();
		Engine.Run(1f, 1f / 30f);
		Assert.False(DebugSoakTest.IsEnabled);
	}
}
