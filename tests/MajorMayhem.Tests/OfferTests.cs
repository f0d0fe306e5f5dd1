// SpecialOfferManager and DynamicOfferManager pick an offer, show it with price, discount and countdown, and
// expire it; a free offer grants its gift. The offered weapons are the armoury's that can be bought with gems.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class OfferTests : StoreGameTest
{
	/// <summary>
	/// Throws unless exactly one offer is live.
	/// </summary>
	static WeaponOffer LiveOffer => (WeaponOffer)SpecialOfferManager.GetCurrentOffers().Single();

	// The countdown as shown: it refreshes each second of play, and the device clock has moved on a little since.
	static string[] Countdown(WeaponOffer offer) =>
		new[] { offer.GetOfferTimeLeft(), offer.GetOfferTimeLeft().Add(TimeSpan.FromSeconds(1)) }.Select(t => LocalisationManager.GetTimerString(t)).ToArray();

	// Restarts on a save changed as `change` says (the timestamps it holds are moved as the device's clock would be).
	void RestartWith(Action change)
	{
		// Saved first so `change` edits the current save. SaveToDisk then writes the edit before
		// the restart reads it.
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		change();
		LoadSaveManager.SaveToDisk();
		Restart();
		Boot(12f);
	}

	void SkipTodaysFreeOffer()
	{
		// Last daily offer now: the free offer isn't due, so a level end gives a paid one.
		RestartWith(() => GlobalDataManager.SetDateTime("LAST_DAILY_OFFER_TIME", RJUnbiasedTime.UtcNow()));
	}

	[Fact]
	public void AWeaponOfferShowsPriceDiscountAndCountdownThenExpires()
	{
		Boot(12f);
		SkipTodaysFreeOffer();
		DynamicOfferManager.OnLevelEnd(true);
		Engine.Run(1f, 1f / 30f);
		Assert.Equal("WeaponOfferPopup", Popup);
		var offer = LiveOffer;
		var weapon = offer.weaponItem;
		var popup = Shown<WeaponOfferPopup>();
		// 24-hour offers take 60% off, 48-hour one-time offers 50% (the price cut down to whole gems).
		int percentOff = offer.offerDurationHours == 24 ? 60 : 50;
		int price = offer.inAppPurchase.virtualCurrencyPrice;
		// Integer division already rounds down; one gem less is also allowed. For example, a
		// 333-gem weapon at 60% off costs 333 × 40 / 100 = 133, or 132.
		Assert.InRange(price, weapon.price * (100 - percentOff) / 100 - 1, weapon.price * (100 - percentOff) / 100);
		Assert.Equal(percentOff, Mathf.RoundToInt(offer.OfferDiscount * 100));
		Assert.Equal(VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyGems, price), popup.price.text);
		Assert.Equal(VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyGems, weapon.price), popup.oldPrice.text);
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_PERCENT_OFF", percentOff.ToString()), popup.offerValueText.text);
		// Within 0.01 hours (36 seconds) of its full length, having just started.
		Assert.InRange(offer.GetOfferTimeLeft().TotalHours, offer.offerDurationHours - 0.01, offer.offerDurationHours);
		Assert.Contains(popup.timerText.text, Countdown(offer));
		Tap(popup, "DismissButton");

		// The live offer has its place in the store, with its countdown.
		StoreMenu.ShowStore();
		Engine.Run(1f, 1f / 30f);
		Assert.True(Shown<StoreMenu>().specialOffersElement.gameObject.activeSelf);
		var storeItem = Shown<WeaponOfferStoreItem>();
		Assert.Equal(popup.price.text, storeItem.price.text);
		Assert.Contains(storeItem.timerText.text, Countdown(offer));
		Tap(storeItem, "Show");
		Assert.Equal("WeaponOfferPopup", Popup);

		// Past its end, the next store visit shows it one last time, then it is gone.
		RestartWith(() => GlobalDataManager.SetDateTimeList("SO_TIME_STAMPS", new[] { RJUnbiasedTime.UtcNow().AddHours(-49) }.ToList()));
		Assert.True(SpecialOfferManager.HasExpiringOffers());
		StoreMenu.ShowStore();
		Engine.Run(1f, 1f / 30f);
		popup = Shown<WeaponOfferPopup>();
		// A repeatable offer says it is expiring; a one-time offer says last chance.
		Assert.Equal(LocalisationManager.GetLocalisedString(offer.canRepeat ? "ID_EXPIRING_OFFER_SUB_TEXT" : "ID_LAST_CHANCE_OFFER_SUB_TEXT"), popup.offerSubText.text);
		Tap(popup, "DismissButton");
		Assert.Empty(SpecialOfferManager.GetCurrentOffers());
	}

	[Fact]
	public void AFreeOfferGrantsItsGiftAndTheDailyFreeOfferComesOnceInFortyHours()
	{
		Boot(12f);
		var coins = UnityEngine.Object.FindObjectsOfType<FreeCurrencyOffer>().Single(o => o.currency == StatID.CurrencyCoins);
		SpecialOfferManager.ShowOffer(coins, "test");
		Engine.Run(1f, 1f / 30f);
		Assert.Equal(coins.LocalisedName, Shown<FreeOfferPopup>().itemName.text);
		Tap(Shown<FreeOfferPopup>(), "CollectButton");
		Assert.Equal(500, Coins);
		Assert.Null(Popup);
		Assert.Empty(SpecialOfferManager.GetCurrentOffers());

		// The first offer of a level end is the daily free one; the next within 40 hours is a paid one.
		DynamicOfferManager.OnLevelEnd(true);
		Engine.Run(1f, 1f / 30f);
		Assert.Equal("FreeOfferPopup", Popup);
		Tap(Shown<FreeOfferPopup>(), "DismissButton");
		DynamicOfferManager.OnLevelEnd(true);
		Engine.Run(1f, 1f / 30f);
		Assert.Equal("WeaponOfferPopup", Popup);
	}

	[Fact]
	public void BuyingAnOfferOwnsTheWeaponAndEndsTheOffer()
	{
		Boot(12f);
		SkipTodaysFreeOffer();
		DynamicOfferManager.OnLevelEnd(true);
		Engine.Run(1f, 1f / 30f);
		var offer = LiveOffer;
		int price = offer.inAppPurchase.virtualCurrencyPrice;

		// Boot's 10 gems are below the offer price, so the top-up opens and nothing is bought.
		Tap(Shown<WeaponOfferPopup>(), "BuyButton");
		Assert.Equal("NotEnoughCurrencyOptionsPopup", Popup);
		Assert.False(offer.weaponItem.IsOwned());
		Tap(Shown<NotEnoughCurrencyOptionsPopup>().dismissButton.transform);

		Earn(StatID.CurrencyGems, price);
		Tap(Shown<WeaponOfferPopup>(), "BuyButton");
		Assert.True(offer.weaponItem.IsOwned());
		// 10 + price − price: the earned gems went exactly to the offer.
		Assert.Equal(10, Gems);
		Assert.Empty(SpecialOfferManager.GetCurrentOffers());
		Assert.Null(Shown<WeaponOfferPopup>());
	}

	[Fact]
	public void AtMostTwoOffersAreLiveAndAnOfferForAWeaponTheGameGaveIsDropped()
	{
		Boot(12f);
		SkipTodaysFreeOffer();
		// Three level ends, but at most two offers are live.
		for (int i = 0; i < 3; i++)
		{
			DynamicOfferManager.OnLevelEnd(true);
			Engine.Run(1f, 1f / 30f);
			// No popup shows once two offers are already live.
			if (Shown<WeaponOfferPopup>() != null)
			{
				Tap(Shown<WeaponOfferPopup>(), "DismissButton");
			}
		}
		var live = SpecialOfferManager.GetCurrentOffers().Cast<WeaponOffer>().ToList();
		Assert.Equal(2, live.Count);
		Assert.NotEqual(live[0].weaponItem, live[1].weaponItem);

		// Owning the weapon some other way drops its offer and keeps the other.
		live[0].weaponItem.Own();
		Assert.Equal(new[] { live[1] }, SpecialOfferManager.GetCurrentOffers());
	}
}
