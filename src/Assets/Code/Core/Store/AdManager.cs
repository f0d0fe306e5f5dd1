/*
 * Wraps the publisher SDK's rewarded videos and interstitials behind static calls on one
 * persistent instance. A rewarded request is refused through onError unless a video is ready.
 * Otherwise it becomes the single playing video until the SDK's result either rewards it, which
 * lowers a saved count of videos still to watch, or cancels it a frame later. Update polls
 * readiness and raises onRewardedVideoAdChanged only when the answer flips. Interstitials are
 * skipped for paying users while the check is on, and a static debug switch turns every ad off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Syvovio.GDT;
using ZenteBex;

// Rewarded videos and interstitials, shown through the publisher SDK (VeldeDex.AD).
public class AdManager : MonoBehaviour
{
	/// <summary>
	/// One rewarded request's placement and callbacks; the object's identity ties each SDK result
	/// to the request that started it.
	/// </summary>
	class RewardedVideo
	{
		public string placement;
		public Action onReward;
		public Action onCancel;
		public Action onError;
	}

	const string WatchAdTimersKey = "WatchADTimers";
	/// <summary>
	/// Value read when the key has never been saved: a new player starts at 10, and each watched
	/// video lowers the saved count by one until it reaches 0.
	/// </summary>
	const int WatchAdGoal = 10;

	static AdManager instance;

	public static Action onRewardedVideoAdChanged;

	/// <summary>
	/// Debug switch; while it is false, no rewarded video reports ready and no interstitial shows.
	/// It is static, so it outlives the instance.
	/// </summary>
	static bool defaultProviderEnabled = true;
	/// <summary>
	/// While true, interstitials go only to users whose verified value is not above zero.
	/// </summary>
	static bool interstitialCheck = true;

	/// <summary>
	/// The request the SDK is showing now, or null; it blocks new requests and lets stale results
	/// be dropped.
	/// </summary>
	RewardedVideo playingVideo;
	/// <summary>
	/// Readiness seen on the last frame, so Update notifies only on a change.
	/// </summary>
	bool videoReady;

	/// <summary>
	/// Returns the cached instance, else one found in the loaded scenes, else a new object that
	/// survives scene loads; Awake of any instance also sets the cache.
	/// </summary>
	public static AdManager GetInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<AdManager>();
		}
		if (instance == null)
		{
			GameObject adManagerObject = new GameObject("AdManager");
			DontDestroyOnLoad(adManagerObject);
			instance = adManagerObject.AddComponent<AdManager>();
		}
		return instance;
	}

	// Rewarded videos still to watch before the free case offer; 0 once the goal is reached.
	public int WatchADTimers
	{
		get { return PlayerPrefs.GetInt(WatchAdTimersKey, WatchAdGoal); }
	}

	void Awake()
	{
		instance = this;
		// The SDK must be initialised before any ad can be shown.
		GDTYodo1SDK sdk = GDTYodo1SDK.Instance;
	}

	void Update()
	{
		// Polled every frame; listeners hear only when readiness flips, e.g. from false to true
		// once the SDK has a video.
		bool ready = HasRewardedVideoReady();
		if (ready != videoReady)
		{
			videoReady = ready;
			if (onRewardedVideoAdChanged != null)
			{
				onRewardedVideoAdChanged();
			}
		}
	}

	#region Rewarded video
	public static bool HasRewardedVideoReady()
	{
		// Readiness is false while a video is playing, which keeps a second request from starting
		// over the first.
		return defaultProviderEnabled && GetInstance().playingVideo == null && VeldeDex.AD.IsVideoReady();
	}

	public static bool HasRewardedVideoReady(string placement)
	{
		// The placement does not change the answer.
		return HasRewardedVideoReady();
	}

	public static void LogRewardedVideoOffered(string placement)
	{
		VeldeDex.Analytics.Event("rewardedVideoOffered", new Dictionary<string, string> { { "placement", placement } });
	}

	public static void ShowRewardedVideo(Action<bool> done)
	{
		// A reward maps to true, and a cancel or an error maps to false; the placement is empty.
		ShowRewardedVideo("", () => done(true), () => done(false), () => done(false));
	}

	public static void ShowRewardedVideo(string placement, Action onReward)
	{
		ShowRewardedVideo(placement, onReward, null, null);
	}

	public static void ShowRewardedVideo(string placement, Action onReward, Action onCancel, Action onError)
	{
		AdManager adManager = GetInstance();
		// When nothing is ready, onError runs at once and nothing is shown; with a null onError
		// the call does nothing.
		if (!HasRewardedVideoReady(placement))
		{
			if (onError != null)
			{
				onError();
			}
			return;
		}

		RewardedVideo video = new RewardedVideo { placement = placement, onReward = onReward, onCancel = onCancel, onError = onError };
		// Set before the SDK call, so a result reported even during ShowVideo finds its request.
		adManager.playingVideo = video;
		// The closure keeps this request, so a result that arrives after a newer request has
		// started is dropped in OnVideoResult.
		VeldeDex.AD.ShowVideo(finished => adManager.OnVideoResult(video, finished));
	}

	// The SDK may report a close after the finish: the first finish rewards, a close alone cancels.
	void OnVideoResult(RewardedVideo video, bool finished)
	{
		if (playingVideo != video)
		{
			return;
		}

		if (finished)
		{
			playingVideo = null;
			VideoWatched(video);
		}
		else
		{
			// A close is held for one frame: if a finish for the same request arrives in that
			// frame, it clears playingVideo and the cancel is skipped, so a video never both
			// rewards and cancels.
			StartCoroutine(CancelAfterFrame(video));
		}
	}

	IEnumerator CancelAfterFrame(RewardedVideo video)
	{
		yield return null;

		// Skipped when a finish or a newer request replaced this one during the frame.
		if (playingVideo == video)
		{
			playingVideo = null;
			if (video.onCancel != null)
			{
				video.onCancel();
			}
		}
	}

	void VideoWatched(RewardedVideo video)
	{
		// Counts down and stops at 0: 10 becomes 9 after the first video, and once it is 0 later
		// videos leave the key alone.
		int adsLeft = WatchADTimers;
		if (adsLeft > 0)
		{
			PlayerPrefs.SetInt(WatchAdTimersKey, adsLeft - 1);
			PlayerPrefs.Save();
		}

		if (video.onReward != null)
		{
			video.onReward();
		}

		DynamicOfferManager.OnRewardedAdFill(video.placement);
	}
	#endregion

	#region Interstitials
	// Players who have paid are not shown interstitials (unless the check is off for testing).
	public static bool CanShowUserInterstitial()
	{
		// With the check on, a verified value of 0 allows interstitials and any positive value
		// blocks them; with the check off, only the debug switch decides.
		return defaultProviderEnabled && (!interstitialCheck || BillingManager.GetVerifiedUserValue() <= 0);
	}

	public static void SetInterstialCheck(bool check)
	{
		interstitialCheck = check;
	}

	public static void RequestInterstitial(string placement)
	{
		// Shows at once if it can; nothing is preloaded here.
		ShowInterstitial(placement);
	}

	public static void ShowInterstitial()
	{
		ShowInterstitial("");
	}

	public static void ShowInterstitial(string placement)
	{
		if (!CanShowUserInterstitial() || !VeldeDex.AD.IsInterstitialReady())
		{
			return;
		}

		// The SDK callback may fire more than once; the flag reports this show's fill only on the
		// first callback that says it was shown.
		bool reported = false;
		VeldeDex.AD.ShowInterstitial(shown =>
		{
			if (shown && !reported)
			{
				reported = true;
				DynamicOfferManager.OnInterstitalAdFill(placement);
			}
		});
	}
	#endregion

	#region Debug
	/// <summary>
	/// The debug switches act on the next readiness or interstitial check, for rewarded videos and
	/// interstitials alike.
	/// </summary>
	public static void EnableDefaultAdProvider()
	{
		defaultProviderEnabled = true;
	}

	public static void DisableDefaultAdProvider()
	{
		defaultProviderEnabled = false;
	}
	#endregion
}
