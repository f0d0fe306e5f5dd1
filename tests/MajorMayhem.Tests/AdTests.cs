// Rewarded videos through AdManager (VeldeDex.AD over the Yodo1 ad stand-in) grant their reward once, with the
// code's cooldowns and daily caps; interstitials show where the code asks, except to paying players.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class AdTests : GameTest
{
	static void OpenArmoury()
	{
		Boot(12f);
		UIFlowController.ShowArmoury();
		Engine.Run(3f, 1f / 30f);
	}

	static ShopCurrencyAdItem AdItem(StatID currency)
	{
		return Object.FindObjectsOfType<ShopCurrencyAdItem>(true).Single(i => i.currencyId == currency);
	}

	static int Gems => VirtualCurrencyManager.GetTotal(StatID.CurrencyGems);

	// The free-currency button as the armoury shows it again.
	static void ShowAdButtonAgain()
	{
		var button = Object.FindObjectOfType<ShopCurrencyAdButton>();
		button.gameObject.SetActive(false);
		button.gameObject.SetActive(true);
	}

	[Fact]
	public void AWatchedVideoGrantsItsGemsOnceAndTheOfferWaitsOutItsCooldown()
	{
		OpenArmoury();
		var gemsAd = AdItem(StatID.CurrencyGems);
		Assert.True(gemsAd.gameObject.activeInHierarchy && gemsAd.adsAvailable.activeSelf);
		int gems = Gems;
		int videosToWatch = AdManager.GetInstance().WatchADTimers;

		// The second press comes while the first video is still playing. Gems rising by only 20
		// shows that it neither starts another video nor pays a second time.
		Touches.Press(gemsAd.adsAvailable.transform);
		Touches.Press(gemsAd.adsAvailable.transform);
		Assert.True(Yodo1U3dAds.Playing);
		// Runs past the stub's video length, so its Finish and Close events have fired before the
		// checks.
		Engine.Run(Yodo1U3dAds.VideoSeconds + 1f, 1f / 30f);
		Assert.Equal(gems + 20, Gems);
		Assert.Equal(videosToWatch - 1, AdManager.GetInstance().WatchADTimers);
		Assert.False(ShopCurrencyAdItem.GetAdAvailable(StatID.CurrencyGems));
		Assert.False(gemsAd.gameObject.activeInHierarchy);
		Assert.True(AdItem(StatID.CurrencyCoins).gameObject.activeInHierarchy);

		// Three minutes on, the gem offer is back.
		GlobalDataManager.SetDateTime("KEY_ADTS_" + ShopCurrencyAdItem.GetPlacement(StatID.CurrencyGems), RJUnbiasedTime.UtcNow().AddSeconds(-1));
		ShowAdButtonAgain();
		Assert.True(gemsAd.gameObject.activeInHierarchy && gemsAd.adsAvailable.activeSelf);
	}

	[Fact]
	public void TheSixthGemVideoOfADayIsRefusedAndInterstitialsSkipPayingPlayers()
	{
		OpenArmoury();
		var gemsAd = AdItem(StatID.CurrencyGems);
		int gems = Gems;
		// Today's day of year with zero left marks today's cap as already used.
		PlayerPrefs.SetInt("gems_first", DateTime.UtcNow.DayOfYear);
		PlayerPrefs.SetInt("leftTimers_value_gems", 0);
		ShowAdButtonAgain();
		Assert.Equal("今日次数已用尽", gemsAd.leftTimers_txt.text);
		gemsAd.OnPressed();
		Assert.False(Yodo1U3dAds.Playing);
		Engine.Run(Yodo1U3dAds.VideoSeconds + 1f, 1f / 30f);
		Assert.Equal(gems, Gems);

		// A stored day other than today starts a fresh count. One video then leaves 4 of the day's
		// 5.
		PlayerPrefs.SetInt("gems_first", DateTime.UtcNow.AddDays(-1).DayOfYear);
		gemsAd.OnPressed();
		Assert.True(Yodo1U3dAds.Playing);
		Engine.Run(Yodo1U3dAds.VideoSeconds + 1f, 1f / 30f);
		Assert.Equal(gems + 20, Gems);
		Assert.Equal(4, PlayerPrefs.GetInt("leftTimers_value_gems"));

		LoadingController.LoadScene("", UIMenuManager.TransitionType.Forward, null, "interstitialStartLevel");
		Engine.Run(1f, 1f / 30f);
		Assert.True(Yodo1U3dAds.Playing);
		// Lets the first interstitial close; otherwise Playing would still be true below for the
		// wrong reason.
		Engine.Run(Yodo1U3dAds.InterstitialSeconds, 1f / 30f);
		// A verified spend on record makes this a paying player, so no interstitial follows.
		StatCounter.GetStatCounter(StatID.TotalUserValueVerified).IntValue = 199;
		LoadingController.LoadScene("", UIMenuManager.TransitionType.Forward, null, "interstitialStartLevel");
		Engine.Run(1f, 1f / 30f);
		Assert.False(Yodo1U3dAds.Playing);
	}
}
