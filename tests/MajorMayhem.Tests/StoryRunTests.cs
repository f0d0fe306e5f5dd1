// A story run plays its level's sequence, then completes (tally, medals, coins, save) or fails (continue menu).
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Starts a story run the way the level map's Play does, after a first boot has reached the tutorial level.
public abstract class LevelTest : GameTest
{
	// The first mission opens with the grenade and missile lessons: all but the given ones are passed already.
	protected void StartStoryRun(string level, params string[] lessons)
	{
		// Sets a fixed screen size before the first boot, so menus and tap positions lay out alike
		// in each run.
		Engine.SetScreen(1920, 1080, 326f);
		Boot(0f);
		// With no boot time given, this wait carries the first boot: up to 15 s for the tutorial's
		// simple HUD to show with the splash screen gone.
		Assert.True(RunUntil(() => CurrentMenu() == "HUDSimpleMenu" && UnityEngine.Object.FindObjectOfType<SplashScreenController>() == null, 15f));
		LevelController.SetSelectedLevelByName(level);
		// Except drops the lessons the caller names, so StartStoryRun("Ocean01") passes both
		// lessons and StartStoryRun("Ocean01", "TUTORIAL_GRENADE") leaves the grenade lesson to
		// play; levels of other types get no flags at all.
		foreach (var flag in new[] { "TUTORIAL_GRENADE", "TUTORIAL_MISSILE" }.Except(lessons))
		{
			if (LevelController.CurrentLevel.levelType == LevelType.Mission)
			{
				TutorialManager.MarkTutorialComplete(flag);
			}
		}
		GameModeController.StartStoryRun();
		// The run is ready once the scene named after the level is active, loading has finished
		// and some menu is showing.
		Assert.True(RunUntil(() => ActiveScene() == level && !LoadingController.IsLoading && CurrentMenu() != null, 5f));
	}

	// The in-level HUD is up and no menu transition holds the input back.
	protected static bool InHud() => CurrentMenu() == "HUDMenu" && !UIMenuManager.GetInstance().Transitioning;

	protected static string ActiveScene() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

	// Frames at 30 fps, the rate a phone keeps.
	protected const float Frame = 1f / 30f;

	/// <summary>
	/// Steps the engine in 30 fps frames until done holds or the time runs out; the tests assert
	/// its result so that a timeout fails them.
	/// </summary>
	protected static bool RunUntil(Func<bool> done, float seconds) => Engine.RunUntil(done, seconds, Frame);

	protected static T Menu<T>(string name) => UIMenuManager.GetInstance().GetMenu(name).GetComponent<T>();

	protected static int Stat(StatID id) => StatCounter.GetStatCounter(id).IntValue;

	// The enemies of a mission's waves fall as they come, as under the player's fire, so its sequence runs on.
	protected static bool EnemiesFall()
	{
		// FindObjectsOfType returns only active enemies, and those not yet Enabled are left for a
		// later frame.
		foreach (var enemy in UnityEngine.Object.FindObjectsOfType<Enemy>())
		{
			if (enemy.IsAlive && enemy.updateState == Enemy.EnemyUpdateState.Enabled)
			{
				enemy.health.ForceKill();
			}
		}
		// The constant false lets it sit first in an or-condition: it kills on every frame, while
		// only the other check ends the wait.
		return false;
	}
}

public class StoryRunTests : LevelTest
{
	[Fact]
	public void AMissionRunsItsSequenceThenTalliesScoreMedalsAndCoinsAndSaves()
	{
		StartStoryRun("Ocean01");
		LevelDefinition level = LevelController.CurrentLevel;
		Assert.True(RunUntil(InHud, 3f));
		Assert.Equal(HeroGamePlayState.RunNGun, Hero.GetHero().GamePlayState);
		// The run's first combo multiplies from 1, as every later one does.
		Assert.Equal(1f, StatCounter.GetStatCounter(StatID.ComboMultiplier).FloatValue);
		int coins = VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins), gems = VirtualCurrencyManager.GetTotal(StatID.CurrencyGems);
		// Score and run coins are set directly; the tally later raises the score into 44000 to
		// 65999 and pays out the 120 coins.
		ScoreCounter.AddScore(30000);
		StatCounter.GetStatCounter(StatID.ModeRunCoins).IntValue = 120;

