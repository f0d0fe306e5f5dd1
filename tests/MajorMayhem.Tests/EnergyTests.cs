// Energy refills one per 12 minutes up to 10 by the device clock (RJUnbiasedTime), the map counts down to the
// next one, and energy and its timer are saved. The save holds when energy last charged: moving that timestamp is
// the device having been off (or its clock set) that long.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnergyTests : StoreGameTest
{
	void RestartWithLastChargeAgo(TimeSpan ago)
	{
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		// The timestamp is set between Save and SaveToDisk so the written file holds the moved
		// value.
		GlobalDataManager.SetDateTime("LAST_ENERGY_TIME", RJUnbiasedTime.UtcNow() - ago);
		LoadSaveManager.SaveToDisk();
		Restart();
		Boot(12f);
	}

	[Fact]
	public void SpentEnergyRefillsOnePerTwelveMinutesAndTheMapCountsDownToTheNext()
	{
		Boot(12f);
		VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(StatID.CurrencyEnergy, 5, "Play_Ocean01", "", (ok, error) => { });
		Assert.Equal(5, Energy);

		// 25 minutes gives two refills (5 to 7), with 1 minute already toward the next. That
		// leaves about 11 minutes.
		RestartWithLastChargeAgo(TimeSpan.FromMinutes(25));
		UIFlowController.ShowLevelMap();
		Engine.Run(3f, 1f / 30f);
		Assert.Equal(7, Energy);
		var next = EnergyManager.GetTimeUntilNextEnergyWrapped();
		Assert.InRange(next.TotalMinutes, 10.9, 11.05);
		var timer = Shown<EnergyTimerDisplay>();
		Assert.True(timer.GetComponentInChildren<Renderer>().enabled);
		// The display refreshes each second of play; the device clock has moved on by well under a second since.
		Assert.Contains(timer.timerText.text, new[] { next, next.Add(TimeSpan.FromSeconds(1)) }.Select(t => LocalisationManager.GetTimerString(t, 2, 2, true)));
		Assert.StartsWith("7", Shown<EnergyCounterDisplay>().textMesh[0].text);
	}

	[Fact]
	public void RefillStopsAtTenAndAClockSetBackRestartsTheWait()
	{
		Boot(12f);
		VirtualCurrencyManager.SinkCurrency(StatID.CurrencyEnergy, 8, "test");
		// Five hours would refill far more than 8, but energy stops at 10.
		RestartWithLastChargeAgo(TimeSpan.FromHours(5));
		Assert.Equal(10, Energy);
		Assert.True(EnergyManager.IsEnergyFull());

		// A last charge "in the future" (the clock was set back) counts from now, not from then.
		VirtualCurrencyManager.SinkCurrency(StatID.CurrencyEnergy, 1, "test");
		// A last charge 3 hours ahead counts from now, so nearly the full 12 minutes remain.
		RestartWithLastChargeAgo(TimeSpan.FromHours(-3));
		Assert.Equal(9, Energy);
		Assert.InRange(EnergyManager.GetTimeUntilNextEnergy().TotalMinutes, 11.5, 12.0);
	}

	[Fact]
	public void InNoEnergyModeTheEnergyBarHidesAndPlayingIsFree()
	{
		Boot(12f);
		UnlockablesManager.Unlock("UNLOCK_LEVEL_OCEAN01");
		UIFlowController.ShowLevelMap();
		Engine.Run(3f, 1f / 30f);
		var bar = Shown<EnergyModeToggle>().gameObject;

		EnergyManager.EnergyMode = EnergyMode.NoEnergy;
		// The bar hides as soon as the mode changes.
		Assert.False(bar.activeSelf);
		EnergyManager.EnergyMode = EnergyMode.StandardEnergy;
		Assert.True(bar.activeSelf);

		EnergyManager.EnergyMode = EnergyMode.NoEnergy;
		Assert.True(EnergyManager.IsEnergyFull());
		// In NoEnergy mode energy can be emptied and a level still starts, leaving energy at 0.
		VirtualCurrencyManager.SinkCurrency(StatID.CurrencyEnergy, 10, "test");
		Tap(UnityEngine.Object.FindObjectsOfType<MapLevelSelector>().First(s => s.name == "Ocean01"));
		Tap(Shown<StartLevelPopup>(), "Content/PlayButton");
		Assert.Null(Shown<StartLevelPopup>());
		Assert.Equal(0, Energy);
	}
}
