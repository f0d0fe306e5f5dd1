// XP rank (the map's rating badge opens its popup, where the rank goes up) and mayhem meter.
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressionTests : ProgressTest
{
	[Fact]
	public void XpTalliesAndRanksUpWithAPrizeCaseThatOpensAndIsSaved()
	{
		BootSavedGame();
		int coins = VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins);
		// Item parts summed over every loadout item, to measure what the prize case adds.
		int parts = LoadoutManager.items.Sum(i => i.TotalItemParts);
		var prize = HeroRatingManager.GetNextPrizePrefab();
		Assert.Equal("CASE_STANDARD", (string)prize.caseId);

		// The amount is sized from Target and the XP multiplier to fill the bar; after the rank-up
		// Progress is 0.
		HeroRatingManager.AddPendingRating(HeroRatingManager.Target / HeroRatingManager.GetXPMultiplier() + 100);
		ShowMap();
		// Pressing the badge opens the popup, which tallies the pending rating; RunUntil gives it
		// up to ten seconds to reach rank 1.
		Touches.Press(Object.FindObjectOfType<MapObjectives>().transform.Find("HeroRatingBadge"));
		Assert.Equal("HeroRatingPopup", UIPopupMananger.GetInstance().GetCurrentMenu().name);
		Engine.RunUntil(() => HeroRatingManager.Rank == 1, 10f, 1f / 30f);
		Assert.Equal(0, HeroRatingManager.Progress);
		Assert.Equal(6000, HeroRatingManager.Target);

		var summary = OpenCrate(10f);
		Assert.NotNull(summary);
		// The coin gain must fall within the case's min and max, and parts must grow by exactly
		// its reward item count.
		Assert.InRange(VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins) - coins, (int)prize.rewards.coins.Min, (int)prize.rewards.coins.Max);
		Assert.Equal(parts + prize.rewards.numRewardItems, LoadoutManager.items.Sum(i => i.TotalItemParts));
		// The summary's Continue, once its reveal is over, goes back to the rating popup, which then closes.
		Engine.Run(5f, 1f / 30f);
		Touches.Press(summary.transform.Find("Continue"));
		Engine.Run(1f, 1f / 30f);
		Touches.Press(Object.FindObjectOfType<HeroRatingPopup>().simplePopup.dismissButton.transform);
		Engine.Run(1f, 1f / 30f);
		Assert.False(UIPopupMananger.IsShowingPopup);

		// Rank and target must survive a restart, so both are saved.
		RestartAndBoot();
		Assert.Equal(1, HeroRatingManager.Rank);
		Assert.Equal(6000, HeroRatingManager.Target);
	}

	[Fact]
	public void TheMayhemMeterFillsToEarnACaseAndStaysFullWhileTheSlotsAreFull()
	{
		BootSavedGame();
		ShowArmoury();
		var meter = Object.FindObjectOfType<MayhemMeterDisplay>();
		Assert.Equal(5000, MayhemMeterManager.Target);

		// Tallying 6000 against a 5000 target gives level 1, carries 1000 over, raises the target
		// to 5500 and puts a training case in slot 0; the bar text uses thousands separators.
		meter.StartCoroutine(meter.TallyMayhem(6000));
		Engine.Run(8f, 1f / 30f);
		Assert.Equal(1, MayhemMeterManager.Level);
		Assert.Equal(1000, MayhemMeterManager.Progress);
		Assert.Equal(5500, MayhemMeterManager.Target);
		Assert.Equal("CASE_TRAINING", (string)RewardCaseManager.GetCaseBySlot(0).caseId);
		Assert.Equal("1,000/5,500", meter.barText.text);

		// These two earned cases fill the remaining slots, so the 9000 tally stops at progress
		// 5500, equal to the target, and the level stays 1.
		RewardCaseManager.CaseEarned();
		RewardCaseManager.CaseEarned();
		meter.StartCoroutine(meter.TallyMayhem(9000));
		Engine.Run(8f, 1f / 30f);
		Assert.Equal(1, MayhemMeterManager.Level);
		Assert.Equal(5500, MayhemMeterManager.Progress);
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_MAYHEM_CASE_SLOTS_FULL"), meter.barText.text);

		RestartAndBoot();
		Assert.Equal(1, MayhemMeterManager.Level);
		Assert.Equal(5500, MayhemMeterManager.Progress);
		Assert.False(RewardCaseManager.HasEmptyCaseSlot());
	}

	[Fact]
	public void RankAndMayhemMergeFromTheSaveWithTheHigherLevel()
	{
		BootSavedGame();
		HeroRatingManager.Rank = 2;
		HeroRatingManager.Progress = 300;
		MayhemMeterManager.Level = 1;
		MayhemMeterManager.Progress = 700;
		// Local rank 2/300 and mayhem level 1/700 against cloud rank 4/10 and mayhem 0/4000, with
		// the cloud stamped a minute later.
		var cloud = LoadSaveManager.GetPrivateSaveData();
		cloud.globalData.SetValueForKey("HERO_RATING_RANK", GlobalDataManager.ToJson(4));
		cloud.globalData.SetValueForKey("HERO_RATING_PROGRESS", GlobalDataManager.ToJson(10));
		cloud.globalData.SetValueForKey("MAYHEM_METER_LEVEL", GlobalDataManager.ToJson(0));
		cloud.globalData.SetValueForKey("MAYHEM_METER_PROGRESS", GlobalDataManager.ToJson(4000));
		cloud.timeStamp = System.DateTime.UtcNow.AddMinutes(1);

		// Each pair comes from the side with the higher level, not the later timestamp: rank from
		// the cloud (4, 10, target 9000), mayhem from local (1, 700).
		LoadSaveManager.MergePrivateDataFromCloud(JsonUtility.ToJson(cloud));
		Assert.Equal(4, HeroRatingManager.Rank);
		Assert.Equal(10, HeroRatingManager.Progress);
		Assert.Equal(9000, HeroRatingManager.Target);
		Assert.Equal(1, MayhemMeterManager.Level);
		Assert.Equal(700, MayhemMeterManager.Progress);
	}

	[Fact]
	public void XpFollowsTheRatingRules()
	{
		BootSavedGame();

		int multiplier = HeroRatingManager.GetXPMultiplier();
		// A negative amount adds nothing and 25999 counts as 25 before the multiplier, so only
		// whole thousands count.
		HeroRatingManager.AddPendingMayhemRating(-5000);
		HeroRatingManager.AddPendingMayhemRating(25999);
		Assert.Equal(25 * multiplier, HeroRatingManager.PendingProgress);

		// Prizes go round the list; the rank stops at the last one.
		HeroRatingManager.Rank = 12;
		Assert.Equal("CASE_EPIC", (string)HeroRatingManager.GetNextPrizePrefab().caseId);
		// Ranking up at the last rank leaves it there.
		HeroRatingManager.Rank = HeroRatingManager.RankCount;
		HeroRatingManager.RankUp();
		Assert.Equal(HeroRatingManager.RankCount, HeroRatingManager.Rank);
		Assert.True(HeroRatingManager.IsHighestRank);

		// Millions with a fraction show one decimal at 60% size, whole millions at 80%, thousands
		// as K at 60%.
		HeroRatingManager.Target = 2500000;
		Assert.Equal("2.5<size=60%>Mil</size>", HeroRatingManager.TargetString);
		HeroRatingManager.Target = 3000000;
		Assert.Equal("3<size=80%>Mil</size>", HeroRatingManager.TargetString);
		HeroRatingManager.Target = 250000;
		Assert.Equal("250<size=60%>K</size>", HeroRatingManager.TargetString);
	}
}
