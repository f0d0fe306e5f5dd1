/*
 * Holds the rules for the two game modes and drives a run from start to tally: it selects a mode,
 * resets per-run state, chains survival levels and sequences the end-of-level menus.
 * GameModeDefinition carries the per-mode settings, and GameModeController keeps one static
 * definition per mode, configuring the survival one in Awake. Most state here is static and shared
 * by every caller, with the MonoBehaviour instance used only to host coroutines and the death
 * sound. Survival bookkeeping (last attempt, completion prize, pending leaderboard position and
 * offline best score) is written to GlobalDataManager on pre-save, read back on post-load and
 * reconciled between two saves in OnCustomMerge.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;

/// <summary>
/// Per-mode tuning read through GameModeController.GetSelectedGameModeDefinition; the field
/// initialisers are the story defaults, and Awake overrides them for survival.
/// </summary>
public class GameModeDefinition
{
    public GameMode                             gameMode							= GameMode.Story;

    public float								hostageArmourDropChance				= 0f;
    public float								maxHostageArmourPerLevel			= 0f;

    /// <summary>
    /// A value of zero or less makes GameOver skip the continue menu and go straight to
    /// OnDidNotContinue.
    /// </summary>
    public int									continueTimerDuration 				= 5;
    public bool									tallyOnGameOver						= false;
    public bool									rollOverHeroArmour					= false;
    public float                                runNGunDangerShotTimeScalar         = 1.0f;

    public bool                                 revivesEnabled                      = true;
    public bool 								reviveRoboMayhem 				    = true;
    public bool									unlocksLevels						= true;

    public GameModeDefinition() { }
    /// <summary>
    /// Field-by-field copy of another definition; the argument must not be null, because each
    /// assignment reads from it.
    /// </summary>
    public GameModeDefinition(GameModeDefinition definition)
    {
        gameMode = definition.gameMode;
        hostageArmourDropChance = definition.hostageArmourDropChance;
        maxHostageArmourPerLevel = definition.maxHostageArmourPerLevel;
        continueTimerDuration = definition.continueTimerDuration;
        reviveRoboMayhem = definition.reviveRoboMayhem;
        unlocksLevels = definition.unlocksLevels;
        tallyOnGameOver = definition.tallyOnGameOver;
        rollOverHeroArmour = definition.rollOverHeroArmour;
        revivesEnabled = definition.revivesEnabled;
    }
}

public class GameModeController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and used by the static methods to start coroutines and reach
	/// deathTransitionSound, so those calls need the component to have woken first.
	/// </summary>
	static GameModeController                    instance                                = null;

	public static System.Action					onGameModeChanged                       = null;
	public static System.Action					onLeaderboardScoreUpdated               = null;

	public  SoundEffectDefinition				deathTransitionSound					= null;

    static GameModeDefinition					storyModeDefinition						= new GameModeDefinition();
    static GameModeDefinition		       		survivalModeDefinition					= new GameModeDefinition();

    public static uint                          CurrentBestLeaderboardVersion           = 0;

    public static int                           CurrentBestSurvivalScore                = 0;

    static bool                                 pendingPositionSet                      = false;
    /// <summary>
    /// Large default that stays in place until SetPendingSurvivalPosition, a test method or OnLoad
    /// replaces it.
    /// </summary>
    static int                                  pendingSurvivalPrizePosition            = 99999999;
    static int                                  pendingSurvivalPrizeVersion             = -1;

    /// <summary>
    /// Anti-cheat obscured int from the CodeStage library, so the best offline score is not held as
    /// a plain int in memory.
    /// </summary>
    static ObscuredInt                          offlineSurvivalScore                    = 0;
    static int                                  offlineSurvivalScoreVersion             = 0;
    static bool                                 offlineSurvivalScoreSet                 = false;

    static GameMode								selectedMode							= GameMode.Story;
    static List<StatCounter>					modeSingleRunStats						= new List<StatCounter>();

    static uint                                 leaderboardVersion                      = 0;
    static bool                                 leaderboardVersionSet                   = false;
    /// <summary>
    /// Persistent stat merged with MergeMethod.Max, so across two saves the higher version wins.
    /// </summary>
    static StatCounter lastAwardedSurvivalVersion = null;

    static int									survivalLevelIndex						= 0;
    static List<Scene>							survivalLevels							= new List<Scene>();

    static bool                                 lastPrizeSet                            = false;
    static DateTime                             lastSurvivalCompletionPrize             = new DateTime(0);
    static DateTime                             lastSurvivalAttempt                     = new DateTime(0);
    public  static bool                         CompletionPrizeWon                      = false;

    static bool									selectedLevelCompleted					= false;

    static UIMenu                               survivalLoadingMenu                     = null;

    /// <summary>
    /// Falls back to the story definition for any mode other than Survival.
    /// </summary>
    public static GameModeDefinition GetSelectedGameModeDefinition()
    {
        switch(SelectedMode)
        {
            case GameMode.Story:
            return storyModeDefinition;

            case GameMode.Survival:
            return survivalModeDefinition;

            default:
            return storyModeDefinition;
        }
    }

    /// <summary>
    /// Survival is configured here rather than in its initialiser, so the survival rules only take
    /// effect once this component has woken.
    /// </summary>
    void Awake()
    {
        instance = this;

        survivalModeDefinition.gameMode = GameMode.Survival;
        // Negative duration disables the continue countdown in survival, so a death goes straight
        // to the tally path.
        survivalModeDefinition.continueTimerDuration = -1;
        survivalModeDefinition.hostageArmourDropChance = 0.66f;
        survivalModeDefinition.maxHostageArmourPerLevel = 2f;
        survivalModeDefinition.runNGunDangerShotTimeScalar = 1.5f;
        survivalModeDefinition.reviveRoboMayhem				= false;
        survivalModeDefinition.unlocksLevels                    = false;
        survivalModeDefinition.tallyOnGameOver					= true;
        survivalModeDefinition.rollOverHeroArmour				= false;
        survivalModeDefinition.revivesEnabled					= false;

        lastAwardedSurvivalVersion = StatCounter.GetStatCounter("LAST_AWARDED_SURVIVAL_VERSION");

        SaveStatsManager.RegisterSaveStat("LAST_AWARDED_SURVIVAL_VERSION", MergeMethod.Max);

        // Collects StatIDs 100 to 113 inclusive (14 counters), which ResetRunState zeroes at the
        // start of every run.
        for (int i = 100; i < 114; ++i)
        {
            StatID id = (StatID)i;
            modeSingleRunStats.Add(StatCounter.GetStatCounter(id));
        }

        LoadSaveManager.onPreSave += OnSave;
        LoadSaveManager.onPostLoad += OnLoad;
        LoadSaveManager.onCustomMerge += OnCustomMerge;

        // Applies saved values right away in case the load finished before this component woke.
        if(LoadSaveManager.HasLoaded)
        {
            OnLoad();
        }
    }
    /// <summary>
    /// Records the leaderboard version as current as well as pending, so a later survival
    /// SetHighScore can save an offline score against it.
    /// </summary>
    public static void SetPendingSurvivalPosition(int position, int version)
    {
        leaderboardVersionSet           = true;
        leaderboardVersion              = (uint)version;
        pendingPositionSet              = true;
        pendingSurvivalPrizePosition    = position;
        pendingSurvivalPrizeVersion     = version;
    }
    public static void TestLeaderboardAward()
    {
        // Random.Range with int arguments excludes the maximum, so the position is 0 to 99.
        pendingSurvivalPrizePosition = UnityEngine.Random.Range(0, 100);
        pendingSurvivalPrizeVersion = lastAwardedSurvivalVersion.IntValue = 20;
    }
    public static void TestLeaderboardConsolation()
    {
        // Gives positions 101 to 9999; position 100 is never produced by either test method.
        pendingSurvivalPrizePosition = UnityEngine.Random.Range(101, 10000);
        pendingSurvivalPrizeVersion = lastAwardedSurvivalVersion.IntValue = 20;
    }

    /// <summary>
    /// Marks the offline score as set so OnSave writes the zeroed values and overwrites any older
    /// saved score.
    /// </summary>
    public static void ResetOfflineScore()
    {
        offlineSurvivalScoreSet = true;
        offlineSurvivalScoreVersion = 0;
        offlineSurvivalScore = 0;
    }

    /// <summary>
    /// Resets when no version has been stored yet or when a different, non-zero version arrives.
    /// With stored version 3, passing 4 zeroes the best score and stores 4, while passing 0 leaves
    /// both unchanged.
    /// </summary>
    public static void CheckAndResetCurrentBestScore(uint version)
    {
        if (CurrentBestLeaderboardVersion == 0 ||
          (CurrentBestLeaderboardVersion != version && version != 0))
        {
            CurrentBestSurvivalScore = 0;
            CurrentBestLeaderboardVersion = version;
        }
    }

    /// <summary>
    /// A failed submit leaves the offline score in place so it is still saved; a successful one
    /// clears it and tells listeners to refresh.
    /// </summary>
    static void OnScoreSubmitResult(bool success, string leaderboardId, int score, uint version)
    {
        if(success)
        {
            ResetOfflineScore();

            // refresh the leaderboard when we submit a score successfully...
            if (onLeaderboardScoreUpdated != null)
            {
                onLeaderboardScoreUpdated();
            }
        }
    }

    /// <summary>
    /// Reconciles two save copies: the two dates keep the later value and the pending version keeps
    /// the larger, with the in-memory pending version passed as an extra argument.
    /// </summary>
    public static void OnCustomMerge(LoadSaveManager.PrivateSaveData primaryData, LoadSaveManager.PrivateSaveData mergeData)
    {
        GlobalDataManagerMergeHelper.MergeLastestDate(primaryData.globalData, ref mergeData.globalData, "LAST_SURVIVAL_COMPLETION_PRIZE");
        GlobalDataManagerMergeHelper.MergeLastestDate(primaryData.globalData, ref mergeData.globalData, "LAST_SURVIVAL_ATTEMPT");

        GlobalDataManagerMergeHelper.MergeMax(primaryData.globalData, ref mergeData.globalData, "PENDING_SURVIVAL_VERSION", pendingSurvivalPrizeVersion);
    }

    /// <summary>
    /// Hooked to LoadSaveManager.onPreSave. The attempt date is always written, while the other
    /// groups are written only once their flag has been raised in this session.
    /// </summary>
    static void OnSave()
    {
        if(lastPrizeSet)
        {
            GlobalDataManager.SetDateTime("LAST_SURVIVAL_COMPLETION_PRIZE", lastSurvivalCompletionPrize);
        }
        GlobalDataManager.SetDateTime("LAST_SURVIVAL_ATTEMPT", lastSurvivalAttempt);
        if(pendingPositionSet)
        {
            GlobalDataManager.Set<int>("PENDING_SURVIVAL_POSITION", pendingSurvivalPrizePosition);
            GlobalDataManager.Set<int>("PENDING_SURVIVAL_VERSION", pendingSurvivalPrizeVersion);
        }
        if(offlineSurvivalScoreSet)
        {
            GlobalDataManager.Set<int>("OFFLINE_SURVIVAL_SCORE_VERSION", offlineSurvivalScoreVersion);
            GlobalDataManager.Set<int>("OFFLINE_SURVIVAL_SCORE", offlineSurvivalScore);
        }
    }

    /// <summary>
    /// Each group is read only when its keys exist; the pending position and version, like the
    /// offline score and its version, need both keys present before either is read.
    /// </summary>
    static void OnLoad()
    {
        if(GlobalDataManager.ContainsKey("LAST_SURVIVAL_COMPLETION_PRIZE"))
        {
            lastPrizeSet = true;
            lastSurvivalCompletionPrize = GlobalDataManager.GetDateTime("LAST_SURVIVAL_COMPLETION_PRIZE", lastSurvivalCompletionPrize);
        }
        if(GlobalDataManager.ContainsKey("LAST_SURVIVAL_ATTEMPT"))
        {
            lastSurvivalAttempt = GlobalDataManager.GetDateTime("LAST_SURVIVAL_ATTEMPT", lastSurvivalAttempt);
        }
        if(GlobalDataManager.ContainsKey("PENDING_SURVIVAL_POSITION") && GlobalDataManager.ContainsKey("PENDING_SURVIVAL_VERSION"))
        {
            pendingSurvivalPrizePosition = GlobalDataManager.Get<int>("PENDING_SURVIVAL_POSITION", pendingSurvivalPrizePosition);
            pendingSurvivalPrizeVersion = GlobalDataManager.Get<int>("PENDING_SURVIVAL_VERSION", pendingSurvivalPrizeVersion);
        }
        if(GlobalDataManager.ContainsKey("OFFLINE_SURVIVAL_SCORE") && GlobalDataManager.ContainsKey("OFFLINE_SURVIVAL_SCORE_VERSION"))
        {
            offlineSurvivalScoreVersion = GlobalDataManager.Get<int>("OFFLINE_SURVIVAL_SCORE_VERSION", offlineSurvivalScoreVersion);
            offlineSurvivalScore = GlobalDataManager.Get<int>("OFFLINE_SURVIVAL_SCORE", offlineSurvivalScore);
        }
    }
    

	/// <summary>
	/// Builds the localisation key from the enum name, so GameMode.Survival gives "ID_Survival".
	/// </summary>
	public static string GetGameModeNameId(GameMode mode)
	{
        return "ID_" + mode;
	}

	public static string GetGameModeLocalisedName(GameMode mode)
	{
		return LocalisationManager.GetLocalisedString(GetGameModeNameId(mode));
	}

	/// <summary>
	/// The setter raises onGameModeChanged only when the value really changes, so assigning the
	/// current mode again is silent.
	/// </summary>
	public static GameMode SelectedMode
	{
		get
		{
			return selectedMode;
		}

		set
		{
			if(selectedMode != value)
			{
				selectedMode = value;
				if(onGameModeChanged != null)
				{
					onGameModeChanged();
				}
			}
		}
	}

	static void TransitionToCurrentLevel(string adPlacement = "")
	{
		UIFlowController.StartLevel(LevelController.CurrentLevel.levelNameId, adPlacement);
	}

	/// <summary>
	/// In NoEnergy mode the story rules become armour rollover with a 0.66 drop chance. The
	/// per-level armour cap is 1 when the hero has full armour (or no hero exists) and 2 otherwise.
	/// The hero's armour is then reset unless the selected mode rolls it over. The per-run stats
	/// and score counter are cleared last.
	/// </summary>
	static void ResetRunState()
	{
		if(EnergyManager.EnergyMode == EnergyMode.NoEnergy)
		{
			storyModeDefinition.rollOverHeroArmour = true;
			storyModeDefinition.maxHostageArmourPerLevel = 1f;
			storyModeDefinition.hostageArmourDropChance = 0.66f;

			var hero = Hero.GetHero();
            if (hero != null)
            {
                if (hero.ArmourController.FullArmour)
                {
                    storyModeDefinition.maxHostageArmourPerLevel = 1f;
                }
                else
                {
                    storyModeDefinition.maxHostageArmourPerLevel = 2f;
                }
            }
		}

		if(!GetSelectedGameModeDefinition().rollOverHeroArmour)
		{
			var hero = Hero.GetHero();
			if(hero != null)
			{
				hero.ArmourController.ResetArmour();
			}
		}

		for(int i = 0; i < modeSingleRunStats.Count; i++)
		{
			modeSingleRunStats[i].ResetValue();
		}

		ScoreCounter.ResetScoreCounter();
	}

    public static void StartStoryRun(string adPlacement = "")
    {
        // Runs before SelectedMode is set to Story, so the rollover check inside ResetRunState
        // reads whichever mode was selected until now.
        ResetRunState();

		SelectedMode = GameMode.Story;
        UIFlowController.StartLevel(LevelController.CurrentLevel.levelNameId, adPlacement);
    }
	
	/// <summary>
	/// Compares calendar dates from the unbiased UTC clock, so an attempt made at any time today
	/// counts.
	/// </summary>
	public static bool HasMadeSurvivalAttempt()
	{
		return RJUnbiasedTime.UtcNow().Date == lastSurvivalAttempt.Date;
	}

    /// <summary>
    /// Time until the next UTC midnight; at 22:30 this gives 1 hour 30 minutes.
    /// </summary>
    public static TimeSpan GetSurvivalTimeLeft()
    {
        var currentTime = RJUnbiasedTime.UtcNow();
        var midnight = currentTime.Date.AddDays(1);
        return midnight - currentTime;
    }

    public static uint LeaderboardVersion
    {
        get { return leaderboardVersion; }
    }

    /// <summary>
    /// On success, an offline score saved under another version is discarded and the best score is
    /// checked against the new version. The version is adopted only when the app is up to date. On
    /// failure the version is marked unset, which stops SetHighScore from recording offline scores.
    /// </summary>
    static void StartLeaderboardRun(bool success, uint version)
    {
        if (success)
        {
            if (offlineSurvivalScoreVersion != version)
            {
                ResetOfflineScore();
            }
            CheckAndResetCurrentBestScore(version);

            if (SurvivalMenu.HasUpToDateAppVersion())
            {
                leaderboardVersion = version;
                leaderboardVersionSet = true;
            }
        }
        else
        {
            leaderboardVersionSet = false;
        }
    }

    public static int GetSurvivalLevelIndex()
    {
        return survivalLevelIndex;
    }

    public static int GetSurvivalLevelCount()
    {
        return survivalLevels.Count;
    }

	public static void StartSurvivalRun(string adPlacement = "")
    {
		// The level list is rebuilt from the current UTC time, so runs started on different days
		// can get different level sets.
		survivalLevels = SurvivalLevels.GetSurvivalLevels(RJUnbiasedTime.UtcNow());
		// Set before ResetRunState so the survival rules, which do not roll over armour, decide
		// whether the hero's armour is reset.
		SelectedMode = GameMode.Survival;
		ResetRunState();

        Objective.TriggerObjectiveEvent("SurvivalRunStart");

        // Repeats the assignment made above; because the mode is unchanged, onGameModeChanged does
        // not fire again.
        SelectedMode = GameMode.Survival;
		survivalLevelIndex = 0;

		LevelController.SetSelectedLevelByScene(survivalLevels[survivalLevelIndex]);
		TransitionToCurrentLevel(adPlacement);
    }

	public static void RestartRun(string adPlacement = "")
	{
		LevelController.RestartLevel();

		switch(SelectedMode)
		{
			case GameMode.Story:
			StartStoryRun(adPlacement);
			break;

			case GameMode.Survival:
			StartSurvivalRun(adPlacement);
			break;
		}
	}

	/// <summary>
	/// Moves on by build index and casts that index to the Scene enum, which relies on the enum
	/// values matching build order; past the last scene it returns to the main menu instead.
	/// </summary>
	public static void SelectNextLevel()
	{
		var currentSceneIndex = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
		var nextSceneIndex = currentSceneIndex + 1;
		
		if(nextSceneIndex >= UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings)
		{
			UIFlowController.ShowMainMenu();
			return;
		}

		LevelController.SetSelectedLevelByName(SceneHelper.Name((Scene)nextSceneIndex));
	}

	static void StartTallySequence()
	{
		// Stopping this component's coroutines first means only one tally runs, and it also ends a
		// survival level transition that is still in progress.
		instance.StopAllCoroutines();
		instance.StartCoroutine(TallySequence());
	}

    /// <summary>
    /// In story mode only a higher score replaces the level's best. In survival the objective event
    /// fires only when an earlier best exists and is beaten: with best 0 and score 500 no event
    /// fires and the best becomes 500. An offline leaderboard score is kept only when a leaderboard
    /// version is set, the run is valid and the score is positive, holding the higher of the old
    /// and new values for that version.
    /// </summary>
    public static void SetHighScore(int score)
    {
        if ( SelectedMode == GameMode.Story && score > LevelController.CurrentLevel.GetHighScore() )
        {
            LevelController.CurrentLevel.SetHighScore(score);
        }
        if (SelectedMode == GameMode.Survival)
        {
            if (CurrentBestSurvivalScore > 0 && score > CurrentBestSurvivalScore)
            {
                Objective.TriggerObjectiveEvent("SurvivalHighscore");
            }
            CurrentBestSurvivalScore = Mathf.Max(CurrentBestSurvivalScore, score);

            if (leaderboardVersionSet)
            {
                if (SurvivalLevels.ValidLeaderboardSurvivalRun() && score > 0)
                {
                    if (offlineSurvivalScoreVersion != leaderboardVersion)
                    {
                        ResetOfflineScore();
                    }

                    offlineSurvivalScoreSet = true;

                    offlineSurvivalScoreVersion = (int)leaderboardVersion;
                    offlineSurvivalScore = Mathf.Max(offlineSurvivalScore, score);
                }
            }
        }
    }

    public static void SetSurvivalCompletionPrizeEarned(DateTime date)
    {
        lastPrizeSet = true;
        lastSurvivalCompletionPrize = date;
    }

    /// <summary>
    /// Compares only the UTC calendar date, so a prize earned today counts as awarded until
    /// midnight UTC.
    /// </summary>
    public static bool IsCompletionPrizeAwarded()
    {
        return lastSurvivalCompletionPrize.Date == RJUnbiasedTime.UtcNow().Date;
    }

    /// <summary>
    /// Survival first records the attempt time, shows the level progress tally, then waits up to
    /// one unscaled second or until input arrives. Both modes then run the score tally and restore
    /// the music volume. A completed story final boss leads straight into the next level. Every
    /// other case offers the rate and dynamic-offer popups, waiting while each is shown, before
    /// opening the survival menu or the armoury.
    /// </summary>
    static IEnumerator TallySequence()
	{
		var podiumState = PodiumMenuStates.Victory;
		if(LevelController.FailedMission) { podiumState = PodiumMenuStates.Fail; }

		if(SelectedMode == GameMode.Survival)
		{
			
			lastSurvivalAttempt = RJUnbiasedTime.UtcNow();
			if(LevelController.FailedMission)
			{
				PodiumMenuBackground.SetSurvivalLevelsState(podiumState);
                Hero.GetHero().WeaponHidden = true;
			}
			else
			{
				PodiumMenuBackground.TransitionsToSurvivalLevelsState(podiumState);
				Objective.TriggerObjectiveEvent("SurvivalRunComplete");
			}

			if(!UIMenuManager.GetInstance().IsCurrentMenu("SurvivalProgressTally"))
			{
				UIMenuManager.GetInstance().TransitionToMenu("SurvivalProgressTally", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
			}
			SurvivalProgressTally progressPanel = UIMenuManager.GetInstance().GetMenu("SurvivalProgressTally").GetComponent<SurvivalProgressTally>();

			yield return instance.StartCoroutine(progressPanel.DisplayLevels());

            float delay = 1f;
            // Unscaled time keeps this countdown running even when the game's time scale is
            // paused.
            while(delay > 0.0f && InputManager.inputData.Count <= 0)
            {
                delay -= Time.unscaledDeltaTime;
                yield return null;
            }
		}

		if(!UIMenuManager.GetInstance().IsCurrentMenu("TallyMenu"))
		{
			UIMenuManager.GetInstance().TransitionToMenu("TallyMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
		}

		PodiumMenuBackground.TransitionToTallyState(podiumState);
		TallyScreen tallyScreen = UIMenuManager.GetInstance().GetMenu("TallyMenu").GetComponent<TallyScreen>();
		yield return instance.StartCoroutine(tallyScreen.Tally());

		AudioMixerController.RestoreMusicMixerVolumeStatic();

		if(SelectedMode == GameMode.Story && LevelController.SelectedLevelCompleted && LevelController.CurrentLevel.isFinalBoss)
		{
			LevelController.UnlockNextLevel(LevelController.CurrentLevel);
			SelectNextLevel();
			TransitionToCurrentLevel();
		}
		else
		{
			RateGamePopup.TryShowRateAppPopup();
			while(UIPopupMananger.IsShowingPopup) { yield return null; }

            DynamicOfferManager.OnLevelEnd(false);
            while(UIPopupMananger.IsShowingPopup) { yield return null; }

			if(SelectedMode == GameMode.Survival)
			{
                // Flags the completion prize only for a finished run when no prize has yet been
                // awarded on the current UTC date.
                if ( !LevelController.FailedMission && !IsCompletionPrizeAwarded() )
                {
                    CompletionPrizeWon = true;
                }

                UIFlowController.ShowSurvivalMenu(UIMenuManager.TransitionType.Forward);
			}
			else
			{
				UIFlowController.ShowArmoury(UIMenuManager.TransitionType.ForwardAlternative);
			}
		}
	}

	/// <summary>
	/// The survival definition sets a negative continue duration, so only modes with a positive
	/// duration reach the continue countdown.
	/// </summary>
	public static void GameOver()
	{
		if(GetSelectedGameModeDefinition().continueTimerDuration > 0)
		{
			UIMenu continueMenu = UIMenuManager.GetInstance().GetMenu("ContinueMenu");
			UIMenuManager.GetInstance().TransitionToMenu(continueMenu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Pop, UIMenuManager.TransitionOptions.TransitionBoth);
			continueMenu.GetComponent<ContinueMenu>().StartCountDown();
		}
		else
		{
			OnDidNotContinue();
		}
	}

	/// <summary>
	/// Counters are finalised and the level marked failed before branching, so every path below
	/// sees final values. The soak test repeats the level; modes that tally on game over fade to
	/// white into the tally; others go to the armoury.
	/// </summary>
	public static void OnDidNotContinue()
	{
        Objective.TriggerObjectiveEvent("MissionFailed");
		ComboCounter.FinalComboTally();
		ScoreCounter.FinalScoreTally();
		LevelController.LevelFailed();

        if ( DebugSoakTest.IsEnabled && DebugSoakTest.repeatLevelSoak)
        {
            UIFlowController.StartLevel(LevelController.CurrentLevel.levelNameId);
        }
        else if(GetSelectedGameModeDefinition().tallyOnGameOver)
		{
			SoundEffectManager.PlayUISound(instance.deathTransitionSound, null);
			// Music is turned down for the death transition and restored by TallySequence once the
			// tally ends.
			AudioMixerController.SetMusicMixerVolumeStatic(-7.0f);
			UIFlowController.FlashToWhiteTransition(1.0f, 1.0f, StartTallySequence);
		}
		else
		{
			UIFlowController.ShowArmoury(UIMenuManager.TransitionType.Forward, null, true, true);
		}
	}

    /// <summary>
    /// Regenerates the level list and starts from index 0, so the transition animates completing
    /// the first level and then loads the second.
    /// </summary>
    public static void TestSurvivalTransition()
    {
        survivalLevelIndex = 0;
        survivalLevels = SurvivalLevels.GetSurvivalLevels(RJUnbiasedTime.UtcNow());
        instance.StartCoroutine(TransitionToSurvivalLevel());
    }

    public static void TransitionToNextSurvivalLevel()
    {
        instance.StartCoroutine(TransitionToSurvivalLevel());
    }

	/// <summary>
	/// Each panel step returns its own duration, which is counted down in unscaled time before the
	/// next step begins. The index is advanced only after the current level's completion is shown,
	/// so LevelSelect and the scene choice use the next level. The panel is hidden only once the
	/// new level has had three frames to start.
	/// </summary>
	static IEnumerator TransitionToSurvivalLevel()
	{
        float delay = UIMenuManager.GetInstance().TransitionToMenu("SurvivalLoadingMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push);
		SurvivalProgressPanel survivalProgressPanel = UIMenuManager.GetInstance().GetCurrentMenu().GetComponentInChildren<SurvivalProgressPanel>();
        survivalProgressPanel.HideLevels();

        while (delay > 0.0f)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

		delay = survivalProgressPanel.DisplayLevels(survivalLevels.Count, survivalLevelIndex);
        while(delay > 0.0f)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

		delay = survivalProgressPanel.FillConnector(survivalLevelIndex);
        while(delay > 0.0f)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

		delay = survivalProgressPanel.LevelComplete(survivalLevelIndex);
        while(delay > 0.0f)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

		survivalLevelIndex++;

        delay = survivalProgressPanel.LevelSelect(survivalLevelIndex);
        while(delay > 0.0f)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

		LevelController.SetSelectedLevelByScene(survivalLevels[survivalLevelIndex]);
		LevelDefinition nextLevel = LevelController.CurrentLevel;
		yield return instance.StartCoroutine(LoadingController.LoadLevelAsyncSimple(nextLevel.name));
		
		yield return null;//First Yield, just to let the level start and update its components
		yield return null;
		yield return null;
		
		survivalProgressPanel.HideLevels();
		UIMenuManager.GetInstance().TransitionToMenu("HUDSimpleMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
	}

	public static bool SelectedLevelCompleted
	{
		get { return selectedLevelCompleted; }
		set { selectedLevelCompleted = value; }
	}

	public static void TransitionEndOfLevelPodiumState()
	{
		// The survival podium is used only on the last survival level; with three levels that is
		// index 2.
		if(SelectedMode == GameMode.Survival && survivalLevelIndex == GetSurvivalLevelCount() - 1)
		{
			PodiumMenuBackground.TransitionsToSurvivalLevelsState(PodiumMenuStates.Victory);
		}
		else
		{
			PodiumMenuBackground.TransitionToTallyState(PodiumMenuStates.Victory);
		}
	}

	/// <summary>
	/// Scores are finalised and the level completed before the mode branch. In survival another
	/// level follows while index + 1 is below the level count: with three levels, indices 0 and 1
	/// move on and index 2 goes to the tally. Story levels are first marked complete and then
	/// handled by level type.
	/// </summary>
	public static void CompleteLevel()
	{
		if(DebugSoakTest.IsEnabled && DebugSoakTest.repeatLevelSoak)
        {
            UIFlowController.StartLevel(LevelController.CurrentLevel.levelNameId);
            return;
        }

		if(!UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"))
		{
			TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		}

        ComboCounter.FinalComboTally();
		ScoreCounter.FinalScoreTally();
		LevelController.CompleteLevel();
		
		if(SelectedMode == GameMode.Survival)
		{
			if(survivalLevelIndex + 1 < survivalLevels.Count)
			{
				TransitionToNextSurvivalLevel();
			}
			else
			{
				StartTallySequence();
			}
		}
		else
		{
			LevelDefinition level = LevelController.CurrentLevel;
			if(!level.HasBeenCompleted) { level.MarkAsComplete(); }

			switch(level.levelType)
			{
				case LevelType.Mission:
				StartTallySequence();
				break;

				// Briefings unlock and select the next level and save before loading it, so
				// progress is stored even if the next load is interrupted.
				case LevelType.Briefing:
				LevelController.UnlockNextLevel(level);
				SelectNextLevel();
				LoadSaveManager.Save();
				TransitionToCurrentLevel();
				break;

				case LevelType.Tutorial:
                LoadSaveManager.Save();
				var menu = UIMenuManager.GetInstance().GetMenu("MainMenu");
				UIMenuManager.GetInstance().TransitionToMenu(menu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
				break;

                case LevelType.FinalCutScene:
                // During a soak test the selection is reset to Beach01 before the main menu is
                // shown.
                if(DebugSoakTest.IsEnabled)
                {
                    LevelController.SetSelectedLevel(LevelController.GetLevelDefinition(Scene.Beach01.ToString()));
                }
                UIFlowController.ShowMainMenu();
                break;
			}
		}
	}
}
