/*
 * Decides when to ask the player to rate the game, and stores the answers in PlayerPrefs so they
 * last between launches. Awake loads the saved never-rate flag, the session delay counter and the
 * last rated version into static fields, then hooks OnSessionStart. TryShowRateAppPopup runs a
 * chain of early-return gates and opens the popup only when every gate passes. RateGame,
 * SetNeverRate and DelayRating are the popup's answers; each records its choice and dismisses the
 * shared popup.
 */
using UnityEngine;

public class PlayerPrefKeys
	{
		public static string RATE_VERSION = "RATE_VERSION";
		public static string RATE_DELAY = "RATE_DELAY";
		public static string RATE_NEVER = "RATE_NEVER";
		public static string QUALITY_LEVEL = "QUALITY_LEVEL";
		public static string LOW_FPS = "LOW_FPS";
		public static string FRAME_RATE_CHECKED = "FRAME_RATE_CHECKED";
	}

public class RateGamePopup : MonoBehaviour 
{


	/// <summary>
	/// The first call to TryShowRateAppPopup in a session only counts; the second call that gets
	/// past the earlier gates can show the popup.
	/// </summary>
	const int minimumRateAttempsInSession = 2;
	const Scene minimumCompletedLevel = Scene.Ocean05;
	const int mimimumSessions = 2;
	const int delayRateSessions = 5;

	static int rateAttemptsThisSession = 0;

	static string lastRatedVersion = "";

	static bool neverRateApp = false;
	/// <summary>
	/// Counts down by one at each session start and may go negative; the popup is blocked only
	/// while it is above zero.
	/// </summary>
	static int rateDelaySessions = 0;

	static string requestRateVersion = "1.131";

	/// <summary>
	/// Shared by all static methods so any of them can dismiss the one open popup.
	/// </summary>
	static SimplePopup popup;

	void Awake()
	{
		if (PlayerPrefs.HasKey(PlayerPrefKeys.RATE_NEVER))
		{
			neverRateApp = PlayerPrefs.GetInt(PlayerPrefKeys.RATE_NEVER) == 1;
		}
		if (PlayerPrefs.HasKey(PlayerPrefKeys.RATE_DELAY))
		{
			rateDelaySessions = PlayerPrefs.GetInt(PlayerPrefKeys.RATE_DELAY);
		}
		if (PlayerPrefs.HasKey(PlayerPrefKeys.RATE_VERSION))
		{
			lastRatedVersion = PlayerPrefs.GetString(PlayerPrefKeys.RATE_VERSION);
		}

		// Subscribes after the saved values are loaded, so the first decrement works on the stored
		// count.
		SessionManager.onSessionStart += OnSessionStart;	
	}

	void OnSessionStart()
	{
		// Example: DelayRating sets 5. After five session starts this reaches 0 and the delay gate
		// in TryShowRateAppPopup stops blocking.
		rateDelaySessions--;
		PlayerPrefs.SetInt(PlayerPrefKeys.RATE_DELAY, rateDelaySessions);

		rateAttemptsThisSession  = 0;   	
	}

	public static void TryShowRateAppPopup()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			return;
		}

		// never
		if (neverRateApp)
		{
			return;
		}
		
		// Skips the prompt when the version comparison against requestRateVersion is non-negative
		// and the major version matches the running build.
		if (ApplicationVariables.CompareVersions(lastRatedVersion, requestRateVersion) >= 0 && ApplicationVariables.CompareMajorVersions(lastRatedVersion, Application.version) == 0)
		{
			return;
		}

		if (SessionManager.SessionCount < mimimumSessions)
		{
			return;
		}

		if (rateDelaySessions > 0)
		{
			return;
		}

		// Counted only after the earlier gates pass. Sessions blocked by the delay or the never
		// flag therefore add no attempts, but calls that later fail the level gate still count.
		rateAttemptsThisSession ++;

		if (rateAttemptsThisSession < minimumRateAttempsInSession)
		{
			return;
		}

		if (LevelController.GetHighestUnlockedLevel().sceneIndex < SceneHelper.Index(minimumCompletedLevel))
		{
			return;
		}

		// Dismisses any popup still open before pushing a new one, so two never stack.
		if (popup != null)
		{
			popup.Dismiss();
		}
		popup = SimplePopup.GetInstance ("RateGamePopup", UIMenuManager.StackOptions.Push);
		popup.Show (false);
	}

	public static void RateGame()
	{
		if (DebugSoakTest.IsEnabled)
			return;

		// Recording the current version makes the version gate block later prompts until the major
		// version changes.
		lastRatedVersion = Application.version;
		PlayerPrefs.SetString(PlayerPrefKeys.RATE_VERSION, lastRatedVersion);
		MMUIHelpers.ShowStorePageStatic();
		
		if (popup != null)
		{
			popup.Dismiss();
			popup = null;
		}
	}

	public static void SetNeverRate()
	{
		PlayerPrefs.SetInt(PlayerPrefKeys.RATE_NEVER, 1);
		neverRateApp = true;

		if (popup != null)
		{
			popup.Dismiss();
			popup = null;
		}
	}

	public static void DelayRating()
	{
		// Restarts the countdown at five sessions, even if it had gone negative.
		rateDelaySessions = delayRateSessions;
		PlayerPrefs.SetInt(PlayerPrefKeys.RATE_DELAY, rateDelaySessions);
		
		if (popup != null)
		{
			popup.Dismiss();
			popup = null;
		}
	}	
}
