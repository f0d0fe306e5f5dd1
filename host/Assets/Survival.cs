// The host's survival assets: the GameModeController and SurvivalLevels spawned at boot (SurvivalLevels holds the
// day's preview images and the completion and leaderboard prize offers), the "SurvivalMenu" (its play and leaderboard
// buttons), "SurvivalLoadingMenu" (the progress panel between levels) and "SurvivalProgressTally" menus, and the
// leaderboard popups with their collect and dismiss buttons.
using TMPro;
using UnityEngine;

static class SurvivalAssets
{
	/// <summary>
	/// Only looks for a GameModeController on any prefab already in c.persistent. If another asset
	/// file has registered one, this file adds nothing, and the sound below is not built either.
	/// SurvivalLevels and the menus and popups after it are always added.
	/// </summary>
	static void AddTo(GameAssets.Catalog c)
	{
		// The story run needs the same controller; it is spawned once.
		if (!c.persistent.Exists(p => p.prefab.GetComponent<GameModeController>() != null))
		{
			// The controller's deathTransitionSound is built as a child of the controller's own
			// object, so it is saved inside the same persistent prefab.
			BootAssets.Persistent(c, "GameModeController", go => go.AddComponent<GameModeController>().deathTransitionSound = Sound("DeathTransition", go.transform));
		}
		BootAssets.Persistent(c, "SurvivalLevels", BuildSurvivalLevels);
		c.menus.Add(GameAssets.Menu("SurvivalMenu", BuildSurvivalMenu));
		// The loading menu and the tally each get a panel of their own, and ProgressPanel builds
		// its own node prefabs on each call.
		c.menus.Add(GameAssets.Menu("SurvivalLoadingMenu", go => ProgressPanel(go.transform)));
		c.menus.Add(GameAssets.Menu("SurvivalProgressTally", go => go.AddComponent<SurvivalProgressTally>().survivalProgressPanel = ProgressPanel(go.transform)));
		c.popups.Add(MenuAssets.Popup("LeaderboardPopup", BuildLeaderboardPopup));
		c.popups.Add(MenuAssets.Popup("LeaderboardPrizePopup", BuildPrizePopup));
		c.popups.Add(MenuAssets.Popup("LeaderboardConsolationPopup", BuildConsolationPopup));
	}

	/// <summary>
	/// Gives the sound exactly one clip, the catalog sound of the same name. simaltaniousSounds
	/// gets an empty array rather than being left unset.
	/// </summary>
	static SoundEffectDefinition Sound(string name, Transform parent)
	{
		var sound = GameAssets.Add<SoundEffectDefinition>(name, parent);
		sound.clips = new System.Collections.Generic.List<AudioClip> { GameAssets.Sound(name) };
		sound.simaltaniousSounds = new SoundEffectDefinition[0];
		return sound;
	}

	/// <summary>
	/// Shared by every Text call in this class. It is created on the first call and reused
	/// afterwards, so all these texts point at one material.
	/// </summary>
	static Material fontMaterial;

	// A text as TextMeshPro holds it: its renderer draws with the font's material.
	static TextMeshPro Text(string name, Transform parent)
	{
		var text = GameAssets.Text(name, parent);
		// The assignment inside ?? runs only while the field is null, so Shader.Find and new
		// Material happen once.
		text.fontSharedMaterial = fontMaterial ?? (fontMaterial = new Material(Shader.Find("TextMeshPro/Distance Field")) { name = "LiberationSans SDF Material" });
		return text;
	}

	/// <summary>
	/// Builds one RarityGraphicDefinition per ItemRarity value, in the order Enum.GetValues returns
	/// them. Index i matches the value at that position.
	/// </summary>
	static RaritySettings Rarity(Transform parent)
	{
		var settings = GameAssets.Add<RaritySettings>("RaritySettings", parent);
		var rarities = (ItemRarity[])System.Enum.GetValues(typeof(ItemRarity));
		settings.graphicDefinitions = new RarityGraphicDefinition[rarities.Length];
		for (int i = 0; i < rarities.Length; i++)
		{
			var definition = GameAssets.Add<RarityGraphicDefinition>(rarities[i].ToString(), settings.transform);
			// The tint moves from white toward magenta by a quarter per index: i = 0 is white, i =
			// 2 is halfway, i = 4 is full magenta. Color.Lerp clamps, so any index past 4 stays
			// magenta.
			definition.textGradient = new VertexGradient(Color.Lerp(Color.white, Color.magenta, i * 0.25f));
			// The string id is "ID_" followed by the value's name in upper case.
			definition.stringID = "ID_" + rarities[i].ToString().ToUpper();
			settings.graphicDefinitions[i] = definition;
		}
		settings.greyScale = new VertexGradient(Color.grey);
		return settings;
	}

