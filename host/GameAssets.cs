// The host's part of Unity's asset pipeline: the scenes and prefabs of Major Mayhem, built as the game's scenes and
// prefabs would hold them (Unity's scene and prefab files are engine assets and are not in the code). Scene 0 is the
// splash scene, scene 1 the menus, then one scene per level in build order (the game's Scene enum).
// Each area of the game adds its prefabs in its own file under host/Assets/ through a static `AddTo(GameAssets.Catalog)`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class GameAssets
{
	public class Catalog
	{
		// Prefabs that InitialisationController spawns and keeps for the whole run (singleton managers).
		public readonly List<InitialisationParameters> persistent = new List<InitialisationParameters>();
		// Objects of the menu scene (scene 1), built inside its scene load.
		public readonly List<Action> menuScene = new List<Action>();
		// UIMenu prefabs the main UIMenuManager instances, and popup prefabs the popup manager instances.
		public readonly List<GameObject> menus = new List<GameObject>();
		public readonly List<GameObject> popups = new List<GameObject>();
		// Objects of every level scene, built inside its scene load with the level's definition.
		public readonly List<Action<LevelDefinition>> levelScene = new List<Action<LevelDefinition>>();
		// What a new process of the game starts with (statics fresh, assets linked); run as the scenes are registered,
		// which happens once per process (tests start several runs of the game in one process).
		public readonly List<Action> processStart = new List<Action>();
	}

	static Catalog catalog;

	public static Catalog Assets
	{
		get
		{
			if (catalog == null)
			{
				catalog = new Catalog();
				var parts = typeof(GameAssets).Assembly.GetTypes()
					.Select(t => t.GetMethod("AddTo", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Catalog) }, null))
					.Where(m => m != null).OrderBy(m => m.DeclaringType.Name);
				foreach (var part in parts)
				{
					part.Invoke(null, new object[] { catalog });
				}
			}
			return catalog;
		}
	}

	// Registers every scene of the build under its name and build index.
	public static void RegisterScenes()
	{
		foreach (var part in Assets.processStart)
		{
			part();
		}
		Engine.RegisterScene(Scene.SplashScene.ToString(), (int)Scene.SplashScene, BuildSplashScene);
		Engine.RegisterScene(Scene.ArmouryScene.ToString(), (int)Scene.ArmouryScene, BuildMenuScene);
		foreach (Scene scene in Enum.GetValues(typeof(Scene)))
		{
			if (scene == Scene.SplashScene || scene == Scene.ArmouryScene)
			{
				continue;
			}
			Scene level = scene;
			Engine.RegisterScene(level.ToString(), (int)level, () => BuildLevelScene(LevelController.GetLevelDefinition(level.ToString())));
		}
	}

	static void BuildLevelScene(LevelDefinition definition)
	{
		foreach (var part in Assets.levelScene)
		{
			part(definition);
		}
	}

	// ---- small builders shared by the area files ----

	public static GameObject Object(string name, Transform parent = null, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		foreach (var type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Object(name, parent).AddComponent<T>();
	}

	public static GameObject Prefab(string name, Action<GameObject> build)
	{
		return Engine.CreatePrefab(name, build);
	}

	public static AnimationClip Clip(string name, float length, bool loop = false)
	{
		return new AnimationClip { name = name, length = length, isLooping = loop };
	}

	// An Animator whose controller has one state per clip, the first being the default.
	public static Animator AnimatorWith(GameObject go, params AnimationClip[] clips)
	{
		var controller = new AnimatorControllerStandIn(go.name);
		foreach (var clip in clips.Where(c => c != null))
		{
			controller.AddState(clip.name, clip);
		}
		var animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
		animator.runtimeAnimatorController = controller;
		return animator;
	}

	public static TMPro.TextMeshPro Text(string name, Transform parent)
	{
		return Add<TMPro.TextMeshPro>(name, parent);
	}

	public static AudioClip Sound(string name, float seconds = 0.5f)
	{
		return AudioClip.Create(name, (int)(seconds * 22050), 1, 22050, false);
	}
}
