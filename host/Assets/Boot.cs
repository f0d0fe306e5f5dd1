// The host's boot assets: the persistent managers that InitialisationController spawns in the splash scene,
// and the menus the boot ends on ("MainMenu" over its "MainMenuBackground", "HUDSimpleMenu").
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers the persistent managers spawned at boot, and the title and HUD menus.
/// </summary>
static class BootAssets
{
	static void AddTo(GameAssets.Catalog c)
	{
		// Managers go into c.persistent in the order of these calls.
		Persistent(c, "TimeController", go => go.AddComponent<TimeController>());
		// The save manager does not load by itself on start.
		Persistent(c, "LoadSaveManager", go => go.AddComponent<LoadSaveManager>().autoLoadOnStart = false);
		Persistent(c, "RJUnbiasedTime", go => go.AddComponent<RJUnbiasedTime>());
		Persistent(c, "SessionManager", go => go.AddComponent<SessionManager>());
		Persistent(c, "QualitySettingsManager", go => go.AddComponent<QualitySettingsManager>());
		Persistent(c, "GDTYodo1SDK", go => go.AddComponent<Syvovio.GDT.GDTYodo1SDK>());
		Persistent(c, "ObjectPoolManager", go => go.AddComponent<ObjectPoolManager>());
		Persistent(c, "LayerManager", Layers);

		// The background menu is built and registered first, because MainMenu takes its UIMenu as
		// its menu background.
		var background = GameAssets.Menu("MainMenuBackground");
		c.menus.Add(background);
		c.menus.Add(GameAssets.Menu("MainMenu", go => MainMenu(go, background.GetComponent<UIMenu>())));
		c.menus.Add(GameAssets.Menu("HUDSimpleMenu"));
	}

	// The layer indices the UI and the game read (LayerManager.uiLayer, uiPopupLayer ...) and its gameplay layer masks:
	// shootables, cover and props sit on Default, the hero on Hero (the stand-in's TagManager); masks not set are empty.
	static void Layers(GameObject go)
	{
		var layers = go.AddComponent<LayerManager>();
		// GetFields() with no flags returns only public fields. Each public instance
		// ProxyLayerMask field gets a fresh, empty mask before the assignments below.
		foreach (var field in typeof(LayerManager).GetFields())
		{
			if (!field.IsStatic && field.FieldType == typeof(ProxyLayerMask))
			{
				field.SetValue(layers, new ProxyLayerMask());
			}
		}
		// LayerMask.GetMask skips names that are not defined layers, so a missing layer adds
		// nothing to a mask.
		int shootables = LayerMask.GetMask("Default");
		int danger = LayerMask.GetMask("EnemyDangerBullet");
		layers.heroShootableLayers.layerMask = shootables | danger;
		layers.autoAimLayers.layerMask = shootables | danger;
		// Auto-aim always hits only on enemy danger bullets, not on the Default layer.
		layers.autoAimAlwaysHitLayers.layerMask = danger;
		layers.comboPropLayers.layerMask = shootables;
		layers.heroLayers.layerMask = LayerMask.GetMask("Hero");
		layers.explodableLayers.layerMask = shootables;
		layers.explosionBlockingLayers.layerMask = shootables;
		// Collision effects react only to Water.
		layers.collisionFXLayers.layerMask = LayerMask.GetMask("Water");
		layers.enemyBulletObstructionLayers.layerMask = shootables;
	}

	// The title screen: tap to start (sign-in, then the map or the armoury) once the start panel's agreement is ticked,
	// settings and "more games" in the top bar, and the back button (Escape) asking to leave the game.
	static void MainMenu(GameObject go, UIMenu background)
	{
		go.GetComponent<UIMenu>().menuBackground = background;
		var menu = go.AddComponent<MainMenu>();
		menu.lightningInterval = new MinMaxValue(4f, 8f);
		menu.lightningArc = new MinMaxValue(-30f, 30f);
		menu.startGameIndicator = GameAssets.Object("StartGameIndicator", go.transform);
		var helpers = go.AddComponent<MMUIHelpers>();
		MenuAssets.Button("StartButton", go.transform, new Vector3(0f, -3f, 0f), new Vector2(8f, 2f), helpers, "StartGame");
		MonetisationAssets.StartPanel(go.transform);

		var topBar = GameAssets.Object("TopBar", go.transform);
		// The top bar hides while popups are up, except while the no-pause popup background is
		// shown.
		topBar.AddComponent<HideWhenPopupsActive>().exceptions = new List<UIMenu> { MenuAssets.PopupBackgroundNoPause.GetComponent<UIMenu>() };
		MenuAssets.Button("SettingsButton", topBar.transform, new Vector3(7.5f, 4f, 0f), new Vector2(1.5f, 1.5f), helpers, "DisplaySettingsMenu");
		menu.moreGameButton = MenuAssets.Button("MoreGameButton", topBar.transform, new Vector3(-7.5f, 4f, 0f), new Vector2(1.5f, 1.5f), helpers, "OpenMoreGame").gameObject;

		// Escape calls QuitApp on an AndroidExitGame added to this menu.
		MenuAssets.KeyButton("BackButton", go.transform, KeyCode.Escape, go.AddComponent<AndroidExitGame>(), "QuitApp");
	}

	public static void Persistent(GameAssets.Catalog c, string name, System.Action<GameObject> build)
	{
		// Every persistent prefab is marked singleton and activated.
		c.persistent.Add(new InitialisationParameters { prefab = GameAssets.Prefab(name, build), singleton = true, activated = true });
	}
}
