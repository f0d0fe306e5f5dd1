/*
 * Models a reward case that opens on a timer. timeStamps records when unlocking began and each
 * later speed-up, and State is derived from unlockTimerStarted and TimeLeft. The time left is
 * computed one of two ways, depending on RewardCaseManager.TimerAdMode. The time left sets a gem
 * price for opening at once. TryPurchaseUnlock keeps that price and the caller's callback in
 * statics; PurchaseCallback later refunds any drop in price and then calls the caller.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Events;

public class RewardCase : MonoBehaviour
{
	public StatID CurrencyType
	{
		get
		{
			return StatID.CurrencyGems;
		}
	}

	public static int GetTimerSpeedUpCost(TimeSpan timeLeft)
	{
		// Charges pricePerMinute per minute, rounded up, and never goes below zero; 95.5 minutes
		// left at 0.1 costs 10.
		return Mathf.Max(0, Mathf.CeilToInt((float)timeLeft.TotalMinutes * (float)RewardCase.pricePerMinute));
	}

	public string GetLocalisedName()
	{
		return LocalisationManager.GetLocalisedString("ID_" + this.caseId);
	}

	public string GetLocalisedShortName()
	{
		return LocalisationManager.GetLocalisedString("ID_SHORT_" + this.caseId);
	}

	public bool IsUnlocking()
	{
		// Counts the recorded timestamps, so the case is unlocking once any timestamp exists.
		return this.TimerSpeed > 0;
	}

	public int TimerSpeed
	{
		get
		{
			return this.timeStamps.Count;
		}
	}

	private TimeSpan RealtimeLeft
	{
		get
		{
			if (GameChanger.IsUnlocked())
			{
				return new TimeSpan(0L);
			}
			if (RewardCaseManager.TimerAdMode == TimerAdMode.SpeedUpTime)
			{
				// In SpeedUpTime mode, each timestamp runs its own clock and the total is shared
				// among them. For a 120-minute case with two stamps both 10 minutes old, 120 - 20
				// = 100, and 100 / 2 gives 50 minutes.
				TimeSpan timeSpan = new TimeSpan(0, (int)this.timerMinutes, (int)this.timerSeconds);
				for (int i = 0; i < this.timeStamps.Count; i++)
				{
					timeSpan -= RJUnbiasedTime.UtcNow() - this.timeStamps[i];
				}
				// Max(1, ...) prevents a divide by zero when there are no timestamps.
				return new TimeSpan(0, 0, 0, 0, (int)(timeSpan.TotalMilliseconds / (double)Mathf.Max(1, this.timeStamps.Count)));
			}
			// In the other mode, time runs from the first stamp, and each extra stamp removes
			// minutesSkipPerAd minutes.
			TimeSpan timeSpan2 = new TimeSpan(0, (int)this.timerMinutes, (int)this.timerSeconds);
			if (this.timeStamps.Count > 0)
			{
				timeSpan2 -= RJUnbiasedTime.UtcNow() - this.timeStamps[0];
			}
			if (this.timeStamps.Count > 1)
			{
				timeSpan2 -= new TimeSpan(0, (this.timeStamps.Count - 1) * RewardCaseManager.minutesSkipPerAd, 0);
			}
			return timeSpan2;
		}
	}

	/// <summary>
	/// Drives State and the unlock price. In SpeedUpTime mode it subtracts the elapsed time without
	/// dividing and caps the result at the full duration, so future-dated stamps cannot raise it.
	/// </summary>
	private TimeSpan TimeLeft
	{
		get
		{
			if (GameChanger.IsUnlocked())
			{
				return new TimeSpan(0L);
			}
			TimeSpan timeSpan = new TimeSpan(0, (int)this.timerMinutes, (int)this.timerSeconds);
			if (RewardCaseManager.TimerAdMode == TimerAdMode.SpeedUpTime)
			{
				for (int i = 0; i < this.timeStamps.Count; i++)
				{
					timeSpan -= RJUnbiasedTime.UtcNow() - this.timeStamps[i];
				}
				if (timeSpan.TotalSeconds > new TimeSpan(0, (int)this.timerMinutes, (int)this.timerSeconds).TotalSeconds)
				{
					timeSpan = new TimeSpan(0, (int)this.timerMinutes, (int)this.timerSeconds);
				}
			}
			else
			{
				if (this.timeStamps.Count > 0)
				{
					timeSpan -= RJUnbiasedTime.UtcNow() - this.timeStamps[0];
				}
				if (this.timeStamps.Count > 1)
				{
					timeSpan -= new TimeSpan(0, (this.timeStamps.Count - 1) * RewardCaseManager.minutesSkipPerAd, 0);
				}
			}
			return timeSpan;
		}
	}

	public TimeSpan GetRealtimeLeft()
	{
		if (this.State == RewardCaseState.Unlocked)
		{
			return new TimeSpan(0L);
		}
		if (this.State == RewardCaseState.Unlocking)
		{
			return this.RealtimeLeft;
		}
		return new TimeSpan(0, (int)this.timerMinutes, (int)this.timerSeconds);
	}

	public bool GetTimeLeftIsReasonable()
	{
		// True when the time left does not exceed the case's full timer length.
		return this.GetTimeLeft().TotalSeconds <= (double)((int)this.timerMinutes * 60 + (int)this.timerSeconds);
	}

	public TimeSpan GetTimeLeft()
	{
		if (this.State == RewardCaseState.Unlocked)
		{
			return new TimeSpan(0L);
		}
		if (this.State == RewardCaseState.Unlocking)
		{
			return this.TimeLeft;
		}
		return new TimeSpan(0, (int)this.timerMinutes, (int)this.timerSeconds);
	}

	public float GetMinutesLeft()
	{
		return (float)this.GetTimeLeft().TotalMinutes;
	}

	public int GetUnlockNowPrice()
	{
		return RewardCase.GetTimerSpeedUpCost(this.GetTimeLeft());
	}

	public void StartUnlocking()
	{
		this.unlockTimerStarted = true;
		DateTime dateTime = RJUnbiasedTime.UtcNow();
		// If the newest stamp is later than now, the clock has moved back; reusing that stamp
		// keeps the list in non-decreasing order.
		if (this.timeStamps.Count > 0 && this.timeStamps[this.timeStamps.Count - 1] > dateTime)
		{
			Debug.LogError("Time travel!");
			dateTime = this.timeStamps[this.timeStamps.Count - 1];
		}
		if (this.timeStamps.Count > 0)
		{
			int count = this.timeStamps.Count;
			// Each call doubles the number of stamps, up to 16: 1 becomes 2, then 4, 8 and 16,
			// after which nothing more is added.
			int num = Mathf.Min(count * 2, 16) - count;
			for (int i = 0; i < num; i++)
			{
				this.timeStamps.Add(dateTime);
			}
		}
		else
		{
			this.timeStamps.Add(dateTime);
		}
	}

	public int GetCaseSlot()
	{
		return RewardCaseManager.GetCaseSlot(this);
	}

	public RewardCaseState State
	{
		get
		{
			// GameChanger.IsUnlocked overrides the timer entirely.
			if ((this.unlockTimerStarted && this.TimeLeft.TotalSeconds <= 0.0) || GameChanger.IsUnlocked())
			{
				return RewardCaseState.Unlocked;
			}
			if (this.unlockTimerStarted)
			{
				return RewardCaseState.Unlocking;
			}
			return RewardCaseState.Locked;
		}
	}

	public void TryPurchaseUnlock(Action<bool, string> callback)
	{
		// These statics hold a single pending purchase, so a second call replaces the earlier
		// callback and price.
		RewardCase.purchaseCallback = callback;
		RewardCase.costAtPurchaseStart = this.GetUnlockNowPrice();
		// A free unlock completes at once, without any currency call.
		if ((int)RewardCase.costAtPurchaseStart == 0)
		{
			this.PurchaseCallback(true, "");
			return;
		}
		string virtualCurrencyReason = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("[ID_PURCHASE_CASE_SPEED_OPEN_INFO]"), new string[]
		{
			this.GetLocalisedName()
		});
		VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(this.CurrencyType, (int)RewardCase.costAtPurchaseStart, this.caseId, virtualCurrencyReason, new Action<bool, string>(this.PurchaseCallback), false, "", false, false);
	}

	private void PurchaseCallback(bool success, string error)
	{
        if (success)
		{
			// If time passed while the purchase ran, the price has dropped and the difference is
			// refunded; starting at 10 and now at 9 returns 1 gem.
			if (RewardCase.costAtPurchaseStart - this.GetUnlockNowPrice() != 0)
			{
				VirtualCurrencyManager.SourceCurrency(this.CurrencyType, RewardCase.costAtPurchaseStart - this.GetUnlockNowPrice(), VirtualCurrencyManager.VirutalCurrencySourceType.TimerRebate);
			}
			RewardCase.costAtPurchaseStart = 0;
        }
		if (RewardCase.purchaseCallback != null)
		{
            RewardCase.purchaseCallback(success, error);
		}
		RewardCase.purchaseCallback = null;
	}

	/// <summary>
	/// Anti-cheat obscured types keep these values masked in memory; the default timer is 120
	/// minutes.
	/// </summary>
	public ObscuredInt timerMinutes = 120;
    public ObscuredInt timerSeconds = 0;
    public ObscuredString caseId = "CASE_";

	public bool canSpeedUpTimer = true;

	public List<DateTime> timeStamps = new List<DateTime>();

	private static ObscuredFloat pricePerMinute = 0.1f;

	private static ObscuredInt costAtPurchaseStart = 0;

	private static Action<bool, string> purchaseCallback;

	public RewardContainer rewards;

	public bool unlockTimerStarted;
}
