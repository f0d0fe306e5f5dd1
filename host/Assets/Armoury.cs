// The host's armoury assets: the armoury items as the game loads them (prefabs under Resources "ArmouryItems"),
// the LoadoutManager, the "ArmouryMenu" and "CostumeMenu" menus with their buttons, the weapon popups and the armoury's
// avatar, which wears the equipped kevlar and helmet (HeroCostume). Named to follow BootAssets, so boot's managers
// spawn first.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the armoury's game data and UI at load time: rarity prefabs, one registered item prefab
/// per weapon, kevlar and helmet, the persistent LoadoutManager, the armoury and costume menus, and
/// the weapon popups. AddTo creates the items first, so the defaults it picks can go to
/// LoadoutManager and the item prefabs can go to the cards and popups built after them. Each weapon
/// that names an unlocking mission is kept in a static list, and each process start resolves those
/// names to level definitions. Materials are cached by name and shared across every builder here
/// and in Billing.cs. Mesh builders give every visual a box of the requested size.
/// </summary>
static class LoadoutAssets
{
	// The item list is game data the code does not hold: a plain working set, two weapons of each rarity (the first is
	// the default weapon), two kevlars and two helmets. Weapons: id, category, rarity, mission that unlocks the
	// blueprint, the combat weapon prefab it equips, price in gems when it can be bought outright (0: blueprints only).
	static readonly (string id, WeaponCategory category, ItemRarity tier, string mission, WeaponId weapon, int gems)[] weapons =
	{
		("USP", WeaponCategory.Pistol, ItemRarity.Standard, "Beach01", WeaponId.Pistol, 0),
		("MP5", WeaponCategory.SubMachineGun, ItemRarity.Standard, "Beach01", WeaponId.M4, 0),
		("SHOTGUN", WeaponCategory.Shotgun, ItemRarity.Heroic, "Ocean03", WeaponId.Shotgun, 0),
		("M4", WeaponCategory.Assault, ItemRarity.Heroic, "Ocean05", WeaponId.M4, 250),
		("SNIPER_RIFLE", WeaponCategory.Sniper, ItemRarity.Epic, "Jungle01", WeaponId.Bow, 0),
		("GRENADE_LAUNCHER", WeaponCategory.Heavy, ItemRarity.Epic, "Jungle05", WeaponId.GrenadeLauncher, 0),
		("MINIGUN", WeaponCategory.Heavy, ItemRarity.Elite, "AlpineRail01", WeaponId.M4, 800),
		("LIGHTNING_RIFLE", WeaponCategory.Sniper, ItemRarity.Elite, "Moon01", WeaponId.LightningGun, 0),
	};

	/// <summary>
	/// Pairs each item that has an unlocking mission with that mission's name. Item fills it, and
	/// only weapons pass a mission. The processStart hook reads it to set missionRequired.
	/// </summary>
	static readonly List<(InventoryItem item, string mission)> missions = new List<(InventoryItem, string)>();
	/// <summary>
	/// Material cache keyed by name, filled lazily by Mat. Every caller asking for the same name
	/// gets the same instance, so editing one changes it everywhere.
	/// </summary>
	static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();

