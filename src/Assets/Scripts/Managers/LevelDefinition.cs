/*
 * Holds one level's settings as a component; LevelController builds one for each line of its level
 * data. Unlocked and completed state are not stored here: they are ids kept in UnlockablesManager.
 * The high score lives in GlobalDataManager under a key made from levelNameId, and the three medal
 * targets are judged against it. The text methods turn the level type and world into localised
 * names for menus and for the start callout.
 */
using UnityEngine;

public class LevelDefinition : MonoBehaviour
{
	public LevelType levelType = LevelType.Mission;
	public World world = World.None;
	public int sceneIndex;
	public int displayIndex;
	public int difficulty;
	public int requiredMedals;
	public int levelEnergyCost = 1;
	public string levelNameId = "";
	public string unlockId = "";
	public string completeId = "";
	public bool isFinalBoss;
	public bool isBossMission;
	public int targetScore1;
	public int targetScore2;
	public int targetScore3;

	public int LevelIndex
	{
		// Searches the shared list each time it is read, and gives -1 for a definition that is not
		// in it.
		get { return LevelController.LevelDefinitions.IndexOf(this); }
	}

	public bool IsUnlocked
	{
		// An empty unlockId means the level is always open.
		get { return string.IsNullOrEmpty(unlockId) || UnlockablesManager.IsUnlocked(unlockId); }
	}

	public bool IsComplete
	{
		// An empty completeId means the level can never count as complete.
		get { return !string.IsNullOrEmpty(completeId) && UnlockablesManager.IsUnlocked(completeId); }
	}

	public bool HasBeenCompleted
	{
		get { return IsComplete; }
	}

	/// <summary>
	/// Does nothing when the level has no unlock id, since such a level is already open.
	/// </summary>
	public void Unlock()
	{
		if (!string.IsNullOrEmpty(unlockId))
		{
			UnlockablesManager.Unlock(unlockId);
		}
	}

	public void MarkAsComplete()
	{
		if (!string.IsNullOrEmpty(completeId))
		{
			UnlockablesManager.Unlock(completeId);
		}
	}

	#region Scores
	internal string HighScoreKey
	{
		// LevelController.OnCustomMerge uses this same key, so renaming a level also changes which
		// saved score belongs to it.
		get { return "HIGHSCORE_" + levelNameId; }
	}

	public int GetHighScore()
	{
		return GlobalDataManager.Get(HighScoreKey, 0);
	}

	/// <summary>
	/// Overwrites the stored value without comparing it to the old one; keeping only the best score
	/// is up to the caller. The save is then marked dirty so the new score gets written.
	/// </summary>
	public void SetHighScore(int score)
	{
		GlobalDataManager.Set(HighScoreKey, score);
		LoadSaveManager.MarkDirty();
	}

	public bool TargetScore1Complete
	{
		// A target of 0 or less means that medal doesn't exist, and it never counts as earned.
		get { return targetScore1 > 0 && GetHighScore() >= targetScore1; }
	}

	public bool TargetScore2Complete
	{
		get { return targetScore2 > 0 && GetHighScore() >= targetScore2; }
	}

	public bool TargetScore3Complete
	{
		get { return targetScore3 > 0 && GetHighScore() >= targetScore3; }
	}

	/// <summary>
	/// Gives 0 until the first target is met, then 1, and 2 once the second is met; the third
	/// target's state is never checked. With targets of 1000, 2000 and 3000 and a high score of
	/// 2500, the index is 2 and NextScoreTarget is 3000.
	/// </summary>
	public int NextScoreTargetIndex
	{
		get
		{
			if (!TargetScore1Complete)
			{
				return 0;
			}
			return TargetScore2Complete ? 2 : 1;
		}
	}

	public int NextScoreTarget
	{
		get
		{
			switch (NextScoreTargetIndex)
			{
				case 0:
					return targetScore1;
				case 1:
					return targetScore2;
				default:
					return targetScore3;
			}
		}
	}
	#endregion

	#region Text
	public string GetLocalisedLevelName()
	{
		// Boss missions share one generic name, other missions put displayIndex into the mission
		// text, and any type not listed gives an empty string.
		switch (levelType)
		{
			case LevelType.Mission:
				if (isBossMission)
				{
					return LocalisationManager.GetLocalisedString("ID_BOSS_MISSION");
				}
				return LocalisationManager.GetLocalisedString("ID_MISSION", GetLocalisedLevelIndex());
			case LevelType.Briefing:
				return LocalisationManager.GetLocalisedString("ID_BRIEFING_NAME");
			case LevelType.Tutorial:
				return LocalisationManager.GetLocalisedString("ID_VACATION");
			case LevelType.FinalCutScene:
				return LocalisationManager.GetLocalisedString("ID_FINALE");
			default:
				return "";
		}
	}

	public string GetLocalisedLevelIndex()
	{
		return displayIndex.ToStringLookup();
	}

	public string GetLocalisedSubText()
	{
		// A briefing with no world gets its own subtitle; every other level shows its world name.
		if (levelType == LevelType.Briefing && world == World.None)
		{
			return LocalisationManager.GetLocalisedString("ID_SUB_TEXT_BRIEFING");
		}
		return GetLocalisedWorldName();
	}

	public string GetLocalisedWorldName()
	{
		switch (world)
		{
			case World.Ocean:
				return LocalisationManager.GetLocalisedString("ID_OCEAN");
			case World.Jungle:
				return LocalisationManager.GetLocalisedString("ID_JUNGLE");
			case World.Alpine:
				return LocalisationManager.GetLocalisedString("ID_ALPINE_RAIL");
			case World.RocketBase:
				return LocalisationManager.GetLocalisedString("ID_ROCKET_BASE");
			case World.Moon:
				return LocalisationManager.GetLocalisedString("ID_MOON");
			default:
				// Covers World.None and any world not listed above: briefings get the headquarters
				// name, and all other types get the island name.
				return LocalisationManager.GetLocalisedString(levelType == LevelType.Briefing ? "ID_MAJOR_MAYHEM_HQ" : "ID_TROPICAL_ISLAND");
		}
	}

	/// <summary>
	/// Does nothing when no level is selected.
	/// </summary>
	public static void ShowLevelStartNotification()
	{
		LevelDefinition level = LevelController.CurrentLevel;
		if (level == null)
		{
			return;
		}
		ActionCallout.DisplayText(level.GetLocalisedLevelName(), level.GetLocalisedSubText(), true, true, 2);
	}
	#endregion
}
