/*
 * Holds only a slot index and reads the case from RewardCaseManager each time, so it always shows
 * the manager's current state; a slot of -1 means nothing is shown. Refresh rebuilds the buttons
 * and help text whenever rewarded-ad availability or case state changes, and dismisses the popup
 * once the case is gone or unlocked. Update keeps the countdown and the unlock-now price current
 * every frame.
 */
using UnityEngine;
using TMPro;

// The popup for a case that is not ready to open: start its unlock timer, speed it up with an ad, or open it now for gems.
public class CaseItemPopup : MonoBehaviour
{
	const string StartUnlockPlacement = "multipleCaseUnlockPromo";
	const string SpeedUpPlacement = "fasterCaseUnlockPromo";
	/// <summary>
	/// The speed-up ad is offered only while the case's TimerSpeed is below this value.
	/// </summary>
	const int MaxTimerSpeed = 16;

	public WeaponUIMount mount;
	public TextMeshPro caseName;
	public TextMeshPro timeLeft;
	public TextMeshPro unlockNowPrice;
	public TextMeshPro helpText;
	public GameObject startUnlockButton;
	public GameObject adButton;
	public GameObject unlockNowButton;

	int slot = -1;

	RewardCase Case
	{
		get { return RewardCaseManager.GetCaseBySlot(slot); }
	}

	public static void ShowCase(int slot)
	{
		// Ignores empty slots, so the popup never opens without a case.
		if (RewardCaseManager.GetCaseBySlot(slot) == null)
		{
			return;
		}
		UIPopupMananger.ShowPopup<CaseItemPopup>("CaseItemPopup", UIMenuManager.StackOptions.Push).Show(slot);
	}

	void Show(int caseSlot)
	{
		slot = caseSlot;
		// Clears the mount first so repeated use does not stack case models.
		mount.ClearWeaponMount();
		mount.MountInstanceOfPrefab(Case.gameObject);
		caseName.text = Case.GetLocalisedName();
		Refresh();
	}

	void OnEnable()
	{
		// Subscribed only while enabled, so a hidden popup is not refreshed.
		AdManager.onRewardedVideoAdChanged += Refresh;
		RewardCaseManager.onStateChanged += Refresh;
	}

	void OnDisable()
	{
		AdManager.onRewardedVideoAdChanged -= Refresh;
		RewardCaseManager.onStateChanged -= Refresh;
	}

	void Refresh()
	{
		if (slot < 0)
		{
			return;
		}

		RewardCase rewardCase = Case;
		if (rewardCase == null || rewardCase.State == RewardCaseState.Unlocked)
		{
			Dismiss();
			return;
		}

		bool locked = rewardCase.State == RewardCaseState.Locked;
		// For example, a locked case while another case is unlocking shows the ad button if an ad
		// is ready, or the help text if not. A locked case with nothing else unlocking shows only
		// the start button, and an unlocking case at speed 16 shows the maxed message instead of
		// the ad.
		bool anotherUnlocking = locked && RewardCaseManager.HasUnlockingCase();
		bool canSpeedUp = !locked && rewardCase.canSpeedUpTimer && rewardCase.TimerSpeed < MaxTimerSpeed;
		bool adReady = AdManager.HasRewardedVideoReady(locked ? StartUnlockPlacement : SpeedUpPlacement);

		startUnlockButton.SetActive(locked && !anotherUnlocking);
		adButton.SetActive((anotherUnlocking || canSpeedUp) && adReady);
		// Unlock-now is offered in every state that reaches this point.
		unlockNowButton.SetActive(true);

		if (anotherUnlocking && !adReady)
		{
			helpText.text = LocalisationManager.GetLocalisedString("ID_CASE_ANOTHER_UNLOCKING_HELP");
		}
		else if (!locked && rewardCase.TimerSpeed >= MaxTimerSpeed)
		{
			helpText.text = LocalisationManager.GetLocalisedString("ID_CASE_TIMER_SPEED_MAXED");
		}
		else
		{
			helpText.text = "";
		}

		UpdateTimer();
	}

	void Update()
	{
		if (slot >= 0 && Case != null)
		{
			UpdateTimer();
		}
	}

	void UpdateTimer()
	{
		RewardCase rewardCase = Case;
		timeLeft.text = LocalisationManager.GetTimerString(rewardCase.GetTimeLeft(), 1, 2, true);
		unlockNowPrice.text = VirtualCurrencyManager.GetCurrencyIconValue(rewardCase.CurrencyType, rewardCase.GetUnlockNowPrice());
	}

	public void StartUnlocking()
	{
		RewardCaseManager.TryStartUnlocking(slot);
		// Dismisses whether or not the unlock actually started.
		Dismiss();
	}

	// Locked while another case unlocks: the ad starts this one too. Unlocking: the ad doubles the timer speed.
	public void WatchAd()
	{
		string placement = Case.State == RewardCaseState.Locked ? StartUnlockPlacement : SpeedUpPlacement;
		AdManager.ShowRewardedVideo(placement, OnAdWatched, null, OnAdError);
	}

	void OnAdWatched()
	{
		// Both ad placements reward through TryStartUnlocking. Refresh then updates the buttons,
		// or dismisses if the case is now unlocked.
		RewardCaseManager.TryStartUnlocking(slot);
		Refresh();
	}

	void OnAdError()
	{
		GenericPopup.GetInstance(UIMenuManager.StackOptions.Push).ShowPopupAndTranslate("ID_CASE_NO_AD_HELP", "", null, "ID_OK");
	}

	public void UnlockNow()
	{
		// Copied because Dismiss resets slot to -1 before Open runs.
		int caseSlot = slot;
		Case.TryPurchaseUnlock((success, error) =>
		{
			if (success)
			{
				GameObject icon = mount.GetIcon();
				Dismiss();
				RewardCaseManager.Open(caseSlot, icon);
			}
		});
	}

	public void Dismiss()
	{
		// Reset first so Refresh and Update stop touching the case while the popup closes.
		slot = -1;
		UIPopupMananger.Dismiss<CaseItemPopup>(this, UIMenuManager.TransitionType.Forward);
	}
}
