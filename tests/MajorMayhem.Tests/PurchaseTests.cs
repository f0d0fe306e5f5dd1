// A real-money purchase goes from the shop card (InAppPurchase.InitiatePurcahse) to BillingManager; the store is
// not initialised, so the game shows its failure message and grants nothing.
using UnityEngine;
using Xunit;

public class PurchaseTests : GameTest
{
	static void OpenArmoury()
	{
		// The three seconds let the armoury menu finish appearing.
		Boot(12f);
		UIFlowController.ShowArmoury();
		Engine.Run(3f, 1f / 30f);
	}

	static string PopupText()
	{
		var popup = UIPopupMananger.GetInstance().GetCurrentMenu();
		// Returns null when no popup or no GenericPopup is showing, so an assert against a message
		// fails instead of throwing.
		return popup != null && popup.GetComponent<GenericPopup>() != null ? popup.GetComponent<GenericPopup>().info.text : null;
	}

	[Fact]
	public void AGameChangerPurchaseFailsWithTheGamesMessageAndGrantsNothing()
	{
		OpenArmoury();
		int coins = VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins);
		var shopItem = BillingManager.GetInAppPurchase("GameChanger").GetComponent<ShopItem>();
		// The shop item's own override prefab is pooled and cast to the real-money card; with the
		// store not initialised, its price reads ID_NO_PRICE.
		var card = (RealMoneyShopItem)ObjectPoolManager.InstantiatePooled<ShopMenuItem>(shopItem.overridePrefab, Vector3.zero, Quaternion.identity);
		card.Initialise(shopItem);
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_NO_PRICE"), card.price.text);

		// The purchase reaches BillingManager, which reports the store not initialised; nothing
		// unlocks, the product is not owned and coins are unchanged.
		card.StartPurchase();
		Engine.Run(1f, 1f / 30f);
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_PURCHASE_ERROR_NOT_INITIALISED_GOOGLE"), PopupText());
		Assert.False(GameChanger.IsUnlocked());
		Assert.False(shopItem.GetComponent<InAppPurchase>().Owned());
		Assert.Equal(coins, VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins));
	}

	[Fact]
	public void NoPathGrantsAnUnpaidProductAndTheDoublerComesOnlyFromAWatchedAd()
	{
		OpenArmoury();
		var gameChanger = BillingManager.GetInAppPurchase("GameChanger");

		// Price zero is for virtual items only; a store approving does not reach BillingManager; offline says so.
		gameChanger.InitiatePurcahse(true);
		Engine.Run(1f, 1f / 30f);
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_PURCHASE_ERROR_NOT_INITIALISED_GOOGLE"), PopupText());
		// Both settings are static, so the finally block restores them even when an assert fails,
		// keeping later tests unaffected.
		Yodo1U3dPayment.TestApprovePurchases = true;
		Engine.InternetReachability = NetworkReachability.NotReachable;
		try
		{
			gameChanger.InitiatePurcahse();
			Engine.Run(1f, 1f / 30f);
			Assert.Equal(LocalisationManager.GetLocalisedString("ID_PURCHASE_ERROR_NO_INTERNET_CONNECTION"), PopupText());
		}
		finally
		{
			Yodo1U3dPayment.TestApprovePurchases = false;
			Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
		Assert.False(GameChanger.IsUnlocked());

		// The upsell popup's price button shows no price and starts no purchase while the store is not initialised.
		RewardDoublerUpsellPopup.Show();
		Engine.Run(1f, 1f / 30f);
		var upsell = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<RewardDoublerUpsellPopup>();
		var buy = upsell.GetComponentInChildren<InAppPurchaseButton>();
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_NO_PRICE"), buy.buttonText.text);
		// The click starts nothing: the upsell stays the current menu.
		buy.OnClick();
		Engine.Run(1f, 1f / 30f);
		Assert.Same(upsell.gameObject, UIPopupMananger.GetInstance().GetCurrentMenu().gameObject);
		// Starting the purchase directly reaches the not-initialised error, and the doubler stays
		// off.
		upsell.InitiatePurcahse();
		Engine.Run(1f, 1f / 30f);
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_PURCHASE_ERROR_NOT_INITIALISED_GOOGLE"), PopupText());
		Assert.False(RewardDoublerManager.RewardDoublerEnabled);
		RewardDoublerUpsellPopup.Show();
		Engine.Run(1f, 1f / 30f);
		UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<RewardDoublerUpsellPopup>().InitiateAdWatch();
		Assert.False(RewardDoublerManager.RewardDoublerEnabled);
		// The doubler turns on only after the whole video has played, and it is enabled without
		// being unlocked.
		Engine.Run(Yodo1U3dAds.VideoSeconds + 1f, 1f / 30f);
		Assert.True(RewardDoublerManager.RewardDoublerEnabled);
		Assert.False(RewardDoublerManager.IsUnlocked);
	}
}
