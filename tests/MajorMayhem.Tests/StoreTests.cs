// VirtualCurrencyManager earns and spends coins, gems and energy and saves them; a shortfall opens the top-up
// popup; the store shows its sections; the daily blueprints can be bought once a day.
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests : StoreGameTest
{
	/// <summary>
	/// Names of the shown sections only; inactive ones are left out.
	/// </summary>
	static string[] Sections(StoreMenu store) =>
		store.scroller.contents.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

	[Fact]
	public void SpendingWithinTheBalanceSucceedsAndIsSavedAndAShortfallOpensTheTopUp()
	{
		Boot(12f);
		// A new game's balance is 10 gems, 0 coins and 10 energy.
		Assert.Equal(new[] { 10, 0, 10 }, new[] { Gems, Coins, Energy });
		bool? paid = null;
		// The callback runs before the call returns, so paid is already set.
		VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(StatID.CurrencyGems, 4, "test_item", "", (ok, error) => paid = ok);
		Assert.True(paid);
		Earn(StatID.CurrencyCoins, 250);

		SaveAndRestart();
		Assert.Equal(new[] { 6, 250, 10 }, new[] { Gems, Coins, Energy });

		VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(StatID.CurrencyCoins, 400, "test_item", "", (ok, error) => paid = ok);
		Engine.Run(1f, 1f / 30f);
		// 400 is more than 250, so nothing is taken and the top-up popup opens.
		Assert.False(paid);
		Assert.Equal(250, Coins);
		Assert.Equal("NotEnoughCurrencyOptionsPopup", Popup);
		var options = Shown<NotEnoughCurrencyOptionsPopup>().GetComponentsInChildren<NotEnoughCurrencyOptionButton>();
		Assert.Equal(3, options.Length);
		Assert.Equal(VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyGems, 20), options[0].buttonText.text);

		// The 1000-coin pack costs 20 gems; with 6 the gem top-up (no gem packs for gems) follows, and closing it goes back
		// to the coin top-up; with 26 the coins are bought.
		Tap(options[0]);
		Assert.Equal(250, Coins);
		var gemTopUp = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<NotEnoughCurrencyOptionsPopup>();
		Assert.Empty(gemTopUp.GetComponentsInChildren<NotEnoughCurrencyOptionButton>());
		Tap(gemTopUp.dismissButton.transform);
		Earn(StatID.CurrencyGems, 20);
		Tap(Shown<NotEnoughCurrencyOptionsPopup>().GetComponentsInChildren<NotEnoughCurrencyOptionButton>()[0]);
		// 26 - 20 = 6 gems, and 250 + 1000 = 1250 coins.
		Assert.Equal(new[] { 6, 1250 }, new[] { Gems, Coins });
	}

	[Fact]
	public void TheStoreShowsItsSectionsWithPricesAndSellsCurrencyPacks()
	{
		Boot(12f);
		StoreMenu.ShowStore();
		Engine.Run(1f, 1f / 30f);
		var store = Shown<StoreMenu>();
		Assert.Equal("StoreMenu", Popup);
		// Daily items first, then the rest by name.
		Assert.Equal(new[] { "DailyItems", "Cases", "Coins", "Energy" }, Sections(store).OrderBy(s => s != "DailyItems").ThenBy(s => s).ToArray());
		var items = store.GetComponentsInChildren<IAPStoreItem>().ToDictionary(i => (string)i.storeItemId);
		// A finger drags the list up from a pack; it comes to rest there.
		var contents = store.scroller.contents;
		float top = contents.localPosition.y;
		Touches.Drag(items["gems_100"].transform.position, items["gems_100"].transform.position + Vector3.up * 3f);
		Engine.Run(1f, 1f / 30f);
		float rest = contents.localPosition.y;
		Assert.True(rest > top);
		Engine.Run(0.5f, 1f / 30f);
		Assert.Equal(rest, contents.localPosition.y);
		// Ten energy costs 18 gems.
		Assert.Equal(VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyGems, 18), items["energy_10"].price.text);
		// Real-money packs have no store price, and buying one fails: billing answers unpaid.
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_NO_PRICE"), items["gems_100"].price.text);
		Tap(items["gems_100"]);
		Assert.Equal("GenericPopup", Popup);
		Assert.Equal(10, Gems);
		Shown<GenericPopup>().Dismiss();
		Engine.Run(1f, 1f / 30f);

		VirtualCurrencyManager.SinkCurrency(StatID.CurrencyEnergy, 7, "test");
		Earn(StatID.CurrencyGems, 10);
		Tap(items["energy_5"]);
		// 10 - 7 + 5 = 8 energy, bought for 10 of the 20 gems.
		Assert.Equal(new[] { 8, 10 }, new[] { Energy, Gems });

		// Without energy the store has no energy section.
		Tap(store, "DismissButton");
		EnergyManager.EnergyMode = EnergyMode.NoEnergy;
		StoreMenu.ShowStore();
		Engine.Run(1f, 1f / 30f);
		Assert.DoesNotContain("Energy", Sections(Shown<StoreMenu>()));
	}

	static string BadgeCount => Shown<StoreBadge>().counter.text;

	static DailyBlueprintsPopup ShowDailyBlueprint(int index)
	{
		StoreMenu.ShowStoreFocused(StoreSection.DailyBlueprints);
		Engine.Run(1f, 1f / 30f);
		Tap(Shown<StoreMenu>(), "Scroller/Contents/DailyItems/DailyBlueprint" + index);
		return Shown<DailyBlueprintsPopup>();
	}

	[Fact]
	public void TheDailyBlueprintsCanBeBoughtOnceADay()
	{
		Boot(12f);
		UIFlowController.ShowLevelMap();
		Engine.Run(4f, 1f / 30f);
		// The badge counts the daily items still on sale.
		Assert.Equal("2", BadgeCount);
		var weapon = DailyBlueprintItemsManager.GetDailyBlueprintItem(0);
		Assert.NotNull(weapon);
		int perDay = DailyBlueprintItemsManager.GetDailyBlueprintsItemBlueprintsRemaining(0);
		int price = DailyBlueprintItemsManager.GetDailyBlueprintItemTotalPrice(0);
		// The price of the day's whole lot is the per-day count times the base cost for the
		// weapon's tier.
		Assert.Equal(perDay * DailyBlueprintItemsManager.GetBaseBlueprintItemCost(weapon.tier), price);
		var popup = ShowDailyBlueprint(0);
		Assert.Equal(VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyCoins, price), popup.buyAllPrice.text);
		int parts = weapon.TotalItemParts;
		Earn(StatID.CurrencyCoins, price);
		Tap(popup, "Content/BuyAllButton");
		Assert.Equal(0, Coins);
		Assert.Equal(parts + perDay, weapon.TotalItemParts);
		Assert.True(popup.Dismissed);
		// One item is left to buy today.
		Assert.Equal("1", BadgeCount);

		// Sold out for today: the slot opens nothing; the next day brings the day's blueprints again.
		Tap(Shown<StoreMenu>(), "Scroller/Contents/DailyItems/DailyBlueprint0");
		Assert.Equal("StoreMenu", Popup);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		// Backdates the day to yesterday's day of the year. It is written to disk after Save, so
		// the next boot sees a new day.
		GlobalDataManager.Set("DAILY_ITEM_DAY", RJUnbiasedTime.UtcNow().AddDays(-1).DayOfYear);
		LoadSaveManager.SaveToDisk();
		Restart();
		Boot(12f);
		StoreMenu.ShowStore();
		Engine.Run(1f, 1f / 30f);
		Assert.True(DailyBlueprintItemsManager.GetDailyBlueprintsItemBlueprintsRemaining(0) > 0);
	}

	[Fact]
	public void WithFewerPartsLeftThanTheDailyCapBuyingOneLeavesTheRestAtTheirPrice()
	{
		Boot(12f);
		var weapon = DailyBlueprintItemsManager.GetDailyBlueprintItem(0);
		// Leaves 10 parts to a full upgrade, fewer than the daily cap, so the buy-all price covers
		// 10.
		weapon.AddParts(weapon.GetUpgradePartsAvailable() - 10);
		int each = DailyBlueprintItemsManager.GetDailyBlueprintItemPrice(0);
		Earn(StatID.CurrencyCoins, 10 * each);
		var popup = ShowDailyBlueprint(0);
		Assert.Equal(VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyCoins, 10 * each), popup.buyAllPrice.text);

		Tap(popup, "Content/BuyOneButton");
		// After one part, the buy-all price covers the 9 left.
		Assert.Equal(VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyCoins, 9 * each), popup.buyAllPrice.text);
		Tap(popup, "Content/BuyAllButton");
		Assert.Equal(0, Coins);
		Assert.Equal(0, weapon.GetUpgradePartsAvailable());
	}

	[Fact]
	public void ABalanceCounterOutOfStepWithEarnedAndSpentIsSetRight()
	{
		Boot(12f);
		// A tampered or badly merged balance counter is recomputed from earned minus spent on the next change,
		// and spends beyond what was earned never leave a negative balance.
		StatCounter.GetStatCounter(StatID.CurrencyGems).IntValue = 999;
		Earn(StatID.CurrencyGems, 1);
		// Recomputed from earned minus spent, 10 + 1 = 11, instead of 999 + 1.
		Assert.Equal(11, StatCounter.GetStatCounter(StatID.CurrencyGems).IntValue);
		StatHelper.AddStatValue(VirtualCurrencyManager.GetSpentCurrenyId(StatID.CurrencyGems), 50);
		Earn(StatID.CurrencyGems, 0);
		// 50 spent against 11 earned clamps to 0.
		Assert.Equal(0, Gems);
		Earn(StatID.CurrencyGems, 5);
		// The overspend is not carried, so earning 5 now gives 5.
		Assert.Equal(5, Gems);
	}
}
