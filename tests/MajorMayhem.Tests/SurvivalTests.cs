// Survival mode through the SurvivalMenu, GameModeController and SurvivalLevels spawned at boot: the day's levels
// played in one run, the score, the best score and the prizes.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots the game, often onto a fixed survival day, and plays or calls survival mode
/// through its menus, popups and GameModeController.
/// </summary>
public class SurvivalTests : EnemyTest
{
	// A saved game past the tutorial, started afresh at the main menu. The game's clock offset sets it on a fixed day whose
	// levels hold no boss fight, and the engine's random numbers are seeded, so the day's levels and their fights go the
	// same way whenever the tests run.
	void BootToMainMenu()
	{
		Engine.SetScreen(1920, 1080, 326f);
		Boot(12f);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		var day = new DateTime(2026, 12, 10, 12, 0, 0, DateTimeKind.Utc);
		// Tries the fixed day and up to 29 days after it, taking the first whose level names
		// contain no "Boss"; First throws if all 30 days have one.
		day = day.AddDays(Enumerable.Range(0, 30).First(d => !SurvivalLevels.GetSurvivalLevels(day.AddDays(d)).Any(l => l.ToString().Contains("Boss"))));
		// The offset is stored as the ticks between that day and the real clock; after the save,
		// the restart boots with it.
		PlayerPrefs.SetString("ticksOffset", (day - DateTime.UtcNow).Ticks.ToString());
		LoadSaveManager.Save();
		Restart();
		Boot(12f);
		// Seeding comes after the second boot, so whatever the boot draws does not change the
		// numbers the run gets.
		UnityEngine.Random.InitState(1);
	}

	// The player plays the run: the hero shoots each enemy of the waves as it comes into view, until the check holds.
	static bool Play(Func<bool> done, float seconds)
	{
		return RunUntil(() =>
		{
			// Only while the HUD is up does it pick the first living, enabled enemy; otherwise it
			// just checks done.
			var enemy = InHud() ? UnityEngine.Object.FindObjectsOfType<Enemy>().FirstOrDefault(e => e.IsAlive && e.updateState == Enemy.EnemyUpdateState.Enabled) : null;
			// The enemy is shot only once the centre of its first shootable collider is inside the
			// camera's viewport, so enemies off screen are waited for.
			if (enemy != null && HeroCamera.Instance.cameraNode.WorldPointInViewport(enemy.shootables[0].Collider.bounds.center))
			{
				Tap(enemy.shootables[0].Collider.bounds.center);
			}
			// done is checked every frame after any shot, so the wait ends on the frame its
			// condition first holds.
			return done();
		}, seconds);
	}

	static SurvivalMenu ShowSurvivalMenu()
	{
		UIMenuManager.GetInstance().ShowMenu("SurvivalMenu", UIMenuManager.StackOptions.Pop);
		Engine.Run(0.5f);
		return UIMenuManager.GetInstance().GetMenu("SurvivalMenu").GetComponent<SurvivalMenu>();
	}

	static string Popup()
	{
		var popup = UIPopupMananger.GetInstance().GetCurrentMenu();
		return popup != null ? popup.name : null;
	}

	static DateTime Day(DayOfWeek day)
	{
		var date = new DateTime(2024, 6, 3, 10, 0, 0, DateTimeKind.Utc);
		// Adds 0 to 6 days, and the +7 keeps the difference non-negative before % 7: if the fixed
		// date were a Monday, Friday would give (5 - 1 + 7) % 7 = 4 days on.
		return date.AddDays(((int)day - (int)date.DayOfWeek + 7) % 7);
	}

