// The host's store assets: the persistent BillingManager (it registers the virtual currencies for saving),
// the ShopItemManager holding the currency packs (ShopItem + InAppPurchase + VirtualCurrencyPurchase), the daily
// blueprints and special offer managers; the StoreMenu popup with its sections in a scrolling list, the top-up popups,
// the daily blueprints popup and the offer popups. The offered weapons are the armoury's items (Resources "ArmouryItems").
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Registers the store with the asset catalog: persistent managers built from the packs table and
/// the armoury's weapons, the store menu and its popups, and a store button badge in the menu
/// scene. The packs table drives both ShopItemManager's items and the store menu's purchase
/// entries, which are matched by pack id. Reward cases come from a RewardCaseManager found among
/// the catalog's persistent prefabs at the time AddTo runs; if there is none, the case section
/// stays empty and the free case offer is left out. Currency icons, rarity definitions and the case
/// store item prefab are cached in static fields, so every later caller shares the first build.
/// </summary>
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
		// Loads every GameObject under Resources/ArmouryItems and keeps only those that carry a
		// WeaponItem.
		var weapons = Resources.LoadAll<GameObject>("ArmouryItems").Select(p => p.GetComponent<WeaponItem>()).Where(w => w != null).ToList();
		// The reward cases are the case manager's (its own file adds it, if any).
		var caseManager = c.persistent.Select(p => p.prefab.GetComponent<RewardCaseManager>()).FirstOrDefault(m => m != null);
		// The order heroic, epic, elite matters, because BuildStoreMenu pairs the cases by index
		// with prices of 60, 150 and 300 gems.
		var cases = caseManager == null ? new RewardCase[0] : new[] { caseManager.heroicCase, caseManager.epicCase, caseManager.eliteCase };

		MapAssets.Persistent(c, "ShopItemManager", BuildShopItems);
		MapAssets.Persistent(c, "DailyBlueprintItemsManager", go => go.AddComponent<DailyBlueprintItemsManager>());
		// The lambda captures the weapon list and the case manager, so the builder can use them
		// whenever it runs.
		MapAssets.Persistent(c, "SpecialOfferManager", go => BuildOfferManagers(go, weapons, caseManager));

		c.popups.Add(MapAssets.Popup("StoreMenu", go => BuildStoreMenu(go, cases)));
		c.popups.Add(MapAssets.Popup("NotEnoughCurrencyOptionsPopup", BuildOptionsPopup));
		c.popups.Add(MapAssets.Popup("DailyBlueprintsPopup", BuildDailyBlueprintsPopup));
		c.popups.Add(MapAssets.Popup("WeaponOfferPopup", BuildWeaponOfferPopup));
		c.popups.Add(MapAssets.Popup("FreeOfferPopup", BuildFreeOfferPopup));
		c.popups.Add(MapAssets.Popup("RewardCaseOfferPopup", BuildRewardCaseOfferPopup));
		c.menuScene.Add(() =>
		{
			// The store button's badge counts the daily blueprints still to buy, then the live offers.
			var badge = GameAssets.Add<StoreBadge>("StoreButtonBadge");
			// Each counter is a child of its activation object, so hiding the activation also
			// hides its counter.
			badge.activation = GameAssets.Object("DailyActivation", badge.transform);
			badge.counter = GameAssets.Text("DailyCounter", badge.activation.transform);
			badge.specialActivation = GameAssets.Object("OffersActivation", badge.transform);
			badge.specialCounter = GameAssets.Text("OffersCounter", badge.specialActivation.transform);
		});
	}

	/// <summary>
	/// Keyed by currency, so shop items and free offers of the same currency share one icon prefab.
	/// </summary>
	static readonly Dictionary<StatID, GameObject> icons = new Dictionary<StatID, GameObject>();

	static GameObject Icon(StatID currency)
	{
		if (!icons.ContainsKey(currency))
		{
			// The prefab name comes from the enum value: StatID.CurrencyGems gives
			// "CurrencyGemsIcon".
			icons[currency] = MapAssets.Prefab(currency + "Icon", go => MapAssets.Quad("Icon", go.transform));
		}
		return icons[currency];
	}

	static void BuildShopItems(GameObject go)
	{
		go.AddComponent<ShopItemManager>();
		foreach (var pack in packs)
		{
			// Each pack becomes a child named by its id, which is the same id its purchase carries
			// and the store menu's entry looks up.
			var item = GameAssets.Add<ShopItem>(pack.id, go.transform);
			item.categories = new List<ShopItem.ShopItemCategory> { pack.category };
			item.iconPrefab = Icon(pack.currency);
			var purchase = item.gameObject.AddComponent<InAppPurchase>();
			purchase.id = pack.id;
			// A pack priced in StatID.None is real money. Price goes into both price fields, and
			// currencyType decides which one applies: gems_100 costs 99 US cents, while coins_1000
			// costs 20 gems (its USDCents is also 20).
			purchase.currencyType = pack.priceCurrency == StatID.None ? CurrencyType.RealMoney : CurrencyType.VirtualCurrency;
			purchase.virtualCurrencyId = pack.priceCurrency;
			purchase.virtualCurrencyPrice = pack.price;
			purchase.USDCents = pack.price;
			var vcp = item.gameObject.AddComponent<VirtualCurrencyPurchase>();
			vcp.currencyId = pack.currency;
			vcp.quantity = pack.quantity;
			// Priority simply copies the quantity, so coins_12000 has priority 12000 and
			// coins_1000 has 1000.
			vcp.priority = pack.quantity;
		}
	}

	// ---- special offers ----

	static void BuildOfferManagers(GameObject go, List<WeaponItem> weapons, RewardCaseManager caseManager)
	{
		// The dynamic and special offer managers share this one object.
		var dynamic = go.AddComponent<DynamicOfferManager>();
		go.AddComponent<SpecialOfferManager>();
		dynamic.weaponOfferPrefab = WeaponOfferPrefab();
		// Only weapons that can be purchased enter any offer list.
		var buyable = weapons.Where(w => w.canBePurchased).ToList();
		// With tiers compared by order, a Heroic or lower weapon is in both standard lists, Epic
		// and Elite weapons are in the 48-hour list, and each of the two big instant lists takes a
		// single tier.
		dynamic.standard24HourOfferWeapons = buyable.Where(w => w.tier <= ItemRarity.Heroic).ToList();
		dynamic.big48HourOneTimeOfferWeapons = buyable.Where(w => w.tier >= ItemRarity.Epic).ToList();
		dynamic.standardInstantOfferWeapons = buyable.Where(w => w.tier <= ItemRarity.Heroic).ToList();
		dynamic.bigInstantOfferWeapons = buyable.Where(w => w.tier == ItemRarity.Epic).ToList();
		dynamic.massiveInstantOneTimeOfferWeapons = buyable.Where(w => w.tier == ItemRarity.Elite).ToList();
		// The free offers give 2 gems and 500 coins.
		dynamic.freeInstantOffers = new List<SpecialOffer>
		{
			FreeCurrencyOffer(go.transform, "free_gems", "ID_FREE_OFFER_GEMS", StatID.CurrencyGems, 2),
			FreeCurrencyOffer(go.transform, "free_coins", "ID_FREE_OFFER_COINS", StatID.CurrencyCoins, 500),
		};
		// The free case uses the manager's common case, which is not among the three cases sold in
		// the menu.
		if (caseManager != null)
		{
			var freeCase = GameAssets.Add<FreeCaseOffer>("free_case", go.transform);
			Free(freeCase, "free_case", "ID_FREE_OFFER_REWARD_CASE", caseManager.commonCase.gameObject);
			freeCase.rewardCase = caseManager.commonCase;
			dynamic.freeInstantOffers.Add(freeCase);
		}
	}

	/// <summary>
	/// Makes an offer instant, repeatable and without duration. Its description id is the name id
	/// plus "_DESCRIPTION" (for example ID_FREE_OFFER_GEMS_DESCRIPTION), and its purchase carries
	/// the offer id with the Custom currency type.
	/// </summary>
	static void Free(FreeOffer offer, string id, string nameId, GameObject icon)
	{
		offer.offerType = SpecialOfferType.Instant;
		offer.canRepeat = true;
		offer.offerDurationHours = 0;
		offer.nameId = nameId;
		offer.descriptionId = nameId + "_DESCRIPTION";
		offer.icon = icon;
		offer.inAppPurchase = offer.gameObject.AddComponent<InAppPurchase>();
		offer.inAppPurchase.id = id;
		offer.inAppPurchase.currencyType = CurrencyType.Custom;
	}

	static WeaponOffer WeaponOfferPrefab()
	{
		// Every weapon offer this prefab produces shares the store placement prefab that is built
		// here.
		return MapAssets.Prefab("WeaponOffer", go =>
		{
			var offer = go.AddComponent<WeaponOffer>();
			offer.inAppPurchase = go.AddComponent<InAppPurchase>();
			offer.storePlacementPrefab = WeaponOfferStoreItemPrefab();
		}).GetComponent<WeaponOffer>();
	}

	static FreeCurrencyOffer FreeCurrencyOffer(Transform parent, string id, string nameId, StatID currency, int quantity)
	{
		var offer = GameAssets.Add<FreeCurrencyOffer>(id, parent);
		Free(offer, id, nameId, Icon(currency));
		offer.currency = currency;
		// The token prefab, for example "CurrencyCoinsToken", is not cached and is built anew on
		// each call.
		offer.uiIconPrefab = MapAssets.Prefab(currency + "Token", t => t.AddComponent<Coin>()).GetComponent<Coin>();
		var gift = offer.gameObject.AddComponent<VirtualCurrencyPurchase>();
		gift.currencyId = currency;
		gift.quantity = quantity;
		// The gift's currency is kept out of the offer popup.
		gift.includeInOfferPopup = false;
		return offer;
	}

	static WeaponUIMount Mount(Transform parent)
	{
		var mount = GameAssets.Add<WeaponUIMount>("Mount", parent);
		// Builds the hierarchy Mount/IconParent/Icon, with Primary and Secondary under Icon.
		mount.mount = GameAssets.Object("Icon", GameAssets.Object("IconParent", mount.transform).transform).transform;
		mount.primaryMount = GameAssets.Object("Primary", mount.mount).transform;
		mount.secondaryMount = GameAssets.Object("Secondary", mount.mount).transform;
		// The icon bounds are a 3 × 1.5 × 1 box centred on the mount.
		mount.iconBounds = new Bounds(Vector3.zero, new Vector3(3f, 1.5f, 1f));
		mount.outlineMaterial = new Material((Shader)null) { name = "Outline" };
		return mount;
	}

	static RarityGraphicDefinition[] rarities;

	static RarityGraphicDefinition[] Rarities()
	{
		// Built on the first call and then returned as is, so every popup and display shares one
		// array. The order is STANDARD, HEROIC, EPIC, ELITE; EPIC, for example, gets the prefab
		// "RarityEPIC", the material "TierEPIC" and the ids ID_EPIC and PLURAL_EPIC.
		return rarities ?? (rarities = new[] { "STANDARD", "HEROIC", "EPIC", "ELITE" }.Select(tier => MapAssets.Prefab("Rarity" + tier, go =>
		{
			var rarity = go.AddComponent<RarityGraphicDefinition>();
			rarity.iconMaterial = new Material((Shader)null) { name = "Tier" + tier };
			rarity.textGradient = new TMPro.VertexGradient(Color.white);
			rarity.stringID = "ID_" + tier;
			rarity.pluralID = "PLURAL_" + tier;
		}).GetComponent<RarityGraphicDefinition>()).ToArray());
	}

	static WeaponOfferStoreItem WeaponOfferStoreItemPrefab()
	{
		return MapAssets.Prefab("WeaponOfferStoreItem", go =>
		{
			var item = go.AddComponent<WeaponOfferStoreItem>();
			item.scrollingMenuElement = go.AddComponent<ScrollingMenuElement>();
			item.mount = Mount(go.transform);
			item.price = GameAssets.Text("Price", go.transform);
			item.oldPrice = GameAssets.Text("OldPrice", go.transform);
			item.weaponName = GameAssets.Text("Name", go.transform);
			item.tierIcon = MapAssets.Quad("TierIcon", go.transform);
			item.oneTimeOfferObject = GameAssets.Object("OneTimeOffer", go.transform);
			item.timerObject = GameAssets.Object("Timer", go.transform);
			item.timerText = GameAssets.Text("TimerText", item.timerObject.transform);
			item.percentOffObject = GameAssets.Object("PercentOff", go.transform);
			item.percentOffText = GameAssets.Text("PercentOffText", item.percentOffObject.transform);
			// The "Show" button covers the item and calls ShowOffer, and because it is a list
			// button a drag that starts on it scrolls the store.
			ListButton("Show", go.transform, Vector3.zero, item, "ShowOffer");
			// Placed in the store's list, on the store popup's layer.
			go.SetLayerRecursively(LayerMask.NameToLayer("UIPopup"));
		}).GetComponent<WeaponOfferStoreItem>();
	}

	static void BuildWeaponOfferPopup(GameObject go)
	{
		var popup = go.AddComponent<WeaponOfferPopup>();
		popup.mount = Mount(go.transform);
		popup.price = GameAssets.Text("Price", go.transform);
		popup.oldPrice = GameAssets.Text("OldPrice", go.transform);
		popup.strike = GameAssets.Object("Strike", go.transform);
		popup.weaponName = GameAssets.Text("Name", go.transform);
		popup.weaponDescription = GameAssets.Text("Description", go.transform);
		popup.weaponTier = GameAssets.Text("Tier", go.transform);
		popup.tierIcon = MapAssets.Quad("TierIcon", go.transform);
		popup.weaponTierBackground = MapAssets.Quad("TierBackground", go.transform);
		popup.offerTitle = GameAssets.Text("Title", go.transform);
		popup.offerSubText = GameAssets.Text("SubText", go.transform);
		popup.timerText = GameAssets.Text("Timer", go.transform);
		popup.offerValueObject = GameAssets.Object("Value", go.transform);
		popup.offerValueText = GameAssets.Text("ValueText", popup.offerValueObject.transform);
		popup.tierDefinition = Rarities();
		// TryPurchase and Dismiss are called on the popup component itself.
		MenuAssets.Button("BuyButton", go.transform, new Vector3(0f, -2.5f, 0f), new Vector2(4f, 1.2f), popup, "TryPurchase");
		MenuAssets.Button("DismissButton", go.transform, new Vector3(4.5f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss");
	}

	static void BuildFreeOfferPopup(GameObject go)
	{
		var popup = go.AddComponent<FreeOfferPopup>();
		popup.mount = Mount(go.transform);
		popup.itemName = GameAssets.Text("Name", go.transform);
		popup.description = GameAssets.Text("Description", go.transform);
		popup.tierDefinition = Rarities();
		MenuAssets.Button("CollectButton", go.transform, new Vector3(0f, -2.5f, 0f), new Vector2(4f, 1.2f), popup, "OnCollect");
		MenuAssets.Button("DismissButton", go.transform, new Vector3(4.5f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss");
	}

	static void BuildRewardCaseOfferPopup(GameObject go)
	{
		var popup = go.AddComponent<RewardCaseOfferPopup>();
		popup.mount = Mount(go.transform);
		popup.price = GameAssets.Text("Price", go.transform);
		popup.oldPrice = GameAssets.Text("OldPrice", go.transform);
		popup.strike = GameAssets.Object("Strike", go.transform);
		popup.coinsCount = GameAssets.Text("Coins", go.transform);
		popup.blueprintsCount = GameAssets.Text("Blueprints", go.transform);
		popup.teirText = GameAssets.Text("Tier", go.transform);
		popup.caseName = GameAssets.Text("Name", go.transform);
		popup.tierIcons = new Renderer[] { MapAssets.Quad("TierIcon", go.transform) };
		popup.offerTitle = GameAssets.Text("Title", go.transform);
		popup.offerSubText = GameAssets.Text("SubText", go.transform);
		popup.timerText = GameAssets.Text("Timer", go.transform);
		popup.offerValueObject = GameAssets.Object("Value", go.transform);
		popup.offerValueText = GameAssets.Text("ValueText", popup.offerValueObject.transform);
		popup.tierDefinition = Rarities();
		// The buy and ad buttons sit side by side at x = ∓2.2, and each has a text child.
		popup.oldButton = MenuAssets.Button("BuyButton", go.transform, new Vector3(-2.2f, -2.5f, 0f), new Vector2(4f, 1.2f), popup, "TryPurchase").gameObject;
		popup.oldText = GameAssets.Text("BuyText", popup.oldButton.transform);
		popup.AdButton = MenuAssets.Button("AdButton", go.transform, new Vector3(2.2f, -2.5f, 0f), new Vector2(4f, 1.2f), popup, "WatchAd").gameObject;
		popup.adText = GameAssets.Text("AdText", popup.AdButton.transform);
		popup.BuyButton_TotalTimers = GameAssets.Object("AdsToWatch", go.transform);
		// The ads-left text is under AdsLeftPanel, which is under the AdsToWatch object the popup
		// stores.
		popup.totalLeftTimers = GameAssets.Text("AdsLeft", GameAssets.Object("AdsLeftPanel", popup.BuyButton_TotalTimers.transform).transform);
		MenuAssets.Button("DismissButton", go.transform, new Vector3(4.5f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss");
	}

	static RewardCaseOfferStoreItem caseStoreItem;

	static RewardCaseOffer CaseOffer(RewardCase rewardCase, int gems)
	{
		// Built once and reused, so every case offer has the same store placement prefab.
		caseStoreItem = caseStoreItem ?? MapAssets.Prefab("RewardCaseOfferStoreItem", go =>
		{
			var item = go.AddComponent<RewardCaseOfferStoreItem>();
			item.scrollingMenuElement = go.AddComponent<ScrollingMenuElement>();
			item.mount = Mount(go.transform);
			item.price = GameAssets.Text("Price", go.transform);
			item.oldPrice = GameAssets.Text("OldPrice", go.transform);
			item.caseName = GameAssets.Text("Name", go.transform);
			item.tierIcon = MapAssets.Quad("TierIcon", go.transform);
			item.oneTimeOfferObject = GameAssets.Object("OneTimeOffer", go.transform);
			item.timerObject = GameAssets.Object("Timer", go.transform);
			item.timerText = GameAssets.Text("TimerText", item.timerObject.transform);
			item.percentOffObject = GameAssets.Object("PercentOff", go.transform);
			item.percentOffText = GameAssets.Text("PercentOffText", item.percentOffObject.transform);
			item.tierDefinition = go.AddComponent<RaritySettings>();
			item.tierDefinition.graphicDefinitions = Rarities();
			ListButton("Show", go.transform, Vector3.zero, item, "ShowOffer");
			// Placed in the store's list, on the store popup's layer.
			go.SetLayerRecursively(LayerMask.NameToLayer("UIPopup"));
		}).GetComponent<RewardCaseOfferStoreItem>();
		// The offer prefab is named "offer_" plus the case's name, and its purchase id is read
		// from the created object's name.
		return MapAssets.Prefab("offer_" + rewardCase.name, go =>
		{
			var offer = go.AddComponent<RewardCaseOffer>();
			offer.offerType = SpecialOfferType.Instant;
			offer.canRepeat = true;
			offer.rewardCase = rewardCase;
			// The standard offer refers to the offer itself.
			offer.standardOffer = offer;
			offer.storePlacementPrefab = caseStoreItem;
			offer.inAppPurchase = go.AddComponent<InAppPurchase>();
			offer.inAppPurchase.id = go.name;
			offer.inAppPurchase.currencyType = CurrencyType.VirtualCurrency;
			offer.inAppPurchase.virtualCurrencyId = StatID.CurrencyGems;
			// Case offers are paid in gems, and the amount comes from the caller.
			offer.inAppPurchase.virtualCurrencyPrice = gems;
		}).GetComponent<RewardCaseOffer>();
	}

	// ---- store menu ----

	static ScrollingMenuElement Section(string name, Transform parent)
	{
		// The store's scrolling menu shows the sections it lists, a little apart.
		var section = GameAssets.Add<ScrollingMenuElement>(name, parent);
		// Only vertical padding is set, which spaces the sections apart down the list.
		section.padding = new Vector3(0f, 0.5f, 0f);
		// Sections start inactive.
		section.gameObject.SetActive(false);
		return section;
	}

	// The place of a section's i-th item: three to a row.
	static Vector3 Cell(int i) => new Vector3((i % 3 - 1) * 4f, -(i / 3) * 2.5f, 0f);

	// A button of an entry of a scrolling list: a drag that starts on it scrolls the list.
	static UIButton ListButton(string name, Transform parent, Vector3 position, Component target, string method)
	{
		// Every list button is 3.5 × 2 in size.
		var button = MenuAssets.Button(name, parent, position, new Vector2(3.5f, 2f), target, method);
		button.ignoreInputOnMove = true;
		return button;
	}

	static void StoreItems(ScrollingMenuElement section, ShopItem.ShopItemCategory category, int first = 0)
	{
		// Packs are taken in table order, filtered by category. first is the next cell index, so
		// Cell(0) is (-4, 0), Cell(2) is (4, 0) and Cell(3) wraps to (-4, -2.5).
		foreach (var pack in packs.Where(p => p.category == category))
		{
			var item = GameAssets.Add<IAPStoreItem>(pack.id, section.transform);
			item.transform.localPosition = Cell(first++);
			item.storeItemId = pack.id;
			item.description = GameAssets.Text("Description", item.transform);
			item.price = GameAssets.Text("Price", item.transform);
			item.button = ListButton("Buy", item.transform, Vector3.zero, item, "OnClick");
		}
	}

	static void BuildStoreMenu(GameObject go, RewardCase[] cases)
	{
		var store = go.AddComponent<StoreMenu>();
		// The list is 14 × 8 and is centred 0.5 below the popup's origin.
		store.scrollingMenu = MenuAssets.ScrollingList("Scroller", go.transform, new Vector3(0f, -0.5f, 0f), new Vector2(14f, 8f));
		store.scroller = store.scrollingMenu.dragScroll;
		// Each section is parented under the scroller's contents.
		var contents = store.scroller.contents;

		store.specialOffersElement = Section("SpecialOffers", contents);
		store.specialOffersPanel = GameAssets.Add<SpecialOffersPanel>("OffersPanel", store.specialOffersElement.transform);
		store.specialOffersPanel.offerLocationCenter = store.specialOffersPanel.transform;

		store.blueprintsElement = Section("DailyItems", contents);
		// The timer display is created before the right-hand side is evaluated, so Find("Timer")
		// locates it and the text becomes its child.
		GameAssets.Add<DailyStoreTimeDisplay>("Timer", store.blueprintsElement.transform).timer = GameAssets.Text("Text", store.blueprintsElement.transform.Find("Timer"));
		for (int i = 0; i < 3; i++)
		{
			var daily = ListButton("DailyBlueprint" + i, store.blueprintsElement.transform, Cell(i), store, "ShowDailyBlueprints");
			// Sets the parameters of the tap's first listener so that ShowDailyBlueprints receives
			// the slot index 0, 1 or 2.
			daily.onTappedEvent.listeners[0].parameters = new[] { new Invoker.Parameter { intParameter = i } };
		}

		store.casesElement = Section("Cases", contents);
		for (int i = 0; i < cases.Length; i++)
		{
			var item = GameAssets.Add<RewardCaseShopItem>(cases[i].name, store.casesElement.transform);
			item.transform.localPosition = Cell(i);
			// Indexes the price by slot: the heroic case costs 60 gems, the epic 150 and the elite
			// 300.
			item.rewardCaseOffer = CaseOffer(cases[i], new[] { 60, 150, 300 }[i]);
			item.nameText = GameAssets.Text("Name", item.transform);
			item.price = GameAssets.Text("Price", item.transform);
			item.soldOut = GameAssets.Object("SoldOut", item.transform);
			item.mount = Mount(item.transform);
			ListButton("Buy", item.transform, Vector3.zero, item, "OnClick");
		}
		store.coinsElement = Section("Coins", contents);
		// Gem packs take cells 0–2 and coin packs start at cell 3, so with three gem packs the
		// coins begin on the second row at (-4, -2.5).
		StoreItems(store.coinsElement, ShopItem.ShopItemCategory.Eagles);
		StoreItems(store.coinsElement, ShopItem.ShopItemCategory.Coins, 3);
		store.energyElement = Section("Energy", contents);
		StoreItems(store.energyElement, ShopItem.ShopItemCategory.Revives);
		// The restore account entry is an empty section.
		store.restoreAccountButton = Section("RestoreAccount", contents);

		// In front of the list, whose entries may scroll under it.
		MenuAssets.Button("DismissButton", go.transform, new Vector3(7.8f, 4.3f, -0.5f), new Vector2(1.2f, 1.2f), store, "Dismiss");
	}

	// ---- top-up popups ----

	static NotEnoughCurrencyOptionButton OptionButton(GameObject go)
	{
		// The same builder makes both the repeated option prefab and the popup's single ad button.
		var option = go.AddComponent<NotEnoughCurrencyOptionButton>();
		option.scrollingMenuElement = go.AddComponent<ScrollingMenuElement>();
		option.title = GameAssets.Text("Title", go.transform);
		option.iconParent = GameAssets.Object("IconParent", go.transform).transform;
		option.callout = GameAssets.Object("Callout", go.transform);
		option.calloutText = GameAssets.Text("CalloutText", option.callout.transform);
		option.itemBackgroundRenderer = MapAssets.Quad("Background", go.transform);
		// The popup sets its options side by side, as far apart as they are wide.
		option.scrollingMenuElement.padding = new Vector3(0.5f, 0f, 0f);
		// The button spans the whole option and calls OnPressed on the option.
		option.button = MenuAssets.Button("Button", go.transform, Vector3.zero, new Vector2(3f, 2f), option, "OnPressed");
		option.buttonText = GameAssets.Text("ButtonText", option.button.transform);
		return option;
	}

	static void BuildOptionsPopup(GameObject go)
	{
		var popup = go.AddComponent<NotEnoughCurrencyOptionsPopup>();
		// There are two bubbles: the outer background on the popup, and an inner text bubble
		// inside its content.
		popup.background = MapAssets.Bubble(go);
		var content = popup.background.content;
		popup.textBubble = MapAssets.Bubble(content.gameObject);
		popup.IAPTitleText = GameAssets.Text("Title", content);
		popup.IAPTitleText.transform.localPosition = new Vector3(0f, 2.5f, 0f);
		popup.textBubble.content.localPosition = new Vector3(0f, 2f, 0f);
		popup.IAPInfoText = GameAssets.Text("Info", popup.textBubble.content);
		popup.iapPanel = GameAssets.Object("IAPPanel", content);
		popup.iapPanel.transform.localPosition = new Vector3(0f, -0.5f, 0f);
		popup.vcpButtonParent = popup.iapPanel.transform;
		// The returned option is discarded, because the prefab only needs the components. Copies
		// of it are placed under IAPPanel.
		popup.vcpButtonPrefab = MapAssets.Prefab("NotEnoughCurrencyOptionButton", b => OptionButton(b)).GetComponent<NotEnoughCurrencyOptionButton>();
		// The ad button is built directly in the content, not made from the prefab.
		popup.adButton = OptionButton(GameAssets.Object("AdButton", content));
		popup.adButton.transform.localPosition = new Vector3(0f, -3f, 0f);
		popup.adwatchoption_gem = GameAssets.Object("AdWatchGems", content);
		popup.dismissButton = MenuAssets.Button("DismissButton", go.transform, new Vector3(4f, 3f, 0f), new Vector2(1f, 1f), popup, "DismissPressed").gameObject;
	}

	// ---- daily blueprints ----

	static InventoryItemBar Bar(Transform parent)
	{
		var bar = GameAssets.Add<InventoryItemBar>("PartsBar", parent);
		bar.upgradeBarText = GameAssets.Text("Text", bar.transform);
		bar.fillRenderer = MapAssets.Quad("Fill", bar.transform);
		bar.backgroundRenderer = MapAssets.Quad("Background", bar.transform);
		bar.iconRenderer = MapAssets.Quad("Icon", bar.transform);
		// The icon animator gets two half-second clips, Default and UpgradeAvailable.
		bar.iconAnimator = GameAssets.AnimatorWith(bar.iconRenderer.gameObject, GameAssets.Clip("Default", 0.5f), GameAssets.Clip("UpgradeAvailable", 0.5f));
		// Every public field of type Material gets its own new material, named after the field.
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
		display.specialTimer = GameAssets.Text("Timer", display.specialObject.transform);
		display.priceTag = GameAssets.Object("PriceTag", display.transform);
		display.priceText = GameAssets.Text("Price", display.priceTag.transform);
		display.levelText = GameAssets.Text("Level", display.transform);
		display.lockedIcon = GameAssets.Object("Locked", display.transform);
		display.lockedIconName = GameAssets.Text("LockedName", display.lockedIcon.transform);
		display.tickIcon = GameAssets.Object("Tick", display.transform);
		display.upgradeIconRenderer = MapAssets.Quad("UpgradeIcon", display.transform);
		display.backgroundRenderers = new Renderer[] { MapAssets.Quad("Background", display.transform) };
		// These four material fields all share one Material instance.
		display.upgradeNotAvailabeMaterial = display.upgradeAvailableMaterial = display.upgradeAffordableMaterial = display.lockedMaterial = new Material((Shader)null);
		display.rarityDefinitions = Rarities();
		display.weaponTier = GameAssets.Text("Tier", display.transform);
		display.teirIcon = MapAssets.Quad("TierIcon", display.transform);
		return display;
	}

	static void BuildDailyBlueprintsPopup(GameObject go)
	{
		var popup = go.AddComponent<DailyBlueprintsPopup>();
		popup.background = MapAssets.Bubble(go);
		var content = popup.background.content;
		// The display is raised 0.5 above the content's centre, with the bar and the title added
		// beside it.
		popup.weaponDisplay = WeaponDisplay(content);
		popup.weaponDisplay.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		popup.weaponTitle = GameAssets.Text("Title", content);
		popup.partsCounter = GameAssets.Text("PartsCounter", content);
		popup.partsBar = Bar(content);
		// The buy-one and buy-all buttons are placed at x = ∓2.2, and each has its own text and
		// price labels.
		var buyOne = MenuAssets.Button("BuyOneButton", content, new Vector3(-2.2f, -2.2f, 0f), new Vector2(4f, 1.2f), popup, "TryBuyOne");
		popup.buyOneText = GameAssets.Text("Text", buyOne.transform);
		popup.buyOnePrice = GameAssets.Text("Price", buyOne.transform);
		var buyAll = MenuAssets.Button("BuyAllButton", content, new Vector3(2.2f, -2.2f, 0f), new Vector2(4f, 1.2f), popup, "TryBuyAll");
		popup.buyAllText = GameAssets.Text("Text", buyAll.transform);
		popup.buyAllPrice = GameAssets.Text("Price", buyAll.transform);
		popup.dismissButton = MenuAssets.Button("DismissButton", go.transform, new Vector3(4f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss").gameObject;
	}
}
