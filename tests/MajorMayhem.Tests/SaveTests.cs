// The player's progress is saved as JSON, read back by a new process, cleared by a new game, kept per user and
// merged with a cloud copy by each stat's MergeMethod and the managers' custom merges.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CloudSaveStandIn;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest, IDisposable
{
	/// <summary>
	/// Runs after every test. It restores the network, which two tests take offline. It unregisters
	/// a TEST_ stat for every MergeMethod, even where a test registered only one. Then it calls the
	/// base cleanup.
	/// </summary>
	public new void Dispose()
	{
		Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		foreach (MergeMethod method in Enum.GetValues(typeof(MergeMethod)))
		{
			SaveStatsManager.UnregisterSaveStat("TEST_" + method);
		}
		base.Dispose();
	}

	[Fact]
	public void ProgressIsSavedAsJsonReadBackByANewProcessAndClearedByANewGame()
	{
		Boot(12f);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LevelController.GetLevelDefinition("Ocean01").Unlock();
		LevelController.GetLevelDefinition("Beach01").SetHighScore(1234);
		StatHelper.IncrementStat("SESSION_COUNT");
		LoadSaveManager.Save();

		// The save file sits directly in persistentDataPath.
		Assert.Equal(Application.persistentDataPath, Path.GetDirectoryName(LoadSaveManager.GetFullFileName()));
		// DiskJson unwraps the outer file, and its inner string is then read as DiskSaveData.
		Assert.Contains("UNLOCK_LEVEL_OCEAN01", JsonUtility.FromJson<LoadSaveManager.DiskSaveData>(DiskJson()).privateData.unlockables.unlockedIds);

		// Restart empties the in-memory state, so the unlock only returns once Boot has read the
		// file.
		Restart();
		Assert.False(UnlockablesManager.IsUnlocked("UNLOCK_LEVEL_OCEAN01"));
		Boot(12f);
		// A completed level tutorial boots to MainMenu. A fresh game boots to HUDSimpleMenu, as
		// the end of this test shows.
		Assert.Equal("MainMenu", CurrentMenu());
		Assert.True(LevelController.GetLevelDefinition("Ocean01").IsUnlocked);
		Assert.Equal(1234, LevelController.GetLevelDefinition("Beach01").GetHighScore());
		Assert.Equal(1, SessionManager.SessionCount);

		// Offline, so that the boot's cloud copy (which still has the old progress) is not merged back in.
		Engine.InternetReachability = NetworkReachability.NotReachable;
		// NewGame resets only memory. Save then writes the reset to disk, and the reboot proves
		// that it stuck.
		LoadSaveManager.NewGame();
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
		Assert.Equal(0, SessionManager.SessionCount);
		Assert.Equal(0, LevelController.GetLevelDefinition("Beach01").GetHighScore());
		LoadSaveManager.Save();
		Restart();
		Boot(12f);
		Assert.Equal("HUDSimpleMenu", CurrentMenu());
		Assert.False(LevelController.GetLevelDefinition("Ocean01").IsUnlocked);
	}

	[Fact]
	public void EachUserKeepsTheirOwnSaveFileAndTheActiveUserIsRemembered()
	{
		Boot(12f);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();

		// Switching the user brings up that user's own, empty progress.
		LoadSaveManager.ActiveUserID = "alice";
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LevelController.GetLevelDefinition("Ocean01").Unlock();
		LoadSaveManager.Save();
		// One file for the default user and one for alice.
		Assert.Equal(2, Directory.GetFiles(Application.persistentDataPath, "*.save").Length);

		Restart();
		Boot(12f);
		Assert.Equal("alice", LoadSaveManager.ActiveUserID);
		Assert.Equal("MainMenu", CurrentMenu());
		Assert.True(LevelController.GetLevelDefinition("Ocean01").IsUnlocked);

		// An empty ID selects the default user again, and that user's progress returns.
		LoadSaveManager.ActiveUserID = "";
		Assert.True(LoadSaveManager.IsDefaultUser());
		Assert.True(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
		Assert.False(LevelController.GetLevelDefinition("Ocean01").IsUnlocked);
	}

	[Theory]
	[InlineData("")]
	[InlineData("{\"json\":\"{\\\"dataType\\\":\\\"LoadSaveManager+DiskSav")]
	public void AnEmptyOrCorruptSaveFileStartsAFreshGame(string content)
	{
		Boot(12f);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		// Overwritten after a Save, so that the file exists at the path the next boot reads.
		File.WriteAllText(LoadSaveManager.GetFullFileName(), content);

		Restart();
		Boot(12f);
		// Either content boots as a new game: at Beach01, in HUDSimpleMenu, with the tutorial not
		// done.
		Assert.Equal("HUDSimpleMenu", CurrentMenu());
		Assert.Equal("Beach01", LevelController.CurrentLevel.name);
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
	}

	// Each stat is 10 at the last sync; another device uploads 30, this one saves 50.
	[Fact]
	public void ACloudCopyMergesByEachStatsMergeMethodAndTheManagersCustomMerges()
	{
		Boot(12f);
		// Registered so that Save also syncs with the cloud copy.
		LoadSaveManager.RegisterCloudSaveDataManager(new CloudSaveDataManager());
		var methods = (MergeMethod[])Enum.GetValues(typeof(MergeMethod));
		foreach (var method in methods)
		{
			SaveStatsManager.RegisterSaveStat("TEST_" + method, method);
			StatHelper.SetStatValue("TEST_" + method, 10);
		}
		var beach = LevelController.GetLevelDefinition("Beach01");
		beach.SetHighScore(100);
		LoadSaveManager.Save();

		var other = JsonUtility.FromJson<LoadSaveManager.PrivateSaveData>(CloudSaveServer.Download(LoadSaveManager.ActiveUserID));
		// A minute ahead, so the cloud copy counts as newer than the last sync and is merged.
		other.timeStamp = DateTime.UtcNow.AddMinutes(1);
		other.statsData.savedStats.Where(s => s.StatID.StartsWith("TEST_")).ToList().ForEach(s => s.Value = 30);
		other.unlockables.unlockedIds.Add("UNLOCK_LEVEL_OCEAN02");
		other.globalData.SetValueForKey("HIGHSCORE_Beach01", GlobalDataManager.ToJson(900));
		CloudSaveServer.Upload(LoadSaveManager.ActiveUserID, JsonUtility.ToJson(other));

		foreach (var method in methods)
		{
			StatHelper.SetStatValue("TEST_" + method, 50);
		}
		LevelController.GetLevelDefinition("Ocean01").Unlock();
		beach.SetHighScore(500);
		LoadSaveManager.Save();

		var merged = methods.Select(m => StatCounter.GetStatCounter("TEST_" + m).IntValue);
		// Values are in the MergeMethod declaration order. The test assumes five members.
		// AddChange gives 70, which is 10 plus the other device's +20 plus this device's +40. The
		// rest keep either this device's 50 or the cloud's 30.
		Assert.Equal(new[] { 70, 50, 30, 50, 30 }, merged);
		Assert.True(LevelController.GetLevelDefinition("Ocean01").IsUnlocked);
		Assert.True(LevelController.GetLevelDefinition("Ocean02").IsUnlocked);
		// The cloud's 900 beats this device's 500.
		Assert.Equal(900, beach.GetHighScore());
		var cloud = JsonUtility.FromJson<LoadSaveManager.PrivateSaveData>(CloudSaveServer.Download(LoadSaveManager.ActiveUserID));
		// The merged result is uploaded back to the cloud.
		Assert.Equal(70, Saved(cloud));
	}

	// The stat adds changes; it is 10 at the last sync.
	[Fact]
	public void OnlyACloudCopyNewerThanTheLastSyncIsMergedAndOfflineSavesGoToDiskOnly()
	{
		Boot(12f);
		LoadSaveManager.RegisterCloudSaveDataManager(new CloudSaveDataManager());
		SaveStatsManager.RegisterSaveStat("TEST_AddChange", MergeMethod.AddChange);
		var stat = StatCounter.GetStatCounter("TEST_AddChange");
		stat.IntValue = 10;
		LoadSaveManager.Save();

		// A zero-minute shift leaves the cloud's stamp equal to the last sync, so the 30 is not
		// merged. Save keeps 50 and overwrites the cloud.
		UploadOtherDevice(30, 0);
		stat.IntValue = 50;
		LoadSaveManager.Save();
		Assert.Equal(50, stat.IntValue);
		Assert.Equal(50, CloudValue());

		Engine.InternetReachability = NetworkReachability.NotReachable;
		// The cloud is now 30, a change of -20 from the synced 50, and it is stamped newer.
		// Offline, Save writes only to disk.
		UploadOtherDevice(30, 1);
		stat.IntValue = 60;
		LoadSaveManager.Save();
		Assert.Equal(60, stat.IntValue);
		Assert.Equal(60, Saved(JsonUtility.FromJson<LoadSaveManager.DiskSaveData>(DiskJson()).privateData));
		Assert.Equal(30, CloudValue());

		Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Online again, the merge runs: 50 - 20 + 10 (this device's change to 60) = 40. That value
		// is stored locally and uploaded.
		LoadSaveManager.Save();
		Assert.Equal(40, stat.IntValue);
		Assert.Equal(40, CloudValue());
	}

	/// <summary>
	/// Shifts the cloud copy's own stamp by minutesLater and sets its TEST_AddChange. That stat
	/// must already be in the cloud copy.
	/// </summary>
	static void UploadOtherDevice(float value, int minutesLater)
	{
		var other = JsonUtility.FromJson<LoadSaveManager.PrivateSaveData>(CloudSaveServer.Download(LoadSaveManager.ActiveUserID));
		other.timeStamp = ((DateTime)other.timeStamp).AddMinutes(minutesLater);
		other.statsData.savedStats.Find(s => s.StatID == "TEST_AddChange").Value = value;
		CloudSaveServer.Upload(LoadSaveManager.ActiveUserID, JsonUtility.ToJson(other));
	}

	static float CloudValue()
	{
		return Saved(JsonUtility.FromJson<LoadSaveManager.PrivateSaveData>(CloudSaveServer.Download(LoadSaveManager.ActiveUserID)));
	}

	static float Saved(LoadSaveManager.PrivateSaveData data)
	{
		return data.statsData.savedStats.Find(s => s.StatID == "TEST_AddChange").Value;
	}

	/// <summary>
	/// The file is a wrapper whose json field holds the save as a string.
	/// </summary>
	static string DiskJson()
	{
		return JsonUtility.FromJson<DiskFile>(File.ReadAllText(LoadSaveManager.GetFullFileName())).json;
	}

	/// <summary>
	/// Field names must match the wrapper's JSON keys for JsonUtility to fill them. Only json is
	/// read here.
	/// </summary>
	[Serializable]
	class DiskFile
	{
		public string json = "";
		public int checksome = 0;
	}
}