	static void AddTo(GameAssets.Catalog c)
	{
		// One definition per rarity tier, shared by every weapon card and by the weapon popup.
		var rarities = new RarityGraphicDefinition[4];
		for (int i = 0; i < rarities.Length; i++)
		{
			// For example, the ItemRarity value named Epic gives the prefab "RarityEpic", the icon
			// material "RarityIconEPIC" and the ids "ID_EPIC" and "PLURAL_RARITY_EPIC".
			string tier = ((ItemRarity)i).ToString().ToUpper();
			rarities[i] = GameAssets.Prefab("Rarity" + (ItemRarity)i, go =>
			{
				var rarity = go.AddComponent<RarityGraphicDefinition>();
				rarity.iconMaterial = Mat("RarityIcon" + tier);
				rarity.textGradient = new VertexGradient(Color.white);
				rarity.stringID = "ID_" + tier;
				rarity.pluralID = "PLURAL_RARITY_" + tier;
			}).GetComponent<RarityGraphicDefinition>();
		}

		// Stays null until the first weapon is built, and that first weapon becomes the loadout's
		// default.
		WeaponItem defaultWeapon = null;
		foreach (var w in weapons)
		{
			var weapon = Item<WeaponItem>(w.id, w.tier, w.mission, item =>
			{
				item.weaponCategory = w.category;
				// The combat prefab comes from CombatAssets.Weapons indexed by the table's
				// WeaponId, so several items can share one combat weapon.
				item.weaponPrefab = CombatAssets.Weapons[w.weapon];
				item.damage.maxScalar = 3f;
				item.damage.rounding = WeaponStat.Rounding.Round;
				item.damage.headingId = "ID_WEAPON_STAT_DAMAGE";
				item.bulletsPerSecond.maxScalar = 1.5f;
				item.bulletsPerSecond.headingId = "ID_WEAPON_STAT_RATE_OF_FIRE";
				item.capacity.maxScalar = 2f;
				item.capacity.rounding = WeaponStat.Rounding.Round;
				item.capacity.headingId = "ID_WEAPON_STAT_CAPACITY";
				// Hides the stats and attributes this working set doesn't use from the stat
				// panels.
				item.bulletVelocity.showStat = item.chargeTime.showStat = false;
				item.burst.showStat = item.powerWeapon.showStat = item.isSeeker.showStat = item.grenadeLauncher.showStat = false;
				// The scope attribute is listed only on sniper-category weapons. It still gets an
				// unlock level and icon on every weapon, two lines below.
				item.scope.showStat = w.category == WeaponCategory.Sniper;
				Attribute(item.scope, 1, "ID_WEAPON_ATTRIBUTE_SCOPE");
				Attribute(item.headshot1, 3, "ID_WEAPON_ATTRIBUTE_HEADSHOT_1");
				// The second headshot attribute unlocks only at the weapon's top level.
				Attribute(item.headshot2, item.MaxLevel, "ID_WEAPON_ATTRIBUTE_HEADSHOT_2");
				// A weapon is sold for gems only when the table gives a price. Here that is M4
				// (250) and MINIGUN (800); the others come from blueprints alone.
				item.canBePurchased = w.gems > 0;
				item.price = w.gems;
			});
			// Trace: for USP defaultWeapon is still null, so USP is unlocked by default and
			// becomes the default. Every later weapon sees a non-null default and gets false.
			weapon.unlockedByDefault = defaultWeapon == null;
			defaultWeapon = defaultWeapon ?? weapon;
		}

		// Only the heroic kevlar's chest piece is given this avatar; the standard kevlar gets
		// null.
		var avatar = GameAssets.Prefab("CommandoAvatar", go =>
		{
			var heroAvatar = go.AddComponent<HeroAvatar>();
			heroAvatar.avatar = GameAssets.Object("Body", go.transform);
			HeroAssets.Rig(heroAvatar.avatar, Mat("CommandoBody"));
			heroAvatar.animationController = HeroAssets.AnimatorController;
		}).GetComponent<HeroAvatar>();
		var defaultKevlar = Kevlar("JUNGLE_KEVLAR", ItemRarity.Standard, null);
		Kevlar("DESERT_KEVLAR", ItemRarity.Heroic, avatar);
		var defaultHelmet = Helmet("JUNGLE_HELMET", ItemRarity.Standard);
		Helmet("DESERT_HELMET", ItemRarity.Heroic);
		// The standard kevlar and helmet are owned from the start, as the first weapon is. They
		// are also the defaults handed to LoadoutManager.
		defaultKevlar.unlockedByDefault = defaultHelmet.unlockedByDefault = true;

		// The closure captures the three defaults chosen above, so the items have to be built
		// before this runs.
		BootAssets.Persistent(c, "LoadoutManager", go =>
		{
			var loadout = go.AddComponent<LoadoutManager>();
			loadout.defaultWeapon = defaultWeapon;
			loadout.defaultKevlar = defaultKevlar;
			loadout.defaultHelmet = defaultHelmet;
		});

		// One offer prefab shared by every weapon card. It is paid in virtual currency and can be
		// bought again.
		var purchaseOffer = GameAssets.Prefab("WeaponPurchaseOffer", go =>
		{
			var offer = Defaults(go.AddComponent<WeaponOffer>());
			offer.inAppPurchase = Defaults(go.AddComponent<InAppPurchase>());
			offer.inAppPurchase.currencyType = CurrencyType.VirtualCurrency;
			offer.canRepeat = true;
		}).GetComponent<WeaponOffer>();
		// The card prefab that ArmouryMenu instantiates for each weapon; it shares the rarity
		// definitions and the purchase offer.
		var element = GameAssets.Prefab("WeaponCarouselElement", go => CarouselElement(go, rarities, purchaseOffer)).GetComponent<InventoryItemCarouselElement>();

		// The armoury's companion tells of cases to open before a mission, in a speech bubble.
		var bubble = GameAssets.Prefab("ArmourySpeechBubble", go =>
		{
			var speech = Defaults(go.AddComponent<SpeechBubble>());
			speech.onAnimation = GameAssets.Clip("SpeechBubbleOn", 0.3f);
			speech.offAnimation = GameAssets.Clip("SpeechBubbleOff", 0.3f);
			speech.animator = GameAssets.AnimatorWith(go, speech.onAnimation, speech.offAnimation);
			speech.scaleNode = GameAssets.Object("Scale", go.transform).transform;
			speech.bubble = GameAssets.Object("Bubble", speech.scaleNode).transform;
			speech.speechText = GameAssets.Text("Text", speech.bubble);
			speech.background = MonetisationAssets.Bubble("Background", speech.bubble, speech.speechText.transform);
		}).GetComponent<SpeechBubble>();
		// The armoury screen: it gets the card prefab, the item counter and the tutorial bubble,
		// then its layout, built in the steps below.
		c.menus.Add(GameAssets.Menu("ArmouryMenu", go =>
		{
			var armoury = Defaults(go.AddComponent<ArmouryMenu>());
			armoury.weaponCarouselElementPrefab = element;
			armoury.itemCounter = GameAssets.Text("ItemCounter", go.transform);
			armoury.tutorialBubblePrefab = bubble;
			// The weapon cards in a list that a finger drags, down the left of the screen.
			armoury.scrollingMenu = Defaults(MenuAssets.ScrollingList("WeaponList", go.transform, new Vector3(-6.5f, 0.5f, 0f), new Vector2(3.6f, 7.5f)));
			// The list's drag-scroll component starts from empty serialized values, like the list
			// itself.
			Defaults(armoury.scrollingMenu.dragScroll);
			// The reward case slots and the mayhem meter over them.
			ProgressAssets.CaseSlots(go.transform).transform.localPosition = new Vector3(0f, -4f, 0f);
			// Back to the title, the store and the settings in the top bar; the costume menu and play (the map) below.
			var helpers = go.AddComponent<MMUIHelpers>();
			MenuAssets.Button("BackButton", go.transform, new Vector3(-7.5f, 4f, 0f), new Vector2(1.5f, 1.5f), helpers, "MainMenu");
			MenuAssets.Button("StoreButton", go.transform, new Vector3(5.5f, 4f, 0f), new Vector2(1.5f, 1.5f), helpers, "DisplayShopMenu");
			MenuAssets.Button("SettingsButton", go.transform, new Vector3(7.5f, 4f, 0f), new Vector2(1.5f, 1.5f), helpers, "DisplaySettingsMenu");
			MenuAssets.Button("CostumeButton", go.transform, new Vector3(-7f, -4f, 0f), new Vector2(3f, 1.5f), armoury, "ShowCostumeMenu");
			MenuAssets.Button("PlayButton", go.transform, new Vector3(7f, -4f, 0f), new Vector2(3f, 1.5f), armoury, "TryStartMission");
			MonetisationAssets.FreeCurrencyAdButton(go.transform);
		}));
		// The costume screen. The helmet and kevlar name labels are filled by CostumeMenu.
		c.menus.Add(GameAssets.Menu("CostumeMenu", go =>
		{
			var costume = go.AddComponent<CostumeMenu>();
			costume.helmetName = GameAssets.Text("HelmetName", go.transform);
			costume.kevlarName = GameAssets.Text("KevlarName", go.transform);
			// The next helmet and kevlar to try on, the buy button of the one on trial, and back to the armoury.
			MenuAssets.Button("NextHelmetButton", go.transform, new Vector3(6f, 2f, 0f), new Vector2(3f, 1.2f), costume, "NextHelmet");
			MenuAssets.Button("NextKevlarButton", go.transform, new Vector3(6f, 0f, 0f), new Vector2(3f, 1.2f), costume, "NextKevlar");
			// The price label sits under the buy button's object, so hiding the button also hides
			// its price.
			costume.buyButton = MenuAssets.Button("BuyButton", go.transform, new Vector3(6f, -3f, 0f), new Vector2(3f, 1.2f), costume, "BuyItemOnTrial").gameObject;
			costume.buyPrice = GameAssets.Text("Price", costume.buyButton.transform);
			// The back button targets a UIHelper added to this menu, not the armoury's components.
			MenuAssets.Button("BackButton", go.transform, new Vector3(-7.5f, 4f, 0f), new Vector2(1.5f, 1.5f), go.AddComponent<UIHelper>(), "PopTransitionMenu");
		}));
		// The weapon popup shows the same rarity definitions as the cards.
		c.popups.Add(MenuAssets.Popup("WeaponItemPopup", go => WeaponPopup(go, rarities)));
		// UpgradeDisplay builds this standalone popup and also the weapon display nested inside
		// the weapon popup.
		c.popups.Add(MenuAssets.Popup("WeaponUpgradePopup", go => UpgradeDisplay(go)));

		c.menuScene.Add(() =>
		{
			// The armoury's avatar is the hero on the podium (LevelAssets): it wears the equipped kevlar and helmet, and its
			// companion talks.
			// The armoury button's badge counts the weapon upgrades the player can afford.
			var badge = Defaults(GameAssets.Add<WeaponsUpgradeBadge>("ArmouryButtonBadge"));
			badge.counter = GameAssets.Text("Counter", badge.transform);
			badge.activation = GameAssets.Object("Activation", badge.transform);
		});

		c.processStart.Add(() =>
		{
			// The level definitions are made afresh in each process; the item prefabs point at them.
			foreach (var link in missions)
			{
				// The prefab's missionRequired is set again at each process start from the stored
				// mission name.
				link.item.missionRequired = LevelController.GetLevelDefinition(link.mission);
			}
		});
	}

