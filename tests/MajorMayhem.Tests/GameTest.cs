// Shared set-up for the tests: each test starts from a fresh engine stand-in with its own empty data folder, and
// the game's scenes registered as the host registers them. The engine is global, so tests run one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	/// <summary>
	/// Each fixture gets its own folder under the temp path, so saves written by one test are never
	/// read by another; Dispose deletes it.
	/// </summary>
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "majormayhem-tests", Guid.NewGuid().ToString("N"));
	// The exceptions the player loop logged (and went on from, as Unity does) while a level was played; any fails the test.
	readonly List<string> levelExceptions = new List<string>();

	protected GameTest()
	{
		// The engine is reset before the statics, and the data path is set before PlayerPrefs are
		// reloaded, so prefs are read from this test's empty folder.
		Engine.Reset();
		ResetGameStatics();
		// The engine's random numbers start the same way in every run of a test.
		UnityEngine.Random.InitState(1);
		Engine.DataPath = dataPath;
		Engine.ReloadPlayerPrefs();
		GameAssets.RegisterScenes();
		Application.logMessageReceived += OnLog;
	}

	void OnLog(string message, string stackTrace, LogType type)
	{
		// Only exceptions logged while a scene past the armoury in build order is active count, so
		// exceptions from the menu scenes are not collected.
		if (type == LogType.Exception && UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex > (int)Scene.ArmouryScene)
		{
			levelExceptions.Add(message + "\n" + stackTrace);
		}
	}

	// Starts the game the way the host does, from scene 0, and runs it for the given time.
	protected static void Boot(float seconds)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		Engine.Run(seconds, 1f / 30f);
	}

	// Ends this run of the game (quit saves PlayerPrefs) and starts the engine afresh on the same data folder.
	protected void Restart()
	{
		Engine.Quit();
		Engine.Reset();
		ResetGameStatics();
		Engine.ReloadPlayerPrefs();
		GameAssets.RegisterScenes();
	}

	// A new process starts the game's statics afresh: every static field of the game back to its initial value.
	static void ResetGameStatics()
	{
		// Open generic types cannot be initialised, and compiler-generated types are left alone.
		var types = typeof(LoadSaveManager).Assembly.GetTypes()
			.Where(t => !t.ContainsGenericParameters && !t.IsDefined(typeof(CompilerGeneratedAttribute), false)).ToList();
		// Every type is marked as initialised first, so the runtime never runs a static
		// constructor on its own after the fields below are reset and rerun.
		types.ForEach(t => RuntimeHelpers.RunClassConstructor(t.TypeHandle));
		foreach (var field in types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
		{
			// Constants and readonly statics keep their values.
			if (!field.IsLiteral && !field.IsInitOnly)
			{
				// Value types go back to their default, references to null.
				field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			}
		}
		// Field initialisers first, then the static constructors that may call into other types.
		foreach (var initializer in types.OrderBy(t => !t.Attributes.HasFlag(TypeAttributes.BeforeFieldInit)).Select(t => t.TypeInitializer).Where(c => c != null))
		{
			// The static constructor is called as plain IL from a dynamic method in the type's
			// module, with visibility checks skipped.
			var rerun = new DynamicMethod("Rerun" + initializer.DeclaringType.Name, null, Type.EmptyTypes, initializer.Module, true);
			var il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, initializer);
			il.Emit(OpCodes.Ret);
			rerun.Invoke(null, null);
		}
	}

	// A finger on a button of the current menu.
	protected static void PressInMenu(string button)
	{
		Touches.Press(UIMenuManager.GetInstance().GetCurrentMenu().transform.Find(button));
		Engine.Run(1f, 1f / 30f);
	}

	protected static string CurrentMenu()
	{
		var menu = UIMenuManager.GetInstance() != null ? UIMenuManager.GetInstance().GetCurrentMenu() : null;
		return menu != null ? menu.name : null;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		Engine.Reset();
		// A folder that cannot be deleted does not fail the test.
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
		// Asserted last, so the engine is reset and the folder removed even when logged exceptions
		// fail the test.
		Assert.True(levelExceptions.Count == 0, string.Join("\n", levelExceptions));
	}
}
