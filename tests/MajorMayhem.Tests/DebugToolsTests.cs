// J34: the debug tools work in a debug build (grant currency, skip the tutorial and levels, run a soak) and remove
// themselves in a release build, the default. DebugTimeControl answers the keypad in the editor only.
using System;
using UnityEngine;
using Xunit;

public class DebugToolsTests : GameTest, IDisposable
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

		int coins = StatCounter.GetStatCounter(StatID.CurrencyCoins).IntValue;
		UnityEngine.Object.FindObjectOfType<DebugBoostCoins>().BoostCoins();
		Assert.Equal(coins + 990, StatCounter.GetStatCounter(StatID.CurrencyCoins).IntValue);

		// The tutorial's skip button runs SkipStatic, then UIFlowController.ShowMainMenu (which needs J26's music).
		var skipTutorial = UnityEngine.Object.FindObjectOfType<SkipTutorial>();
		SkipTutorial.SkipStatic();
		Assert.True(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
		Assert.True(LevelController.GetLevelDefinition("OceanBriefing01").HasBeenCompleted);
		Assert.Equal("Ocean01", LevelController.CurrentLevel.name);
		UnityEngine.SceneManagement.SceneManager.LoadScene("Ocean01", UnityEngine.SceneManagement.LoadSceneMode.Additive);
		Engine.Step();
		Assert.False(skipTutorial.gameObject.activeSelf);

		UnityEngine.Object.FindObjectOfType<SkipLevel>().UnlockAllLevels();
		Assert.True(LevelController.GetLevelDefinition("MoonBoss01").IsUnlocked);

		// The soak test taps through the game's input (J3's InputManager, added here if the menu scene has none).
		if (InputManager.GetInstance() == null)
		{
			GameAssets.Add<InputManager>("InputManager");
		}
		var soak = UnityEngine.Object.FindObjectOfType<DebugEnableSoakMode>();
		soak.StartGameplaySoak();
		Assert.True(DebugSoakTest.IsEnabled);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.True(Engine.RunUntil(() => InputManager.inputData.Exists(t => t.type == InputData.InputDataType.SoakModeTouch), 5f, 1f / 30f));
		soak.StopSoak();
		Assert.False(DebugSoakTest.IsEnabled);

		soak.DoubleTime();
		Assert.Equal(2f, TimeController.DebugTimeControl);
		Engine.IsEditor = true;
		Engine.SetKey(KeyCode.KeypadMinus, true);
		Engine.Step();
		Assert.Equal(1.9f, TimeController.DebugTimeControl, 3);
	}

	[Fact]
	public void InAReleaseBuildTheToolsRemoveThemselvesAndTheSoakStaysOff()
	{
		Boot(12f);
		Assert.False(DebugMajorMayhem.IsDebugBuild);
		Assert.Null(UnityEngine.Object.FindObjectOfType<DebugBoostCoins>());
		Assert.Null(UnityEngine.Object.FindObjectOfType<DebugEnableSoakMode>());
		Assert.Null(UnityEngine.Object.FindObjectOfType<SkipLevel>());
		Assert.Null(UnityEngine.Object.FindObjectOfType<SkipTutorial>());
		Assert.False(UnityEngine.Object.FindObjectOfType<DebugSoakTest>().enabled);

		DebugSoakTest.StartGameplaySoak(false);
		DebugSoakTest.StartLoadingSoak();
		Engine.Run(1f, 1f / 30f);
		Assert.False(DebugSoakTest.IsEnabled);
	}
}