	/// <summary>
	/// Builds the hierarchy Mount, then Pivot, then Icon, then Primary and Secondary. mount.mount
	/// is the Icon node, not the pivot, and the icon bounds are a unit cube at the origin.
	/// </summary>
	static WeaponUIMount Mount(Transform parent)
	{
		var mount = GameAssets.Add<WeaponUIMount>("Mount", parent);
		mount.outlineMaterial = LoadoutAssets.Mat("Outline");
		mount.iconBounds = new Bounds(Vector3.zero, Vector3.one);
		var pivot = GameAssets.Object("Pivot", mount.transform).transform;
		mount.mount = GameAssets.Object("Icon", pivot).transform;
		mount.primaryMount = GameAssets.Object("Primary", mount.mount).transform;
		mount.secondaryMount = GameAssets.Object("Secondary", mount.mount).transform;
		return mount;
	}

	/// <summary>
	/// The mount, the tier text and the rarity settings are all children of the item. Each case
	/// therefore carries its own RaritySettings.
	/// </summary>
	static CaseMenuItemSimple Case(string name, Transform parent)
	{
		var item = GameAssets.Add<CaseMenuItemSimple>(name, parent);
		item.uiMount = Mount(item.transform);
		item.caseTier = Text("Tier", item.transform);
		item.raritySettings = Rarity(item.transform);
		return item;
	}

	/// <summary>
	/// The purchase id equals the object name. Its price is zero gems, and canRepeat lets the offer
	/// be taken more than once.
	/// </summary>
	static LeaderboardPrizeOffer Offer(string name, Transform parent)
	{
		var offer = GameAssets.Add<LeaderboardPrizeOffer>(name, parent);
		offer.canRepeat = true;
		offer.inAppPurchase = offer.gameObject.AddComponent<InAppPurchase>();
		offer.inAppPurchase.id = name;
		offer.inAppPurchase.currencyType = CurrencyType.VirtualCurrency;
		offer.inAppPurchase.virtualCurrencyId = StatID.CurrencyGems;
		offer.inAppPurchase.virtualCurrencyPrice = 0;
		offer.raritySettings = Rarity(offer.transform);
		return offer;
	}

	/// <summary>
	/// ConvertAll keeps the order of runs, so the textures run from SurvivalOcean at index 0 to
	/// SurvivalMixed at index 5. Each texture is 256 by 128.
	/// </summary>
	static void BuildSurvivalLevels(GameObject go)
	{
		var levels = go.AddComponent<SurvivalLevels>();
		string[] runs = { "Ocean", "Jungle", "AlpineRail", "Rocketbase", "Moon", "Mixed" };
		levels.previewImages = System.Array.ConvertAll(runs, run => (Texture)new Texture2D(256, 128) { name = "Survival" + run });
		// The two offers are children of the SurvivalLevels object, so they persist with it.
		levels.survivalCompletionPrize = Offer("SurvivalCompletionPrize", go.transform);
		levels.survivalLeaderboardPrize = Offer("SurvivalLeaderboardPrize", go.transform);
	}

