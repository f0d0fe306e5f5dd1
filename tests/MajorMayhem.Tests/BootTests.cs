// J1: the game boots from the splash scene.
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void FirstRunLoadsTheTutorialLevelThenASavedGameStartsAtTheMainMenu()
	{
		Boot(12f);
		Assert.Equal("HUDSimpleMenu", CurrentMenu());
		Assert.Equal("Beach01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal("Beach01", LevelController.CurrentLevel.name);

		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		Restart();

		Boot(12f);
		Assert.Equal("MainMenu", CurrentMenu());
		Assert.True(UnlockablesManager.IsUnlocked("TUTORIAL_LEVEL"));
	}
}