		Assert.True(RunUntil(() => EnemiesFall() || CurrentMenu() == "TallyMenu", 30f));
		Assert.True(RunUntil(() => Hero.GetHero().GamePlayState == HeroGamePlayState.Podium, 1f));
		Assert.True(level.IsComplete && LevelController.SelectedLevelCompleted);
		var tally = Menu<TallyScreen>("TallyMenu");
		// Tapping on each frame, rather than once, keeps the test from depending on when the tally
		// starts taking input.
		Assert.True(RunUntil(() => { Touches.Tap(tally.continueButton.transform.position); return tally.rewardsPanel.activeSelf; }, 10f));
		int score = Stat(StatID.ModeRunScore);
		Assert.InRange(score, 44000, 65999);
		Assert.Equal(score, level.GetHighScore());
		Assert.True(level.TargetScore1Complete && level.TargetScore2Complete && !level.TargetScore3Complete);
		// Declining the offer completes the tally; the wait ends when the gem total has risen by
		// 2.
		Assert.True(RunUntil(() => { Touches.Tap(tally.noThanksButton.transform.position); return VirtualCurrencyManager.GetTotal(StatID.CurrencyGems) == gems + 2; }, 10f));
		Assert.Equal(coins + 120, VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins));
		Assert.True(RunUntil(() => CurrentMenu() == "ArmouryMenu", 15f));
		Assert.True(PodiumMenuBackground.Exists);

		Restart();
		Boot(8f);
		level = LevelController.GetLevelDefinition("Ocean01");
		Assert.Equal(score, level.GetHighScore());
		Assert.True(level.IsComplete);
		Assert.Equal(2, LevelController.GetMedalEarnedCount());
	}

	// Longer than one of the level's waves (LevelAssets.WaveSeconds).
	const float WaveTime = 6.5f;

	[Fact]
	public void TheTutorialLevelCompletesToTheMainMenu()
	{
		Boot(0f);
		Assert.True(RunUntil(() => ActiveScene() == "Beach01" && CurrentMenu() == "HUDSimpleMenu", 15f));
		Assert.True(RunUntil(() => { TutorialTests.Play(); return CurrentMenu() == "MainMenu"; }, 60f));
		Assert.True(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
		Assert.True(LevelController.GetLevelDefinition("Beach01").IsComplete);
	}

	[Fact]
	public void ABriefingUnlocksAndLoadsTheNextLevel()
	{
		StartStoryRun("OceanBriefing01");
		var next = LevelController.GetLevelDefinition("Ocean01");
		Assert.False(next.IsUnlocked);
		Assert.True(RunUntil(() => ActiveScene() == "Ocean01", 40f));
		Assert.True(next.IsUnlocked);
		Assert.True(LevelController.GetLevelDefinition("OceanBriefing01").IsComplete);
		Assert.Same(next, LevelController.CurrentLevel);
	}

	[Fact]
	public void TheHerosDeathGoesThroughTheContinueMenuToTheFailPath()
	{
		StartStoryRun("Ocean01");
		LevelDefinition level = LevelController.CurrentLevel;
		TutorialManager.MarkTutorialComplete("TUTORIAL_REVIVE");
		Assert.True(RunUntil(InHud, 3f));
		var hero = Hero.GetHero();
		// Three hits of armour damage kill the hero, who is still alive before each one.
		for (int hit = 0; hit < 3; hit++)
		{
			Assert.True(hero.IsAlive);
			hero.ArmourController.Damage();
		}
		Assert.False(hero.IsAlive);
		var waves = GameObject.Find("Waves").GetComponent<LevelSequence>();
		// The waves' progress is noted as the hero dies, to show that the sequence stands still
		// behind the continue menu.
		int wavesLeft = waves.ProgressLeft;
		Assert.True(RunUntil(() => CurrentMenu() == "ContinueMenu", 3f));
		// WaveTime outlasts one wave, so any wave still running would have moved the count.
		Engine.Run(WaveTime, Frame);
		Assert.Equal(wavesLeft, waves.ProgressLeft);
		// With no tap on the continue menu, the run falls through to the armoury as a failed
		// mission with no score.
		Assert.True(RunUntil(() => ActiveScene() == "ArmouryScene", 10f));
		Assert.True(LevelController.FailedMission);
		Assert.False(LevelController.SelectedLevelCompleted || level.IsComplete);
		Assert.Equal(0, level.GetHighScore());
	}

	[Fact]
	public void ThePauseMenuRestartsAndAbortsTheMission()
	{
		StartStoryRun("Ocean01");
		Assert.True(RunUntil(InHud, 3f));
		int restarts = 0, aborts = 0;
		// These count the level's static events; the finally block removes them so they do not
		// count in later tests.
		Action onRestart = () => restarts++, onAbort = () => aborts++;
		LevelController.onLevelRestart += onRestart;
		LevelController.onLevelAbort += onAbort;
		try
		{
			var firstHero = Hero.GetHero();
			Touches.Tap(GameObject.Find("PauseButton").transform.position);
			Assert.True(RunUntil(() => CurrentMenu() == "PauseMenu", 1f));
			var pauseMenu = Menu<Transform>("PauseMenu");
			Assert.Equal(LevelController.CurrentLevel.GetLocalisedLevelName(), pauseMenu.GetComponent<PauseMissionHeading>().textMeshPro.text);
			Assert.True(pauseMenu.GetComponentInChildren<AbortMissionButton>(true).gameObject.activeSelf);
			Assert.False(pauseMenu.GetComponentInChildren<SkipBriefing>(true).gameObject.activeSelf);
			// Taps are held back while a menu transition runs, so the restart tap waits for the
			// transition to end.
			Assert.True(RunUntil(() => !UIMenuManager.GetInstance().Transitioning, 1f));
			Touches.Tap(pauseMenu.Find("RestartButton").position);
			// Restart builds a new hero, so the wait compares against the first instance before
			// trusting InHud.
			Assert.True(RunUntil(() => Hero.GetHero() != null && Hero.GetHero() != firstHero && InHud(), 6f));
			Assert.Equal(1, restarts);
			Assert.False(TimeController.Paused);

			Touches.Tap(GameObject.Find("PauseButton").transform.position);
			Assert.True(RunUntil(() => CurrentMenu() == "PauseMenu" && !UIMenuManager.GetInstance().Transitioning, 1f));
			Touches.Tap(pauseMenu.Find("AbortButton").position);
			Assert.True(RunUntil(() => ActiveScene() == "ArmouryScene" && !TimeController.Paused, 6f));
			Assert.Equal(1, aborts);
			Assert.False(LevelController.CurrentLevel.IsComplete);
		}
		finally
		{
			LevelController.onLevelRestart -= onRestart;
			LevelController.onLevelAbort -= onAbort;
		}
	}

	// The sequence rules the level's tree rests on: sequential steps wait for each other, simultaneous ones start
	// together, start delays count only while the hero lives, and an ended sequence starts again only if it repeats.
	[Fact]
	public void LevelSequencesRunSequentiallySimultaneouslyWithDelaysAndRepeats()
	{
		StartStoryRun("Ocean01");
		LevelSequence sequential = null, simultaneous = null, random = null;
		var started = new System.Collections.Generic.List<string>();
		Engine.Build(() =>
		{
			sequential = Tree("Sequential", LevelSequence.SubSequenceExecution.Sequential, started);
			simultaneous = Tree("Simultaneous", LevelSequence.SubSequenceExecution.Simultaneous, started);
			random = Tree("Random", LevelSequence.SubSequenceExecution.Sequential, started);
			random.subSequenceOrdering = LevelSequence.SubSequenceOrdering.RandomOrder;
		});
		sequential.StartSequence();
		simultaneous.StartSequence();
		// Simultaneous B starts at once because B has no delay; sequential A must first wait out
		// its delay, and B waits behind A, so nothing else starts yet.
		Assert.Equal(new[] { "Simultaneous.B" }, started);
		Engine.Run(0.9f, Frame);
		// Both A delays are at least 1 s, so after 0.9 s still only one step has started.
		Assert.Equal(new[] { "Simultaneous.B" }, started);
		Assert.True(RunUntil(() => sequential.Ended && simultaneous.Ended, 0.5f));
		Assert.Equal(new[] { "Sequential.A", "Sequential.B", "Simultaneous.A", "Simultaneous.B" }, Sorted(started));
		random.StartSequence();
		Assert.True(RunUntil(() => random.Ended, 1.5f));
		Assert.Equal(new[] { "Random.A", "Random.B", "Sequential.A", "Sequential.B", "Simultaneous.A", "Simultaneous.B" }, Sorted(started));
		// Sorted cannot show that sequential B ran only after A, so the recorded order is checked.
		Assert.True(started.IndexOf("Sequential.A") < started.IndexOf("Sequential.B"));

		started.Clear();
		sequential.StartSequence();
		Engine.Run(2f, Frame);
		// An ended sequence that does not repeat starts no step when it is started again.
		Assert.Empty(started);

		simultaneous.repeat = true;
		// The reset clears the ended state so that the now repeating sequence can start and run
		// its steps over and over.
		simultaneous.ResetSequence();
		simultaneous.StartSequence();
		Assert.True(RunUntil(() => started.Count >= 4, 3f));
		// While the hero is marked dead, the repeating sequence starts no step for 3 s; once the
		// hero is alive again, starts resume within 1.5 s.
		Hero.GetHero().ArmourController.IsAlive = false;
		int count = started.Count;
		Engine.Run(3f, Frame);
		Assert.Equal(count, started.Count);
		Hero.GetHero().ArmourController.IsAlive = true;
		Assert.True(RunUntil(() => started.Count > count, 1.5f));
	}

	/// <summary>
	/// Sorting a copy by ordinal order makes comparisons ignore the start order, while the recorded
	/// list keeps that order for the IndexOf check.
	/// </summary>
	static string[] Sorted(System.Collections.Generic.List<string> list)
	{
		var copy = list.ToArray();
		Array.Sort(copy, (a, b) => string.CompareOrdinal(a, b));
		return copy;
	}

	// A parent with two steps: A ends after a 1 s start delay, B at once.
	static LevelSequence Tree(string name, LevelSequence.SubSequenceExecution execution, System.Collections.Generic.List<string> started)
	{
		var root = new GameObject(name).AddComponent<LevelSequence>();
		root.subSequenceExecution = execution;
		foreach (var step in new[] { "A", "B" })
		{
			var child = new GameObject(step).AddComponent<LevelSequence>();
			child.transform.SetParent(root.transform, false);
			child.startDelay = step == "A" ? new MinMaxValue(1f, 2f) : new MinMaxValue(0f, 0f);
			// Handlers run in the order they were added, so each step is recorded before it ends
			// itself on start.
			child.onSequenceStart += s => started.Add(name + "." + s.name);
			child.onSequenceStart += s => s.EndSequence();
		}
		return root;
	}
}
