/*
 * Keeps one save file per user under the app's persistent data path and reconciles it with cloud
 * copies; all of its state is static. Saving gathers the unlockables, stats and global-data
 * sections into a PrivateSaveData and wraps it with the last cloud snapshot in a DiskSaveData.
 * That is serialized to JSON and nested as a string inside a DiskData envelope, which is what gets
 * written. Loading reads that envelope back, calls Load on each section and fires onPostLoad.
 * Cloud merging takes what changed locally since the last cloud snapshot, applies it onto the
 * downloaded data and loads the result. Initialise runs once, from Awake or Load, and fills the
 * user-to-file lists from PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LoadSaveManager : MonoBehaviour
{
	/// <summary>
	/// Passed to Initialise from Awake; when true and nothing has loaded yet, the save is loaded
	/// with Load(false), so a missing file does not start a new game there.
	/// </summary>
	public bool autoLoadOnStart = true;
	
	private const string extension = ".save";
	/// <summary>
	/// Generated file names are fileNameBase + index + extension, so index 1 gives
	/// "majormayhem21.save".
	/// </summary>
	private static string fileNameBase = "majormayhem2";
	public const string DefaultUserID = "DefaultUserID";
	private static string activeUserID = DefaultUserID;
	private static CloudSaveDataManager cloudSaveDataManager;
	/// <summary>
	/// Set by OnPostLoad after listeners run; the private hasLoaded below is a separate flag used
	/// only by Initialise.
	/// </summary>
	public static bool HasLoaded = false;
	[NonSerialized]
	private static PrivateSaveData loadedSaveData = null;
	[NonSerialized]
	private static PrivateSaveData lastCouldSaveData = null;

	/// <summary>
	/// Parallel to saveFileUsers: entry i here is the file name for user i there, so both lists
	/// must always be added to and removed from together.
	/// </summary>
	private static ListContainer<string> saveFileNames = new ListContainer<string>(new List<string>());
	private static ListContainer<string> saveFileUsers = new ListContainer<string>(new List<string>());

	/// <summary>
	/// These two flags only take effect when DebugMajorMayhem.IsDebugBuild is true.
	/// </summary>
	private static bool disableSaving = false;
	private static bool disableLoading = false;
	private static bool logSaveFiles = false;
	private static bool debugMergeSaveFiles = false;

	/// <summary>
	/// Set at the start of LoadDiskData(string), even when that load is then rejected; Initialise
	/// uses it to decide whether a user change needs a reload.
	/// </summary>
	private static bool hasLoaded = false;
	private static bool initialised = false;

	/// <summary>
	/// Set by MarkDirty and cleared at the start of SaveToDisk, including when saving is disabled
	/// or the write throws.
	/// </summary>
	private static bool dirty = false;

	/// <summary>
	/// When non-null in an editor debug build, Load uses this JSON instead of the file, then
	/// disables further loading and saving.
	/// </summary>
	public static string DebugSaveData { get; set; }

	// ------------------
	// Save data classes
	// ------
	[Serializable]
	public class PrivateSaveData
	{
		/// <summary>
		/// Type tag checked by LoadPrivateData(string) so JSON of another shape is rejected.
		/// </summary>
		public string dataType = typeof(PrivateSaveData).ToString();
		/// <summary>
		/// A default DateTime is tick 0, so fresh data compares as older than any real timestamp.
		/// </summary>
		public JsonDateTime timeStamp = new DateTime();
		public JsonDateTime lastCloudSaveTimeStamp = new DateTime();
		public string userId = DefaultUserID;
		public int buildNumber;
		public int firstBuildNumber;

		public UnlockablesManagerSaveData unlockables = new UnlockablesManagerSaveData();
		public StatsSaveData statsData = new StatsSaveData();
		public GlobalDataManagerSaveData globalData = new GlobalDataManagerSaveData();

		public bool HasPatchData()
		{
			return unlockables.HasData() || statsData.HasData() || globalData.HasData();
		}

		/// <summary>
		/// Builds a patch of what `to` holds beyond the baseline `from`; a null baseline is
		/// replaced by empty data, so all of `to` ends up in the patch. The patch keeps `to`'s
		/// timestamps but leaves userId at DefaultUserID.
		/// </summary>
		public static PrivateSaveData GetPatch(PrivateSaveData to, PrivateSaveData from)
		{
			if (from == null)
			{
				from = new PrivateSaveData();
			}

			var patch = new PrivateSaveData()
			{
				timeStamp = to.timeStamp,
				lastCloudSaveTimeStamp = to.lastCloudSaveTimeStamp,
				unlockables = to.unlockables.GetPatch(from.unlockables),
				statsData = to.statsData.GetPatch(from.statsData),
				globalData = to.globalData.GetPatch(from.globalData)
			};
				
			return patch;
		}

		/// <summary>
		/// Applies each section's patch into the section objects `to` already holds, so the
		/// caller's data is changed in place.
		/// </summary>
		public static void ApplyPatch(ref PrivateSaveData to, PrivateSaveData patch)
		{
			to.unlockables.ApplyPatch(patch.unlockables);
			to.statsData.ApplyPatch(patch.statsData);
			to.globalData.ApplyPatch(patch.globalData);
		}
	}

	[Serializable]
	public class DiskSaveData
	{
		public string dataType = typeof(DiskSaveData).ToString();
		public PrivateSaveData privateData;
		public PrivateSaveData lastCloudData;
		public DateTime lastCloudSaveTimeStamp;
	}

	[Serializable]
	private class DiskData
	{
		public string json;
		public int checksome;
	}

	// ------
	// Callbacks
	// -----

	public static System.Action onPostLoad;
	/// <summary>
	/// Fired before Save and before a cloud merge gathers current data, so listeners can push their
	/// latest state into the managers first.
	/// </summary>
	public static System.Action onPreSave;
	public static System.Action onNewGame;
	/// <summary>
	/// Receives (cloud data, local patch) before the patch is applied, so a listener can adjust
	/// either one.
	/// </summary>
	public static Action<PrivateSaveData, PrivateSaveData> onCustomMerge;

	// ---------
	// Control
	//

	public static void RegisterCloudSaveDataManager(CloudSaveDataManager newCloudManager)
	{
		cloudSaveDataManager = newCloudManager;
	}

	public static bool IsDefaultUser()
	{
		return activeUserID == DefaultUserID;
	}

	/// <summary>
	/// Listeners run before HasLoaded is set, so on the first load they still see it as false.
	/// </summary>
	public static void OnPostLoad()
	{
		if (onPostLoad != null)
		{
			onPostLoad();
		}
		
		HasLoaded = true;
	}

	public static string ActiveUserID
	{
		get
		{
			return activeUserID;
		}
		set
		{
			if (activeUserID == value)
			{
				return;
			}

			// The equality check above runs before this mapping, so setting "" while already on
			// DefaultUserID still reloads.
			if (value == "")
			{
				value = DefaultUserID;
			}

			activeUserID = value;
			// Load runs with its default reset flag, and a missing file calls NewGame, which
			// deletes all PlayerPrefs; the active user key is therefore written after Load so it
			// survives.
			Load();

			PlayerPrefs.SetString("ACTIVE_USER_ID", activeUserID);
			MarkDirty();
		}
	}

	/// <summary>
	/// Forgetting the snapshot makes the next merge treat all local data as a patch, because
	/// GetPatch uses empty data as the baseline.
	/// </summary>
	public static void DeleteAllCloudSaveData()
	{
		lastCouldSaveData = null;
	}

	/// <summary>
	/// Writes the current game first, then hands oldUser's file entry to newUser. If newUser
	/// already had an entry, it is dropped from both lists. For example users [A,B] and names
	/// [f1,f2], transferring A to B gives users [B] and names [f1]. The lists reach PlayerPrefs
	/// only on a later SaveToDisk.
	/// </summary>
	public static void TransferSaveGame(string oldUser, string newUser)
	{
		// Make sure the latest game is saved
		SaveToDisk();

		if (!saveFileUsers.list.Contains(oldUser))
		{
			if (logSaveFiles)
			{
				Debug.Log("LoadSave: " + oldUser + " does not have a save to transfer.");
			}

			return;
		}

		if (saveFileUsers.list.Contains(newUser))
		{
			// Taken before oldUser's slot is overwritten, so it still points at newUser's own
			// entry.
			int newUserIndex = saveFileUsers.list.IndexOf(newUser);

			if (saveFileNames.list.Count > newUserIndex && newUserIndex >= 0)
			{
				saveFileUsers.list[saveFileUsers.list.IndexOf(oldUser)] = newUser;
				saveFileUsers.list.RemoveAt(newUserIndex);
				saveFileNames.list.RemoveAt(newUserIndex);
			}
			else
			{
				Debug.LogError("LoadSave: " + newUser + " could not transfer file.");
				return;
			}
		}
		else
		{
			saveFileUsers.list[saveFileUsers.list.IndexOf(oldUser)] = newUser;
		}

		if (activeUserID == oldUser)
		{
			// Assigned to the field directly so the ActiveUserID setter's reload does not run.
			activeUserID = newUser;
		}

		if (loadedSaveData != null && loadedSaveData.userId == oldUser)
		{
			loadedSaveData.userId = newUser;
		}

		if (lastCouldSaveData != null && lastCouldSaveData.userId == oldUser)
		{
			lastCouldSaveData.userId = newUser;
		}
	}

	/// <summary>
	/// With no cloud snapshot the baseline is tick 0, so any loaded data counts as unsynced; with
	/// no loaded data both sides are tick 0 and the result is false.
	/// </summary>
	public static bool HasUnsyncedCloudData
	{
		get
		{
			return LastCloudSaveTimeStamp < SavedDataTimeStamp;
		}
	}

	static DateTime SavedDataTimeStamp
	{
		get
		{
			if (loadedSaveData != null)
			{
				return loadedSaveData.timeStamp;
			}
			return new DateTime(0);
		}
	}

	static DateTime LastCloudSaveTimeStamp
	{
		get
		{
			if (lastCouldSaveData != null)
			{
				return lastCouldSaveData.lastCloudSaveTimeStamp;
			}
			return new DateTime(0);
		}

	}

	// -------------
	// Disable Saving and Loading
	// -----
	//


	public static void EnableAllLoadAndSave()
	{
		disableSaving = false;
		disableLoading = false;
		Load();
	}

	// -------------------
	// Query
	// -----
	//

	public static string GetFileName()
	{
		string path = "";

		if (saveFileUsers.list.Contains(ActiveUserID))
		{
			int userIndex = saveFileUsers.list.IndexOf(ActiveUserID);

			if (userIndex >= 0 && userIndex < saveFileNames.list.Count)
			{
				path = saveFileNames.list[userIndex];

				if (path != "")
				{
					return path;
				}
			}
		}

		int index = 1;

		while (true)
		{
			path = fileNameBase + index + extension;

			if (!saveFileNames.list.Contains(path))
			{
				break;
			}

			index++;
		}

		return path;
	}

	public static string GetFullFileName()
	{
		string path = GetSaveDirectory() + GetFileName();

		return path;
	}

	public static string GetSaveDirectory()
	{
		return Application.persistentDataPath + "/";
	}

	/// <summary>
	/// Deletes the whole persistent data directory recursively and every PlayerPrefs key; the
	/// in-memory user and file lists are left as they are.
	/// </summary>
	public static void DeleteSaveGames()
	{
		Directory.Delete(GetSaveDirectory(), true);

		PlayerPrefs.DeleteAll();
	}

	// ------------------------
	// Managing new game
	// ----------
	//
	//

	private void Awake()
	{
		Initialise(autoLoadOnStart);
	}

	private static void Initialise(bool autoLoadOnStart = false)
	{
		// A second call does nothing, so an autoLoadOnStart value passed later is ignored.
		if (initialised)
		{
			return;
		}

		initialised = true;

		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

		if (PlayerPrefs.HasKey("SAVE_PATHS"))
		{
			saveFileNames = JsonUtility.FromJson<ListContainer<string>>(PlayerPrefs.GetString("SAVE_PATHS"));

			// Both null checks keep the list non-null when the stored JSON gives no object or no
			// list.
			if (saveFileNames == null)
			{
				saveFileNames = new ListContainer<string>(new List<string>());
			}

			if (saveFileNames.list == null)
			{
				saveFileNames = new ListContainer<string>(new List<string>());
			}

			if (logSaveFiles)
			{
				Debug.Log("LoadSave: Loaded save paths\n------\n\n" + PlayerPrefs.GetString("SAVE_PATHS") + "\n\n------\n");
			}
		}
		else
		{
			if (logSaveFiles)
			{
				Debug.Log("LoadSave: No save paths in player prefs");
			}
		}

		if (PlayerPrefs.HasKey("SAVE_USERS"))
		{
			saveFileUsers = JsonUtility.FromJson<ListContainer<string>>(PlayerPrefs.GetString("SAVE_USERS"));

			if (saveFileUsers == null)
			{
				saveFileUsers = new ListContainer<string>(new List<string>());
			}

			if (saveFileUsers.list == null)
			{
				saveFileUsers = new ListContainer<string>(new List<string>());
			}

			if (logSaveFiles)
			{
				Debug.Log("LoadSave: Loaded save users\n------\n\n" + PlayerPrefs.GetString("SAVE_USERS") + "\n\n------\n");
			}
		}
		else
		{
			if (logSaveFiles)
			{
				Debug.Log("LoadSave: No save users in player prefs");
			}
		}

		string previousActiveUserID = activeUserID;

		if (PlayerPrefs.HasKey("ACTIVE_USER_ID"))
		{
			activeUserID = PlayerPrefs.GetString("ACTIVE_USER_ID");
		}

		// Only counts as a change once something has loaded and PlayerPrefs holds a different user
		// than the one in memory.
		bool changedUser = activeUserID != previousActiveUserID && hasLoaded;

		if ((autoLoadOnStart && !hasLoaded) || changedUser)
		{
			Load(false);
		}
	}
		
	/// <summary>
	/// Drops both snapshots, wipes all PlayerPrefs and clears the managers. Fresh data then goes
	/// through the same JSON load path as a real save, so onPostLoad fires before onNewGame. The
	/// user lists stay in memory and are written again by the next SaveToDisk.
	/// </summary>
	public static void NewGame()
	{
		lastCouldSaveData = null;
		loadedSaveData = null;

		PlayerPrefs.DeleteAll();

		UnlockablesManager.ClearAllUnlockableData();
		SaveStatsManager.ClearAllStatsData();
		GlobalDataManager.ClearAllGlobalData();

		LoadDiskData(JsonUtility.ToJson(GetClearSaveData()));

		if (onNewGame != null)
		{
			onNewGame();
		}
	}

	/// <summary>
	/// Both build numbers are the current AppBuildDate, and the cloud sync time is tick 0, so the
	/// new game counts as never synced.
	/// </summary>
	static DiskSaveData GetClearSaveData()
	{
		DiskSaveData clearData = new DiskSaveData();
		clearData.privateData = new PrivateSaveData();
		clearData.privateData.buildNumber = AnalyticsManager.AppBuildDate;
		clearData.privateData.firstBuildNumber = AnalyticsManager.AppBuildDate;
		clearData.privateData.timeStamp = RJUnbiasedTime.UtcNow();
		clearData.privateData.lastCloudSaveTimeStamp = new DateTime(0);
		clearData.privateData.unlockables.Clear();
		clearData.privateData.statsData.Clear();
		clearData.privateData.globalData.Clear();
		clearData.lastCloudData = null;

		return clearData;
	}

	// -------------------
	// Saving
	// ------
	//

	public static PrivateSaveData GetPrivateSaveData()
	{
		PrivateSaveData privateSaveData = new PrivateSaveData();

		privateSaveData.timeStamp = RJUnbiasedTime.UtcNow();
		privateSaveData.lastCloudSaveTimeStamp = LastCloudSaveTimeStamp;
		privateSaveData.userId = activeUserID;
		privateSaveData.buildNumber = AnalyticsManager.AppBuildDate;

		if (loadedSaveData != null)
		{
			privateSaveData.firstBuildNumber = loadedSaveData.firstBuildNumber;
		}

		privateSaveData.unlockables.Save();
		privateSaveData.statsData.Save();
		privateSaveData.globalData.Save();

		return privateSaveData;
	}

	public static void SaveIfNeeded()
	{
		if (dirty)
		{
			Save();
		}
	}

	/// <summary>
	/// With a cloud manager registered, the current data and the last cloud snapshot are passed to
	/// it together with SavedToCloud and SaveToDisk as callbacks; without one, only the disk is
	/// written.
	/// </summary>
	public static void Save()
	{
		if (disableSaving && DebugMajorMayhem.IsDebugBuild)
		{
			if (logSaveFiles)
			{
				Debug.Log("LoadSave: Saving games is disabled");
			}
			return;
		}

		if (onPreSave != null)
		{
			onPreSave();
		}

		if (cloudSaveDataManager != null)
		{
			PrivateSaveData currentData = GetPrivateSaveData();

			cloudSaveDataManager.Save(currentData, lastCouldSaveData, SavedToCloud, SaveToDisk);
		}
		else
		{
			SaveToDisk();
		}
	}

	/// <summary>
	/// Marks the merged data as synced at its own timestamp, so the same cloud data is skipped by a
	/// later merge.
	/// </summary>
	private static void MergedFromCloud(PrivateSaveData cloudData)
	{
		cloudData.lastCloudSaveTimeStamp = cloudData.timeStamp;
		lastCouldSaveData = cloudData;
	}

	private static void SavedToCloud(PrivateSaveData cloudData)
	{
		// A result for a user other than the active one is ignored, so another user's snapshot is
		// never stored.
		if (cloudData.userId != activeUserID)
		{
			Debug.LogWarning("Cloud save user and active user ID mismatch: " + cloudData.userId + " " + activeUserID);
			return;
		}

		lastCouldSaveData = cloudData;
		lastCouldSaveData.lastCloudSaveTimeStamp = cloudData.timeStamp;

		// Writes the disk so that the new snapshot and its sync time are stored in the file.
		SaveToDisk();
	}

	// ----------
	// dirty
	//

	public static void MarkDirty()
	{
		dirty = true;
	}

	/// <summary>
	/// Unlike SaveIfNeeded, this skips the cloud and only writes the disk.
	/// </summary>
	public static void SaveToDiskIfNeeded()
	{
		if (dirty)
		{
			if (logSaveFiles)
			{
				Debug.Log("LoadSave: Dirty triggered save");
			}
			SaveToDisk();
		}
	}

	// ----------
	// save to disk
	//
	public static void SaveToDisk()
	{
		dirty = false;
		if (disableSaving && DebugMajorMayhem.IsDebugBuild)
		{
			if (logSaveFiles)
			{
				Debug.Log("LoadSave: Saving games is disabled");
			}
			return;
		}

		if (logSaveFiles)
		{
			Debug.Log("LoadSave: Saving to disk");
		}

		DiskSaveData diskSaveData = new DiskSaveData();
		diskSaveData.privateData = GetPrivateSaveData();
		diskSaveData.lastCloudData = lastCouldSaveData;
		diskSaveData.lastCloudSaveTimeStamp = LastCloudSaveTimeStamp;

		DiskData diskData = new DiskData();
		diskData.json = JsonUtility.ToJson(diskSaveData);
		// Load reads only the json field back.
		diskData.checksome = diskData.json.GetHashCode();

		try
		{
			// The file is written before the lists are updated, so a throwing write leaves the
			// user mapping unchanged.
			string path = GetFullFileName();

			File.WriteAllText(path, JsonUtility.ToJson(diskData));

			// Update the save paths
			string fileName = GetFileName();

			if (!saveFileUsers.list.Contains(activeUserID))
			{
				saveFileUsers.list.Add(activeUserID);
				saveFileNames.list.Add(fileName);
			}

			// Covers both an existing entry and the one just added, keeping the two lists aligned
			// by index.
			saveFileNames.list[saveFileUsers.list.IndexOf(activeUserID)] = fileName;

			// Save the paths to file
			string jsonFileNames = JsonUtility.ToJson(saveFileNames);

			if (logSaveFiles)
			{
				Debug.Log("LoadSave: Save paths\n------\n\n" + jsonFileNames + "\n\n------\n");
			}

			PlayerPrefs.SetString("SAVE_PATHS", jsonFileNames);

			string jsonFileUsers = JsonUtility.ToJson(saveFileUsers);

			if (logSaveFiles)
			{
				Debug.Log("LoadSave: Save users\n------\n\n" + jsonFileUsers + "\n\n------\n");
			}

			PlayerPrefs.SetString("SAVE_USERS", jsonFileUsers);

			PlayerPrefs.SetString("ACTIVE_USER_ID", activeUserID);

			// Flushes the three keys set above in one write.
			PlayerPrefs.Save();

			// Records what was just written, so SavedDataTimeStamp now reflects this save's time.
			loadedSaveData = diskSaveData.privateData;

			if (logSaveFiles)
			{
				Debug.Log("LoadSave: File saved to" + path + "\n------\n\n" + diskData.json + "\n\n------\n");
			}

		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
		}

	}

	// ------------------------
	// Loading
	// -------
	//

	public static void Load(bool resetGameIfNotSaveFound = true)
	{
		Initialise();

		if (logSaveFiles)
		{
			Debug.Log("LoadSave: Loading user: " + activeUserID);
		}

		// Loads the debug JSON, then turns off loading and saving so disk files cannot replace
		// that state.
		if (Application.isEditor && DebugMajorMayhem.IsDebugBuild && DebugSaveData != null)
		{
			DebugLoadAnonymousData(DebugSaveData);
			disableLoading = true;
			disableSaving = true;
			return;
		}

		bool loadingEnabled = !disableLoading || !DebugMajorMayhem.IsDebugBuild;

		bool isPotentialSaveForUser = saveFileUsers.list.Contains(ActiveUserID);

		string filePath = GetFullFileName();

		// Repair for a file on disk that has no recorded user: with empty lists GetFileName
		// returns the index-1 name, and if that file exists it is registered to the active user.
		// The lists are only changed when they have equal length, so they stay parallel.
		if (saveFileUsers.list.Count == 0 && File.Exists(filePath))
		{	
			isPotentialSaveForUser = true;

			string fileName = GetFileName();

			if (saveFileUsers.list.Count == saveFileNames.list.Count)
			{
				saveFileUsers.list.Add(activeUserID);
				saveFileNames.list.Add(fileName);

				string jsonFileNames = JsonUtility.ToJson(saveFileNames);
				PlayerPrefs.SetString("SAVE_PATHS", jsonFileNames);

				string jsonFileUsers = JsonUtility.ToJson(saveFileUsers);
				PlayerPrefs.SetString("SAVE_USERS", jsonFileUsers);

				if (logSaveFiles)
				{
					Debug.Log("LoadSave: Fixed save users\n------\n\n" + jsonFileUsers + "\n\n------\n");
					Debug.Log("LoadSave: Fixed save paths\n------\n\n" + jsonFileNames + "\n\n------\n");
				}
			}
		}

		DiskData diskData = null;

		if (isPotentialSaveForUser && loadingEnabled && File.Exists(filePath))
		{
			try
			{
				string jsonString = File.ReadAllText(filePath);

				// An empty file returns here without loading and without starting a new game.
				if (jsonString == null || jsonString == "")
				{
					return;
				}

				diskData = JsonUtility.FromJson<DiskData>(jsonString);


			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}

		// Reached when the file is missing, loading is off, or reading or parsing threw
		// (JsonUtility throws on malformed JSON).
		if (diskData == null)
		{
			if (logSaveFiles)
			{
				Debug.Log("LoadSave: No save game found: " + filePath);
			}

			if (resetGameIfNotSaveFound)
			{
				NewGame();
			}
			return;
		}

		if (logSaveFiles)
		{
			Debug.Log("LoadSave: Loading data from " + filePath);
		}

		LoadDiskData(diskData.json);
	}

	public static bool LoadDiskData(string json)
	{
		// Set before the checks below, so a rejected load still counts as loaded for Initialise.
		hasLoaded = true;

		if (disableLoading && DebugMajorMayhem.IsDebugBuild)
		{
			Debug.Log("LoadSave: Loading games is disabled");
			return false;
		}

		if (logSaveFiles)
		{
			Debug.Log("Loading DiskSaveData from json \n------\n\n" + json + "\n\n------\n");
		}

		DiskSaveData diskSaveData = JsonUtility.FromJson<DiskSaveData>(json);

		// JSON in the PrivateSaveData format carries a different dataType, so it is rejected here;
		// DebugLoadAnonymousData relies on this to fall back.
		if (diskSaveData == null || diskSaveData.dataType != typeof(DiskSaveData).ToString())
		{
			Debug.LogWarning("LoadSave: DiskSaveData could not be loaded from json data.\n------\n\n" + json + "\n\n------\n");
			return false;
		}

		return LoadDiskData(diskSaveData);
	}

	/// <summary>
	/// Returns true even when privateData is null or loading is disabled; the cloud snapshot is
	/// replaced in either case.
	/// </summary>
	public static bool LoadDiskData(DiskSaveData saveData)
	{
		LoadPrivateData(saveData.privateData);
		lastCouldSaveData = saveData.lastCloudData;

		return true;
	}

	public static bool LoadPrivateData(string json)
	{	
		if (disableLoading && DebugMajorMayhem.IsDebugBuild)
		{
			Debug.Log("LoadSave: Loading games is disabled");
			return false;
		}

		if (logSaveFiles)
		{
			Debug.Log("LoadSave: Load PrivateSaveData from json \n------\n\n" + json + "\n\n------\n");
		}

		PrivateSaveData privateSaveData = JsonUtility.FromJson<PrivateSaveData>(json);

		// A null result or a wrong type tag starts a new game before returning false.
		if (privateSaveData == null || privateSaveData.dataType != typeof(PrivateSaveData).ToString())
		{
			NewGame();
			return false;
		}

		LoadPrivateData(privateSaveData);

		return true;
	}

	/// <summary>
	/// A null input does nothing; otherwise each section's Load runs, the data becomes
	/// loadedSaveData, and OnPostLoad fires.
	/// </summary>
	static void LoadPrivateData(PrivateSaveData privateData)
	{
		if (disableLoading && DebugMajorMayhem.IsDebugBuild)
		{
			Debug.Log("LoadSave: Loading games is disabled");
			return;
		}

		if (privateData != null)
		{
			privateData.unlockables.Load();
			privateData.statsData.Load();
			privateData.globalData.Load();

			loadedSaveData = privateData;

			OnPostLoad();
		}
	}

	// -----------
	// Merge cloud data
	// ---------
	//

	public static PrivateSaveData GetPrivateDataFromJson(string json)
	{
		if (json == null || json == "")
		{
			if (logSaveFiles)
			{
				Debug.Log("LoadSave: GetPrivateDataFromJson: json == null or json == \"\". No data to merge.");
			}
			return null;
		}

		PrivateSaveData cloudPrivateData = JsonUtility.FromJson<PrivateSaveData>(json);

		if (cloudPrivateData == null)
		{
			Debug.LogWarning("LoadSave: GetPrivateDataFromJson: could not be loaded from json data.\n------\n\n" + json + "\n\n------\n");
			return null;
		}

		return cloudPrivateData;

	}

	public static bool MergePrivateDataFromCloud(string cloudJson)
	{

		if (disableLoading && DebugMajorMayhem.IsDebugBuild)
		{
			Debug.Log("LoadSave: Loading games is disabled");
			return false;
		}

		if (logSaveFiles)
		{
			Debug.Log("LoadSave: Merging PrivateSaveData from json \n------\n\n" + cloudJson + "\n\n------\n");
		}

		PrivateSaveData cloudPrivateData = GetPrivateDataFromJson(cloudJson);

		if (cloudPrivateData == null)
		{
			Debug.LogWarning("LoadSave: PrivateSaveData could not be loaded from json data.\n------\n\n" + cloudJson + "\n\n------\n");
			return false;
		}

		return MergePrivateDataFromCloud(cloudPrivateData);
	}

	/// <summary>
	/// Order matters: onPreSave runs first so the gathered local data is current. The merge is
	/// refused on user mismatch, or when the cloud data is not newer than the last sync (for
	/// example a cloud timestamp equal to the recorded sync time T). Otherwise local changes since
	/// the snapshot are applied onto the cloud data, which is then loaded. Returns true only when
	/// local changes were applied.
	/// </summary>
	static bool MergePrivateDataFromCloud(PrivateSaveData cloudPrivateData)
	{
		if (disableLoading && DebugMajorMayhem.IsDebugBuild)
		{
			Debug.Log("LoadSave: Loading games is disabled");
		}

		if (cloudPrivateData != null)
		{
			if (onPreSave != null)
			{
				onPreSave();
			}

			PrivateSaveData currentPrivateData = LoadSaveManager.GetPrivateSaveData();

			if (cloudPrivateData.userId != currentPrivateData.userId)
			{
				Debug.LogError("LoadSave: LoadSaveManager: Cloud merge user Id Mismatch!");
				return false;
			}

			PrivateSaveData localPatch = null;

			if (lastCouldSaveData != null && cloudPrivateData.userId != lastCouldSaveData.userId)
			{
				Debug.LogError("LoadSaveManager: lastCouldSaveData user Id Mismatch! This is a bug! Not merging data");
				return false;
			}
			else
			{
				if (lastCouldSaveData != null && cloudPrivateData.userId == lastCouldSaveData.userId &&
					cloudPrivateData.timeStamp <= lastCouldSaveData.lastCloudSaveTimeStamp)
				{
					if (logSaveFiles)
					{
						Debug.Log("LoadSave: LoadSaveManager: Cloud data did not merge, local data is already up to date");
					}

					return false;
				}

				if (logSaveFiles)
				{
					Debug.Log("LoadSave: LoadSaveManager: Merging cloud data with local data");
				}

				localPatch = PrivateSaveData.GetPatch(currentPrivateData, lastCouldSaveData);
				// Global data stores parallel keys and values lists; unequal counts in either the
				// cloud data or the patch cancel the merge before anything changes.
				if (cloudPrivateData.globalData.keys.Count != cloudPrivateData.globalData.values.Count ||
					localPatch.globalData.keys.Count != localPatch.globalData.values.Count)
				{
					Debug.LogError("LoadSave: Our data is corrupt. Cancel the merge process.");
					return false;
				}
			}

			bool downloadedDataHadPatchData = false;

			if (localPatch != null)
			{
				if (localPatch.HasPatchData())
				{
					if (debugMergeSaveFiles)
					{
						string currentPrivateDataJson = JsonUtility.ToJson(currentPrivateData);
						string lastCouldJson = JsonUtility.ToJson(lastCouldSaveData);
						string localPatchJson = JsonUtility.ToJson(localPatch);
						Debug.Log("Merging: PrivateSaveData lastCouldSaveData json \n------\n\n" + lastCouldJson + "\n\n------\n");
						Debug.Log("Merging: PrivateSaveData current json \n------\n\n" + currentPrivateDataJson + "\n\n------\n");
						Debug.Log("Merging: PrivateSaveData difference json \n------\n\n" + localPatchJson + "\n\n------\n");
					}

					if (onCustomMerge != null)
					{
						onCustomMerge(cloudPrivateData, localPatch);
					}

					PrivateSaveData.ApplyPatch(ref cloudPrivateData, localPatch);

					downloadedDataHadPatchData = true;

					if (logSaveFiles)
					{
						string appliedPatchedJson = JsonUtility.ToJson(cloudPrivateData);
						Debug.Log("LoadSave: Merging: PrivateSaveData merged json \n------\n\n" + appliedPatchedJson + "\n\n------\n");
					}
				}
				else
				{
					if (logSaveFiles)
					{
						Debug.Log("LoadSave: No local changes to merge");
					}
				}
			}

			// Marked as synced before loading, so the loaded data becomes the new baseline for the
			// next merge.
			MergedFromCloud(cloudPrivateData);

			LoadPrivateData(cloudPrivateData);

			return downloadedDataHadPatchData;
		}

		return false;
	}

	// ---------------
	// Debug
	// -----------
	//

	public static void DebugMergePrivateData(string json)
	{
		// Turns loading on and logging off for the duration of the merge, then restores both
		// flags.
		bool wasDisbled = disableLoading;
		disableLoading = false;

		bool wasLoggingEnabled = logSaveFiles;
		logSaveFiles = false;

		MergePrivateDataFromCloud(json);

		logSaveFiles = wasLoggingEnabled;
		disableLoading = wasDisbled;
	}

	/// <summary>
	/// Tries the full disk format first, then bare PrivateSaveData, restoring both flags on every
	/// path. If both fail, LoadPrivateData(string) has already started a new game before the error
	/// is logged.
	/// </summary>
	public static void DebugLoadAnonymousData(string json)
	{
		bool wasDisbled = disableLoading;
		disableLoading = false;

		bool wasLoggingEnabled = logSaveFiles;
		logSaveFiles = false;

		if (logSaveFiles && logSaveFiles)
		{
			Debug.Log("LoadSave: Loading anonymous data....");
		}

		if (LoadDiskData(json))
		{
			if (wasLoggingEnabled && logSaveFiles)
			{
				Debug.Log("LoadSave: Loaded DiskData from anonymous json \n------\n\n" + json + "\n\n------\n");
			}

			logSaveFiles = wasLoggingEnabled;
			disableLoading = wasDisbled;
			return;
		}

		if (LoadPrivateData(json))
		{
			if (wasLoggingEnabled && logSaveFiles)
			{
				Debug.Log("LoadSave: Loaded PrivateData from anonymous json \n------\n\n" + json + "\n\n------\n");
			}

			logSaveFiles = wasLoggingEnabled;
			disableLoading = wasDisbled;
			return;
		}

		disableLoading = wasDisbled;
		logSaveFiles = wasLoggingEnabled;

		Debug.LogError("LoadSave: Could not load anonymous data \n------\n\n" + json + "\n\n------\n");
	}
}
