using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// -------
// Session Manager
// ------
//
// Queries how many times the game has been started
//
public class SessionManager : MonoBehaviour
{
	private static string sessionCountKey = "SESSION_COUNT";
	private static string sessionTimeKey = "SESSION_TIME";

	public static int SessionCount { get { return StatCounter.GetStatCounter(sessionCountKey).IntValue; } }
	private DateTime sessionEndTime;
	private float sessionTimeout = 10;

	public static Action onSessionStart;

	private void Awake()
	{
		SaveStatsManager.RegisterSaveStat(sessionCountKey, MergeMethod.AddChange);

		LoadSaveManager.onNewGame += CheckNewSession;
		LoadSaveManager.onPostLoad += Load;
		LoadSaveManager.onPreSave += Save;

		if (LoadSaveManager.HasLoaded)
		{
			Load();
		}
	}

	private void OnDestroy()
	{
		LoadSaveManager.onNewGame -= CheckNewSession;
		LoadSaveManager.onPostLoad -= Load;
		LoadSaveManager.onPreSave -= Save;
	}

	private void Load()
	{
		if (GlobalDataManager.ContainsKey(sessionTimeKey))
		{
			sessionEndTime = GlobalDataManager.GetDateTime(sessionTimeKey, sessionEndTime);
		}

		CheckNewSession();
	}

	private void Save()
	{
		sessionEndTime = DateTime.UtcNow;
		GlobalDataManager.SetDateTime(sessionTimeKey, sessionEndTime);
	}

	private void CheckNewSession()
	{
		RemoteSettings.ForceUpdate();

		if ((DateTime.UtcNow - sessionEndTime).TotalMinutes > sessionTimeout)
		{
			// It has been 10 minutes since the last play.
			StatHelper.IncrementStat(sessionCountKey);
			// We're also in a new session.
			sessionEndTime = DateTime.UtcNow;

			if (onSessionStart != null)
			{
				onSessionStart();
			}
		}

		StopAllCoroutines();
		StartCoroutine(UpdateSessionData());
	}
		
	private IEnumerator UpdateSessionData()
	{
		while (true)
		{
			float waitForDelay = 300;

			// Wait five minutes or until paused
			while (waitForDelay > 0)
			{
				waitForDelay -= Time.unscaledDeltaTime;

				yield return null;
			}

			// We may have been put to sleep. The only thing we can do now is record when the last activity happened.
			sessionEndTime = DateTime.UtcNow;
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			sessionEndTime = DateTime.UtcNow;
			StopAllCoroutines();
		}
		else
		{
			CheckNewSession();
		}
	}

	private void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			CheckNewSession();
		}
		else
		{
			sessionEndTime = DateTime.UtcNow;
			StopAllCoroutines();
		}
	}
}
