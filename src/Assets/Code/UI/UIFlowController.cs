/*
 * Provides static entry points that move the UI between menus and scenes. They load the armoury
 * scene or a level through LoadingController, then switch UIMenuManager to a menu once loading
 * completes. Awake registers a single instance that holds the transition effect played on quick
 * menu swaps.
 */
using System;
using UnityEngine;

public class UIFlowController : MonoBehaviour
{
	public EffectDefinition instantTransitionEffect;

	private static UIFlowController instance;

	public static void InstantTransitionEffect()
	{
		// With no registered instance the effect is skipped silently.
		if (!(instance == null))
		{
			instance.instantTransitionEffect.SpawnEffect(UIMenuManager.GetInstance().transform);
		}
	}

	private void Awake()
	{
		instance = this;
	}

	public static void ShowGameModeMenu()
	{
		// Modes other than Story and Survival leave the menu unchanged.
		switch (GameModeController.SelectedMode)
		{
		case GameMode.Story:
			UIMenuManager.GetInstance().ShowMenu("LevelMapMenu", UIMenuManager.StackOptions.Pop);
			InstantTransitionEffect();
			break;
		case GameMode.Survival:
			UIMenuManager.GetInstance().ShowMenu("SurvivalMenu", UIMenuManager.StackOptions.Pop);
			InstantTransitionEffect();
			break;
		}
	}

	public static void StartFromMainMenu()
	{
		// Players whose highest unlocked level is at or past Ocean01 go to the armoury with a
		// forced loading screen; others go to the level map.
		if (LevelController.GetHighestUnlockedLevel().sceneIndex >= SceneHelper.Index(Scene.Ocean01))
		{
			ShowArmoury(UIMenuManager.TransitionType.Forward, null, true, true);
		}
		else
		{
			ShowLevelMap(UIMenuManager.TransitionType.Forward);
		}
	}

	public static void StartLevel(string levelName, string adPlacement = "")
	{
		LoadingController.LoadScene(levelName, UIMenuManager.TransitionType.Forward, delegate
		{
			// Runs after the scene loads and clears the menu stack so the HUD is the only menu.
			UIMenuManager.GetInstance().TransitionToMenu("HUDSimpleMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
		}, adPlacement);
	}

	public static void ShowMainMenu()
	{
		// Music is faded only when leaving a level that is not the final cut scene.
		if (LevelController.CurrentLevel != null && LevelController.CurrentLevel.levelType != LevelType.FinalCutScene)
		{
			AudioTheme.FadeOutMusic(0.5f, false);
		}
		LoadingController.LoadScene(SceneHelper.Name(Scene.ArmouryScene), UIMenuManager.TransitionType.Forward, delegate
		{
			UIMenuManager.GetInstance().TransitionToMenu("MainMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
		});
	}

	public static void ShowLevelMap(UIMenuManager.TransitionType transitionType = UIMenuManager.TransitionType.Forward, Action postLoadAction = null, bool forceLoadingScreen = false, bool forceSceneLoad = false)
	{
		ShowArmourySceneMenu("LevelMapMenu", transitionType, postLoadAction, forceLoadingScreen, forceSceneLoad);
	}

	public static void ShowSurvivalMenu(UIMenuManager.TransitionType transitionType = UIMenuManager.TransitionType.Forward, Action postLoadAction = null, bool forceLoadingScreen = false, bool forceSceneLoad = false)
	{
		ShowArmourySceneMenu("SurvivalMenu", transitionType, postLoadAction, forceLoadingScreen, forceSceneLoad);
	}

	public static void ShowArmoury(UIMenuManager.TransitionType transitionType = UIMenuManager.TransitionType.Forward, Action postLoadAction = null, bool forceLoadingScreen = false, bool forceSceneLoad = false)
	{
		ShowArmourySceneMenu("ArmouryMenu", transitionType, postLoadAction, forceLoadingScreen, forceSceneLoad);
	}

	public static void ShowArmourySceneMenu(string menu, UIMenuManager.TransitionType transitionType = UIMenuManager.TransitionType.Forward, Action postLoadAction = null, bool forceLoadingScreen = false, bool forceSceneLoad = false)
	{
		// The non-short-circuit | evaluates both sides. The loading path runs when no podium
		// background exists or a loading screen is forced.
		if (!PodiumMenuBackground.Exists | forceLoadingScreen)
		{
			string text = SceneHelper.Name(Scene.ArmouryScene);
			// When the background already exists and no reload is forced, an empty name is passed
			// instead of the armoury scene.
			if (PodiumMenuBackground.Exists && !forceSceneLoad)
			{
				text = "";
			}
			LoadingController.LoadScene(text, transitionType, delegate
			{
				UIMenuManager.GetInstance().TransitionToMenu(menu, transitionType, UIMenuManager.StackOptions.Clear);
				// In both branches the optional action runs only after the menu transition has
				// been requested.
				if (postLoadAction != null)
				{
					postLoadAction();
				}
			});
		}
		else
		{
			UIMenuManager.GetInstance().TransitionToMenu(menu, transitionType, UIMenuManager.StackOptions.Clear);
			if (postLoadAction != null)
			{
				postLoadAction();
			}
		}
	}

	public static void FlashToWhiteTransition(float onDuration, float offDuration, Action postLoadAction = null)
	{
		// Always targets the armoury scene and hands the action to the white-transition load.
		LoadingController.LoadSceneWhiteTransition(onDuration, offDuration, SceneHelper.Name(Scene.ArmouryScene), postLoadAction);
	}
}
