/*
 * Shows one reward-case slot in a list. It reads the case from RewardCaseManager by caseSlot and
 * shows one of the empty, locked, unlocking or unlocked objects. Refresh rebuilds the mounted
 * model, state objects, prompts and ad notifier. Update watches for a state change and, while a
 * case unlocks, redraws the countdown at a rate tied to the timer speed. OnClick sends the player
 * to a help popup, straight to opening, or to CaseItemPopup, and the event subscriptions last only
 * while the item is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

[RequireComponent(typeof(ScrollingMenuElement))]
public class CaseMenuItem : MonoBehaviour
{
	public WeaponUIMount uiMount;

	[Header("States")]
	public GameObject empty;
	public GameObject locked;
	public GameObject adNotifier;
	public TextMeshPro totalTime;
	public WeaponUIMountOffset lockedIconOffset;
	public GameObject unlockPrompt;
	public GameObject openPrompt;
	public GameObject lockedText;
	public GameObject unlocking;
	public TextMeshPro timer;
	public TextMeshPro timerMultiplier;
	public bool showMultiplierTextAtRegularSpeed = false;
	public Animator multiplierAnimator;
	public TextMeshPro price;
	public WeaponUIMountOffset unlockingIconOffset;
	public GameObject unlocked;
	public WeaponUIMountOffset unlockedIconOffset;

	public RewardCase rewardCase	{ get { return RewardCaseManager.GetCaseBySlot(caseSlot); } }

	/// <summary>
	/// -1 means not yet initialised, and Refresh does nothing until Initialise sets a slot.
	/// </summary>
	public int caseSlot = -1;
	/// <summary>
	/// The state as of the last Refresh; Update compares against it to notice changes.
	/// </summary>
	RewardCaseState state;
	/// <summary>
	/// The time left when the countdown was last drawn, used to throttle redraws.
	/// </summary>
	TimeSpan lastTimeLeft = new TimeSpan(0);

	void OnEnable()
	{
		AdManager.onRewardedVideoAdChanged += OnRewardedVideoStateChanged;
		RewardCaseManager.onStateChanged += UpdateDisplay;

		UIMenuManager.GetInstance().onUIMenuChanged += Prompt;

		UpdateDisplay();
	}

	void OnDisable()
	{
		AdManager.onRewardedVideoAdChanged -= OnRewardedVideoStateChanged;
		RewardCaseManager.onStateChanged -= UpdateDisplay;

		UIMenuManager.GetInstance().onUIMenuChanged -= Prompt;
	}

	public void Prompt(UIMenu menu, UIMenu menu2)
	{
		if (openPrompt != null)
		{
			// Prompts are hidden while the tally menu is current. The unlock prompt also needs no
			// case that is openable or unlocking.
			openPrompt.SetActive(UIMenuManager.GetInstance().GetCurrentMenu() != null && UIMenuManager.GetInstance().GetCurrentMenu().name != "TallyMenu");
		}

		unlockPrompt.SetActive(!RewardCaseManager.HasOpenableCase() && !RewardCaseManager.HasUnlockingCase() && UIMenuManager.GetInstance().GetCurrentMenu() != null && UIMenuManager.GetInstance().GetCurrentMenu().name != "TallyMenu");
	}

	public void UpdateDisplay()
	{
		Refresh();
	}

	public void Initialise(int slot)
	{
		caseSlot = slot;

		Refresh();
	}

	void Refresh()
	{
		if (caseSlot == -1)
		{
			return;
		}

		// Cleared on every refresh, including for an empty slot, so the old model never remains.
		uiMount.ClearWeaponMount();
		
		lockedText.SetActive(RewardCaseManager.HasUnlockingCase());

		if (openPrompt != null)
		{
			openPrompt.SetActive(UIMenuManager.GetInstance().GetCurrentMenu() != null && UIMenuManager.GetInstance().GetCurrentMenu().name != "TallyMenu");
		}
		
		unlockPrompt.SetActive(!RewardCaseManager.HasUnlockingCase() && UIMenuManager.GetInstance().GetCurrentMenu() != null && UIMenuManager.GetInstance().GetCurrentMenu().name != "TallyMenu");

		if (rewardCase == null)
		{
			if (adNotifier != null)
			{
				adNotifier.SetActive(false);
			}

			empty.SetActive(true);
			locked.SetActive(false);
			unlocking.SetActive(false);
			unlocked.SetActive(false);
			
			return;
		}

		state = rewardCase.State;
		
		empty.SetActive(false);
		locked.SetActive(state == RewardCaseState.Locked);
		unlocking.SetActive(state == RewardCaseState.Unlocking);
		unlocked.SetActive(state == RewardCaseState.Unlocked);
		
		uiMount.MountInstanceOfPrefab(rewardCase.gameObject);

		switch (state)
		{
			case RewardCaseState.Locked:
			
				if (adNotifier != null)
				{
					adNotifier.SetActive(RewardCaseManager.HasUnlockingCase() && AdManager.HasRewardedVideoReady("multipleCaseUnlockPromo"));
				}

				uiMount.AdjustIcon(lockedIconOffset.positionOffset, lockedIconOffset.rotationOffset, lockedIconOffset.scale);
			
				break;
			
			case RewardCaseState.Unlocking:

				if (adNotifier != null)
				{
					adNotifier.SetActive(rewardCase.canSpeedUpTimer && AdManager.HasRewardedVideoReady("fasterCaseUnlockPromo"));
				}

				uiMount.AdjustIcon(unlockingIconOffset.positionOffset, unlockingIconOffset.rotationOffset, unlockingIconOffset.scale);

				break;
			
			case RewardCaseState.Unlocked:

				if (adNotifier != null)
				{
					adNotifier.SetActive(false);
				}

				uiMount.AdjustIcon(unlockedIconOffset.positionOffset, unlockedIconOffset.rotationOffset, unlockedIconOffset.scale);

				break;
		}


		// Resetting to zero makes the difference in Update equal the whole time left, so the
		// countdown is normally redrawn right away. Refresh has just stored state, so that Update
		// call does not refresh again.
		lastTimeLeft = new TimeSpan(0);
		Update();

		totalTime.text = LocalisationManager.GetTimerString(rewardCase.GetTimeLeft(), 1, 2, true);
	}

	void OnRewardedVideoStateChanged()
	{
		if (rewardCase != null && adNotifier != null)
		{
			state = rewardCase.State;
			
			switch (state)
			{
				case RewardCaseState.Locked:
			
					// A lighter update than Refresh that only changes the notifier. An unlocking
					// case that can't be sped up leaves the notifier as it was.
					adNotifier.SetActive(RewardCaseManager.HasUnlockingCase() && AdManager.HasRewardedVideoReady("multipleCaseUnlockPromo"));

					break;
			
				case RewardCaseState.Unlocking:
				
					if (rewardCase.canSpeedUpTimer)
					{
						adNotifier.SetActive(AdManager.HasRewardedVideoReady("fasterCaseUnlockPromo"));
					}

					break;

				default:

					adNotifier.SetActive(false);

					break;
			}
		}
		else if (adNotifier != null)
		{
			adNotifier.SetActive(false);
		}
	}

	public void OnClick()
	{
		// Clicks are ignored during the tally, a menu transition or a popup transition.
		if (TallyScreen.IsTallying)
		{
			return;
		}

		if (UIMenuManager.GetInstance().Transitioning)
		{
			return;
		}

		if (UIPopupMananger.SelfTransitioning)
		{
			return;
		}

		if (rewardCase == null)
		{
			GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).ShowLocalisedWithNoOptions("ID_EMPTY_CASE_HELP_TIP", true, "");
		}
		else if (rewardCase.GetTimeLeft().TotalSeconds <= 0)
		{
			Open();
		}
		else
		{
			CaseItemPopup.ShowCase(caseSlot);
		}
	}

	void Open()
	{
		RewardCaseManager.Open(caseSlot, uiMount.GetIcon());
		// Rebuilt because opening changes what the slot holds.
		Refresh();
	}
	
	void Update()
	{
		if (rewardCase != null)
		{
			if (rewardCase.State != state)
			{
				Refresh();
			}
			
			if (state == RewardCaseState.Unlocking)
			{
				TimeSpan timeLeft = rewardCase.GetTimeLeft();

				// Redraws only once time left has moved by at least 1/TimerSpeed seconds since the
				// last draw. At TimerSpeed 4, the step is 0.25 s.
				if (Mathf.Abs((float)(lastTimeLeft - timeLeft).TotalSeconds) < 1f / rewardCase.TimerSpeed)
				{
					return;
				}
				else
				{
					lastTimeLeft = timeLeft;
				}

				if (rewardCase.GetTimeLeftIsReasonable())
				{
					timer.text = LocalisationManager.GetTimerString(timeLeft, 1, 2, true);
				}
				else
				{
					// With no timestamps the plain time is still shown; otherwise the offline
					// message replaces it.
					if (rewardCase.timeStamps.Count == 0)
					{
						timer.text = LocalisationManager.GetTimerString(timeLeft, 1, 2, true);
					}
					else
					{
						timer.text = LocalisationManager.InsertValueString(LocalisationManager.GetTimerIcon(), LocalisationManager.GetLocalisedString("ID_CASE_INTERNET_OFFLINE"));
					}
				}

				// For example, three timestamps in speed-up mode show the multiplier text with 3.
				// Exactly one timestamp shows the unlocking text only when
				// showMultiplierTextAtRegularSpeed is set. Otherwise the text is moved to the
				// disabled layer to hide it.
				if (rewardCase.timeStamps.Count > 1 && RewardCaseManager.TimerAdMode == TimerAdMode.SpeedUpTime)
				{
					timerMultiplier.gameObject.SetLayerRecursively(gameObject.layer);
					timerMultiplier.text = LocalisationManager.GetLocalisedString("ID_CASE_TIMER_MULTIPLIER", rewardCase.timeStamps.Count.ToStringLookup());
				}
				else if (showMultiplierTextAtRegularSpeed && rewardCase.timeStamps.Count == 1 && RewardCaseManager.TimerAdMode == TimerAdMode.SpeedUpTime)
				{
					timerMultiplier.gameObject.SetLayerRecursively(gameObject.layer);
					timerMultiplier.text = LocalisationManager.GetLocalisedString("ID_CASE_TIMER_UNLOCKING", rewardCase.timeStamps.Count.ToStringLookup());
				}
				else
				{
					timerMultiplier.gameObject.SetLayerRecursively(LayerManager.disabledLayer);
				}

				price.text = VirtualCurrencyManager.GetCurrencyIconValue(rewardCase.CurrencyType, rewardCase.GetUnlockNowPrice());
			}
		}
	}
}