	static void BuildSurvivalMenu(GameObject go)
	{
		var menu = go.AddComponent<SurvivalMenu>();
		var t = go.transform;
		menu.previewImage = GameAssets.Add<MeshRenderer>("PreviewImage", t);
		menu.previewImage.sharedMaterial = LoadoutAssets.Mat("SurvivalPreview");
		menu.levelsName = Text("LevelsName", t);
		menu.levelsCount = Text("LevelsCount", t);
		menu.timer = Text("Timer", t);

		// Each prize case sits under its group object, so showing or hiding PrizeToday or
		// PrizeTomorrow shows or hides its case too.
		menu.prizeToday = GameAssets.Object("PrizeToday", t);
		menu.completionPrize = Case("CompletionPrize", menu.prizeToday.transform);
		menu.prizeTomorrow = GameAssets.Object("PrizeTomorrow", t);
		menu.nextCompletionPrize = Case("NextCompletionPrize", menu.prizeTomorrow.transform);

		menu.leaderboardPosition = Text("LeaderboardPosition", t);
		menu.leaderboardBestScore = Text("LeaderboardBestScore", t);
		menu.leaderboardOnline = GameAssets.Object("LeaderboardOnline", t);
		menu.leaderboardOffline = GameAssets.Object("LeaderboardOffline", t);
		menu.leaderboardTargetOnline = GameAssets.Object("LeaderboardTargetOnline", t);
		menu.leaderboardTargetOffline = GameAssets.Object("LeaderboardTargetOffline", t);
		// The compete-online tempter is parented to the offline target group, not the online one.
		menu.competeOnlinePrizeTempter = Case("CompeteOnlinePrize", menu.leaderboardTargetOffline.transform);

		// Each of the three targets has a prize case and an animator. Each animator object gets
		// its own "Place" and "Score" texts, which share names and differ only by parent.
		var targets = menu.leaderboardTargetOnline.transform;
		menu.targetPrize1 = Case("TargetPrize1", targets);
		menu.targetPrize2 = Case("TargetPrize2", targets);
		menu.targetPrize3 = Case("TargetPrize3", targets);
		menu.leaderboardTargetAnimator1 = TargetAnimator("Target1", targets, "Loop1");
		menu.leaderboardTargetAnimator2 = TargetAnimator("Target2", targets, "Loop2");
		menu.leaderboardTargetAnimator3 = TargetAnimator("Target3", targets, "Loop3");
		menu.leaderboardTargetPlace1 = Text("Place", menu.leaderboardTargetAnimator1.transform);
		menu.leaderboardTargetPlace2 = Text("Place", menu.leaderboardTargetAnimator2.transform);
		menu.leaderboardTargetPlace3 = Text("Place", menu.leaderboardTargetAnimator3.transform);
		menu.leaderboardTargetScore1 = Text("Score", menu.leaderboardTargetAnimator1.transform);
		menu.leaderboardTargetScore2 = Text("Score", menu.leaderboardTargetAnimator2.transform);
		menu.leaderboardTargetScore3 = Text("Score", menu.leaderboardTargetAnimator3.transform);

		// The play button shows the run's price or that it is free.
		var play = MenuAssets.Button("PlayButton", t, new Vector3(0f, -3.5f, 0f), new Vector2(4f, 1.5f), menu, "TryStartSurvival");
		// PayButton and FreeIcon are both children of the play button.
		menu.payButton = GameAssets.Object("PayButton", play.transform);
		menu.freeIcon = GameAssets.Object("FreeIcon", play.transform);
		// Sits to the right of the play button at x = 5, with a size of 3 by 1.5, and calls
		// ShowLeaderboard.
		MenuAssets.Button("LeaderboardButton", t, new Vector3(5f, -3.5f, 0f), new Vector2(3f, 1.5f), menu, "ShowLeaderboard");
		// The energy and gem icons hang under PayButton, so hiding PayButton hides both.
		menu.energyIcon = GameAssets.Object("EnergyIcon", menu.payButton.transform);
		menu.gemIcon = GameAssets.Object("GemIcon", menu.payButton.transform);
		// Saved hidden, as the map is: the menu's OnEnable (which selects the survival mode) waits until it is shown.
		go.SetActive(false);
	}

	/// <summary>
	/// The animator gets a 0.5 "Default" clip and a 1-long clip named after the trigger. A trigger
	/// of that same name is registered, so "Loop2" names both the clip and the trigger that plays
	/// it.
	/// </summary>
	static Animator TargetAnimator(string name, Transform parent, string trigger)
	{
		var go = GameAssets.Object(name, parent);
		var animator = GameAssets.AnimatorWith(go, GameAssets.Clip("Default", 0.5f), GameAssets.Clip(trigger, 1f, true));
		((AnimatorControllerStandIn)animator.runtimeAnimatorController).AddTrigger(trigger);
		return animator;
	}