	// An item prefab registered where LoadoutManager loads them (Resources.LoadAll("ArmouryItems")).
	static T Item<T>(string id, ItemRarity tier, string mission, Action<T> build) where T : InventoryItem
	{
		// The build callback sets the common item fields first, then calls the caller's build. A
		// caller can therefore overwrite any of those common fields.
		var prefab = GameAssets.Prefab(id, go =>
		{
			var item = Defaults(go.AddComponent<T>());
			item.ItemId = id;
			item.tier = tier;
			// The priority is the count of prefabs that LoadAll finds under "ArmouryItems" when
			// this build runs.
			item.uiPriority = Resources.LoadAll<GameObject>("ArmouryItems").Length;
			// The four tier icons come in the order STANDARD, HEROIC, EPIC, ELITE. They are cached
			// materials, so every item shares the same four.
			item.tierIcons = new[] { Mat("RarityIconSTANDARD"), Mat("RarityIconHEROIC"), Mat("RarityIconEPIC"), Mat("RarityIconELITE") };
			build?.Invoke(item);
		});
		Engine.RegisterResource("ArmouryItems/" + id, prefab);
		// The component on the registered prefab is the one stored for mission linking and
		// returned to the caller.
		var registered = prefab.GetComponent<T>();
		// Costume items pass a null mission and are never linked to a level.
		if (mission != null)
		{
			missions.Add((registered, mission));
		}
		return registered;
	}

