using System;
using UnityEngine;
using CloudSaveStandIn;

// The cloud side of LoadSaveManager: each save is merged with the cloud copy, then uploaded.
public class CloudSaveDataManager
{
	public void Save(LoadSaveManager.PrivateSaveData current, LoadSaveManager.PrivateSaveData lastCloud, Action<LoadSaveManager.PrivateSaveData> onSaved, Action fallbackToDisk)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			fallbackToDisk();
			return;
		}

		// Another device may have saved since our last upload: merge that copy in first.
		string cloudJson = CloudSaveServer.Download(current.userId);
		if (!string.IsNullOrEmpty(cloudJson))
		{
			LoadSaveManager.MergePrivateDataFromCloud(cloudJson);
			current = LoadSaveManager.GetPrivateSaveData();
		}

		CloudSaveServer.Upload(current.userId, JsonUtility.ToJson(current));
		onSaved(current);
	}

	public bool MergeFromCloud()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return false;
		}

		string cloudJson = CloudSaveServer.Download(LoadSaveManager.ActiveUserID);
		return !string.IsNullOrEmpty(cloudJson) && LoadSaveManager.MergePrivateDataFromCloud(cloudJson);
	}
}
