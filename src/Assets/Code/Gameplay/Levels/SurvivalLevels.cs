/*
 * Derives the daily survival run and its prizes from the date. The weekday picks one of six
 * predefined runs, the day of year seeds which of its scenes are chosen, and the weekday plus the
 * day of year pick the completion case. AwardLeaderboardPrize stages leaderboard rewards in static
 * pending state, and ShowPrize consumes it later using the scene instance registered in Awake. In
 * debug builds a day shift offsets dates and rounds and makes runs invalid for the leaderboard.
 * Target-score refreshes are throttled and announced through onLeaderboardTargetScoresUpdated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SurvivalLevels : MonoBehaviour
{
	public const string SurvivalLeaderboardId = "SurvivalMayhemDaily";

	public Texture[] previewImages;

	private static SurvivalLevels instance;

	public LeaderboardPrizeOffer survivalCompletionPrize;

	public LeaderboardPrizeOffer survivalLeaderboardPrize;

	/// <summary>
	/// Days added to dates and rounds in debug builds. Any nonzero value makes
	/// ValidLeaderboardSurvivalRun return false.
	/// </summary>
	private static int debugDayShift = 0;

	/// <summary>
	/// AwardLeaderboardPrize sets at most one of pendingPrize and pendingConsolation, and ShowPrize
	/// clears both after showing.
	/// </summary>
	private static bool pendingPrize = false;

	private static bool pendingConsolation = false;

	private static int pendingPosition;

	private static int pendingRound;

	/// <summary>
	/// Six runs in index order, Monday through Friday and then the weekend run, matching the index
	/// chosen in GetSurvivalDefinition.
	/// </summary>
	private static List<SurvivalLevelsDefinition> survivalRuns = new List<SurvivalLevelsDefinition>();

	private static List<LeaderboardPrize> survivalLeaderboardPrizes = new List<LeaderboardPrize>();

	private static List<LeaderboardPrize> superSaturdaySurvivalLeaderboardPrizes = new List<LeaderboardPrize>();

	/// <summary>
	/// Starts at -1000 so that the first UpdateLeaderboardTargetScores call is always more than 60
	/// seconds past it and resets.
	/// </summary>
	private static float lastUpdate = -1000f;

	public static Action onLeaderboardTargetScoresUpdated;

	private const bool DEBUG_SINGLE_LEVEL = false;

	private static DateTime firstRound = new DateTime(2018, 7, 6);

	/// <summary>
	/// Values of round % 7 that select the weekend prize table instead of the regular one.
	/// </summary>
	private static int saturdayRound = 1;

	private static int sundayRound = 2;

	public static bool ValidLeaderboardSurvivalRun()
	{
		return debugDayShift == 0;
	}

	public static void DebugNextDay()
	{
		if (DebugMajorMayhem.IsDebugBuild)
		{
			debugDayShift++;
		}
	}

	public static void DebugToday()
	{
		if (DebugMajorMayhem.IsDebugBuild)
		{
			debugDayShift = 0;
		}
	}

	public static void AwardCompletionPrize(DateTime completionTime)
	{
		// Without a registered instance there is no offer object, so the award is dropped.
		if (!(instance == null))
		{
			RewardCase survivalCompletionPrize = GetSurvivalCompletionPrize(completionTime);
			instance.survivalCompletionPrize.Initialise(0, 0, survivalCompletionPrize);
			instance.survivalCompletionPrize.ShowOffer(null, "SurvivalCompletion");
		}
	}

	public static void AwardLeaderboardPrize(int position, int round)
	{
		if (instance == null)
		{
			return;
		}
		// A null prize means the position is beyond every table entry, so a consolation popup is
		// queued instead of a case.
		LeaderboardPrize survivalLeaderboardPrize = GetSurvivalLeaderboardPrize(position, round);
		pendingPosition = position;
		pendingRound = round;
		if (survivalLeaderboardPrize != null)
		{
			RewardCase caseByRarity = RewardCaseManager.GetCaseByRarity(survivalLeaderboardPrize.rewardCaseRarity);
			pendingPrize = true;
			pendingConsolation = false;
			instance.survivalLeaderboardPrize.Initialise(position, round, caseByRarity);
		}
		else
		{
			pendingPrize = false;
			pendingConsolation = true;
		}
	}

	public static bool HasPendingPrize()
	{
		return pendingPrize || pendingConsolation;
	}

	public static void ShowPrize()
	{
		// pendingPrize is only set when instance existed at award time, so the dereference relies
		// on that instance still being registered.
		if (pendingPrize)
		{
			instance.survivalLeaderboardPrize.ShowOffer(null, "SurvivalLeaderboard");
		}
		if (pendingConsolation)
		{
			LeaderboardConsolationPopup.ShowPopup(pendingPosition, pendingRound);
		}
		pendingPrize = false;
		pendingConsolation = false;
	}

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Each regional run picks levelCount - 1 ordinary scenes plus one final. The last run pools
	/// all 45 ordinary scenes and the four boss scenes, giving four ordinary scenes and one boss.
	/// </summary>
	static SurvivalLevels()
	{
		SurvivalLevelsDefinition survivalLevelsDefinition = new SurvivalLevelsDefinition();
		survivalLevelsDefinition.levels = new List<Scene>
		{
			Scene.Ocean01,
			Scene.Ocean02,
			Scene.Ocean04,
			Scene.Ocean05,
			Scene.Ocean06,
			Scene.Ocean08,
			Scene.Ocean09
		};
		survivalLevelsDefinition.finalLevels = new List<Scene>
		{
			Scene.Ocean03,
			Scene.Ocean07,
			Scene.OceanBoss01
		};
		survivalLevelsDefinition.nameId = "ID_SURVIVAL_OCEAN";
		survivalLevelsDefinition.levelCount = 3;
		survivalRuns.Add(survivalLevelsDefinition);
		SurvivalLevelsDefinition survivalLevelsDefinition2 = new SurvivalLevelsDefinition();
		survivalLevelsDefinition2.levels = new List<Scene>
		{
			Scene.Jungle01,
			Scene.Jungle02,
			Scene.Jungle03,
			Scene.Jungle05,
			Scene.Jungle06,
			Scene.Jungle07,
			Scene.Jungle08
		};
		survivalLevelsDefinition2.finalLevels = new List<Scene>
		{
			Scene.Jungle04,
			Scene.Jungle09,
			Scene.JungleBoss01
		};
		survivalLevelsDefinition2.nameId = "ID_SURVIVAL_JUNGLE";
		survivalLevelsDefinition2.levelCount = 3;
		survivalRuns.Add(survivalLevelsDefinition2);
		SurvivalLevelsDefinition survivalLevelsDefinition3 = new SurvivalLevelsDefinition();
		survivalLevelsDefinition3.levels = new List<Scene>
		{
			Scene.AlpineRail01,
			Scene.AlpineRail03,
			Scene.AlpineRail04,
			Scene.AlpineRail05,
			Scene.AlpineRail06,
			Scene.AlpineRail07,
			Scene.AlpineRail08
		};
		survivalLevelsDefinition3.finalLevels = new List<Scene>
		{
			Scene.AlpineRail02,
			Scene.AlpineRail09,
			Scene.AlpineRailBoss01
		};
		survivalLevelsDefinition3.nameId = "ID_SURVIVAL_ALPINE_RAIL";
		survivalLevelsDefinition3.levelCount = 3;
		survivalRuns.Add(survivalLevelsDefinition3);
		SurvivalLevelsDefinition survivalLevelsDefinition4 = new SurvivalLevelsDefinition();
		survivalLevelsDefinition4.levels = new List<Scene>
		{
			Scene.Rocketbase01,
			Scene.Rocketbase02,
			Scene.Rocketbase03,
			Scene.Rocketbase04,
			Scene.Rocketbase05,
			Scene.Rocketbase07,
			Scene.Rocketbase09
		};
		survivalLevelsDefinition4.finalLevels = new List<Scene>
		{
			Scene.Rocketbase06,
			Scene.Rocketbase08,
			Scene.RocketbaseBoss01
		};
		survivalLevelsDefinition4.nameId = "ID_SURVIVAL_ROCKET_BASE";
		survivalLevelsDefinition4.levelCount = 3;
		survivalRuns.Add(survivalLevelsDefinition4);
		SurvivalLevelsDefinition survivalLevelsDefinition5 = new SurvivalLevelsDefinition();
		survivalLevelsDefinition5.levels = new List<Scene>
		{
			Scene.Moon01,
			Scene.Moon02,
			Scene.Moon03,
			Scene.Moon05,
			Scene.Moon06,
			Scene.Moon09
		};
		survivalLevelsDefinition5.finalLevels = new List<Scene>
		{
			Scene.Moon04,
			Scene.Moon07,
			Scene.Moon08
		};
		survivalLevelsDefinition5.nameId = "ID_SURVIVAL_MOON";
		survivalLevelsDefinition5.levelCount = 3;
		survivalRuns.Add(survivalLevelsDefinition5);
		SurvivalLevelsDefinition survivalLevelsDefinition6 = new SurvivalLevelsDefinition();
		survivalLevelsDefinition6.levels = new List<Scene>
		{
			Scene.Ocean01,
			Scene.Ocean02,
			Scene.Ocean03,
			Scene.Ocean04,
			Scene.Ocean05,
			Scene.Ocean06,
			Scene.Ocean07,
			Scene.Ocean08,
			Scene.Ocean09,
			Scene.Jungle01,
			Scene.Jungle02,
			Scene.Jungle03,
			Scene.Jungle04,
			Scene.Jungle05,
			Scene.Jungle06,
			Scene.Jungle07,
			Scene.Jungle08,
			Scene.Jungle09,
			Scene.AlpineRail01,
			Scene.AlpineRail02,
			Scene.AlpineRail03,
			Scene.AlpineRail04,
			Scene.AlpineRail05,
			Scene.AlpineRail06,
			Scene.AlpineRail07,
			Scene.AlpineRail08,
			Scene.AlpineRail09,
			Scene.Rocketbase01,
			Scene.Rocketbase02,
			Scene.Rocketbase03,
			Scene.Rocketbase04,
			Scene.Rocketbase05,
			Scene.Rocketbase06,
			Scene.Rocketbase07,
			Scene.Rocketbase08,
			Scene.Rocketbase09,
			Scene.Moon01,
			Scene.Moon02,
			Scene.Moon03,
			Scene.Moon04,
			Scene.Moon05,
			Scene.Moon06,
			Scene.Moon07,
			Scene.Moon08,
			Scene.Moon09
		};
		survivalLevelsDefinition6.finalLevels = new List<Scene>
		{
			Scene.OceanBoss01,
			Scene.JungleBoss01,
			Scene.AlpineRailBoss01,
			Scene.RocketbaseBoss01
		};
		survivalLevelsDefinition6.nameId = "ID_SURVIVAL_ALL";
		survivalLevelsDefinition6.levelCount = 5;
		survivalRuns.Add(survivalLevelsDefinition6);
		// Entries must stay in ascending order of requiredPosition, because
		// GetSurvivalLeaderboardPrize returns the first entry that covers the position.
		superSaturdaySurvivalLeaderboardPrizes.Add(new LeaderboardPrize(CaseRarity.Elite, 4));
		superSaturdaySurvivalLeaderboardPrizes.Add(new LeaderboardPrize(CaseRarity.Epic, 49));
		superSaturdaySurvivalLeaderboardPrizes.Add(new LeaderboardPrize(CaseRarity.Heroic, 499));
		survivalLeaderboardPrizes.Add(new LeaderboardPrize(CaseRarity.Epic, 2));
		survivalLeaderboardPrizes.Add(new LeaderboardPrize(CaseRarity.Heroic, 29));
		survivalLeaderboardPrizes.Add(new LeaderboardPrize(CaseRarity.Common, 299));
	}

	public static void UpdateLeaderboardTargetScores(bool forceUpdate = false)
	{
		// A call within 60 unscaled seconds of the last reset skips the reset but still notifies
		// listeners. For example, calls at 100 s and 130 s reset only once.
		if (!forceUpdate && Time.unscaledTime - lastUpdate < 60f)
		{
			if (onLeaderboardTargetScoresUpdated != null)
			{
				onLeaderboardTargetScoresUpdated();
			}
		}
		else
		{
			lastUpdate = Time.unscaledTime;
			ResetTargetScores();
		}
	}

	private static void ResetTargetScores()
	{
		// Clears the cached thresholds of the regular prize table and marks them invalid before
		// notifying listeners.
		for (int i = 0; i < survivalLeaderboardPrizes.Count; i++)
		{
			survivalLeaderboardPrizes[i].requiredScore = 0;
			survivalLeaderboardPrizes[i].requiredScoreValid = false;
		}
		if (onLeaderboardTargetScoresUpdated != null)
		{
			onLeaderboardTargetScoresUpdated();
		}
	}

	public static SurvivalLevelsDefinition GetSurvivalDefinition(DateTime dateTime)
	{
		int index = 0;
		if (DebugMajorMayhem.IsDebugBuild)
		{
			dateTime = dateTime.AddDays(debugDayShift);
		}
		// Saturday and Sunday both fall to the default case and share the combined run at index 5.
		switch (dateTime.DayOfWeek)
		{
		case DayOfWeek.Monday:
			index = 0;
			break;
		case DayOfWeek.Tuesday:
			index = 1;
			break;
		case DayOfWeek.Wednesday:
			index = 2;
			break;
		case DayOfWeek.Thursday:
			index = 3;
			break;
		case DayOfWeek.Friday:
			index = 4;
			break;
		default:
			index = 5;
			break;
		}
		// Requires Awake to have registered an instance and previewImages to hold at least six
		// textures.
		survivalRuns[index].previewImage = instance.previewImages[index];
		return survivalRuns[index];
	}

	public static int GetRound()
	{
		// Counts whole UTC days since firstRound. A positive LeaderboardVersion at or above that
		// count overrides it: a count of 100 with version 105 gives 105, while version 90 gives
		// 100.
		int num = (int)(RJUnbiasedTime.UtcNow().Date - firstRound).TotalDays;
		if (GameModeController.LeaderboardVersion > 0 && GameModeController.LeaderboardVersion >= num)
		{
			return (int)GameModeController.LeaderboardVersion;
		}
		return num;
	}

	public static List<Scene> GetSurvivalLevels(DateTime dateTime)
	{
		List<Scene> list = new List<Scene>();
		SurvivalLevelsDefinition survivalDefinition = GetSurvivalDefinition(dateTime);
		int num = survivalDefinition.levelCount;
		if (DebugMajorMayhem.IsDebugBuild)
		{
			// The definition lookup shifted its own copy of the date. This shift applies once
			// more, locally, so that the shuffle seed matches the shifted day.
			dateTime = dateTime.AddDays(debugDayShift);
		}
		list.AddRange(survivalDefinition.levels);
		// The shuffle is seeded from the day of year, not drawn at random.
		list.ShuffleWithSeed(dateTime.DayOfYear);
		List<Scene> list2 = new List<Scene>();
		// Takes the first levelCount - 1 shuffled ordinary scenes, guarded against short lists.
		// levelCount 3 gives two scenes, and the final scene then makes three.
		for (int i = 0; i < num - 1; i++)
		{
			if (list.Count > i)
			{
				list2.Add(list[i]);
			}
		}
		list.Clear();
		list.AddRange(survivalDefinition.finalLevels);
		list.ShuffleWithSeed(dateTime.DayOfYear);
		// Assumes finalLevels is non-empty; the shuffled final list supplies the run's last scene.
		list2.Add(list[0]);
		for (int j = 0; j < list2.Count; j++)
		{
			Debug.Log(list2[j].ToString());
		}
		return list2;
	}

	public static RewardCase GetSurvivalCompletionPrize(DateTime dateTime)
	{
		if (DebugMajorMayhem.IsDebugBuild)
		{
			dateTime = dateTime.AddDays(debugDayShift);
		}
		DayOfWeek dayOfWeek = dateTime.DayOfWeek;
		// True on every third day of the year, for example day 9 or day 27.
		bool flag = dateTime.DayOfYear % 3 == 0;
		// On weekends the case is Epic on flagged days and Heroic otherwise. On other days it is
		// Heroic on flagged days and Common otherwise: a Tuesday on day 9 gives Heroic.
		if (dayOfWeek != DayOfWeek.Sunday)
		{
			if (dayOfWeek == DayOfWeek.Saturday)
			{
				if (flag)
				{
					return RewardCaseManager.GetCaseByRarity(CaseRarity.Epic);
				}
				return RewardCaseManager.GetCaseByRarity(CaseRarity.Heroic);
			}
		}
		else
		{
			if (flag)
			{
				return RewardCaseManager.GetCaseByRarity(CaseRarity.Epic);
			}
			return RewardCaseManager.GetCaseByRarity(CaseRarity.Heroic);
		}
		if (flag)
		{
			return RewardCaseManager.GetCaseByRarity(CaseRarity.Heroic);
		}
		return RewardCaseManager.GetCaseByRarity(CaseRarity.Common);
	}

	public static LeaderboardPrize GetSurvivalLeaderboardPrize(int position, int round)
	{
		if (DebugMajorMayhem.IsDebugBuild)
		{
			round += debugDayShift;
		}
		// The round modulo 7 decides the table, so round 8 (remainder 1) uses the weekend table.
		int num = round % 7;
		List<LeaderboardPrize> list = ((num == saturdayRound || num == sundayRound) ? superSaturdaySurvivalLeaderboardPrizes : survivalLeaderboardPrizes);
		// Returns the first entry whose requiredPosition is at or beyond the player's position, or
		// null when the position is past every entry.
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].requiredPosition >= position)
			{
				return list[i];
			}
		}
		return null;
	}

	public static LeaderboardPrize GetSurvivalLeaderboardPrizeByIndex(int index, int round)
	{
		if (DebugMajorMayhem.IsDebugBuild)
		{
			round += debugDayShift;
		}
		int num = round % 7;
		// Indexes the chosen table directly, so index must be below its three entries.
		return ((num == saturdayRound || num == sundayRound) ? superSaturdaySurvivalLeaderboardPrizes : survivalLeaderboardPrizes)[index];
	}
}
