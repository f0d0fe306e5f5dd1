// The host's billing, ad and publisher-SDK assets: the BillingManager with the real-money products
// (GameChanger and RewardDoubler, each with its shop card), the AdManager, the free-currency ad buttons of the armoury,
// the reward doubler's upsell popup, and the title's start panel with the agreement tick box and links (PrivacyHelpers).
// Named to follow BootAssets, so boot's managers (the SDK among them) spawn first.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Sets up the billing and ad managers, the two real-money products, the reward doubler upsell
/// popup, and builders that the title and armoury menus call.
/// </summary>
static class MonetisationAssets
{
	static void AddTo(GameAssets.Catalog c)
	{
		BootAssets.Persistent(c, "BillingManager", go => go.AddComponent<BillingManager>());
		BootAssets.Persistent(c, "AdManager", go => go.AddComponent<AdManager>());

		// One card prefab is shared by both real-money products as their shop override.
		var shopCard = GameAssets.Prefab("RealMoneyShopItem", go =>
		{
			LoadoutAssets.Defaults(go.AddComponent<ScrollingMenuElement>());
			var card = go.AddComponent<RealMoneyShopItem>();
			card.title = GameAssets.Text("Title", go.transform);
			card.price = GameAssets.Text("Price", go.transform);
			card.iconParent = GameAssets.Object("Icon", go.transform).transform;
		}).GetComponent<RealMoneyShopItem>();
		BootAssets.Persistent(c, "InAppPurchases", go =>
		{
			// Prices are in US cents: 499 is 4.99 and 199 is 1.99.
			Product("GameChanger", 499, go.transform, shopCard).AddComponent<GameChangerPurchase>();
			Product("RewardDoubler", 199, go.transform, shopCard).AddComponent<RewardDoublerPurchase>();
		});

		c.popups.Add(MenuAssets.Popup("RewardDoublerUpsellPopup", go =>
		{
			var popup = go.AddComponent<RewardDoublerUpsellPopup>();
			popup.background = Bubble("Background", go.transform, GameAssets.Text("Offer", go.transform).transform);
			popup.dismissButton = GameAssets.Object("DismissButton", go.transform);
			var buy = GameAssets.Add<InAppPurchaseButton>("BuyButton", go.transform);
			// This id must match the product id "RewardDoubler" given to Product below, or the
			// button points at no product.
			buy.iapId = "RewardDoubler";
			buy.buttonText = GameAssets.Text("Price", buy.transform);
			popup.iapIconParent = GameAssets.Object("Icon", go.transform).transform;
			popup.defaultIAPIcon = GameAssets.Prefab("RewardDoublerIcon", icon => LoadoutAssets.Model("Model", icon.transform, Vector3.one * 0.5f, "RewardDoublerIcon"));
			var display = go.AddComponent<RewardDoublerActivatedDisplay>();
			display.notActive = GameAssets.Object("NotActive", go.transform);
			display.active = GameAssets.Object("Active", go.transform);
		}));
	}

	// The armoury's "free currency" button: the energy, gem or coin ad offer, whichever is due.
	internal static void FreeCurrencyAdButton(Transform armoury)
	{
		// Each call builds a fresh "RewardCoin" prefab. All three ad items of that button share it
		// as their reward effect.
		var rewardCoin = GameAssets.Prefab("RewardCoin", go =>
		{
			go.AddComponent<Coin>();
			LoadoutAssets.Model("Model", go.transform, Vector3.one * 0.2f, "Coin");
		}).GetComponent<Coin>();
		var ads = GameAssets.Add<ShopCurrencyAdButton>("FreeCurrencyAdButton", armoury);
		ads.energyAdButton = AdItem("EnergyAd", ads.transform, StatID.CurrencyEnergy, LeftTimeType.Energy, rewardCoin);
		ads.gemsAdButton = AdItem("GemsAd", ads.transform, StatID.CurrencyGems, LeftTimeType.Gems, rewardCoin);
		ads.coinsAdButton = AdItem("CoinsAd", ads.transform, StatID.CurrencyCoins, LeftTimeType.Coins, rewardCoin);
		// Counters are named from the enum, for example "ArmouryEnergyCounter".
		var targets = new[] { CoinTweenTarget.TweenTarget.ArmouryEnergy, CoinTweenTarget.TweenTarget.ArmouryGems, CoinTweenTarget.TweenTarget.ArmouryCoins };
		foreach (var target in targets)
		{
			GameAssets.Add<CoinTweenTarget>(target + "Counter", ads.transform).target = target;
		}
	}

