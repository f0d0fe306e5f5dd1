/*
 * Drives the daily survival-mode menu: it shows today's level set, the countdown, the completion
 * prize, the leaderboard target prizes and the price of a run. After Start has run, each OnEnable
 * subscribes to load and leaderboard-score events, rebuilds the display with ResetMenu, and starts
 * two loops: one watches network reachability and one hands out pending prizes between popups. The
 * handlers, the reachability loop, the debug methods and the Update countdown all call ResetMenu,
 * which rereads state from SurvivalLevels and GameModeController each time. The leaderboard target
 * rows are filled separately, whenever SurvivalLevels raises its target-score event.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class SurvivalMenu : MonoBehaviour
{
    public Renderer previewImage;

    [Header("Levels")]
    public TextMeshPro levelsName;

    public TextMeshPro levelsCount;

    public TextMeshPro timer;

    [Header("Daily Challenge")]

    public CaseMenuItemSimple completionPrize;
	public GameObject prizeToday;

	[Header("Next Challenge")]

	public CaseMenuItemSimple nextCompletionPrize;
	public GameObject prizeTomorrow;


	[Header("Leaderboard")]

	public TextMeshPro leaderboardPosition;

	public TextMeshPro leaderboardBestScore;


	public GameObject leaderboardOffline;

	public GameObject leaderboardOnline;

	[Header("Leaderboard Target")]

	public GameObject leaderboardTargetOffline;

	public GameObject leaderboardTargetOnline;

	public CaseMenuItemSimple targetPrize1;
	public CaseMenuItemSimple targetPrize2;
	public CaseMenuItemSimple targetPrize3;

	public CaseMenuItemSimple competeOnlinePrizeTempter;

	public Animator leaderboardTargetAnimator1;
	public Animator leaderboardTargetAnimator2;
	public Animator leaderboardTargetAnimator3;

	public TextMeshPro leaderboardTargetPlace1;
	public TextMeshPro leaderboardTargetPlace2;
	public TextMeshPro leaderboardTargetPlace3;

	public TextMeshPro leaderboardTargetScore1;
	public TextMeshPro leaderboardTargetScore2;
	public TextMeshPro leaderboardTargetScore3;


	public GameObject freeIcon;
	public GameObject payButton;
	public GameObject energyIcon;
	public GameObject gemIcon;
	

	// Minimum required version to online
	private static string onlineRequiredVersion = ApplicationVariables.version;
	/// <summary>
	/// Charged only after GameModeController reports an earlier survival attempt, so the first
	/// attempt costs 0.
	/// </summary>
	private static int survivalRunPrice = 1;
	/// <summary>
	/// Unity calls OnEnable before Start on first activation, so OnEnable returns early until Start
	/// sets this and calls OnEnable itself.
	/// </summary>
	private bool started;
	/// <summary>
	/// The reachability last seen. ResetMenu also refreshes it, so a rebuild started elsewhere does
	/// not make CheckInternet rebuild a second time.
	/// </summary>
	private NetworkReachability internetReachability = NetworkReachability.NotReachable;

    /// <summary>
    /// Only acts in debug builds; it moves survival to the next day and rebuilds the menu.
    /// </summary>
    public void DebugNextDay()
    {
		if (DebugMajorMayhem.IsDebugBuild)
		{
			SurvivalLevels.DebugNextDay();
			ResetMenu();
		}
	}

    public void DebugToday()
    {
		if (DebugMajorMayhem.IsDebugBuild)
		{
			SurvivalLevels.DebugToday();
			ResetMenu();
		}
	}

	/// <summary>
	/// This subscription lasts for the object's lifetime, so target-score updates still arrive
	/// while the menu is disabled.
	/// </summary>
	private void Awake()
	{
		SurvivalLevels.onLeaderboardTargetScoresUpdated += OnLeaderboardTargetScoresUpdated;
	}

	private void OnDestroy()
	{
		SurvivalLevels.onLeaderboardTargetScoresUpdated -= OnLeaderboardTargetScoresUpdated;
	}

	/// <summary>
	/// Undoes the OnEnable subscriptions so repeated enable cycles don't add duplicate handlers.
	/// </summary>
	public void OnDisable()
	{
        LoadSaveManager.onPostLoad -= OnPostLoad;

        GameModeController.onLeaderboardScoreUpdated -= OnLeaderboardScoreUpdated;
    }

    private void Start()
	{
		this.started = true;
		this.OnEnable();
	}

	private void OnEnable()
	{
		if (!this.started)
		{
			return;
		}

		// A prize flagged during the run is awarded before ResetMenu, so the panel already shows
		// tomorrow's prize.
		if (GameModeController.CompletionPrizeWon)
		{
			this.AwardCompletionPrize();
		}

		PodiumMenuBackground.SetMapState();

		LoadSaveManager.onPostLoad += OnPostLoad;
        GameModeController.onLeaderboardScoreUpdated += OnLeaderboardScoreUpdated;

		ResetMenu();
		GameModeController.SelectedMode = GameMode.Survival;
		PodiumMenuBackground.SpawnArmouryLights();
		// Stopping first keeps only one copy of each loop running after repeated enables.
		base.StopAllCoroutines();
		base.StartCoroutine(this.AwardPrizes());
		base.StartCoroutine(this.CheckInternet());
	}

	/// <summary>
	/// Checks about every two seconds of unscaled time, so it still runs when Time.timeScale is 0,
	/// and rebuilds only on a change, for example from NotReachable to
	/// ReachableViaLocalAreaNetwork.
	/// </summary>
	private IEnumerator CheckInternet()
	{
		while (true)
		{
			if (this.internetReachability != Application.internetReachability)
			{
				this.internetReachability = Application.internetReachability;

				this.ResetMenu();
			}

			float delay = 2.0f;

			while (delay > 0.0f)
			{
				delay -= Time.unscaledDeltaTime;

				yield return null;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Before each award it waits until no popup is showing, plus one frame, so prize popups appear
	/// one after another instead of overlapping.
	/// </summary>
	private IEnumerator AwardPrizes()
	{
		while (true)
		{
			while (UIPopupMananger.IsShowingPopup)
			{
				yield return null;
			}
			yield return null;
			if (GameModeController.CompletionPrizeWon)
			{
				this.AwardCompletionPrize();
			}
			while (UIPopupMananger.IsShowingPopup)
			{
				yield return null;
			}
			yield return null;
			if (SurvivalLevels.HasPendingPrize())
			{
				SurvivalLevels.ShowPrize();
			}
			yield return null;
		}
	}

	/// <summary>
	/// Clearing the flag first stops OnEnable and AwardPrizes from awarding the same prize twice.
	/// One timestamp feeds both calls, so the record and the award agree.
	/// </summary>
	private void AwardCompletionPrize()
	{
		GameModeController.CompletionPrizeWon = false;

		DateTime prizeWonTime = RJUnbiasedTime.UtcNow();
		
		GameModeController.SetSurvivalCompletionPrizeEarned(prizeWonTime);

		// Award prize
		SurvivalLevels.AwardCompletionPrize(prizeWonTime);
	}

	public void TryStartSurvival()
	{
		TryStartSurvivalInternal();
	}

	/// <summary>
	/// Returns 0 when GameChanger is unlocked or when no attempt has been made yet; otherwise it
	/// returns survivalRunPrice (1).
	/// </summary>
	private int GetPrice()
	{
		int price = 0;

		if (GameChanger.IsUnlocked())
		{
			return 0;
		}

		if (GameModeController.HasMadeSurvivalAttempt())
		{
			price = survivalRunPrice;
		}

		return price;
	}

	/// <summary>
	/// Gems pay for runs when energy is switched off; otherwise energy pays.
	/// </summary>
	private StatID GetPlayCurrency()
	{
		if (EnergyManager.EnergyMode == EnergyMode.NoEnergy)
		{
			return StatID.CurrencyGems;
		}
		return StatID.CurrencyEnergy;
	}

	private void TryStartSurvivalInternal()
	{
		int price = this.GetPrice();

		// A free run calls StartSurvival straight away. A paid run passes StartSurvival as the
		// purchase callback, and that callback starts a run only when success is true.
		if (price == 0)
		{
			this.StartSurvival(true, "");
		}
		else
		{
			string shopDescription = LocalisationManager.GetLocalisedString("ID_SURVIVAL_ENERGY_ITEM");

			VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(this.GetPlayCurrency(), price, "SurvivalRun", shopDescription, StartSurvival, autoPurchaseIfShortfallResolved: true, "startSurvivalEnergy", true, false);
		}
	}

	

	private void StartSurvival(bool success, string error)
	{
		if (success)
		{
			GameModeController.StartSurvivalRun("");
		}
	}

	private void OnAccountInfoChanged()
	{
		this.ResetMenu();
	}

	private void OnLeaderboardScoreUpdated()
	{
		this.ResetMenu();
	}

	private void OnPostLoad()
	{
		this.ResetMenu();
	}

	/// <summary>
	/// Rebuilds the whole menu from the current time and saved state. Here the leaderboard panels
	/// are always set to their offline placeholders.
	/// </summary>
	private void ResetMenu(bool forceTargetScoreUpdate = false)
	{
		DateTime nowUtc = RJUnbiasedTime.UtcNow();
		DateTime tomorrowUtc = nowUtc.AddDays(1);

		SurvivalLevelsDefinition definition = SurvivalLevels.GetSurvivalDefinition(RJUnbiasedTime.UtcNow());

		this.previewImage.sharedMaterial.mainTexture = definition.previewImage;

		this.levelsName.text = LocalisationManager.GetLocalisedString(definition.nameId);

		this.levelsCount.text = definition.levelCount.ToString();

		this.timer.text = LocalisationManager.GetTimerString(GameModeController.GetSurvivalTimeLeft(), 2, 2, true);

		// Once today's prize has been awarded, the panel switches to a preview of the prize for
		// nowUtc plus one day.
		if (GameModeController.IsCompletionPrizeAwarded())
		{
			this.prizeToday.SetActive(false);
			this.prizeTomorrow.SetActive(true);

			this.nextCompletionPrize.SetCase(SurvivalLevels.GetSurvivalCompletionPrize(tomorrowUtc), true);
		}
		else
		{
			this.prizeToday.SetActive(true);
			this.prizeTomorrow.SetActive(false);

			this.completionPrize.SetCase(SurvivalLevels.GetSurvivalCompletionPrize(nowUtc), false);
		}

		this.leaderboardPosition.text = "-----";
		this.leaderboardBestScore.text = "-----";

		this.internetReachability = Application.internetReachability;

		this.leaderboardOnline.SetActive(false);
		this.leaderboardOffline.SetActive(true);

		this.leaderboardTargetOnline.SetActive(false);
		this.leaderboardTargetOffline.SetActive(true);
		

		this.competeOnlinePrizeTempter.SetCase(RewardCaseManager.GetCaseByRarity(CaseRarity.Epic), false);
		this.competeOnlinePrizeTempter.SetGreyScalar(1.0f);

		// The same flag drives payButton and freeIcon, so only one of them is visible.
		bool free = this.GetPrice() <= 0;
		payButton.SetActive(!free);

		// The default energy mode shows the energy icon; any other mode shows the gem icon.
		if (EnergyManager.EnergyMode == default(EnergyMode))
		{
			energyIcon.SetActive(true);
			gemIcon.SetActive(false);
		}
		else
		{
			gemIcon.SetActive(true);
			energyIcon.SetActive(false);
		}

		freeIcon.SetActive(free);
	}

	public static bool HasUpToDateAppVersion()
	{
		return ApplicationVariables.IsBuildNewerOrEqual(SurvivalMenu.onlineRequiredVersion);
	}

	/// <summary>
	/// Fills three rows for the current round: prize index 2 goes in row 1, index 1 in row 2 and
	/// index 0 in row 3. Each animator is reset to Default, and its loop trigger is set only when
	/// the prize has a valid required score.
	/// </summary>
	private void OnLeaderboardTargetScoresUpdated()
	{
		int currentRound = SurvivalLevels.GetRound();

		LeaderboardPrize prize;
		
		// SILVER
		prize = SurvivalLevels.GetSurvivalLeaderboardPrizeByIndex(2, currentRound);

		leaderboardTargetScore1.text = prize.GetTargetScoreString();
		leaderboardTargetPlace1.text = prize.GetLocalisedSurvivalMenuName();

		// Forces the text geometry to rebuild now instead of waiting for TextMeshPro's own update.
		leaderboardTargetScore1.ForceMeshUpdate();
		leaderboardTargetPlace1.ForceMeshUpdate();

		leaderboardTargetAnimator1.Play("Default");

		if (prize.requiredScoreValid)
		{
			leaderboardTargetAnimator1.SetTrigger("Loop1");
		}

		// GOLD
		prize = SurvivalLevels.GetSurvivalLeaderboardPrizeByIndex(1, currentRound);

		leaderboardTargetScore2.text = prize.GetTargetScoreString();
		leaderboardTargetPlace2.text = prize.GetLocalisedSurvivalMenuName();

		leaderboardTargetScore2.ForceMeshUpdate();
		leaderboardTargetPlace2.ForceMeshUpdate();

		leaderboardTargetAnimator2.Play("Default");

		if (prize.requiredScoreValid)
		{
			leaderboardTargetAnimator2.SetTrigger("Loop2");
		}

		// EPIC
		prize = SurvivalLevels.GetSurvivalLeaderboardPrizeByIndex(0, currentRound);

		leaderboardTargetScore3.text = prize.GetTargetScoreString();
		leaderboardTargetPlace3.text = prize.GetLocalisedSurvivalMenuName();

		leaderboardTargetScore3.ForceMeshUpdate();
		leaderboardTargetPlace3.ForceMeshUpdate();

		leaderboardTargetAnimator3.Play("Default");

		if (prize.requiredScoreValid)
		{
			leaderboardTargetAnimator3.SetTrigger("Loop3");
		}
	}

	/// <summary>
	/// Updates the countdown every frame. While the time left is zero or less, ResetMenu runs each
	/// frame and moves the display to the new day's definition.
	/// </summary>
	private void Update()
	{
		TimeSpan timeSpan  = GameModeController.GetSurvivalTimeLeft();
		this.timer.text = LocalisationManager.GetTimerString(timeSpan, 2, 2, true);
		if(timeSpan.TotalSeconds <= 0)
		{
			ResetMenu(true);
		}
		// In the editor only, the W, L and C keys trigger test leaderboard awards and the
		// completion prize.
		if (Application.isEditor)
		{
			if (Input.GetKeyDown(KeyCode.W))
			{
				GameModeController.TestLeaderboardAward();
			}
			if (Input.GetKeyDown(KeyCode.L))
			{
				GameModeController.TestLeaderboardConsolation();
			}
			if (Input.GetKeyDown(KeyCode.C))
			{
				AwardCompletionPrize();
			}
		}
	}

	public void ShowLeaderboard()
	{
		LeaderboardPopup.ShowLeaderboard("SurvivalMayhemDaily");
	}
}