	// Costumes are bought for gems in the costume menu; reward cases give weapon blueprints, the only ones that mount.
	static KevlarItem Kevlar(string id, ItemRarity tier, HeroAvatar avatar)
	{
		// Builds three pieces (chest, hip and spine), each named after the item so each gets its
		// own materials. For example, DESERT_KEVLAR gets "DESERT_KEVLARKevlar",
		// "DESERT_KEVLARPants" and "DESERT_KEVLARNaked".
		return Item<KevlarItem>(id, tier, null, item =>
		{
			item.kevlar = Piece("Kevlar", item.transform, id, HeroAttachPointId.Chest);
			item.kevlar.heroAvatar = avatar;
			item.pants = Piece("Pants", item.transform, id, HeroAttachPointId.Hip);
			item.naked = Piece("Naked", item.transform, id, HeroAttachPointId.Spine);
			item.price = 100;
			item.canAppearInRewardCase = false;
		});
	}

	static HelmetItem Helmet(string id, ItemRarity tier)
	{
		return Item<HelmetItem>(id, tier, null, item =>
		{
			// A helmet has a single head piece, and it costs half the price of a kevlar.
			item.helmet = Piece("Helmet", item.transform, id, HeroAttachPointId.Head);
			item.price = 50;
			item.canAppearInRewardCase = false;
		});
	}