	/// <summary>
	/// Each call makes a new prefab. clipLength sets the complete, selected, failed and
	/// connector-fill clips, while the three default-state clips are fixed at 0.1. All seven clips
	/// are handed to one animator.
	/// </summary>
	static SurvivalLevelNode Node(string name, float clipLength)
	{
		return GameAssets.Prefab(name, go =>
		{
			var node = go.AddComponent<SurvivalLevelNode>();
			node.levelCounter = Text("Counter", go.transform);
			node.background = GameAssets.Add<MeshRenderer>("Background", go.transform);
			node.background.sharedMaterial = LoadoutAssets.Mat("NodeBackground");
			// The connector hangs under ConnectorPivot, so turning the pivot swings the connector
			// around the node.
			node.connector = GameAssets.Add<MeshRenderer>("Connector", GameAssets.Object("ConnectorPivot", go.transform).transform);
			node.connector.sharedMaterial = LoadoutAssets.Mat("NodeConnector");
			node.completeAnimation = GameAssets.Clip("Complete", clipLength);
			node.selectedAnimation = GameAssets.Clip("Selected", clipLength);
			node.failedAnimation = GameAssets.Clip("Failed", clipLength);
			node.defaultFilled = GameAssets.Clip("DefaultFilled", 0.1f);
			node.defaultSelected = GameAssets.Clip("DefaultSelected", 0.1f);
			node.defaultUnfilled = GameAssets.Clip("DefaultUnfilled", 0.1f);
			node.connectorFillClip = GameAssets.Clip("ConnectorFill", clipLength);
			node.Animator = GameAssets.AnimatorWith(go, node.defaultUnfilled, node.defaultFilled, node.defaultSelected,
				node.completeAnimation, node.selectedAnimation, node.failedAnimation, node.connectorFillClip);
			// All three sounds are built as children of the node through Sound, each with a single
			// clip of the same name.
			node.completeSound = Sound("LevelCompleteSound", go.transform);
			node.selectedSound = Sound("LevelSelectedSound", go.transform);
			node.failedSound = Sound("LevelFailedSound", go.transform);
		}).GetComponent<SurvivalLevelNode>();
	}

	/// <summary>
	/// The panel holds a plain and a boss node prefab, both with clip length 1, plus a Center
	/// transform and the two titles.
	/// </summary>
	static SurvivalProgressPanel ProgressPanel(Transform parent)
	{
		var panel = GameAssets.Add<SurvivalProgressPanel>("SurvivalProgressPanel", parent);
		panel.levelNodePrefab = Node("SurvivalLevelNode", 1f);
		panel.bossLevelNodePrefab = Node("SurvivalBossLevelNode", 1f);
		panel.centerTransform = GameAssets.Object("Center", panel.transform).transform;
		panel.completeTitle = GameAssets.Object("CompleteTitle", panel.transform);
		panel.failedTitle = GameAssets.Object("FailedTitle", panel.transform);
		return panel;
	}

	static void BuildLeaderboardPopup(GameObject go)
	{
		var popup = go.AddComponent<LeaderboardPopup>();
		popup.menuContent = GameAssets.Object("Content", go.transform).transform;
		// The dismiss button sits at the top right, at (4, 3), with a size of 1 by 1, and calls
		// the popup's Dismiss.
		MenuAssets.Button("DismissButton", go.transform, new Vector3(4f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss");
	}

	static void BuildPrizePopup(GameObject go)
	{
		var popup = go.AddComponent<LeaderboardPrizePopup>();
		popup.mount = Mount(go.transform);
		popup.prizeText = Text("Prize", go.transform);
		popup.modeRound = Text("ModeRound", go.transform);
		popup.positionText = Text("Position", go.transform);
		popup.popOnSound = Sound("PopOn", go.transform);
		// Collect sits below the centre at (0, -2.5) with a size of 3 by 1 and calls OnCollect.
		// Dismiss matches the leaderboard popup's button.
		MenuAssets.Button("CollectButton", go.transform, new Vector3(0f, -2.5f, 0f), new Vector2(3f, 1f), popup, "OnCollect");
		MenuAssets.Button("DismissButton", go.transform, new Vector3(4f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss");
	}

	static void BuildConsolationPopup(GameObject go)
	{
		var popup = go.AddComponent<LeaderboardConsolationPopup>();
		popup.modeRound = Text("ModeRound", go.transform);
		popup.positionText = Text("Position", go.transform);
		popup.speechText = Text("Speech", go.transform);
		popup.coinSpawn = GameAssets.Object("CoinSpawn", go.transform).transform;
		// The coin prefab is built on each call and carries only a Coin component. Coins appear at
		// the CoinSpawn child.
		popup.coinPrefab = GameAssets.Prefab("Coin", coin => coin.AddComponent<Coin>()).GetComponent<Coin>();
		popup.popOnSound = Sound("PopOn", go.transform);
		MenuAssets.Button("CollectButton", go.transform, new Vector3(0f, -2.5f, 0f), new Vector2(3f, 1f), popup, "OnCollect");
		MenuAssets.Button("DismissButton", go.transform, new Vector3(4f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss");
	}
}
