// The rate prompt appears only when its rules allow and remembers rate, never and later. The host runs as the
// Android build, where the prompt is off; these tests run as the iPhone build.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RateGameTests : GameTest, IDisposable
{
	public RateGameTests()
	{
		// Engine is static: each test sets the iPhone build here, and Dispose puts back Android
		// and version 1.0.0.
		Engine.Platform = RuntimePlatform.IPhonePlayer;
	}

	public new void Dispose()
	{
		Engine.Platform = RuntimePlatform.Android;
		Engine.Version = "1.0.0";
		base.Dispose();
	}

	// The player comes back after more than ten minutes: SessionManager starts a new session on load.
	void NextSession()
	{
		// Eleven minutes ago is past the ten-minute gap. It is saved to disk so that the load
		// after Restart sees it.
		GlobalDataManager.SetDateTime("SESSION_TIME", DateTime.UtcNow.AddMinutes(-11));
		LoadSaveManager.SaveToDisk();
		Restart();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		Assert.True(Engine.RunUntil(() => CurrentMenu() == "MainMenu", 12f, 1f / 30f));
	}

	// Two tries in a session, as two level ends would make them.
	static bool PromptShown()
	{
		RateGamePopup.TryShowRateAppPopup();
		// The first try of a session never shows the prompt, so the answer comes from the second.
		return TriedAgain();
	}

	static bool TriedAgain()
	{
		RateGamePopup.TryShowRateAppPopup();
		Engine.Run(1f, 1f / 30f);
		var popup = UIPopupMananger.GetInstance().GetCurrentMenu();
		return popup != null && popup.name == "RateGamePopup";
	}

	static void Press(string button)
	{
		var popup = UIPopupMananger.GetInstance().GetCurrentMenu();
		// true includes inactive buttons.
		Touches.Press(popup.GetComponentsInChildren<UIButton>(true).First(b => b.name == button));
		Engine.Run(1f, 1f / 30f);
	}

	// Up to the third session (the first run counts none), with the given level unlocked.
	void ThirdSession(string highestLevel = "Ocean05")
	{
		Boot(12f);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LevelController.GetLevelDefinition(highestLevel).Unlock();
		NextSession();
		// The session counter is 1 here, and the prompt is not allowed yet.
		Assert.Equal(1, SessionManager.SessionCount);
		Assert.False(PromptShown());
		NextSession();
	}

	[Fact]
	public void ThePromptAppearsOnTheSecondTryOfTheThirdSessionAndLaterWaitsFiveSessions()
	{
		ThirdSession();
		RateGamePopup.TryShowRateAppPopup();
		Engine.Run(1f, 1f / 30f);
		Assert.Null(UIPopupMananger.GetInstance().GetCurrentMenu());
		Assert.True(TriedAgain());

		Press("LaterButton");
		Assert.Null(UIPopupMananger.GetInstance().GetCurrentMenu());
		// Later sets a delay of five sessions: the next four ask nothing, the fifth asks again.
		Assert.Equal(5, PlayerPrefs.GetInt("RATE_DELAY"));
		for (int i = 0; i < 4; i++)
		{
			NextSession();
			Assert.False(PromptShown());
		}
		NextSession();
		Assert.True(PromptShown());
	}

	[Fact]
	public void ThePromptWaitsForOcean05AndNeverAppearsOnAndroid()
	{
		ThirdSession("Ocean04");
		Assert.False(PromptShown());
		LevelController.GetLevelDefinition("Ocean05").Unlock();
		Engine.Platform = RuntimePlatform.Android;
		// On Android the prompt never appears, even with Ocean05 unlocked.
		Assert.False(PromptShown());
		Engine.Platform = RuntimePlatform.IPhonePlayer;
		Assert.True(TriedAgain());
	}

	[Fact]
	public void NeverIsRemembered()
	{
		ThirdSession();
		Assert.True(PromptShown());
		Press("NeverButton");
		Assert.Equal(1, PlayerPrefs.GetInt("RATE_NEVER"));
		NextSession();
		Assert.False(PromptShown());
	}

	// Rating 1.140 stops the prompt for the 1.x versions; 2.0 asks again. Version 1.0.0 is older than 1.131, which
	// the prompt asks about, so rating it does not stop the prompt.
	[Theory]
	[InlineData("1.140", "1.150", false)]
	[InlineData("1.140", "2.0", true)]
	[InlineData("1.0.0", "1.0.0", true)]
	public void RatingStopsThePromptForThatMajorVersionFrom1_131(string ratedVersion, string laterVersion, bool asksAgain)
	{
		Engine.Version = ratedVersion;
		ThirdSession();
		Assert.True(PromptShown());
		Press("RateButton");
		// The version rated is stored and is compared with the later version at the next session.
		Assert.Equal(ratedVersion, PlayerPrefs.GetString("RATE_VERSION"));
		Assert.Null(UIPopupMananger.GetInstance().GetCurrentMenu());

		Engine.Version = laterVersion;
		NextSession();
		Assert.Equal(asksAgain, PromptShown());
	}
}