	// An armour piece: the look it gives the hero and the piece that flies off when it is shot away.
	static ArmourPiece Piece(string name, Transform item, string itemId, HeroAttachPointId attachPoint)
	{
		var piece = Defaults(GameAssets.Add<ArmourPiece>(name, item));
		// The material key is the item id plus the piece name. The hero look and the fly-off copy
		// below share that cached material.
		piece.material = Mat(itemId + name);
		piece.heroMesh = Box(new Vector3(0.5f, 0.5f, 0.5f));
		// The piece both attaches to and flies off from the same attach point.
		piece.attachPoint = piece.flyFromSpawnPoint = attachPoint;
		piece.renderers = new Renderer[] { Model("Model", piece.transform, Vector3.one * 0.4f, itemId + name) };
		// The fly-off prefab gets a Rigidbody, so physics moves the dropped piece.
		piece.flyOffEffect = GameAssets.Prefab(itemId + name + "FlyOff", go =>
		{
			go.AddComponent<Rigidbody>();
			Model("Model", go.transform, Vector3.one * 0.4f, itemId + name);
		});
		return piece;
	}

	static void Attribute(WeaponAttribute attribute, int unlockLevel, string headingId)
	{
		// The icon material is keyed by the heading id, so each attribute heading has its own
		// icon.
		attribute.unlockLevel = unlockLevel;
		attribute.headingId = headingId;
		attribute.icon = Mat(headingId);
	}

	// A weapon card of the armoury's list: icon, blueprint bar, price tag and rarity.
	static void CarouselElement(GameObject go, RarityGraphicDefinition[] rarities, WeaponOffer purchaseOffer)
	{
		// The ScrollingMenuElement is added before the card, so the card can reference it.
		var menuElement = Defaults(go.AddComponent<ScrollingMenuElement>());
		var card = Defaults(go.AddComponent<InventoryItemCarouselElement>());
		card.menuElement = menuElement;
		card.purchaseOffer = purchaseOffer;
		card.backgroundRenderers = new Renderer[] { Model("Background", go.transform, new Vector3(3f, 1.5f, 0.1f), "CardBackground") };
		// A drag that starts on the card goes to the list.
		MenuAssets.Button("Tap", go.transform, Vector3.zero, new Vector2(3f, 1.5f), card, "OnClick").ignoreInputOnMove = true;
		menuElement.focusedActive = new[] { GameAssets.Object("FocusFrame", go.transform) };
		// The weapon model shows in this mount, whose hierarchy Mount builds.
		card.weaponUIMount = Mount("Icon", go.transform);
		card.bar = Bar("BlueprintBar", go.transform);
		card.specialObject = GameAssets.Object("Special", go.transform);
		card.specialTimer = GameAssets.Text("Timer", card.specialObject.transform);
		card.priceTag = GameAssets.Object("PriceTag", go.transform);
		card.priceText = GameAssets.Text("Price", card.priceTag.transform);
		card.levelText = GameAssets.Text("Level", go.transform);
		card.lockedIcon = GameAssets.Object("Locked", go.transform);
		card.lockedIconName = GameAssets.Text("LockedName", go.transform);
		card.tickIcon = GameAssets.Object("Tick", go.transform);
		card.upgradeIconRenderer = Model("UpgradeIcon", go.transform, Vector3.one * 0.3f, "UpgradeIcon");
		// There are three card upgrade states plus a locked material, matching the bar's
		// no-upgrade, available and affordable sets.
		card.upgradeNotAvailabeMaterial = Mat("CardNoUpgrade");
		card.upgradeAvailableMaterial = Mat("CardUpgradeAvailable");
		card.upgradeAffordableMaterial = Mat("CardUpgradeAffordable");
		card.lockedMaterial = Mat("CardLocked");
		card.rarityDefinitions = rarities;
		card.weaponTier = GameAssets.Text("Tier", go.transform);
		card.teirIcon = Model("TierIcon", go.transform, Vector3.one * 0.3f, "TierIcon");
		MenuAssets.LayoutTextSize(go);
	}

