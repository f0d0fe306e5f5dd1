// The host's store assets (J19, J21): the persistent BillingManager (it registers the virtual currencies for saving),
// the ShopItemManager holding the currency packs (ShopItem + InAppPurchase + VirtualCurrencyPurchase), the daily
// blueprints and special offer managers; the StoreMenu popup with its sections, the top-up popups, the daily
// blueprints popup and the offer popups. The offered weapons are the armoury's items (Resources "ArmouryItems").
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class StoreAssets
{
	// id, currency, quantity, price currency (None = real money), price (or US cents), shop category
	static readonly (string id, StatID currency, int quantity, StatID priceCurrency, int price, ShopItem.ShopItemCategory category)[] packs =
	{
		("gems_100", StatID.CurrencyGems, 100, StatID.None, 99, ShopItem.ShopItemCategory.Eagles),
		("gems_550", StatID.CurrencyGems, 550, StatID.None, 499, ShopItem.ShopItemCategory.Eagles),
		("gems_1200", StatID.CurrencyGems, 1200, StatID.None, 999, ShopItem.ShopItemCategory.Eagles),
		("coins_1000", StatID.CurrencyCoins, 1000, StatID.CurrencyGems, 20, ShopItem.ShopItemCategory.Coins),
		("coins_5500", StatID.CurrencyCoins, 5500, StatID.CurrencyGems, 100, ShopItem.ShopItemCategory.Coins),
		("coins_12000", StatID.CurrencyCoins, 12000, StatID.CurrencyGems, 200, ShopItem.ShopItemCategory.Coins),
		("energy_5", StatID.CurrencyEnergy, 5, StatID.CurrencyGems, 10, ShopItem.ShopItemCategory.Revives),
		("energy_10", StatID.CurrencyEnergy, 10, StatID.CurrencyGems, 18, ShopItem.ShopItemCategory.Revives),
	};

	static void AddTo(GameAssets.Catalog c)
	{
		var weapons = Resources.LoadAll<GameObject>("ArmouryItems").Select(p => p.GetComponent<WeaponItem>()).Where(w => w != null).ToList();

		MapAssets.Persistent(c, "BillingManager", go => go.AddComponent<BillingManager>());
		MapAssets.Persistent(c, "ShopItemManager", BuildShopItems);
		MapAssets.Persistent(c, "DailyBlueprintItemsManager", go => go.AddComponent<DailyBlueprintItemsManager>());
		MapAssets.Persistent(c, "SpecialOfferManager", go => BuildOfferManagers(go, weapons));

		c.popups.Add(MapAssets.Menu("StoreMenu", BuildStoreMenu));
		c.popups.Add(MapAssets.Menu("NotEnoughCurrencyOptionsPopup", BuildOptionsPopup));
		c.popups.Add(MapAssets.Menu("NotEnoughCurrencyPopup", BuildNotEnoughCurrencyPopup));
		c.popups.Add(MapAssets.Menu("DailyBlueprintsPopup", BuildDailyBlueprintsPopup));
		c.popups.Add(MapAssets.Menu("WeaponOfferPopup", BuildWeaponOfferPopup));
		c.popups.Add(MapAssets.Menu("FreeOfferPopup", BuildFreeOfferPopup));
	}

	static GameObject Icon(StatID currency)
	{
		return MapAssets.Prefab(currency + "Icon", go => MapAssets.Quad("Icon", go.transform));
	}

	static void BuildShopItems(GameObject go)
	{
		go.AddComponent<ShopItemManager>();
		foreach (var pack in packs)
		{
			var item = GameAssets.Add<ShopItem>(pack.id, go.transform);
			item.categories = new List<ShopItem.ShopItemCategory> { pack.category };
			item.titleId = item.descriptionId = item.priceTextId = item.buttonTextId = item.moreInfoId = "";
			item.iconPrefab = Icon(pack.currency);
			var purchase = item.gameObject.AddComponent<InAppPurchase>();
			purchase.id = pack.id;
			purchase.currencyType = pack.priceCurrency == StatID.None ? CurrencyType.RealMoney : CurrencyType.VirtualCurrency;
			purchase.virtualCurrencyId = pack.priceCurrency;
			purchase.virtualCurrencyPrice = pack.price;
			purchase.USDCents = pack.price;
			var vcp = item.gameObject.AddComponent<VirtualCurrencyPurchase>();
			vcp.currencyId = pack.currency;
			vcp.quantity = pack.quantity;
			vcp.priority = pack.quantity;
		}
	}

	// ---- special offers ----

	static void BuildOfferManagers(GameObject go, List<WeaponItem> weapons)
	{
		var dynamic = go.AddComponent<DynamicOfferManager>();
		go.AddComponent<SpecialOfferManager>();
		dynamic.weaponOfferPrefab = WeaponOfferPrefab();
		var buyable = weapons.Where(w => w.canBePurchased).ToList();
		dynamic.standard24HourOfferWeapons = buyable.Where(w => w.tier <= ItemRarity.Heroic).ToList();
		dynamic.big48HourOneTimeOfferWeapons = buyable.Where(w => w.tier >= ItemRarity.Epic).ToList();
		dynamic.standardInstantOfferWeapons = buyable.Where(w => w.tier <= ItemRarity.Heroic).ToList();
		dynamic.bigInstantOfferWeapons = buyable.Where(w => w.tier == ItemRarity.Epic).ToList();
		dynamic.massiveInstantOneTimeOfferWeapons = buyable.Where(w => w.tier == ItemRarity.Elite).ToList();
		dynamic.freeInstantOffers = new List<SpecialOffer>
		{
			FreeCurrencyOffer(go.transform, "free_gems", StatID.CurrencyGems, 20),
			FreeCurrencyOffer(go.transform, "free_coins", StatID.CurrencyCoins, 500),
		};
	}

	public static WeaponOffer WeaponOfferPrefab()
	{
		return MapAssets.Prefab("WeaponOffer", go =>
		{
			var offer = go.AddComponent<WeaponOffer>();
			offer.inAppPurchase = go.AddComponent<InAppPurchase>();
			offer.storePlacementPrefab = WeaponOfferStoreItemPrefab();
		}).GetComponent<WeaponOffer>();
	}

	static FreeCurrencyOffer FreeCurrencyOffer(Transform parent, string id, StatID currency, int quantity)
	{
		var offer = GameAssets.Add<FreeCurrencyOffer>(id, parent);
		offer.offerType = SpecialOfferType.Instant;
		offer.canRepeat = true;
		offer.offerDurationHours = 0;
		offer.currency = currency;
		offer.nameId = "ID_FREE_OFFER_" + currency.ToString().ToUpper();
		offer.descriptionId = "ID_FREE_OFFER_DESCRIPTION";
		offer.icon = Icon(currency);
		offer.uiIconPrefab = MapAssets.Prefab(currency + "Token", t => t.AddComponent<Coin>()).GetComponent<Coin>();
		offer.inAppPurchase = offer.gameObject.AddComponent<InAppPurchase>();
		offer.inAppPurchase.id = id;
		offer.inAppPurchase.currencyType = CurrencyType.Custom;
		var gift = offer.gameObject.AddComponent<VirtualCurrencyPurchase>();
		gift.currencyId = currency;
		gift.quantity = quantity;
		gift.includeInOfferPopup = false;
		return offer;
	}

	static WeaponUIMount Mount(Transform parent)
	{
		var mount = GameAssets.Add<WeaponUIMount>("Mount", parent);
		mount.mount = GameAssets.Object("Icon", GameAssets.Object("IconParent", mount.transform).transform).transform;
		mount.primaryMount = GameAssets.Object("Primary", mount.mount).transform;
		mount.secondaryMount = GameAssets.Object("Secondary", mount.mount).transform;
		mount.iconBounds = new Bounds(Vector3.zero, new Vector3(3f, 1.5f, 1f));
		mount.outlineMaterial = new Material((Shader)null) { name = "Outline" };
		return mount;
	}

	static RarityGraphicDefinition[] rarities;

	static RarityGraphicDefinition[] Rarities()
	{
		return rarities ?? (rarities = new[] { "STANDARD", "HEROIC", "EPIC", "ELITE" }.Select(tier => MapAssets.Prefab("Rarity" + tier, go =>
		{
			var rarity = go.AddComponent<RarityGraphicDefinition>();
			rarity.iconMaterial = new Material((Shader)null) { name = "Tier" + tier };
			rarity.textGradient = new TMPro.VertexGradient(Color.white);
			rarity.stringID = "ID_TIER_" + tier;
			rarity.pluralID = "PLURAL_TIER_" + tier;
		}).GetComponent<RarityGraphicDefinition>()).ToArray());
	}

	static WeaponOfferStoreItem WeaponOfferStoreItemPrefab()
	{
		return MapAssets.Prefab("WeaponOfferStoreItem", go =>
		{
			var item = go.AddComponent<WeaponOfferStoreItem>();
			item.scrollingMenuElement = go.AddComponent<ScrollingMenuElement>();
			item.mount = Mount(go.transform);
			item.price = MapAssets.Text("Price", go.transform);
			item.oldPrice = MapAssets.Text("OldPrice", go.transform);
			item.weaponName = MapAssets.Text("Name", go.transform);
			item.tierIcon = MapAssets.Quad("TierIcon", go.transform);
			item.oneTimeOfferObject = GameAssets.Object("OneTimeOffer", go.transform);
			item.timerObject = GameAssets.Object("Timer", go.transform);
			item.timerText = MapAssets.Text("TimerText", item.timerObject.transform);
			item.percentOffObject = GameAssets.Object("PercentOff", go.transform);
			item.percentOffText = MapAssets.Text("PercentOffText", item.percentOffObject.transform);
			MapAssets.Button("Show", go.transform, item, "ShowOffer");
		}).GetComponent<WeaponOfferStoreItem>();
	}

	static void BuildWeaponOfferPopup(GameObject go)
	{
		var popup = go.AddComponent<WeaponOfferPopup>();
		popup.mount = Mount(go.transform);
		popup.price = MapAssets.Text("Price", go.transform);
		popup.oldPrice = MapAssets.Text("OldPrice", go.transform);
		popup.strike = GameAssets.Object("Strike", go.transform);
		popup.weaponName = MapAssets.Text("Name", go.transform);
		popup.weaponDescription = MapAssets.Text("Description", go.transform);
		popup.weaponTier = MapAssets.Text("Tier", go.transform);
		popup.tierIcon = MapAssets.Quad("TierIcon", go.transform);
		popup.weaponTierBackground = MapAssets.Quad("TierBackground", go.transform);
		popup.offerTitle = MapAssets.Text("Title", go.transform);
		popup.offerSubText = MapAssets.Text("SubText", go.transform);
		popup.timerText = MapAssets.Text("Timer", go.transform);
		popup.offerValueObject = GameAssets.Object("Value", go.transform);
		popup.offerValueText = MapAssets.Text("ValueText", popup.offerValueObject.transform);
		popup.tierDefinition = Rarities();
		MapAssets.Button("BuyButton", go.transform, popup, "TryPurchase");
		MapAssets.Button("DismissButton", go.transform, popup, "Dismiss");
	}

	static void BuildFreeOfferPopup(GameObject go)
	{
		var popup = go.AddComponent<FreeOfferPopup>();
		popup.mount = Mount(go.transform);
		popup.itemName = MapAssets.Text("Name", go.transform);
		popup.description = MapAssets.Text("Description", go.transform);
		popup.tierDefinition = Rarities();
		MapAssets.Button("CollectButton", go.transform, popup, "OnCollect");
		MapAssets.Button("DismissButton", go.transform, popup, "Dismiss");
	}

	// ---- store menu ----

	static ScrollingMenuElement Section(string name, Transform parent)
	{
		var section = GameAssets.Add<ScrollingMenuElement>(name, parent);
		MapAssets.Text("Heading", section.transform, "ID_STORE_" + name.ToUpper());
		return section;
	}

	static void StoreItems(ScrollingMenuElement section, ShopItem.ShopItemCategory category)
	{
		foreach (var pack in packs.Where(p => p.category == category))
		{
			var item = GameAssets.Add<IAPStoreItem>(pack.id, section.transform);
			item.storeItemId = pack.id;
			item.description = MapAssets.Text("Description", item.transform);
			item.price = MapAssets.Text("Price", item.transform);
			item.button = MapAssets.Button("Buy", item.transform, item, "OnClick");
		}
	}

	static void BuildStoreMenu(GameObject go)
	{
		var store = go.AddComponent<StoreMenu>();
		store.scroller = GameAssets.Add<UIDragScroll>("Scroller", go.transform);
		store.scroller.contents = GameAssets.Object("Contents", store.scroller.transform).transform;
		store.scroller.visiableArea = new Bounds(Vector3.zero, new Vector3(10f, 12f, 1f));
		store.scrollingMenu = store.scroller.gameObject.AddComponent<ScrollingMenu>();
		store.scrollingMenu.dragScroll = store.scroller;
		store.scrollingMenu.scrollBarLimits = new MinMaxValue(0f, 1f);
		var contents = store.scroller.contents;

		store.specialOffersElement = Section("SpecialOffers", contents);
		store.specialOffersPanel = GameAssets.Add<SpecialOffersPanel>("OffersPanel", store.specialOffersElement.transform);
		store.specialOffersPanel.offerLocationCenter = store.specialOffersPanel.transform;

		store.blueprintsElement = Section("DailyItems", contents);
		GameAssets.Add<DailyStoreTimeDisplay>("Timer", store.blueprintsElement.transform).timer = MapAssets.Text("Text", store.blueprintsElement.transform.Find("Timer"));
		for (int i = 0; i < 3; i++)
		{
			var daily = MapAssets.Button("DailyBlueprint" + i, store.blueprintsElement.transform, store, "ShowDailyBlueprints");
			daily.onTappedEvent.listeners[0].parameters = new[] { new Invoker.Parameter { intParameter = i } };
		}

		store.casesElement = Section("Cases", contents);
		store.coinsElement = Section("Coins", contents);
		StoreItems(store.coinsElement, ShopItem.ShopItemCategory.Eagles);
		StoreItems(store.coinsElement, ShopItem.ShopItemCategory.Coins);
		store.energyElement = Section("Energy", contents);
		StoreItems(store.energyElement, ShopItem.ShopItemCategory.Revives);
		store.restoreAccountButton = Section("RestoreAccount", contents);

		MapAssets.Button("DismissButton", go.transform, store, "Dismiss");
	}

	// ---- top-up popups ----

	static NotEnoughCurrencyOptionButton OptionButton(GameObject go)
	{
		var option = go.AddComponent<NotEnoughCurrencyOptionButton>();
		option.scrollingMenuElement = go.AddComponent<ScrollingMenuElement>();
		option.title = MapAssets.Text("Title", go.transform);
		option.iconParent = GameAssets.Object("IconParent", go.transform).transform;
		option.callout = GameAssets.Object("Callout", go.transform);
		option.calloutText = MapAssets.Text("CalloutText", option.callout.transform);
		option.itemBackgroundRenderer = MapAssets.Quad("Background", go.transform);
		option.button = MapAssets.Button("Button", go.transform, option, "OnPressed");
		option.buttonText = MapAssets.Text("ButtonText", option.button.transform);
		return option;
	}

	static void BuildOptionsPopup(GameObject go)
	{
		var popup = go.AddComponent<NotEnoughCurrencyOptionsPopup>();
		popup.background = MapAssets.Bubble(go);
		var content = popup.background.content;
		popup.textBubble = MapAssets.Bubble(content.gameObject);
		popup.IAPTitleText = MapAssets.Text("Title", content);
		popup.IAPInfoText = MapAssets.Text("Info", popup.textBubble.content);
		popup.iapPanel = GameAssets.Object("IAPPanel", content);
		popup.vcpButtonParent = popup.iapPanel.transform;
		popup.vcpButtonPrefab = MapAssets.Prefab("NotEnoughCurrencyOptionButton", b => OptionButton(b)).GetComponent<NotEnoughCurrencyOptionButton>();
		popup.adButton = OptionButton(GameAssets.Object("AdButton", content));
		popup.adwatchoption_gem = GameAssets.Object("AdWatchGems", content);
		popup.dismissButton = MapAssets.Button("DismissButton", go.transform, popup, "DismissPressed").gameObject;
	}

	static void BuildNotEnoughCurrencyPopup(GameObject go)
	{
		var popup = go.AddComponent<NotEnoughCurrencyPopup>();
		popup.background = MapAssets.Bubble(go);
		popup.IAPTitleText = MapAssets.Text("Title", popup.background.content);
		popup.purchaseInfoText = MapAssets.Text("Info", popup.background.content);
		MapAssets.Button("BuyButton", popup.background.content, popup, "InitiatePurcahse");
		popup.dismissButton = MapAssets.Button("DismissButton", go.transform, popup, "Dismiss").gameObject;
	}

	// ---- daily blueprints ----

	static InventoryItemBar Bar(Transform parent)
	{
		var bar = GameAssets.Add<InventoryItemBar>("PartsBar", parent);
		bar.upgradeBarText = MapAssets.Text("Text", bar.transform);
		bar.fillRenderer = MapAssets.Quad("Fill", bar.transform);
		bar.backgroundRenderer = MapAssets.Quad("Background", bar.transform);
		bar.iconRenderer = MapAssets.Quad("Icon", bar.transform);
		bar.iconAnimator = GameAssets.AnimatorWith(bar.iconRenderer.gameObject, GameAssets.Clip("Default", 0.5f), GameAssets.Clip("UpgradeAvailable", 0.5f));
		foreach (var field in typeof(InventoryItemBar).GetFields().Where(f => f.FieldType == typeof(Material)))
		{
			field.SetValue(bar, new Material((Shader)null) { name = field.Name });
		}
		return bar;
	}

	static InventoryItemCarouselElement WeaponDisplay(Transform parent)
	{
		var display = GameAssets.Add<InventoryItemCarouselElement>("WeaponDisplay", parent);
		var go = display.gameObject;
		display.menuElement = go.AddComponent<ScrollingMenuElement>();
		display.weaponUIMount = Mount(display.transform);
		display.bar = Bar(display.transform);
		display.specialObject = GameAssets.Object("Special", display.transform);
		display.specialTimer = MapAssets.Text("Timer", display.specialObject.transform);
		display.priceTag = GameAssets.Object("PriceTag", display.transform);
		display.priceText = MapAssets.Text("Price", display.priceTag.transform);
		display.levelText = MapAssets.Text("Level", display.transform);
		display.lockedIcon = GameAssets.Object("Locked", display.transform);
		display.lockedIconName = MapAssets.Text("LockedName", display.lockedIcon.transform);
		display.tickIcon = GameAssets.Object("Tick", display.transform);
		display.upgradeIconRenderer = MapAssets.Quad("UpgradeIcon", display.transform);
		display.backgroundRenderers = new Renderer[] { MapAssets.Quad("Background", display.transform) };
		display.upgradeNotAvailabeMaterial = display.upgradeAvailableMaterial = display.upgradeAffordableMaterial = display.lockedMaterial = new Material((Shader)null);
		display.rarityDefinitions = Rarities();
		display.weaponTier = MapAssets.Text("Tier", display.transform);
		display.teirIcon = MapAssets.Quad("TierIcon", display.transform);
		return display;
	}

	static void BuildDailyBlueprintsPopup(GameObject go)
	{
		var popup = go.AddComponent<DailyBlueprintsPopup>();
		popup.background = MapAssets.Bubble(go);
		var content = popup.background.content;
		popup.weaponDisplay = WeaponDisplay(content);
		popup.weaponTitle = MapAssets.Text("Title", content);
		popup.partsCounter = MapAssets.Text("PartsCounter", content);
		popup.partsBar = Bar(content);
		var buyOne = MapAssets.Button("BuyOneButton", content, popup, "TryBuyOne");
		popup.buyOneText = MapAssets.Text("Text", buyOne.transform);
		popup.buyOnePrice = MapAssets.Text("Price", buyOne.transform);
		var buyAll = MapAssets.Button("BuyAllButton", content, popup, "TryBuyAll");
		popup.buyAllText = MapAssets.Text("Text", buyAll.transform);
		popup.buyAllPrice = MapAssets.Text("Price", buyAll.transform);
		popup.dismissButton = MapAssets.Button("DismissButton", go.transform, popup, "Dismiss").gameObject;
	}
}
