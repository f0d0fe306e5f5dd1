// Mission objectives.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The goals are driven by Objective.TriggerObjectiveEvent, currency sources and stat counters, and
/// each test starts from a saved game at the main menu.
/// </summary>
public class ObjectivesTests : ProgressTest
{
	/// <summary>
	/// The first set of goals for a saved game, in slot order; the tests compare later sets against
	/// it.
	/// </summary>
	static readonly string[] FirstGoals = { "KILL_HENCHMEN", "KILL_HEADSHOTS", "EARN_COINS" };

	/// <summary>
	/// Reduces goals to their names so that whole sets compare as arrays.
	/// </summary>
	static string[] Names(IEnumerable<Objective> goals) => goals.Select(g => g.name).ToArray();

	[Fact]
	public void ThreeGoalsProgressFromEventsAndStatsCompleteQueueANotificationAndAreSaved()
	{
		BootSavedGame();
		var goals = MissionObjectivesManager.GetCurrentObjectives();
		Assert.Equal(FirstGoals, Names(goals));
		var completed = new List<Objective>();
		MissionObjectivesManager.onGoalComplete += completed.Add;

		// 25 kills finish KILL_HENCHMEN. The headshot and the 400 coins only advance the other
		// two, so only goals[0] reaches `completed`.
		for (int i = 0; i < 25; i++)
		{
			Objective.TriggerObjectiveEvent("Kill");
		}
		Objective.TriggerObjectiveEvent("KillHeadshot");
		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, 400, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		Assert.Equal(new[] { goals[0] }, completed);
		// The coin goal counts coins sourced as a reward: 400.
		Assert.Equal(new[] { 25f, 1f, 400f }, goals.Select(g => g.value));

		var notification = Object.FindObjectOfType<ObjectiveNotification>();
		// One frame is enough for the completion to show its notification; after four more seconds
		// it has gone.
		Engine.Step(1f / 30f);
		Assert.True(notification.isShowing);
		Assert.Equal(goals[0].GetBriefingString(), notification.objectiveText.text);
		Engine.Run(4f, 1f / 30f);
		Assert.False(notification.isShowing);

		// The pause menu lists the goals in play, the finished one ticked.
		UIMenuManager.GetInstance().ShowMenu("PauseMenu", UIMenuManager.StackOptions.Push);
		Engine.Run(0.5f, 1f / 30f);
		var shown = Object.FindObjectOfType<PauseObjectivesDisplay>().objectiveUIElements;
		// The pause list keeps the goals' slot order, and only the finished one is ticked.
		Assert.Equal(goals, shown.Select(e => e.DisplayedObjective));
		Assert.Equal(new[] { true, false, false }, shown.Select(e => e.tick.enabled));

		// After a save and a restart, the same names come back with their states and values.
		LoadSaveManager.Save();
		RestartAndBoot();
		goals = MissionObjectivesManager.GetCurrentObjectives();
		Assert.Equal(FirstGoals, Names(goals));
		Assert.Equal(new[] { Objective.ObjectiveState.Complete, Objective.ObjectiveState.Active, Objective.ObjectiveState.Active }, goals.Select(g => g.state));
		Assert.Equal(new[] { 25f, 1f, 400f }, goals.Select(g => g.value));
	}

	[Fact]
	public void RerollCostsCoinsPerUnfinishedGoalAndIsRefusedWithoutThem()
	{
		BootSavedGame();
		ShowMap();
		var panel = Object.FindObjectOfType<MapObjectives>();
		for (int i = 0; i < 25; i++)
		{
			Objective.TriggerObjectiveEvent("Kill");
		}
		Objective.TriggerObjectiveEvent("KillHeadshot");
		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, 150, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		// The map ticks off the finished goal; rerolls wait for that.
		Engine.Run(6f, 1f / 30f);
		Assert.False(MapObjectives.SequenceActive);

		// Two unfinished goals: 200 coins, and the player has 150; the store offers a top-up, which the player closes.
		Tap(panel.rerollButton.transform);
		Tap(Object.FindObjectOfType<GenericPopup>().centerButton);
		Assert.Equal(FirstGoals, Names(MissionObjectivesManager.GetCurrentObjectives()));
		Assert.Equal(150, VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins));
		Tap(Object.FindObjectOfType<NotEnoughCurrencyOptionsPopup>().dismissButton.transform);

