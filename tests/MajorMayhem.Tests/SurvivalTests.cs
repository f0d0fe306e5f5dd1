// J24: survival mode through the SurvivalMenu, GameModeController and SurvivalLevels spawned at boot.
// Reward cases (J17) and the HUD's score counter (J14) come from other areas; a test adds them when the build has none.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SurvivalTests : GameTest
{
	public SurvivalTests()
	{
		NewProcess();
	}

	// The save data and the run and prize state that GameModeController and SurvivalLevels keep in statics, as a new
	// process starts.
	static void NewProcess()
	{
		LoadSaveManager.HasLoaded = false;
		GlobalDataManager.ClearAllGlobalData();
		Statics.Reset(typeof(GameModeController), "lastPrizeSet", "lastSurvivalCompletionPrize", "lastSurvivalAttempt", "CompletionPrizeWon",
			"CurrentBestSurvivalScore", "CurrentBestLeaderboardVersion", "leaderboardVersion", "leaderboardVersionSet", "pendingPositionSet",
			"offlineSurvivalScore", "offlineSurvivalScoreVersion", "offlineSurvivalScoreSet", "survivalLevels", "survivalLevelIndex");
		Statics.Reset(typeof(SurvivalLevels), "pendingPrize", "pendingConsolation", "debugDayShift");
	}

	static void AddOtherAreasManagers()
	{
		if (UnityEngine.Object.FindObjectOfType<RewardCaseManager>() == null)
		{
			UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(GameAssets.Prefab("RewardCaseManager", go =>
			{
				var manager = go.AddComponent<RewardCaseManager>();
				RewardCase Case(string id, ItemRarity rarity)
				{
					var rewardCase = GameAssets.Add<RewardCase>(id, go.transform);
					rewardCase.caseId = id;
					rewardCase.rewards = rewardCase.gameObject.AddComponent<RewardContainer>();
					rewardCase.rewards.atLeastOneOfTeir = rarity;
					return rewardCase;
				}
				manager.trainingCase = Case("CASE_TRAINING", ItemRarity.Standard);
				manager.commonCase = Case("CASE_STANDARD", ItemRarity.Standard);
				manager.heroicCase = Case("CASE_HEROIC", ItemRarity.Heroic);
				manager.epicCase = Case("CASE_EPIC", ItemRarity.Epic);
				manager.eliteCase = Case("CASE_ELITE", ItemRarity.Elite);
			})));
		}
		if (UnityEngine.Object.FindObjectOfType<ScoreCounter>() == null)
		{
			UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(GameAssets.Prefab("ScoreCounter", go =>
			{
				var counter = go.AddComponent<ScoreCounter>();
				counter.scoreCounter = GameAssets.Text("Score", go.transform);
				counter.scorePulse = new AnimationCurve();
				counter.bonusPulse = new AnimationCurve();
				counter.AudioSources = new[] { go.AddComponent<AudioSource>() };
			})));
		}
	}

	// A saved game past the tutorial, started afresh at the main menu.
	void BootToMainMenu()
	{
		Boot(12f);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		Restart();
		NewProcess();
		Boot(12f);
		AddOtherAreasManagers();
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
		return date.AddDays(((int)day - (int)date.DayOfWeek + 7) % 7);
	}

	[Fact]
	public void TheDaysLevelsChainInOneRunWithTheProgressPanelBetweenThem()
	{
		BootToMainMenu();
		var today = SurvivalLevels.GetSurvivalDefinition(RJUnbiasedTime.UtcNow());
		var levels = SurvivalLevels.GetSurvivalLevels(RJUnbiasedTime.UtcNow());
		var menu = ShowSurvivalMenu();
		Assert.Equal(LocalisationManager.GetLocalisedString(today.nameId), menu.levelsName.text);
		Assert.Equal(today.levelCount.ToString(), menu.levelsCount.text);
		Assert.Same(today.previewImage, menu.previewImage.sharedMaterial.mainTexture);
		Assert.True(menu.freeIcon.activeSelf && !menu.payButton.activeSelf);
		Assert.Equal(SurvivalLevels.GetSurvivalCompletionPrize(RJUnbiasedTime.UtcNow()).GetLocalisedShortName(), menu.completionPrize.caseTier.text);
		Assert.True(menu.leaderboardOffline.activeSelf && !menu.leaderboardOnline.activeSelf);
		Assert.Equal("-----", menu.leaderboardBestScore.text);

		menu.TryStartSurvival();
		Engine.Run(3f);
		Assert.Equal(GameMode.Survival, GameModeController.SelectedMode);
		Assert.Equal(levels[0].ToString(), UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal("HUDMenu", CurrentMenu());

		for (int i = 1; i < levels.Count; i++)
		{
			GameModeController.CompleteLevel();
			Engine.Run(0.5f);
			Assert.Equal("SurvivalLoadingMenu", CurrentMenu());
			var nodes = GameObject.Find("SurvivalLoadingMenu").GetComponentsInChildren<SurvivalLevelNode>();
			Assert.Equal(levels.Count, nodes.Length);
			Assert.Equal("lv" + levels.Count, nodes.Last().levelCounter.text);
			Engine.Run(5f);
			Assert.Equal(i, GameModeController.GetSurvivalLevelIndex());
			Assert.Equal(levels[i].ToString(), LevelController.CurrentLevel.name);
			Assert.Equal(levels[i].ToString(), UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal("HUDMenu", CurrentMenu());
		}

		GameModeController.CompleteLevel();
		Engine.Run(1f);
		Assert.Equal("SurvivalProgressTally", CurrentMenu());
		Assert.True(GameModeController.HasMadeSurvivalAttempt());
		var tally = UIMenuManager.GetInstance().GetMenu("SurvivalProgressTally").GetComponent<SurvivalProgressTally>();
		Assert.Equal(levels.Count, tally.GetComponentsInChildren<SurvivalLevelNode>().Length);
		Engine.Run(4f);
		Assert.True(tally.survivalProgressPanel.completeTitle.activeSelf);
	}

	[Fact]
	public void EachDayHasItsLevelsBossAndPrizes()
	{
		Boot(4f);
		AddOtherAreasManagers();
		var monday = SurvivalLevels.GetSurvivalLevels(Day(DayOfWeek.Monday));
		var definition = SurvivalLevels.GetSurvivalDefinition(Day(DayOfWeek.Monday));
		Assert.Equal("ID_SURVIVAL_OCEAN", definition.nameId);
		Assert.Equal(3, monday.Count);
		Assert.Equal(2, monday.Take(2).Distinct().Count(l => definition.levels.Contains(l)));
		Assert.Contains(monday[2], definition.finalLevels);
		Assert.Equal(monday, SurvivalLevels.GetSurvivalLevels(Day(DayOfWeek.Monday)));
		Assert.Equal("ID_SURVIVAL_MOON", SurvivalLevels.GetSurvivalDefinition(Day(DayOfWeek.Friday)).nameId);
		var saturday = SurvivalLevels.GetSurvivalLevels(Day(DayOfWeek.Saturday));
		Assert.Equal(5, saturday.Count);
		Assert.Contains(saturday[4], SurvivalLevels.GetSurvivalDefinition(Day(DayOfWeek.Sunday)).finalLevels);

		string Prize(DateTime date) => SurvivalLevels.GetSurvivalCompletionPrize(date).caseId;
		var weekday = Day(DayOfWeek.Tuesday);
		Assert.Equal(weekday.DayOfYear % 3 == 0 ? "CASE_HEROIC" : "CASE_STANDARD", Prize(weekday));
		var weekend = Day(DayOfWeek.Sunday);
		Assert.Equal(weekend.DayOfYear % 3 == 0 ? "CASE_EPIC" : "CASE_HEROIC", Prize(weekend));

		string Leaderboard(int position, int round) => SurvivalLevels.GetSurvivalLeaderboardPrize(position, round)?.rewardCaseRarity.ToString();
		Assert.Equal("Epic", Leaderboard(2, 7));
		Assert.Equal("Heroic", Leaderboard(3, 7));
		Assert.Equal("Common", Leaderboard(299, 7));
		Assert.Null(Leaderboard(300, 7));
		Assert.Equal("Elite", Leaderboard(4, 8));
		Assert.Equal("Heroic", Leaderboard(499, 9));
		Assert.Null(Leaderboard(500, 9));

		Assert.Equal((int)(RJUnbiasedTime.UtcNow().Date - new DateTime(2018, 7, 6)).TotalDays, SurvivalLevels.GetRound());
		var menu = ShowSurvivalMenu();
		menu.DebugNextDay();
		Assert.True(SurvivalLevels.ValidLeaderboardSurvivalRun());
	}

	[Fact]
	public void TheFirstRunOfTheDayIsFreeTheNextCostsEnergyAndTheAttemptIsSaved()
	{
		BootToMainMenu();
		GameModeController.SelectedMode = GameMode.Survival;
		GameModeController.CompleteLevel();
		Engine.Run(0.5f);
		Assert.True(GameModeController.HasMadeSurvivalAttempt());
		LoadSaveManager.Save();
		Restart();
		NewProcess();
		Boot(12f);
		AddOtherAreasManagers();

		var menu = ShowSurvivalMenu();
		Assert.True(GameModeController.HasMadeSurvivalAttempt());
		Assert.True(menu.payButton.activeSelf && menu.energyIcon.activeSelf && !menu.freeIcon.activeSelf);
		VirtualCurrencyManager.SinkCurrency(StatID.CurrencyEnergy, VirtualCurrencyManager.GetTotal(StatID.CurrencyEnergy), "test");
		menu.TryStartSurvival();
		Engine.Run(1f);
		Assert.Equal("SurvivalMenu", CurrentMenu());

		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyEnergy, 1, VirtualCurrencyManager.VirutalCurrencySourceType.Gift);
		menu.TryStartSurvival();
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
		GameModeController.SetHighScore(500);
		GameModeController.SetHighScore(300);
		Assert.Equal(500, GameModeController.CurrentBestSurvivalScore);
		LoadSaveManager.Save();
		Assert.False(GlobalDataManager.ContainsKey("OFFLINE_SURVIVAL_SCORE"));

		GameModeController.SetPendingSurvivalPosition(12, SurvivalLevels.GetRound());
		GameModeController.SetHighScore(900);
		GameModeController.SetHighScore(700);
		Assert.Equal(900, GameModeController.CurrentBestSurvivalScore);
		LoadSaveManager.Save();
		Restart();
		NewProcess();
		Boot(12f);
		Assert.Equal(900, GlobalDataManager.Get<int>("OFFLINE_SURVIVAL_SCORE", 0));
		Assert.Equal(SurvivalLevels.GetRound(), GlobalDataManager.Get<int>("OFFLINE_SURVIVAL_SCORE_VERSION", 0));
		Assert.Equal(12, GlobalDataManager.Get<int>("PENDING_SURVIVAL_POSITION", 0));
	}

	[Fact]
	public void TheMenuGivesTheCompletionPrizeOnceAndTheLeaderboardPrizeOrConsolation()
	{
		BootToMainMenu();
		GameModeController.CompletionPrizeWon = true;
		var menu = ShowSurvivalMenu();
		Assert.False(GameModeController.CompletionPrizeWon);
		Assert.Equal("LeaderboardPrizePopup", Popup());
		var prize = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<LeaderboardPrizePopup>();
		Assert.Equal(SurvivalLevels.GetSurvivalCompletionPrize(RJUnbiasedTime.UtcNow()).GetLocalisedName(), prize.prizeText.text);
		Assert.True(GameModeController.IsCompletionPrizeAwarded());
		Assert.True(menu.prizeTomorrow.activeSelf && !menu.prizeToday.activeSelf);
		prize.Dismiss();
		Engine.Run(1f);
		Assert.Null(Popup());

		int round = 7;
		SurvivalLevels.AwardLeaderboardPrize(1, round);
		Engine.Run(1f);
		prize = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<LeaderboardPrizePopup>();
		Assert.Equal("Epic Case", prize.prizeText.text);
		Assert.Equal("<color=white>You came</color> <size=+1.5>2<sup>nd</sup></size>", prize.positionText.text);
		prize.Dismiss();
		Engine.Run(1f);

		SurvivalLevels.AwardLeaderboardPrize(300, round);
		Engine.Run(1f);
		Assert.Equal("LeaderboardConsolationPopup", Popup());
		var consolation = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<LeaderboardConsolationPopup>();
		Assert.Contains("301<sup>st</sup>", consolation.positionText.text);
		int coins = VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins);
		consolation.OnCollect();
		Assert.Equal(coins + 100, VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins));
		Engine.Run(1f);
		Assert.Null(Popup());
		Assert.False(SurvivalLevels.HasPendingPrize());

		menu.ShowLeaderboard();
		Engine.Run(1f);
		Assert.Equal("LeaderboardPopup", Popup());
		Assert.Equal(0, GameObject.Find("LeaderboardPopup").GetComponent<LeaderboardPopup>().menuContent.childCount);
	}
}
