/*
 * Loads the story's level list once into hidden, persistent LevelDefinition components and tracks
 * which level is being played. The lookup helpers walk that list in its file order, so the next
 * level, the highest unlocked level and the medal totals all come from list position plus each
 * level's saved state. A run begins in OnSceneLoaded when a loaded scene's name matches a level:
 * that sets CurrentLevel and raises the reset and start events. Callers drive completion, failure,
 * restart and abort through the run-control methods. The static constructor runs on first use of
 * the class and hooks the save merge and scene-load callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LevelController
{
	public static Action onLevelStart;
	public static Action onLevelStart2;
	public static Action onLevelComplete;
	public static Action onLevelReset;
	public static Action onLevelAbort;
	public static Action onLevelRestart;

	/// <summary>
	/// Kept in the order the lines were read, so a level's list index is its story position;
	/// GetNextLevel and LevelDefinition.LevelIndex both rely on that.
	/// </summary>
	static List<LevelDefinition> levelDefinitions = new List<LevelDefinition>();
	/// <summary>
	/// Null until the first load. A null root is what triggers loading, and DontDestroyOnLoad keeps
	/// the root alive across scene changes, so the list is normally built once.
	/// </summary>
	static GameObject levelDefinitionsRoot;
	static LevelDefinition currentLevel;

	/// <summary>
	/// Runs the first time anything touches LevelController. Scene loads that happen before then
	/// never reach OnSceneLoaded.
	/// </summary>
	static LevelController()
	{
		LoadSaveManager.onCustomMerge += OnCustomMerge;
		ListenForLevelLoads();
	}

	// Subscribes once; called again before a level is picked, in case the engine dropped its listeners.
	static void ListenForLevelLoads()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
	}

	#region Level list
	public static List<LevelDefinition> LevelDefinitions
	{
		get
		{
			// Unity's null check is also true for a destroyed object, so losing the root rebuilds
			// the whole list.
			if (levelDefinitionsRoot == null)
			{
				LoadLevelDefinitions();
			}
			return levelDefinitions;
		}
	}

	// The story levels ship as Resources/Levels.txt: one level a line, in story order.
	static void LoadLevelDefinitions()
	{
		ListenForLevelLoads();
		levelDefinitions.Clear();
		levelDefinitionsRoot = new GameObject("LevelDefinitions");
		// The root is inactive, so the LevelDefinition components under it exist only as data and
		// never run as active behaviours.
		levelDefinitionsRoot.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(levelDefinitionsRoot);

		TextAsset levelData = Resources.Load<TextAsset>("Levels");
		string[] lines = levelData.text.Split('\n');

		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			// Splits on any whitespace and drops empty entries, so runs of spaces or tabs between
			// columns are fine. Each kept line needs at least 14 columns; a shorter line, an
			// unknown enum name or a non-number throws, and loading stops there.
			string[] columns = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

			GameObject levelObject = new GameObject(columns[0]);
			levelObject.transform.SetParent(levelDefinitionsRoot.transform);

			LevelDefinition level = levelObject.AddComponent<LevelDefinition>();
			level.levelNameId = columns[0];
			// Column 0 must name a Scene enum member. The scene index is that member's numeric
			// value, and the same text becomes the lookup name that OnSceneLoaded compares with
			// scene names.
			level.sceneIndex = SceneHelper.Index((Scene)Enum.Parse(typeof(Scene), columns[0]));
			level.levelType = (LevelType)Enum.Parse(typeof(LevelType), columns[1]);
			level.world = (World)Enum.Parse(typeof(World), columns[2]);
			level.displayIndex = int.Parse(columns[3]);
			level.difficulty = int.Parse(columns[4]);
			level.requiredMedals = int.Parse(columns[5]);
			level.levelEnergyCost = int.Parse(columns[6]);
			level.isBossMission = columns[7] == "1";
			level.isFinalBoss = columns[8] == "1";
			level.targetScore1 = int.Parse(columns[9]);
			level.targetScore2 = int.Parse(columns[10]);
			level.targetScore3 = int.Parse(columns[11]);
			// A "-" in the unlock or complete column becomes an empty id. For example, "-" as the
			// unlock id makes IsUnlocked always true, and "-" as the complete id makes IsComplete
			// always false.
			level.unlockId = columns[12] == "-" ? "" : columns[12];
			level.completeId = columns[13] == "-" ? "" : columns[13];

			levelDefinitions.Add(level);
		}
	}

	/// <summary>
	/// Linear, case-sensitive match on levelNameId. An unknown name gives null, so the
	/// SetSelectedLevel callers can end up selecting no level.
	/// </summary>
	public static LevelDefinition GetLevelDefinition(string sceneName)
	{
		List<LevelDefinition> levels = LevelDefinitions;
		for (int i = 0; i < levels.Count; i++)
		{
			if (levels[i].levelNameId == sceneName)
			{
				return levels[i];
			}
		}
		return null;
	}

	/// <summary>
	/// IndexOf compares by reference, so only instances from this list are found. Both the last
	/// level and a level not in the list give null.
	/// </summary>
	public static LevelDefinition GetNextLevel(LevelDefinition level)
	{
		int index = LevelDefinitions.IndexOf(level);
		if (index < 0 || index + 1 >= levelDefinitions.Count)
		{
			return null;
		}
		return levelDefinitions[index + 1];
	}

	public static void UnlockNextLevel(LevelDefinition level)
	{
		LevelDefinition nextLevel = GetNextLevel(level);
		if (nextLevel != null)
		{
			nextLevel.Unlock();
		}
	}

	public static LevelDefinition GetHighestUnlockedLevel()
	{
		return GetHighestUnlocked(false);
	}

	public static LevelDefinition GetHighestUnlockedLevelIncludingCutScene()
	{
		return GetHighestUnlocked(true);
	}

	/// <summary>
	/// Scans from the end down to index 1 and returns the first unlocked level that passes the
	/// cut-scene filter, falling back to the first level. For example, if levels 3 and 4 are
	/// unlocked and level 4 is the FinalCutScene, the plain version returns level 3 and the
	/// IncludingCutScene version returns level 4.
	/// </summary>
	static LevelDefinition GetHighestUnlocked(bool includeCutScene)
	{
		List<LevelDefinition> levels = LevelDefinitions;
		for (int i = levels.Count - 1; i > 0; i--)
		{
			if (levels[i].IsUnlocked && (includeCutScene || levels[i].levelType != LevelType.FinalCutScene))
			{
				return levels[i];
			}
		}
		return levels[0];
	}

	/// <summary>
	/// Up to three medals per level, one for each target reached by the saved high score. For
	/// example, a high score of 1500 against targets of 1000, 2000 and 3000 counts one medal.
	/// </summary>
	public static int GetMedalEarnedCount()
	{
		int medals = 0;
		List<LevelDefinition> levels = LevelDefinitions;
		for (int i = 0; i < levels.Count; i++)
		{
			if (levels[i].TargetScore1Complete) { medals++; }
			if (levels[i].TargetScore2Complete) { medals++; }
			if (levels[i].TargetScore3Complete) { medals++; }
		}
		return medals;
	}
	#endregion

	#region Selection
	public static LevelDefinition CurrentLevel
	{
		get { return currentLevel; }
	}

	/// <summary>
	/// Public setter; CompleteLevel sets it, and selecting a level or loading its scene clears it.
	/// </summary>
	public static bool SelectedLevelCompleted { get; set; }

	public static bool FailedMission { get; private set; }

	public static bool ShowLevelTitle
	{
		get { return currentLevel != null && currentLevel.levelType == LevelType.Mission; }
	}

	/// <summary>
	/// Re-hooks the scene-load callback before the level is chosen, so the load that follows still
	/// reaches OnSceneLoaded.
	/// </summary>
	public static void SetSelectedLevel(LevelDefinition level)
	{
		ListenForLevelLoads();
		currentLevel = level;
		SelectedLevelCompleted = false;
	}

	public static void SetSelectedLevelByName(string sceneName)
	{
		SetSelectedLevel(GetLevelDefinition(sceneName));
	}

	public static void SetSelectedLevelByScene(Scene scene)
	{
		SetSelectedLevelByName(SceneHelper.Name(scene));
	}
	#endregion

	#region Run control
	// A level starts when its scene has loaded, whoever loaded it.
	static void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		// Scenes that are not levels, such as menus, are ignored and leave CurrentLevel as it was.
		LevelDefinition level = GetLevelDefinition(scene.name);
		if (level == null)
		{
			return;
		}

		currentLevel = level;
		SelectedLevelCompleted = false;
		FailedMission = false;

		// Reset listeners run before both start events, so per-run state is cleared before
		// anything starts.
		if (onLevelReset != null) { onLevelReset(); }
		if (onLevelStart != null) { onLevelStart(); }
		if (onLevelStart2 != null) { onLevelStart2(); }
	}

	public static void CompleteLevel()
	{
		FailedMission = false;
		SelectedLevelCompleted = true;
		if (onLevelComplete != null) { onLevelComplete(); }
	}

	/// <summary>
	/// Only sets the flags; unlike the other run-control methods, it raises no event.
	/// </summary>
	public static void LevelFailed()
	{
		FailedMission = true;
		SelectedLevelCompleted = false;
	}

	public static void RestartLevel()
	{
		FailedMission = false;
		// Restart and abort each raise their own event first and then onLevelReset, so reset
		// listeners see the run after the specific event.
		if (onLevelRestart != null) { onLevelRestart(); }
		if (onLevelReset != null) { onLevelReset(); }
	}

	public static void AbortLevel()
	{
		if (onLevelAbort != null) { onLevelAbort(); }
		if (onLevelReset != null) { onLevelReset(); }
	}
	#endregion

	// High scores merge by the best of the two copies.
	static void OnCustomMerge(LoadSaveManager.PrivateSaveData primaryData, LoadSaveManager.PrivateSaveData mergeData)
	{
		// Reading LevelDefinitions first makes sure the level list is loaded. Each level's
		// HighScoreKey is merged with 0 as the default, and mergeData is passed by ref into the
		// merge helper.
		List<LevelDefinition> levels = LevelDefinitions;
		for (int i = 0; i < levels.Count; i++)
		{
			GlobalDataManagerMergeHelper.MergeMax(primaryData.globalData, ref mergeData.globalData, levels[i].HighScoreKey, 0);
		}
	}
}
