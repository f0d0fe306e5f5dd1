// The debug tools work in a debug build (grant currency, skip the tutorial and levels, run a soak) and remove
// themselves in a release build, the default. DebugTimeControl answers the keypad in the editor only.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DebugToolsTests : LevelTest, IDisposable
{
	/// <summary>
	/// Engine's flags are static, so they go back to the release and non-editor defaults before the
	/// base teardown.
	/// </summary>
	public new void Dispose()
	{
		Engine.IsDebugBuild = false;
		Engine.IsEditor = false;
		base.Dispose();
	}

	[Fact]
	public void InADebugBuildTheToolsGrantCoinsSkipTheTutorialAndLevelsRunASoakAndScaleTime()
	{
		// This must be set before Boot: in a release build the tools remove themselves at boot.
		Engine.IsDebugBuild = true;
		Boot(12f);
		// A new game opens in the tutorial, whose HUD is HUDSimpleMenu.
		Assert.Equal("HUDSimpleMenu", CurrentMenu());

		// The tutorial's skip button leaves it for the title, with the first mission selected.
		Touches.Press(GameObject.Find("SkipTutorial/SkipButton").transform);
		Assert.True(RunUntil(() => CurrentMenu() == "MainMenu", 10f));
		Assert.True(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
		Assert.True(LevelController.GetLevelDefinition("OceanBriefing01").HasBeenCompleted);
		Assert.Equal("Ocean01", LevelController.CurrentLevel.name);

		// The debug buttons are on the pause menu, into the level the tutorial skipped to.
		GameModeController.StartStoryRun();
		Assert.True(RunUntil(InHud, 8f));
		Touches.Tap(GameObject.Find("PauseButton").transform.position);
		// Buttons are pressed only after the pause menu has finished its transition.
		Assert.True(RunUntil(() => CurrentMenu() == "PauseMenu" && !UIMenuManager.GetInstance().Transitioning, 1f));
		var tools = Menu<Transform>("PauseMenu").Find("DebugTools");
		void Press(string tool, string button) => Touches.Press(tools.Find(tool + "/" + button));

		int coins = Stat(StatID.CurrencyCoins), gems = Stat(StatID.CurrencyGems), energy = Stat(StatID.CurrencyEnergy);
		Press("DebugBoostCoins", "BoostCoins");
		Press("DebugBoostCoins", "BoostEagles");
		Press("DebugBoostCoins", "BoostRevives");
		// Together the three boosts add 990 coins, 90 gems and 10 energy.
		Assert.Equal((coins + 990, gems + 90, energy + 10), (Stat(StatID.CurrencyCoins), Stat(StatID.CurrencyGems), Stat(StatID.CurrencyEnergy)));

		Press("SkipLevel", "UnlockAllLevels");
		Assert.True(LevelController.GetLevelDefinition("MoonBoss01").IsUnlocked);
		Press("SkipLevel", "EarnCase");
		Assert.NotNull(RewardCaseManager.GetCaseBySlot(0));
		// Objectives already complete are counted first, so one press must add exactly one.
		int goals = MissionObjectivesManager.GetCurrentObjectives().Count(g => g.IsComplete);
		Press("SkipLevel", "CompleteObjective");
		Assert.Equal(goals + 1, MissionObjectivesManager.GetCurrentObjectives().Count(g => g.IsComplete));
		Press("SkipLevel", "ToggleCinematicMode");
		Assert.True(DebugMajorMayhem.CinematicMode);

		// Ads: none with the default provider off, an interstitial with it on, then a rewarded video that says so.
		Press("SkipLevel", "DisableDefaultAdProvider");
		// With the default provider disabled, the checked interstitial does not play.
		Press("SkipLevel", "TestInterstitalWithValueCheck");
		Assert.False(Yodo1U3dAds.Playing);
		Press("SkipLevel", "EnableDefaultAdProvider");
		Press("SkipLevel", "TestInterstital");
		Assert.True(Yodo1U3dAds.Playing);
		// The interstitial has to end on its own before the rewarded video is tried.
		Assert.True(RunUntil(() => !Yodo1U3dAds.Playing, 5f));
		Press("SkipLevel", "TestRewardedVideo");
		GenericPopup Popup() => UIPopupMananger.GetInstance().GetCurrentMenu()?.GetComponent<GenericPopup>();
		// The popup's button is pressed only once its text shows and its transition is over.
		Assert.True(RunUntil(() => Popup()?.info.text == "Reward Granted!" && !UIPopupMananger.GetInstance().Transitioning, 8f));
		var popup = Popup();
		Touches.Press(popup.centerButton);
		Assert.True(RunUntil(() => popup.Dismissed && !popup.gameObject.activeInHierarchy, 1f));
		Press("SkipLevel", "TestNotificiation");

		// The soak test taps through the game's input, once the player's finger has been off the screen for five seconds.
		Press("DebugEnableSoakMode", "StartGameplaySoak");
		Assert.True(DebugSoakTest.IsEnabled);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		// Eight seconds covers the five-second wait for the finger to be off the screen. The
		// soak's taps arrive as SoakModeTouch input.
		Assert.True(Engine.RunUntil(() => InputManager.inputData.Exists(t => t.type == InputData.InputDataType.SoakModeTouch), 8f, Frame));
		Assert.Equal("PauseMenu", CurrentMenu());
		Press("DebugEnableSoakMode", "StopSoak");
		Assert.False(DebugSoakTest.IsEnabled);

		Press("DebugEnableSoakMode", "DoubleTime");
		Assert.Equal(2f, TimeController.DebugTimeControl);
		// The keypad is read only in the editor, so the flag is on for just this one step. Each
		// press takes 0.1 off: 2 becomes 1.9.
		Engine.IsEditor = true;
		Engine.SetKey(KeyCode.KeypadMinus, true);
		Engine.Step();
		Engine.SetKey(KeyCode.KeypadMinus, false);
		Engine.IsEditor = false;
		Assert.Equal(1.9f, TimeController.DebugTimeControl, 3);

		// A reset starts a new game in the level being played.
		Press("SkipLevel", "ResetGame");
		// The reset locks the tutorial again but keeps Ocean01 unlocked.
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
		Assert.True(LevelController.GetLevelDefinition("Ocean01").IsUnlocked);

		// Skip closes the pause menu and completes the mission (no end podium is set: DebugMajorMayhem.endPodiumPrefab),
		// which ends on its tally.
		Press("SkipLevel", "Skip");
		Assert.True(RunUntil(() => CurrentMenu() == "TallyMenu", 5f));
		Assert.True(LevelController.CurrentLevel.HasBeenCompleted);
		// Two seconds later the game is still on the tally.
		Engine.Run(2f, Frame);
		Assert.Equal("TallyMenu", CurrentMenu());
	}

	[Fact]
	public void InADebugBuildTheLoadingSoakPlaysTheLevelsInTurnAndANewUserFlowStartsAtTheTutorial()
	{
		Engine.IsDebugBuild = true;
		Boot(12f);
		// This skips the tutorial directly, without its button.
		SkipTutorial.SkipStatic();
		GameModeController.StartStoryRun();
		Assert.True(RunUntil(InHud, 8f));
		Touches.Tap(GameObject.Find("PauseButton").transform.position);
		Assert.True(RunUntil(() => CurrentMenu() == "PauseMenu" && !UIMenuManager.GetInstance().Transitioning, 1f));
		Touches.Press(Menu<Transform>("PauseMenu").Find("DebugTools/DebugEnableSoakMode/StartLoadingSoak"));
		Assert.True(DebugSoakTest.IsEnabled);
		Assert.True(RunUntil(() => CurrentMenu() == "MainMenu", 10f));
		// The loading soak returns to the title and then plays into Ocean01. That can take up to
		// 40 s.
		Assert.True(RunUntil(() => ActiveScene() == "Ocean01" && InHud(), 40f));

		Touches.Tap(GameObject.Find("PauseButton").transform.position);
		Assert.True(RunUntil(() => CurrentMenu() == "PauseMenu" && !UIMenuManager.GetInstance().Transitioning, 1f));
		var tools = Menu<Transform>("PauseMenu").Find("DebugTools");
		Touches.Press(tools.Find("DebugEnableSoakMode/StopSoak"));
		Assert.False(DebugSoakTest.IsEnabled);
		Touches.Press(tools.Find("SkipLevel/StartNewUserFlow"));
		// The new-user flow opens Beach01 in the tutorial HUD and locks the tutorial again.
		Assert.True(RunUntil(() => ActiveScene() == "Beach01" && CurrentMenu() == "HUDSimpleMenu", 20f));
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
	}

	[Fact]
	public void InAReleaseBuildTheToolsRemoveThemselvesAndTheSoakStaysOff()
	{
		// IsDebugBuild is left at its default, so this boots a release build.
		Boot(12f);
		Assert.False(DebugMajorMayhem.IsDebugBuild);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<DebugBoostCoins>(true));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<DebugEnableSoakMode>(true));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<SkipLevel>(true));
		Assert.Null(UnityEngine.Object.FindObjectOfType<SkipTutorial>());
		// The soak component stays in the scene, but disabled.
		Assert.False(UnityEngine.Object.FindObjectOfType<DebugSoakTest>().enabled);

		// Called directly, neither soak starts in a release build.
		DebugSoakTest.StartGameplaySoak(false);
		DebugSoakTest.StartLoadingSoak();
		Engine.Run(1f, 1f / 30f);
		Assert.False(DebugSoakTest.IsEnabled);
	}
}
