// The host's scene builders for scene 0 (splash, with the persistent managers that InitialisationController spawns)
// and scene 1 (the menus: the main UIMenuManager with its menus and the popup manager with its popups, the input and
// the UIFlowController).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class GameAssets
{
	static void BuildSplashScene()
	{
		var initialisation = Add<InitialisationController>("InitialisationController");
		initialisation.initialisationOrder = new List<InitialisationParameters>(Assets.persistent);

		var splashCamera = Add<Camera>("SplashCamera");
		var splash = Add<SplashScreenController>("SplashScreen");
		splash.splashOnAnimation = Clip("SplashOn", 0.5f);
		splash.splashOffAnimation = Clip("SplashOff", 0.5f);
		splash.splashIntroAnimation = Clip("SplashIntro", 1f);
		splash.animator = AnimatorWith(splash.gameObject, splash.splashOnAnimation, splash.splashOffAnimation, splash.splashIntroAnimation);
		splash.splashCamera = splashCamera;
		splash.tutorialLevelDefinition = LevelController.GetLevelDefinition(Scene.Beach01.ToString());
		splash.yodo1_splash = Object("Yodo1Splash", splash.transform);
		splash.yodo1_splash.SetActive(false);
	}

	// Scene 1 holds its own InitialisationController, as each scene of the game does: it spawns the UI (cameras, menu and
	// popup managers, input) once into the persistent controller, so the menus outlive the level scenes loaded after it.
	static void BuildMenuScene()
	{
		var initialisation = Add<InitialisationController>("InitialisationController");
		initialisation.initialisationOrder = new List<InitialisationParameters> { new InitialisationParameters { prefab = UI, singleton = true, activated = true } };

		var defaultMenu = Add<SetDefaultMenu>("SetDefaultMenu");
		defaultMenu.menu = Assets.menus.Find(m => m.name == "MainMenu").GetComponent<UIMenu>();

		foreach (var part in Assets.menuScene)
		{
			part();
		}
	}

	static GameObject ui;

	// The UI prefab: the UI camera, the main UIMenuManager with the catalog's menus, the popup manager with its popups, and
	// the input: InputManager, then UIElementManager raycasting touches through the UI camera onto the UI layers.
	static GameObject UI
	{
		get
		{
			if (ui == null)
			{
				ui = Prefab("UI", BuildUI);
			}
			return ui;
		}
	}

	static void BuildUI(GameObject root)
	{
		var uiCamera = Add<Camera>("UICamera", root.transform);
		uiCamera.tag = "UICamera";
		uiCamera.gameObject.AddComponent<DynamicResolution>();
		uiCamera.orthographic = true;
		uiCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
		uiCamera.cullingMask = LayerMask.GetMask("UI", "UIOverlay", "UIPopup");

		var manager = Add<UIMenuManager>("UIMenuManager", root.transform);
		manager.mainUIMenuManager = true;
		manager.hideAllOnStart = true;
		// The map menu sits in the UI prefab (not instanced from its own), so the input holds the map camera: saved hidden, the
		// map has no camera that a tag could find at the scene's post-load. So do the level HUDs, the menus the action callout
		// stays on.
		var map = Assets.menus.Find(m => m.name == "LevelMapMenu");
		var huds = Assets.menus.Where(m => m.name == "HUDSimpleMenu" || m.name == "HUDMenu").Select(m => m.GetComponent<UIMenu>()).ToList();
		var held = huds.Select(m => m.gameObject).Prepend(map).ToList();
		held.ForEach(m => m.transform.SetParent(manager.transform, false));
		manager.menusPrefabs = Assets.menus.Except(held).ToArray();
		manager.menus = held.Select(m => m.GetComponent<UIMenu>()).ToArray();
		manager.menuTransform = manager.transform;
		manager.AudioSource = manager.gameObject.AddComponent<AudioSource>();
		manager.mainUICamera = uiCamera;
		manager.controlEnabledCameras = new[] { uiCamera };

		var popups = Add<UIMenuManager>("UIPopupManager", root.transform);
		popups.transform.localPosition = new Vector3(0f, 0f, -2f);
		popups.mainUIMenuManager = false;
		popups.preInstanceMenus = false;
		popups.menusPrefabs = Assets.popups.ToArray();
		popups.menus = new UIMenu[0];
		popups.menuTransform = popups.transform;
		popups.AudioSource = popups.gameObject.AddComponent<AudioSource>();
		popups.mainUICamera = uiCamera;
		popups.controlEnabledCameras = new Camera[0];
		popups.gameObject.AddComponent<UIPopupMananger>();

		var input = Add<InputManager>("InputManager", root.transform);
		input.inputType = InputManager.InputType.TouchInput;
		input.totalMovedThreshold = 10;
		input.frameMovedThreshold = 1;

		var elements = Add<UIElementManager>("UIElementManager", root.transform);
		// The UI camera's elements, then those in the level's world (pickups), through the level camera found by its tag, and
		// the map's nodes through the map camera.
		elements.inputCameras = new[] { new UIElementManager.InputCameraParameters { camera = uiCamera, cameraTag = "UICamera", layers = LayerMask.GetMask("UI", "UIOverlay", "UIPopup"), raycastAllCheck = true },
			new UIElementManager.InputCameraParameters { cameraTag = "MainCamera", layers = LayerMask.GetMask("Default"), raycastAllCheck = true },
			new UIElementManager.InputCameraParameters { camera = map.GetComponentInChildren<LevelMapController>(true).mapCamera, cameraTag = "MapCamera", layers = LayerMask.GetMask("Map"), raycastAllCheck = true } };
		elements.disabledUILayer = LayerMask.GetMask("Disabled");
		elements.priorityLayers = new LayerMask[] { LayerMask.GetMask("UIPopup"), LayerMask.GetMask("UIOverlay"), LayerMask.GetMask("UI") };
		elements.uiMenuManager = manager;

		// The flow controller's instant transition (a menu shown without its transition) flashes over the menus.
		var flow = Add<UIFlowController>("UIFlowController", root.transform);
		flow.instantTransitionEffect = Prefab("InstantTransitionEffect", go =>
		{
			var effect = go.AddComponent<EffectDefinition>();
			effect.soundEffects = new SoundEffectDefinition[0];
			effect.particleEffects = new ParticleSpawnParameters[0];
			effect.spawnObject = Prefab("InstantTransitionFlash", flash =>
			{
				flash.layer = LayerMask.NameToLayer("UIOverlay");
				flash.AddComponent<MeshRenderer>();
				var recycler = flash.AddComponent<RecycleObject>();
				recycler.onEmitterLifetime = recycler.onSoundEnd = false;
				recycler.onTimeout = true;
				recycler.timeout = 0.3f;
			});
		}).GetComponent<EffectDefinition>();

		CombatAssets.ActionCallout(root.transform, huds);
	}

	// A UIMenu prefab named after its menu, with on/off transitions of the given length for each transition type.
	public static GameObject Menu(string name, System.Action<GameObject> build = null, float transitionLength = 0.25f)
	{
		return Prefab(name, go =>
		{
			var on = Clip(name + "On", transitionLength);
			var off = Clip(name + "Off", transitionLength);
			var menu = go.AddComponent<UIMenu>();
			menu.animatorComponent = AnimatorWith(go, on, off);
			((AnimatorControllerStandIn)menu.animatorComponent.runtimeAnimatorController).AddFloat("Speed", 1f);
			var types = (UIMenuManager.TransitionType[])System.Enum.GetValues(typeof(UIMenuManager.TransitionType));
			menu.transitions = System.Array.ConvertAll(types, t => new UIMenu.UIMenuTransition(t, new[] { on }, new[] { off }));
			build?.Invoke(go);
		});
	}
}
