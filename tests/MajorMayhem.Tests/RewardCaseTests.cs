// Reward cases.
using System;
using System.Linq;
using CloudSaveStandIn;
using UnityEngine;
using Xunit;

public class RewardCaseTests : ProgressTest
{
	/// <summary>
	/// Throws if no menu item shows the slot.
	/// </summary>
	static CaseMenuItem Slot(int slot) => UnityEngine.Object.FindObjectsOfType<CaseMenuItem>().First(i => i.caseSlot == slot);

	static T Popup<T>() where T : Component
	{
		// Half a second for the popup to open before it is read.
		Engine.Run(0.5f, 1f / 30f);
		return UIPopupMananger.GetInstance().GetCurrentMenu()?.GetComponent<T>();
	}

	[Fact]
	public void AnEarnedCaseFillsASlotUnlocksOnItsTimerOrForGemsAndOpensIntoCoinsGemsAndParts()
	{
		BootSavedGame();
		ShowArmoury();
		var rewardCase = RewardCaseManager.CaseEarned();
		Assert.Equal("CASE_TRAINING", (string)rewardCase.caseId);
		// One frame for the slot to show the new case.
		Engine.Step(1f / 30f);
		Assert.True(Slot(0).locked.activeSelf);

		Tap(Slot(0).transform.Find("Tap"));
		var popup = Popup<CaseItemPopup>();
		Assert.True(popup.startUnlockButton.activeSelf);
		Tap(popup.startUnlockButton.transform);
		Assert.Equal(RewardCaseState.Unlocking, rewardCase.State);
		// The training case's timer is five minutes; the range allows for time already run.
		Assert.InRange(rewardCase.GetTimeLeft().TotalMinutes, 4.9, 5.0);

		// A first timer longer than a minute offers a reminder when it is done.
		Tap(Popup<GenericPopup>().centerButton);
		Assert.True(UIPushNotificationsToggle.PushActivated());

		// Two minutes later by the device clock.
		rewardCase.timeStamps[0] = rewardCase.timeStamps[0].AddMinutes(-2);
		Engine.Run(1f, 1f / 30f);
		Assert.InRange(rewardCase.GetTimeLeft().TotalMinutes, 2.9, 3.0);
		Assert.True(Slot(0).unlocking.activeSelf);

		int gems = VirtualCurrencyManager.GetTotal(StatID.CurrencyGems);
		int coins = VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins);
		int parts = LoadoutManager.items.Sum(i => i.TotalItemParts);
		Tap(Slot(0).transform.Find("Tap"));
		Tap(Popup<CaseItemPopup>().unlockNowButton.transform);
		var summary = OpenCrate(10f);
		Assert.NotNull(summary);
		Assert.Null(RewardCaseManager.GetCaseBySlot(0));
		// With three minutes left, opening now costs one gem.
		Assert.Equal(gems - 1, VirtualCurrencyManager.GetTotal(StatID.CurrencyGems));
		// The coins granted fall between 50 and 100, and the summary shows the exact amount.
		Assert.InRange(VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins) - coins, 50, 100);
		Assert.Equal((VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins) - coins).ToString(), summary.currencyCounter.text);
		Assert.Equal(parts + 3, LoadoutManager.items.Sum(i => i.TotalItemParts));

		RestartAndBoot();
		Assert.True(RewardCaseManager.HasEmptyCaseSlot());
		Assert.Null(RewardCaseManager.GetCaseBySlot(0));
	}

	[Fact]
	public void SlotsAreSavedAndAFullSetRefusesAnotherCase()
	{
		BootSavedGame();
		ShowArmoury();
		// Marks the reminder offer as made, so its popup does not cover the slots.
		PlayerPrefs.SetInt("PUSH_OFFERED", 1);
		var cases = new[] { RewardCaseManager.CaseEarned(), RewardCaseManager.CaseEarned(), RewardCaseManager.CaseEarned() };
		// Earned cases cycle training, training, heroic. A fourth is refused with null and a
		// logged error while the three slots are full.
		Assert.Equal(new[] { "CASE_TRAINING", "CASE_TRAINING", "CASE_HEROIC" }, cases.Select(c => (string)c.caseId));
		Assert.Null(RewardCaseManager.CaseEarned());
		Assert.Contains("Error: No case slots free!", log);
		Assert.Equal(cases, Enumerable.Range(0, 3).Select(RewardCaseManager.GetCaseBySlot));

		Assert.True(RewardCaseManager.TryStartUnlocking(1));
		// Six minutes back passes the five-minute timer, so the case can be opened.
		cases[1].timeStamps[0] = cases[1].timeStamps[0].AddMinutes(-6);
		Assert.True(RewardCaseManager.HasOpenableCase());
		LoadSaveManager.Save();

		RestartAndBoot();
		ShowArmoury();
		var loaded = Enumerable.Range(0, 3).Select(RewardCaseManager.GetCaseBySlot).ToArray();
		Assert.Equal(new[] { "CASE_TRAINING", "CASE_TRAINING", "CASE_HEROIC" }, loaded.Select(c => (string)c.caseId));
		// Only slot 1 was started, and the states survive the save and restart.
		Assert.Equal(new[] { RewardCaseState.Locked, RewardCaseState.Unlocked, RewardCaseState.Locked }, loaded.Select(c => c.State));

		// An unlocked case opens at a tap; the next case earned goes on round the cycle.
		Tap(Slot(1).transform.Find("Tap"));
		Assert.NotNull(OpenCrate(10f));
		Assert.Null(RewardCaseManager.GetCaseBySlot(1));
		// The next case fills the freed slot 1 and goes on to standard after heroic.
		Assert.Equal("CASE_STANDARD", (string)RewardCaseManager.CaseEarned().caseId);
		Assert.Equal(1, RewardCaseManager.GetCaseSlot(RewardCaseManager.GetCaseBySlot(1)));
	}

	[Fact]
	public void TimersKeepToTheirRules()
	{
		BootSavedGame();
		ShowArmoury();
		PlayerPrefs.SetInt("PUSH_OFFERED", 1);
		var elite = RewardCaseManager.CaseEarned(RewardCaseManager.GetCaseByRarity(CaseRarity.Elite));

		// Elite: 12 hours, 72 gems to open now; with 10 gems the purchase is refused and the case stays.
		Assert.Equal(72, elite.GetUnlockNowPrice());
		int gems = VirtualCurrencyManager.GetTotal(StatID.CurrencyGems);
		Tap(Slot(0).transform.Find("Tap"));
		Tap(Popup<CaseItemPopup>().unlockNowButton.transform);
		Assert.Equal(gems, VirtualCurrencyManager.GetTotal(StatID.CurrencyGems));
		Assert.Same(elite, RewardCaseManager.GetCaseBySlot(0));
		Assert.Equal(RewardCaseState.Locked, elite.State);

		// Each further start (an ad watched) doubles the timer speed, up to 16.
		for (int i = 0; i < 6; i++)
		{
			RewardCaseManager.TryStartUnlocking(0);
		}
		Assert.Equal(16, elite.TimerSpeed);
		for (int i = 0; i < elite.timeStamps.Count; i++)
		{
			// Moving every stamp keeps the gaps between starts, so only the last stretch grows: 30
			// minutes at speed 16 is 480, and 720 - 480 leaves 240.
			elite.timeStamps[i] = elite.timeStamps[i].AddMinutes(-30);
		}
		Assert.InRange(elite.GetTimeLeft().TotalMinutes, 239.9, 240.0);

		// The device clock put back: no time is gained, and a new start never stamps earlier than the last one.
		var future = DateTime.UtcNow.AddHours(3);
		elite.timeStamps.Clear();
		elite.timeStamps.Add(future);
		// A start stamped in the future gives no credit: the full 720 minutes remain.
		Assert.Equal(720.0, elite.GetTimeLeft().TotalMinutes);
		RewardCaseManager.TryStartUnlocking(0);
		Assert.Contains("Error: Time travel!", log);
		// The new start takes the future stamp instead of now.
		Assert.Equal(new[] { future, future }, elite.timeStamps);

		// Where ads skip time instead, a clock put back shows the case as offline.
		RewardCaseManager.TimerAdMode = TimerAdMode.SkipTime;
		Assert.False(elite.GetTimeLeftIsReasonable());
		Engine.Run(1.5f, 1f / 30f);
		Assert.Contains(LocalisationManager.GetLocalisedString("ID_CASE_INTERNET_OFFLINE"), Slot(0).timer.text);

		// The Game Changer would make every timer instant, but the store refuses its purchase: timers run their course.
		var offer = new GameObject("GameChanger");
		// Built inactive so that the id and currency are set before the components' Awake runs on
		// activation.
		offer.SetActive(false);
		var purchase = offer.AddComponent<InAppPurchase>();
		purchase.id = "GAME_CHANGER";
		purchase.currencyType = CurrencyType.Native;
		offer.AddComponent<GameChangerPurchase>();
		offer.SetActive(true);
		purchase.InitiatePurcahse();
		Assert.False(GameChanger.IsUnlocked());
		Assert.NotEqual(RewardCaseState.Unlocked, elite.State);
	}

	[Fact]
	public void ASlotBothDevicesFilledSinceTheLastSyncMergesToTheBetterCase()
	{
		BootSavedGame();
		PlayerPrefs.SetInt("PUSH_OFFERED", 1);

		// Since the last sync another device earned an elite and a heroic case...
		var other = JsonUtility.FromJson<LoadSaveManager.PrivateSaveData>(CloudSaveServer.Download(LoadSaveManager.ActiveUserID));
		// One minute ahead, so this copy counts as the newer save.
		other.timeStamp = DateTime.UtcNow.AddMinutes(1);
		other.globalData.SetValueForKey("CASE_ID_SLOT_0", GlobalDataManager.ToJson("CASE_ELITE"));
		other.globalData.SetValueForKey("CASE_ID_SLOT_1", GlobalDataManager.ToJson("CASE_HEROIC"));
		CloudSaveServer.Upload(LoadSaveManager.ActiveUserID, JsonUtility.ToJson(other));

		// ...and this one a common and an epic case, whose timer it starts; that save merges the cloud copy.
		RewardCaseManager.CaseEarned(RewardCaseManager.GetCaseByRarity(CaseRarity.Common));
		RewardCaseManager.CaseEarned(RewardCaseManager.GetCaseByRarity(CaseRarity.Epic));
		// Starting a timer saves, and that save merges the cloud copy.
		RewardCaseManager.TryStartUnlocking(1);
		// Each slot keeps the better case: elite over common, epic over heroic. Slot 1 keeps its
		// local unlocking state.
		Assert.Equal("CASE_ELITE", (string)RewardCaseManager.GetCaseBySlot(0).caseId);
		Assert.Equal("CASE_EPIC", (string)RewardCaseManager.GetCaseBySlot(1).caseId);
		Assert.Equal(RewardCaseState.Unlocking, RewardCaseManager.GetCaseBySlot(1).State);
	}
}
