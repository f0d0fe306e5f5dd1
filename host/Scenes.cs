// The host's scene builders for scene 0 (splash, with the persistent managers that InitialisationController spawns)
// and scene 1 (the menus: the main UIMenuManager with its menus and the popup manager with its popups).
using System.Collections.Generic;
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

	static void BuildMenuScene()
	{
		var uiCamera = Add<Camera>("UICamera");
		uiCamera.orthographic = true;

		var manager = Add<UIMenuManager>("UIMenuManager");
		manager.mainUIMenuManager = true;
		manager.hideAllOnStart = true;
		manager.menusPrefabs = Assets.menus.ToArray();
		manager.menus = new UIMenu[0];
		manager.menuTransform = manager.transform;
		manager.AudioSource = manager.gameObject.AddComponent<AudioSource>();
		manager.mainUICamera = uiCamera;
		manager.controlEnabledCameras = new Camera[0];

		var popups = Add<UIMenuManager>("UIPopupManager");
		popups.mainUIMenuManager = false;
		popups.preInstanceMenus = false;
		popups.menusPrefabs = Assets.popups.ToArray();
		popups.menus = new UIMenu[0];
		popups.menuTransform = popups.transform;
		popups.AudioSource = popups.gameObject.AddComponent<AudioSource>();
		popups.mainUICamera = uiCamera;
		popups.controlEnabledCameras = new Camera[0];
		popups.gameObject.AddComponent<UIPopupMananger>();

		foreach (var part in Assets.menuScene)
		{
			part();
		}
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