		// 150 + 50 = 200 = 2 unfinished goals × 100, so the reroll now spends exactly everything.
		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, 50, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		Tap(panel.rerollButton.transform);
		Tap(Object.FindObjectOfType<GenericPopup>().centerButton);
		Assert.Equal(0, VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins));
		var goals = MissionObjectivesManager.GetCurrentObjectives();
		// The finished goal keeps its slot and stays complete, while both unfinished slots are
		// replaced.
		Assert.Equal(new[] { "KILL_HENCHMEN", "OPEN_CASES", "COMPLETE_MISSIONS" }, Names(goals));
		Assert.True(goals[0].IsComplete);

		// The dropped goals lost their progress and no longer listen; a goal now in play counts.
		Objective.TriggerObjectiveEvent("KillHeadshot");
		Objective.TriggerObjectiveEvent("OpenRewardCase");
		// The dropped headshot goal is still found by name, with value 0: it was reset and ignored
		// the new event.
		Assert.Equal(0f, MissionObjectivesManager.GetObjective("KILL_HEADSHOTS").value);
		Assert.Equal(1f, goals[1].value);
	}

	[Fact]
	public void TrackersFollowTheirRulesAndRerolledGoalsComeBackLast()
	{
		BootSavedGame();
		// Nothing is finished yet, so each reroll replaces all three goals; two rerolls reach this
		// set.
		MissionObjectivesManager.RerollIncompleteObjectives();
		MissionObjectivesManager.RerollIncompleteObjectives();
		Assert.Equal(new[] { "FINISH_UNHARMED", "EARN_XP", "JUMPS_IN_ONE_MISSION" }, Names(MissionObjectivesManager.GetCurrentObjectives()));

		Objective.TriggerObjectiveEvent("XPEarned", 120f);
		// A negative amount does not lower the XP goal: 120 − 40 still reads 120.
		Objective.TriggerObjectiveEvent("XPEarned", -40f);
		Assert.Equal(120f, MissionObjectivesManager.GetObjective("EARN_XP").value);

		// Jumps in one mission: the start of a mission clears unfinished progress.
		var jumps = MissionObjectivesManager.GetObjective("JUMPS_IN_ONE_MISSION");
		for (int i = 0; i < 5; i++)
		{
			Objective.TriggerObjectiveEvent("Jump");
		}
		Assert.Equal(5f, jumps.value);
		LevelController.SetSelectedLevelByName("Ocean01");
		GameModeController.StartStoryRun();
		Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Ocean01", 8f, 1f / 30f));
		// Loading Ocean01 as a story run resets the unfinished jumps goal from 5 to 0.
		Assert.Equal(0f, jumps.value);

		// The next mission's start is counted once: the last level's helper went with its scene.
		int missionStarts = 0;
		Objective.onObjectEvent += (id, value) => missionStarts += id == "MissionStart" ? 1 : 0;
		GameModeController.StartStoryRun();
		Assert.True(Engine.RunUntil(() => missionStarts > 0, 8f, 1f / 30f));
		// An extra second would catch a second MissionStart; the count must stay 1.
		Engine.Run(1f, 1f / 30f);
		Assert.Equal(1, missionStarts);

		MissionObjectivesManager.RerollIncompleteObjectives();
		// KILL_HENCHMEN, rerolled away in the first reroll, returns in the last slot.
		Assert.Equal(new[] { "KILL_IN_SURVIVAL", "UNIQUE_MISSIONS", "KILL_HENCHMEN" }, Names(MissionObjectivesManager.GetCurrentObjectives()));

		// Kills count for the survival goal only in a survival run; the unique-missions goal takes the stat's total.
		GameModeController.SelectedMode = GameMode.Story;
		// The story-mode kill is ignored by KILL_IN_SURVIVAL, yet KILL_HENCHMEN counts both kills,
		// giving 2.
		Objective.TriggerObjectiveEvent("Kill");
		GameModeController.SelectedMode = GameMode.Survival;
		Objective.TriggerObjectiveEvent("Kill");
		Assert.Equal(1f, MissionObjectivesManager.GetObjective("KILL_IN_SURVIVAL").value);
		Assert.Equal(2f, MissionObjectivesManager.GetObjective("KILL_HENCHMEN").value);
		// The unique-missions goal reads the stat directly, so setting the counter to 4 shows at
		// once.
		StatCounter.GetStatCounter(StatID.UniqueMissionsCompleted).IntValue = 4;
		Assert.Equal(4f, MissionObjectivesManager.GetObjective("UNIQUE_MISSIONS").value);
	}

	[Fact]
	public void AFullSetOfGoalsEarnsXpAndGemsOnTheMapThenANewSetIsSaved()
	{
		BootSavedGame();
		int gems = VirtualCurrencyManager.GetTotal(StatID.CurrencyGems);
		for (int i = 0; i < 25; i++)
		{
			Objective.TriggerObjectiveEvent("Kill");
		}
		for (int i = 0; i < 10; i++)
		{
			Objective.TriggerObjectiveEvent("KillHeadshot");
		}
		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, 1000, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		// With all three goals met, nothing is left to reroll.
		Assert.True(MissionObjectivesManager.CurrentGoalsComplete());
		Assert.False(MissionObjectivesManager.HasObjectivesToReroll());

		// Back on the map after a mission, the goals panel ticks them off.
		LevelController.SetSelectedLevelByScene(Scene.Ocean01);
		ShowMap();
		// Waits until the replacement set is in place and the map sequence has ended.
		Engine.RunUntil(() => MissionObjectivesManager.GetCurrentObjectives()[0].name == "OPEN_CASES" && !MapObjectives.SequenceActive, 10f, 1f / 30f);
		// Each of the three goals adds goalXPValue × the XP multiplier, split between applied and
		// pending progress.
		Assert.Equal(3 * HeroRatingManager.goalXPValue * HeroRatingManager.GetXPMultiplier(), HeroRatingManager.Progress + HeroRatingManager.PendingProgress);
		// One gem per finished goal.
		Assert.Equal(gems + 3, VirtualCurrencyManager.GetTotal(StatID.CurrencyGems));
		Assert.Equal(3, MissionObjectivesManager.ObjectivesCompletedCount);
		Assert.Equal(new[] { "OPEN_CASES", "COMPLETE_MISSIONS", "RESCUE_ALL_HOSTAGES" }, Names(MissionObjectivesManager.GetCurrentObjectives()));

		// No Save call precedes this restart, yet the new set and the count of 3 both survive it.
		RestartAndBoot();
		Assert.Equal(new[] { "OPEN_CASES", "COMPLETE_MISSIONS", "RESCUE_ALL_HOSTAGES" }, Names(MissionObjectivesManager.GetCurrentObjectives()));
		Assert.Equal(3, MissionObjectivesManager.ObjectivesCompletedCount);
	}

	[Fact]
	public void ACloudSaveWithMoreFinishedGoalsWinsTheMerge()
	{
		BootSavedGame();
		// The cloud copy starts from the current private save, with its objectives replaced by the
		// "ahead" data below.
		var cloud = LoadSaveManager.GetPrivateSaveData();
		var ahead = new MissionObjectivesManager.ObjectivesSaveData { activeIds = new List<string> { "OPEN_CASES", "COMPLETE_MISSIONS", "RESCUE_ALL_HOSTAGES" }, completedIds = new List<string>(FirstGoals) };
		cloud.globalData.SetValueForKey("OBJECTIVES_DATA", JsonUtility.ToJson(ahead));
		// The cloud save's timestamp is set one minute in the future.
		cloud.timeStamp = System.DateTime.UtcNow.AddMinutes(1);

		// A local kill gives the local save some progress before the merge.
		Objective.TriggerObjectiveEvent("Kill");
		LoadSaveManager.MergePrivateDataFromCloud(JsonUtility.ToJson(cloud));
		Assert.Equal(ahead.activeIds, Names(MissionObjectivesManager.GetCurrentObjectives()));
		// After the merge, the cloud's goals and its 3 completed ids replace the local set.
		Assert.Equal(3, MissionObjectivesManager.ObjectivesCompletedCount);
	}
}