	// The weapon's popup: stats, blueprint bar, assemble/upgrade and equip buttons.
	static void WeaponPopup(GameObject go, RarityGraphicDefinition[] rarities)
	{
		var popup = Defaults(go.AddComponent<WeaponItemPopup>());
		// Reads the Animator already on the popup object; GetComponent returns null if there is
		// none.
		popup.menuAnimator = go.GetComponent<Animator>();
		popup.menuOff = GameAssets.Clip("WeaponItemPopupOff", 0.25f);
		// The nested display is built on a child object, so it has its own animator and mounts
		// apart from the standalone upgrade popup.
		popup.weaponDisplay = UpgradeDisplay(GameAssets.Object("WeaponDisplay", go.transform));
		popup.centerAnchor = GameAssets.Object("CenterAnchor", go.transform).transform;
		popup.panelAnchor = GameAssets.Object("PanelAnchor", go.transform).transform;
		popup.panelAnchor.localPosition = new Vector3(-3f, 0f, 0f);
		popup.leftPanel = GameAssets.Object("LeftPanel", go.transform);
		popup.rightPanel = GameAssets.Object("RightPanel", go.transform);
		var left = popup.leftPanel.transform;
		var right = popup.rightPanel.transform;
		popup.blueprintsHelp = GameAssets.Prefab("BlueprintsHelpTip", tip => GameAssets.Text("Text", tip.transform));
		popup.weaponTitle = GameAssets.Text("Title", right);
		popup.weaponTier = GameAssets.Text("Tier", right);
		popup.teirIcon = Model("TierIcon", right, Vector3.one * 0.3f, "TierIcon");
		// A copy of the cached material, so any tinting of this popup's tier background leaves the
		// shared "TierBackground" material untouched.
		popup.weaponTierBackground = new Material(Mat("TierBackground"));
		popup.weaponLevel = GameAssets.Text("Level", right);
		popup.weaponLevelCount = GameAssets.Text("LevelCount", right);
		popup.weaponLevelTotal = GameAssets.Text("LevelTotal", right);
		popup.equip = MenuAssets.Button("EquipButton", right, new Vector3(2f, -3f, 0f), new Vector2(3f, 1f), popup, "EquipWeapon").gameObject;
		popup.equipDisabled = GameAssets.Object("EquipButtonDisabled", right);
		popup.buyUpgrade = MenuAssets.Button("UpgradeButton", right, new Vector3(5.5f, -3f, 0f), new Vector2(3f, 1f), popup, "TryUpgradeWeapon").gameObject;
		popup.upgradePrice = GameAssets.Text("Price", popup.buyUpgrade.transform);
		popup.upgradeButtonText = GameAssets.Text("Text", popup.buyUpgrade.transform);
		// The locked upgrade button has the same position and size as the upgrade button, with its
		// own price and text labels.
		popup.lockedUpgrade = MenuAssets.Button("UpgradeButtonLocked", right, new Vector3(5.5f, -3f, 0f), new Vector2(3f, 1f), popup, "UpgradeWeaponHelpTip").gameObject;
		MenuAssets.Button("DismissButton", go.transform, new Vector3(8f, 4f, 0f), new Vector2(1f, 1f), popup, "Dismiss");
		popup.lockedPrice = GameAssets.Text("Price", popup.lockedUpgrade.transform);
		popup.upgradeButtonText2 = GameAssets.Text("Text", popup.lockedUpgrade.transform);
		popup.partsBar = Bar("BlueprintBar", right);
		popup.xpMultiplier = GameAssets.Text("XpMultiplier", left);
		popup.xpMultiplier2 = GameAssets.Text("XpMultiplier2", left);
		popup.xpMultiplierUpgrade = GameAssets.Text("XpMultiplierUpgrade", left);
		// Four stat rows under the left panel, each with name, value, upgrade value and icon.
		for (int i = 0; i < 4; i++)
		{
			var stat = GameAssets.Add<WeaponStatDisplay>("Stat" + i, left);
			stat.statName = GameAssets.Text("Name", stat.transform);
			stat.value = GameAssets.Text("Value", stat.transform);
			stat.upgradeValue = GameAssets.Text("Upgrade", stat.transform);
			stat.iconRenderer = Model("Icon", stat.transform, Vector3.one * 0.3f, "StatIcon");
		}
		// Three attribute rows, as many as the attributes set on each weapon above (scope and two
		// headshots).
		for (int i = 0; i < 3; i++)
		{
			var attribute = Defaults(GameAssets.Add<WeaponAttributeDisplay>("Attribute" + i, left));
			attribute.statName = GameAssets.Text("Name", attribute.transform);
			attribute.backgroundRenderer = Model("Background", attribute.transform, new Vector3(2f, 0.4f, 0.1f), "AttributeBackground");
			attribute.backgroundLocked = Mat("AttributeLocked");
			attribute.backgroundUnlocked = Mat("AttributeUnlocked");
			attribute.iconRenderer = Model("Icon", attribute.transform, Vector3.one * 0.3f, "AttributeIcon");
			attribute.tickIcon = GameAssets.Object("Tick", attribute.transform);
			attribute.lockIcon = GameAssets.Object("Lock", attribute.transform);
		}
		popup.damageStatIcon = Mat("StatDamage");
		popup.bulletsPerSecondIcon = Mat("StatRateOfFire");
		popup.capacityIcon = Mat("StatCapacity");
		popup.bulletSpeedIcon = Mat("StatBulletSpeed");
		popup.chargeTimeIcon = Mat("StatChargeTime");
		popup.tierDefinition = rarities;
	}

