/*
 * Keeps a static mayhem meter of level, progress and target, tied to the save system. The static
 * constructor loads stored values, then registers handlers that write the values before a save,
 * reload them after a load and merge two saves by their higher level. Progress grows through
 * AddMayhem; LevelUp resets progress and raises the target, with the level held at 50 or below.
 */
using System;
using UnityEngine;

public class MayhemMeterManager : MonoBehaviour
{
	private static int levelCap = 50;

	private static int mayhemBase = 5000;

	private static int mayhemAddition = 500;

	public static int Level { get; set; }

	public static int Progress { get; set; }

	public static int Target { get; set; }

	/// <summary>
	/// The target grows by 500 per level: level 0 needs 5000 and level 50 needs 30000.
	/// </summary>
	private static int CalculateNextTarget() => mayhemBase + Level * mayhemAddition;

	static MayhemMeterManager()
	{
		OnLoad();
		LoadSaveManager.onPreSave = (Action)Delegate.Combine(LoadSaveManager.onPreSave, new Action(OnSave));
		LoadSaveManager.onPostLoad = (Action)Delegate.Combine(LoadSaveManager.onPostLoad, new Action(OnLoad));
		LoadSaveManager.onCustomMerge = (Action<LoadSaveManager.PrivateSaveData, LoadSaveManager.PrivateSaveData>)Delegate.Combine(LoadSaveManager.onCustomMerge, new Action<LoadSaveManager.PrivateSaveData, LoadSaveManager.PrivateSaveData>(OnMerge));
		if (LoadSaveManager.HasLoaded)
		{
			OnLoad();
		}
	}

	private static void OnMerge(LoadSaveManager.PrivateSaveData primaryData, LoadSaveManager.PrivateSaveData mergeData)
	{
		// When MergeMax returns true, the primary save's progress is copied into the merged data,
		// so progress travels with the level it was stored alongside.
		if (GlobalDataManagerMergeHelper.MergeMax<int>(primaryData.globalData, ref mergeData.globalData, "MAYHEM_METER_LEVEL", 0))
		{
			mergeData.globalData.SetValueForKey("MAYHEM_METER_PROGRESS", primaryData.globalData.GetValueForKey("MAYHEM_METER_PROGRESS"));
		}
	}

	private static void OnSave()
	{
		GlobalDataManager.Set("MAYHEM_METER_PROGRESS", Progress);
		GlobalDataManager.Set("MAYHEM_METER_LEVEL", Level);
	}

	private static void OnLoad()
	{
		Progress = GlobalDataManager.Get("MAYHEM_METER_PROGRESS", 0);
		Level = GlobalDataManager.Get("MAYHEM_METER_LEVEL", 0);
		Target = CalculateNextTarget();
	}

	public static void LevelUp()
	{
		Level++;
		if (Level > levelCap)
		{
			Level = levelCap;
		}
		Progress = 0;
		Target = CalculateNextTarget();
	}

	public static void AddMayhem(int addition)
	{
		Progress += addition;
	}
}
