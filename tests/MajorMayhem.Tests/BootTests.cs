// The game boots from the splash scene.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	// The host's run: its log and the menu reached; the tutorial, completed the way GameModeController.CompleteLevel
	// does for a Tutorial level, is saved (to disk and, through the registered cloud manager, to the cloud copy).
	[Fact]
	public void FirstRunLoadsTheTutorialLevelThenASavedGameStartsAtTheMainMenu()
	{
		var console = new StringWriter();
		var stdout = Console.Out;
		// Captures the host's log. The finally restores the console so later tests are unaffected.
		Console.SetOut(console);
		try { Program.Main(new[] { "--seconds", "12" }); }
		finally { Console.SetOut(stdout); }
		Assert.Contains("GDTYodo1SDK: SDK initialised", console.ToString());
		// The reached menu must be the log's last line.
		Assert.EndsWith("Menu reached: HUDSimpleMenu" + Environment.NewLine, console.ToString());
		Assert.Equal("Beach01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal("Beach01", LevelController.CurrentLevel.name);

		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		// The cloud folder is expected to hold a single file, which is read as [0].
		Assert.Contains("TUTORIAL_LEVEL", File.ReadAllText(Directory.GetFiles(Path.Combine(dataPath, "cloud"))[0]));
		Restart();

		Boot(12f);
		Assert.Equal("MainMenu", CurrentMenu());
		Assert.True(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
		Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("ArmouryScene").isLoaded);
	}

	// Without the tutorial's completion saved, a later run starts the tutorial again; so does a damaged save file.
	[Fact]
	public void AnUnfinishedTutorialOrADamagedSaveStartsTheTutorialAgain()
	{
		Boot(12f);
		// This save is made before the tutorial is complete.
		LoadSaveManager.Save();
		Restart();
		Boot(12f);
		Assert.Equal("HUDSimpleMenu", CurrentMenu());

		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		// The damaged save must also lose the tutorial completion, as the last assert checks.
		File.WriteAllText(LoadSaveManager.GetFullFileName(), "{ not json");
		Restart();
		Boot(12f);
		Assert.Equal("HUDSimpleMenu", CurrentMenu());
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
	}

	// SessionManager counts a new session when the game starts more than ten minutes after the last save.
	[Fact]
	public void ARunMoreThanTenMinutesAfterTheLastOneIsANewSession()
	{
		Boot(12f);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		Restart();
		Boot(12f);
		// The restart comes right after the save, so it is not a new session.
		Assert.Equal(0, SessionManager.SessionCount);

		// The hook backdates the session time just before the save writes it. Eleven minutes is
		// past the ten-minute gap.
		LoadSaveManager.onPreSave += EndedElevenMinutesAgo;
		try { LoadSaveManager.Save(); }
		finally { LoadSaveManager.onPreSave -= EndedElevenMinutesAgo; }
		Restart();
		Boot(12f);
		Assert.Equal(1, SessionManager.SessionCount);
	}

	static void EndedElevenMinutesAgo()
	{
		GlobalDataManager.SetDateTime("SESSION_TIME", DateTime.UtcNow.AddMinutes(-11));
	}

	// Scene 1 started on its own (as in the editor) opens its default menu; through the splash it does not.
	[Fact]
	public void TheMenuSceneStartedAloneOpensTheMainMenu()
	{
		// Without this flag, scene 1 would wait for the splash to open a menu.
		SetDefaultMenu.useDefaultMenu = true;
		UnityEngine.SceneManagement.SceneManager.LoadScene(1);
		Engine.Run(1f, 1f / 30f);
		Assert.Equal("MainMenu", CurrentMenu());
	}
}