	// The weapon on show with its blueprint, animated by the unlock and upgrade clips.
	static WeaponUpgradePopup UpgradeDisplay(GameObject go)
	{
		var display = Defaults(go.AddComponent<WeaponUpgradePopup>());
		display.weapon = Mount("Weapon", go.transform);
		display.blueprint = Mount("Blueprint", go.transform);
		display.unlock = GameAssets.Clip("WeaponUnlock", 2f);
		display.upgrade = GameAssets.Clip("WeaponUpgrade", 2.3f);
		// The animator is built on a child object with both clips. The blueprint and weapon mounts
		// are siblings of it, not children.
		display.Animator = GameAssets.AnimatorWith(GameAssets.Object("Animation", go.transform), display.upgrade, display.unlock);
		display.screenFlash = GameAssets.Prefab("ScreenFlash", flash => Model("Flash", flash.transform, new Vector3(20f, 12f, 0.1f), "ScreenFlash"));
		return display;
	}

	static WeaponUIMount Mount(string name, Transform parent)
	{
		var mount = Defaults(GameAssets.Add<WeaponUIMount>(name, parent));
		// Hierarchy: mount, then Pivot, then Mount, then Primary and Secondary. The inner mount's
		// transform is the one exposed.
		var pivot = GameAssets.Object("Pivot", mount.transform).transform;
		mount.mount = GameAssets.Object("Mount", pivot).transform;
		mount.primaryMount = GameAssets.Object("Primary", mount.mount).transform;
		mount.secondaryMount = GameAssets.Object("Secondary", mount.mount).transform;
		// Centred bounds of 2.5 × 1.2 × 1, the box the weapon icon is meant to fit.
		mount.iconBounds = new Bounds(Vector3.zero, new Vector3(2.5f, 1.2f, 1f));
		mount.outlineMaterial = Mat("WeaponOutline");
		mount.blueprintMaterial = Mat("WeaponBlueprint");
		return mount;
	}