	// The title's start panel, under its start button: the agreement tick box (showing its ticked or unticked mark) and
	// the user agreement and privacy policy links.
	internal static void StartPanel(Transform title)
	{
		var start = GameAssets.Add<MMUIHelpers>("StartPanel", title);
		var privacy = start.gameObject.AddComponent<PrivacyHelpers>();
		var tickBox = MenuAssets.Button("AgreementTickBox", start.transform, new Vector3(-5f, -4.5f, 0f), new Vector2(0.8f, 0.8f), privacy, "Toggle");
		privacy.select = GameAssets.Object("AgreementTicked", tickBox.transform);
		privacy.noSelect = GameAssets.Object("AgreementNotTicked", tickBox.transform);
		MenuAssets.Button("UserAgreementButton", start.transform, new Vector3(-2f, -4.5f, 0f), new Vector2(4f, 0.8f), privacy, "User_Btn");
		MenuAssets.Button("PrivacyPolicyButton", start.transform, new Vector3(2.5f, -4.5f, 0f), new Vector2(4f, 0.8f), privacy, "Privicy_Btn");
	}

	// A real-money product of the store, with its shop item (shown with the real-money card).
	static GameObject Product(string id, int usdCents, Transform parent, RealMoneyShopItem card)
	{
		var go = GameAssets.Object(id, parent);
		var purchase = LoadoutAssets.Defaults(go.AddComponent<InAppPurchase>());
		purchase.id = id;
		// Both products are non-consumable purchases priced in real money.
		purchase.productType = InAppPurchase.ProductType.Nonconsumable;
		purchase.currencyType = CurrencyType.RealMoney;
		purchase.USDCents = usdCents;
		var shopItem = LoadoutAssets.Defaults(go.AddComponent<ShopItem>());
		shopItem.categories.Add(ShopItem.ShopItemCategory.Unlocks);
		// The title id is the product id in capitals, for example "ID_TITLE_GAMECHANGER".
		shopItem.titleId = "ID_TITLE_" + id.ToUpper();
		shopItem.overridePrefab = card;
		return go;
	}

	static GameObject AdItem(string name, Transform parent, StatID currency, LeftTimeType leftType, Coin rewardCoin)
	{
		var item = LoadoutAssets.Defaults(GameAssets.Add<ShopCurrencyAdItem>(name, parent));
		item.currencyId = currency;
		item.leftType = leftType;
		item.rewardEffect = rewardCoin;
		item.icon = GameAssets.Object("Icon", item.transform);
		item.adsAvailable = MenuAssets.Button("WatchAdButton", item.transform, new Vector3(-4.5f, 4f, 0f), new Vector2(2.5f, 1f), item, "OnPressed").gameObject;
		item.noAdsAvailable = GameAssets.Object("NoAds", item.transform);
		item.rewardText = GameAssets.Text("Reward", item.adsAvailable.transform);
		item.timerText = GameAssets.Text("Timer", item.noAdsAvailable.transform);
		item.noAdsText = GameAssets.Text("NoAdsText", item.noAdsAvailable.transform);
		// The energy ad gets no "ads left today" text, so its leftTimers_txt keeps the value
		// Defaults left.
		if (leftType != LeftTimeType.Energy)
		{
			item.leftTimers_txt = GameAssets.Text("AdsLeftToday", item.transform);
		}
		return item.gameObject;
	}

	internal static StretchyBubbleBackground Bubble(string name, Transform parent, Transform content)
	{
		var bubble = LoadoutAssets.Defaults(GameAssets.Add<StretchyBubbleBackground>(name, parent));
		bubble.content = content;
		// The filter is given no mesh here.
		bubble.gameObject.AddComponent<MeshFilter>();
		bubble.gameObject.AddComponent<MeshRenderer>().sharedMaterial = LoadoutAssets.Mat("Bubble");
		return bubble;
	}
}
