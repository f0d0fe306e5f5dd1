// Shared set-up for the tests: each test starts from a fresh engine stand-in with its own empty data folder, and
// the game's scenes registered as the host registers them. The engine is global, so tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "majormayhem-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Engine.Reset();
		Engine.DataPath = dataPath;
		Engine.ReloadPlayerPrefs();
		GameAssets.RegisterScenes();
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
		Engine.ReloadPlayerPrefs();
		GameAssets.RegisterScenes();
	}

	protected static string CurrentMenu()
	{
		var menu = UIMenuManager.GetInstance() != null ? UIMenuManager.GetInstance().GetCurrentMenu() : null;
		return menu != null ? menu.name : null;
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