	static InventoryItemBar Bar(string name, Transform parent)
	{
		var bar = Defaults(GameAssets.Add<InventoryItemBar>(name, parent));
		bar.upgradeBarText = GameAssets.Text("Text", bar.transform);
		// The fill and background are equal flat boxes of 1 × 0.2 × 0.05.
		bar.fillRenderer = Model("Fill", bar.transform, new Vector3(1f, 0.2f, 0.05f), "BarFill");
		bar.backgroundRenderer = Model("Background", bar.transform, new Vector3(1f, 0.2f, 0.05f), "BarBackground");
		bar.iconRenderer = Model("Icon", bar.transform, Vector3.one * 0.3f, "BarIcon");
		// The icon and the bar each get their own animator, so the icon state and the bar fill
		// state are driven separately.
		bar.iconAnimator = GameAssets.AnimatorWith(bar.iconRenderer.gameObject, GameAssets.Clip("Default", 1f, true), GameAssets.Clip("UpgradeAvailable", 1f, true));
		bar.barAnimator = GameAssets.AnimatorWith(bar.gameObject, GameAssets.Clip("Idle", 1f, true), GameAssets.Clip("Full", 0.3f));
		bar.noUpgradeFill = Mat("BarNoUpgradeFill");
		bar.noUpgradeBackground = Mat("BarNoUpgradeBackground");
		bar.noUpgradeIcon = Mat("BarNoUpgradeIcon");
		bar.availableUpgradeFill = Mat("BarAvailableUpgradeFill");
		bar.availableUpgradeBackground = Mat("BarAvailableUpgradeBackground");
		bar.availableUpgradeIcon = Mat("BarAvailableUpgradeIcon");
		bar.affordableUpgradeFill = Mat("BarAffordableUpgradeFill");
		bar.affordableUpgradeBackground = Mat("BarAffordableUpgradeBackground");
		bar.affordableUpgradeIcon = Mat("BarAffordableUpgradeIcon");
		return bar;
	}

	// ---- small builders, also used by Billing.cs ----

	// Unity serialises empty arrays and lists, "" strings and default instances of [Serializable] classes where a
	// prefab sets nothing; components added here start the same way.
	// Serialized fields not set hold empty values, as a component added in Unity's inspector does (MapAssets.Fill).
	internal static T Defaults<T>(T component) where T : Component
	{
		MapAssets.Fill(component, 0);
		return component;
	}

	internal static Material Mat(string name)
	{
		if (!materials.TryGetValue(name, out var material))
		{
			// The first request creates an unlit material named after the key, and every later
			// request with the same name returns that instance.
			materials[name] = material = new Material(Shader.Find("MajorMayhem/Unlit")) { name = name };
		}
		return material;
	}

	internal static MeshRenderer Model(string name, Transform parent, Vector3 size, string material)
	{
		var go = GameAssets.Object(name, parent);
		// Each model gets a freshly built box mesh of the given size, not a shared one.
		go.AddComponent<MeshFilter>().sharedMesh = Box(size);
		var renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = Mat(material);
		return renderer;
	}

	static Mesh Box(Vector3 size)
	{
		var mesh = new Mesh();
		// Half extents: a size of (3, 1.5, 0.1) puts the corners at ±1.5, ±0.75 and ±0.05.
		var e = size * 0.5f;
		var v = new Vector3[8];
		for (int i = 0; i < 8; i++)
		{
			// Bit 0 of i picks the x sign, bit 1 the y sign and bit 2 the z sign. For example, i =
			// 5 (binary 101) gives (+x, −y, +z).
			v[i] = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
		}
		mesh.vertices = v;
		// Twelve triangles, two per face across six faces, using only the eight shared corners.
		mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		// Because each corner is shared by three faces, the recalculated normals are averaged
		// across those faces rather than set per face.
		mesh.RecalculateNormals();
		return mesh;
	}
}