// Shared by the progression tests: a saved game past the tutorial starts at the main menu, with the armoury scene.
public abstract class ProgressTest : GameTest
{
	/// <summary>
	/// Filled by the handler that the constructor installs, each entry as "type: message".
	/// </summary>
	protected readonly List<string> log = new List<string>();

	protected ProgressTest()
	{
		Engine.LogHandler = (type, message) => log.Add(type + ": " + message);
	}

	/// <summary>
	/// The first boot starts a new game. Marking the tutorial complete and saving lets the second
	/// boot load the save and land on MainMenu.
	/// </summary>
	protected void BootSavedGame()
	{
		Boot(12f);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		RestartAndBoot();
		Assert.Equal("MainMenu", CurrentMenu());
	}

	/// <summary>
	/// Uses a shorter 4 s boot than the first 12 s boot.
	/// </summary>
	protected void RestartAndBoot()
	{
		Restart();
		Boot(4f);
	}

	// A finger on a button: a touch where its input camera sees it.
	protected static void Tap(Component button)
	{
		// Half a second at 30 frames per second gives the button's popup or transition time to
		// run.
		Touches.Press(button);
		Engine.Run(0.5f, 1f / 30f);
	}

	protected static void ShowArmoury()
	{
		UIFlowController.ShowArmoury();
		Engine.Run(3f, 1f / 30f);
		Assert.Equal("ArmouryMenu", CurrentMenu());
	}

	protected static void ShowMap()
	{
		UIFlowController.ShowLevelMap();
		Engine.Run(4f, 1f / 30f);
		Assert.Equal("LevelMapMenu", CurrentMenu());
	}

	// The player taps through the crate's reveal until the summary shows.
	protected static CrateRewardSummaryPopup OpenCrate(float seconds)
	{
		// On each frame, if the reveal popup is present its Skip is pressed. The wait ends when
		// the summary appears or `seconds` pass, and in the second case the result is null.
		Engine.RunUntil(() =>
		{
			var crate = Object.FindObjectOfType<CrateRewardPopup>();
			if (crate != null)
			{
				Touches.Press(crate.transform.Find("Skip"));
			}
			return Object.FindObjectOfType<CrateRewardSummaryPopup>() != null;
		}, seconds, 1f / 30f);
		return Object.FindObjectOfType<CrateRewardSummaryPopup>();
	}
}