	[Fact]
	public void APlayedRunChainsTheDaysLevelsKeepsItsScoreAndGivesTheCompletionPrize()
	{
		BootToMainMenu();
		var today = SurvivalLevels.GetSurvivalDefinition(RJUnbiasedTime.UtcNow());
		var levels = SurvivalLevels.GetSurvivalLevels(RJUnbiasedTime.UtcNow());
		var menu = ShowSurvivalMenu();
		Assert.Equal(LocalisationManager.GetLocalisedString(today.nameId), menu.levelsName.text);
		Assert.Equal(today.levelCount.ToString(), menu.levelsCount.text);
		Assert.Same(today.previewImage, menu.previewImage.sharedMaterial.mainTexture);
		// Before any attempt the day's run is free and, offline, there is no best score to show.
		Assert.True(menu.freeIcon.activeSelf && !menu.payButton.activeSelf);
		Assert.Equal(SurvivalLevels.GetSurvivalCompletionPrize(RJUnbiasedTime.UtcNow()).GetLocalisedShortName(), menu.completionPrize.caseTier.text);
		Assert.True(menu.leaderboardOffline.activeSelf && !menu.leaderboardOnline.activeSelf);
		Assert.Equal("-----", menu.leaderboardBestScore.text);

		Touches.Press(menu.transform.Find("PlayButton"));
		Assert.True(RunUntil(() => ActiveScene() == levels[0].ToString() && InHud(), 5f));
		Assert.Equal(GameMode.Survival, GameModeController.SelectedMode);
		var hudScore = Menu<Transform>("HUDMenu").GetComponentInChildren<ScoreCounter>();
		int score = 0;
		// The run starts in level 0, so each pass plays level i - 1 and checks the arrival in
		// level i; with three levels the passes reach levels 1 and 2, and the last level is played
		// after the loop.
		for (int i = 1; i < levels.Count; i++)
		{
			// The hero's hits score on the HUD; the level's end (SequencedEndLevel) brings the progress panel, then the next level.
			Assert.True(Play(() => Stat(StatID.ModeRunScore) > score, 20f));
			// One frame lets the HUD text catch up with the new score before it is compared.
			Engine.Step(Frame);
			Assert.Equal("<mspace=3.3>" + ScoreCounter.DisplayedScore + "</mspace>", hudScore.scoreCounter.text);
			Assert.True(Play(() => CurrentMenu() == "SurvivalLoadingMenu", 40f));
			score = Stat(StatID.ModeRunScore);
			SurvivalLevelNode[] nodes = null;
			// The loading menu builds one node per level of the day, and its last node is labelled
			// with the level count.
			Assert.True(RunUntil(() => (nodes = Menu<Transform>("SurvivalLoadingMenu").GetComponentsInChildren<SurvivalLevelNode>()).Length == levels.Count, 1f));
			Assert.Equal("lv" + levels.Count, nodes.Last().levelCounter.text);
			Assert.True(RunUntil(() => InHud(), 5f));
			Assert.Equal(i, GameModeController.GetSurvivalLevelIndex());
			Assert.Equal(levels[i].ToString(), LevelController.CurrentLevel.name);
			Assert.Equal(levels[i].ToString(), ActiveScene());
		}

		// The last level's end opens the progress tally instead of the loading menu.
		Assert.True(Play(() => CurrentMenu() == "SurvivalProgressTally", 40f));
		Assert.True(GameModeController.HasMadeSurvivalAttempt());
		var tally = Menu<SurvivalProgressTally>("SurvivalProgressTally");
		Assert.True(RunUntil(() => tally.survivalProgressPanel.completeTitle.activeSelf, 5f));
		Assert.Equal(levels.Count, tally.GetComponentsInChildren<SurvivalLevelNode>().Length);
		var tallyScreen = Menu<TallyScreen>("TallyMenu");
		Assert.True(RunUntil(() => { Touches.Tap(tallyScreen.noThanksButton.transform.position); return CurrentMenu() == "SurvivalMenu"; }, 15f));
		Assert.True(Stat(StatID.ModeRunScore) > score);
		Assert.Equal(Stat(StatID.ModeRunScore), GameModeController.CurrentBestSurvivalScore);
		// With no leaderboard position pending, no offline score is stored, unlike in the
		// best-score test below.
		Assert.False(GlobalDataManager.ContainsKey("OFFLINE_SURVIVAL_SCORE"));

		// The day's completion prize, once: collecting it opens its case, whose coins and blueprints the player gets.
		Assert.True(RunUntil(() => Popup() == "LeaderboardPrizePopup" && !UIPopupMananger.GetInstance().Transitioning, 2f));
		var prize = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<LeaderboardPrizePopup>();
		Assert.Equal(SurvivalLevels.GetSurvivalCompletionPrize(RJUnbiasedTime.UtcNow()).GetLocalisedName(), prize.prizeText.text);
		// The prize is awarded but not yet won, and the menu turns to tomorrow's prize, before the
		// player collects it.
		Assert.True(GameModeController.IsCompletionPrizeAwarded() && !GameModeController.CompletionPrizeWon);
		Assert.True(menu.prizeTomorrow.activeSelf && !menu.prizeToday.activeSelf);
		int coins = VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins), parts = LoadoutManager.items.Sum(item => item.TotalItemParts);
		Touches.Press(prize.transform.Find("CollectButton"));
		// Collecting opens the case; OpenCrate taps through it, after which both the coins and the
		// loadout's total parts have grown.
		Assert.NotNull(OpenCrate());
		Assert.True(VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins) > coins);
		Assert.True(LoadoutManager.items.Sum(item => item.TotalItemParts) > parts);
		Assert.False(SurvivalLevels.HasPendingPrize());
	}

	// The player taps through the crate's reveal until the summary shows.
	static CrateRewardSummaryPopup OpenCrate()
	{
		// Skip is pressed on each frame a reward popup is found, for up to 10 s, until the summary
		// appears; null is returned if it never does.
		Engine.RunUntil(() =>
		{
			var crate = UnityEngine.Object.FindObjectOfType<CrateRewardPopup>();
			if (crate != null)
			{
				Touches.Press(crate.transform.Find("Skip"));
			}
			return UnityEngine.Object.FindObjectOfType<CrateRewardSummaryPopup>() != null;
		}, 10f, Frame);
		return UnityEngine.Object.FindObjectOfType<CrateRewardSummaryPopup>();
	}

	[Fact]
	public void EachDayHasItsLevelsBossAndPrizes()
	{
		Boot(4f);
		var monday = SurvivalLevels.GetSurvivalLevels(Day(DayOfWeek.Monday));
		var definition = SurvivalLevels.GetSurvivalDefinition(Day(DayOfWeek.Monday));
		Assert.Equal("ID_SURVIVAL_OCEAN", definition.nameId);
		Assert.Equal(3, monday.Count);
		// Monday has three levels, two drawn from the day's level list and a last one from its
		// final levels, and the same date gives the same list again.
		Assert.Equal(2, monday.Take(2).Distinct().Count(l => definition.levels.Contains(l)));
		Assert.Contains(monday[2], definition.finalLevels);
		Assert.Equal(monday, SurvivalLevels.GetSurvivalLevels(Day(DayOfWeek.Monday)));
		Assert.Equal("ID_SURVIVAL_MOON", SurvivalLevels.GetSurvivalDefinition(Day(DayOfWeek.Friday)).nameId);
		var saturday = SurvivalLevels.GetSurvivalLevels(Day(DayOfWeek.Saturday));
		// Saturday has five levels, and its last one comes from the final levels of Sunday's
		// definition.
		Assert.Equal(5, saturday.Count);
		Assert.Contains(saturday[4], SurvivalLevels.GetSurvivalDefinition(Day(DayOfWeek.Sunday)).finalLevels);

		string Prize(DateTime date) => SurvivalLevels.GetSurvivalCompletionPrize(date).caseId;
		var weekday = Day(DayOfWeek.Tuesday);
		// Each prize depends on the day of the year mod 3: day 150 gives 0, so a weekday then gets
		// CASE_HEROIC and a weekend day CASE_EPIC; on other days they get CASE_STANDARD and
		// CASE_HEROIC.
		Assert.Equal(weekday.DayOfYear % 3 == 0 ? "CASE_HEROIC" : "CASE_STANDARD", Prize(weekday));
		var weekend = Day(DayOfWeek.Sunday);
		Assert.Equal(weekend.DayOfYear % 3 == 0 ? "CASE_EPIC" : "CASE_HEROIC", Prize(weekend));

		// ?. turns a missing prize into null. Positions count from 0, as the popup later shows
		// position 1 as 2nd; round 7 pays positions up to 299, and round 9 up to 499.
		string Leaderboard(int position, int round) => SurvivalLevels.GetSurvivalLeaderboardPrize(position, round)?.rewardCaseRarity.ToString();
		Assert.Equal("Epic", Leaderboard(2, 7));
		Assert.Equal("Heroic", Leaderboard(3, 7));
		Assert.Equal("Common", Leaderboard(299, 7));
		Assert.Null(Leaderboard(300, 7));
		Assert.Equal("Elite", Leaderboard(4, 8));
		Assert.Equal("Heroic", Leaderboard(499, 9));
		Assert.Null(Leaderboard(500, 9));

		// The round counts whole days from a fixed start date to today's date on the game's clock.
		Assert.Equal((int)(RJUnbiasedTime.UtcNow().Date - new DateTime(2018, 7, 6)).TotalDays, SurvivalLevels.GetRound());
		var menu = ShowSurvivalMenu();
		// After the menu moves on a day, the run counts as valid for the leaderboard.
		menu.DebugNextDay();
		Assert.True(SurvivalLevels.ValidLeaderboardSurvivalRun());
	}

	[Fact]
	public void TheHeroDiesWithoutARevivalTheAttemptIsSavedAndTheNextRunCostsEnergy()
	{
		BootToMainMenu();
		ShowSurvivalMenu().TryStartSurvival();
		Assert.True(RunUntil(() => InHud(), 5f));
		Assert.True(Play(() => Stat(StatID.ModeRunScore) > 0, 20f));
		for (int hit = 0; hit < 3; hit++)
		{
			// Three armour hits kill the hero, with the run's score already above 0.
			Hero.GetHero().ArmourController.Damage();
		}
		// Survival has no revival: no continue menu, the run fails and flashes to the armoury, whose podium hero stands
		// (weapon hidden) through the failed progress tally, then the tally, which keeps the run's score as the best.
		bool continueMenu = false;
		// The flag records whether the continue menu showed on any frame of the wait, not only at
		// its end.
		Assert.True(RunUntil(() => { continueMenu |= CurrentMenu() == "ContinueMenu"; return CurrentMenu() == "SurvivalProgressTally"; }, 5f));
		Assert.False(continueMenu);
		Assert.Equal("ArmouryScene", ActiveScene());
		Assert.True(Hero.GetHero().WeaponHidden);
		var panel = Menu<SurvivalProgressTally>("SurvivalProgressTally").survivalProgressPanel;
		Assert.True(RunUntil(() => panel.failedTitle.activeSelf, 5f));
		Assert.False(panel.completeTitle.activeSelf);
		var tallyScreen = Menu<TallyScreen>("TallyMenu");
		Assert.True(RunUntil(() => { Touches.Tap(tallyScreen.noThanksButton.transform.position); return CurrentMenu() == "SurvivalMenu"; }, 15f));
		Assert.Equal(Stat(StatID.ModeRunScore), GameModeController.CurrentBestSurvivalScore);
		Assert.True(LevelController.FailedMission);
		Assert.True(GameModeController.HasMadeSurvivalAttempt());
		// The failed attempt is saved, so the next boot still knows that today's free run is used.
		LoadSaveManager.Save();
		Restart();
		Boot(12f);

		var menu = ShowSurvivalMenu();
		Assert.True(GameModeController.HasMadeSurvivalAttempt());
		Assert.True(menu.payButton.activeSelf && menu.energyIcon.activeSelf && !menu.freeIcon.activeSelf);
		VirtualCurrencyManager.SinkCurrency(StatID.CurrencyEnergy, VirtualCurrencyManager.GetTotal(StatID.CurrencyEnergy), "test");
		menu.TryStartSurvival();
		Engine.Run(1f);
		Assert.Equal("SurvivalMenu", CurrentMenu());

		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyEnergy, 1, VirtualCurrencyManager.VirutalCurrencySourceType.Gift);
		menu.TryStartSurvival();
		// One unit of energy is enough, and it is spent the moment the run starts.
		Assert.Equal(0, VirtualCurrencyManager.GetTotal(StatID.CurrencyEnergy));
		Engine.Run(1f);
		Assert.NotEqual("SurvivalMenu", CurrentMenu());
		Assert.Equal(GameModeController.GetSurvivalLevelCount(), SurvivalLevels.GetSurvivalLevels(RJUnbiasedTime.UtcNow()).Count);
	}

	[Fact]
	public void TheBestScoreIsKeptAndTheOfflineScoreOnlyForALeaderboardRound()
	{
		BootToMainMenu();
		GameModeController.SelectedMode = GameMode.Survival;
		// Only the higher of the two scores is kept, and without a pending position nothing goes
		// to the offline key.
		GameModeController.SetHighScore(500);
		GameModeController.SetHighScore(300);
		Assert.Equal(500, GameModeController.CurrentBestSurvivalScore);
		LoadSaveManager.Save();
		Assert.False(GlobalDataManager.ContainsKey("OFFLINE_SURVIVAL_SCORE"));

		// A pending position for the current round makes later high scores go to the offline key
		// too, stamped with that round, and all three values survive the restart.
		GameModeController.SetPendingSurvivalPosition(12, SurvivalLevels.GetRound());
		GameModeController.SetHighScore(900);
		GameModeController.SetHighScore(700);
		Assert.Equal(900, GameModeController.CurrentBestSurvivalScore);
		LoadSaveManager.Save();
		Restart();
		Boot(12f);
		Assert.Equal(900, GlobalDataManager.Get<int>("OFFLINE_SURVIVAL_SCORE", 0));
		Assert.Equal(SurvivalLevels.GetRound(), GlobalDataManager.Get<int>("OFFLINE_SURVIVAL_SCORE_VERSION", 0));
		Assert.Equal(12, GlobalDataManager.Get<int>("PENDING_SURVIVAL_POSITION", 0));
	}

	[Fact]
	public void TheLeaderboardPrizeOrConsolationIsGivenByPositionAndTheLeaderboardIsOffline()
	{
		BootToMainMenu();
		var menu = ShowSurvivalMenu();
		Assert.Null(Popup());
		int round = 7, coins = VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins);
		// Position 1 is shown as 2nd and gets the Epic Case; dismissing it opens no crate.
		SurvivalLevels.AwardLeaderboardPrize(1, round);
		Engine.Run(1f);
		var prize = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<LeaderboardPrizePopup>();
		Assert.Equal("Epic Case", prize.prizeText.text);
		Assert.Equal("<color=white>You came</color> <size=+1.5>2<sup>nd</sup></size>", prize.positionText.text);
		Touches.Press(prize.transform.Find("DismissButton"));
		Engine.Run(1f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<CrateRewardPopup>());

		// Position 300 gets no prize, as the table check above shows for round 7, so a consolation
		// popup appears, showing 301st and paying 100 coins.
		SurvivalLevels.AwardLeaderboardPrize(300, round);
		Engine.Run(1f);
		Assert.Equal("LeaderboardConsolationPopup", Popup());
		var consolation = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<LeaderboardConsolationPopup>();
		Assert.Contains("301<sup>st</sup>", consolation.positionText.text);
		Touches.Press(consolation.transform.Find("CollectButton"));
		Assert.Equal(coins + 100, VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins));
		Engine.Run(1f);
		Assert.Null(Popup());
		Assert.False(SurvivalLevels.HasPendingPrize());

		// Offline, the leaderboard popup opens with no entries.
		Touches.Press(menu.transform.Find("LeaderboardButton"));
		Engine.Run(1f);
		Assert.Equal("LeaderboardPopup", Popup());
		var leaderboard = GameObject.Find("LeaderboardPopup").transform;
		Assert.Equal(0, leaderboard.GetComponent<LeaderboardPopup>().menuContent.childCount);
		Touches.Press(leaderboard.Find("DismissButton"));
		Engine.Run(1f);
		Assert.Null(Popup());
	}
}
