// The start button signs in through GDTYodo1SDK/VeldeDex: refused until the agreement is ticked, then a guest signs
// in under the playtime limit and the game goes on; used-up playtime refuses, and running out while playing quits.
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SdkTests : GameTest
{
	// A saved game past the tutorial with the first ocean mission open: the start button leads to the armoury.
	void BootToMainMenu()
	{
		Boot(12f);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LevelController.GetLevelDefinition("Ocean01").Unlock();
		LoadSaveManager.Save();
		Restart();
		Boot(12f);
		Assert.Equal("MainMenu", CurrentMenu());
	}

	static void PressStart()
	{
		Object.FindObjectOfType<MMUIHelpers>().StartGame();
		// Three seconds at 30 fps, for sign-in and the menu change to finish.
		Engine.Run(3f, 1f / 30f);
	}

	[Fact]
	public void SignInWaitsForTheAgreementThenAGuestUnderThePlaytimeLimitGoesOn()
	{
		BootToMainMenu();
		var privacy = Object.FindObjectOfType<PrivacyHelpers>();
		Assert.True(privacy.noSelect.activeSelf);

		PressStart();
		Assert.Equal("MainMenu", CurrentMenu());
		// Refused before the agreement is ticked, so the menu stays.
		Assert.False(ZenteBex.VeldeDex.Account.AllowInGame);

		Touches.Press(privacy.transform.Find("AgreementTickBox"));
		Assert.True(privacy.select.activeSelf);
		// The tick is kept in PlayerPrefs.
		Assert.Equal(1, PlayerPrefs.GetInt("CHECK_AGREEMENT"));
		PressStart();
		Assert.Equal("ArmouryMenu", CurrentMenu());
		Assert.Equal(1, Yodo1U3dAccount.SubmittedUser.Age);
		// Playtime already counts down from the guest allowance.
		Assert.True(Yodo1U3dImpubicProtect.RemainingSeconds < Yodo1U3dImpubicProtect.GuestAllowanceSeconds);
	}

	[Fact]
	public void UsedUpPlaytimeOrClosedOfflineSignInRefusesAndRunningOutWhilePlayingQuits()
	{
		BootToMainMenu();
		Touches.Press(Object.FindObjectOfType<PrivacyHelpers>().transform.Find("AgreementTickBox"));

		// Recorded playtime equal to the allowance leaves none.
		PlayerPrefs.SetInt(Yodo1U3dImpubicProtect.PlayedKey, Yodo1U3dImpubicProtect.GuestAllowanceSeconds);
		PressStart();
		Assert.Equal("MainMenu", CurrentMenu());
		Assert.False(ZenteBex.VeldeDex.Account.AllowInGame);

		// Offline sign-in is let in by the online switch, which can close it.
		Engine.InternetReachability = NetworkReachability.NotReachable;
		try
		{
			// "0" closes offline sign-in; without the key it is let in.
			Yodo1U3dUtils.OnlineParams["OFFLINE_ENTER_GAME_SWITCH"] = "0";
			PressStart();
			Assert.Equal("MainMenu", CurrentMenu());
			Yodo1U3dUtils.OnlineParams.Remove("OFFLINE_ENTER_GAME_SWITCH");
			PressStart();
			Assert.Equal("ArmouryMenu", CurrentMenu());
		}
		finally
		{
			Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Yodo1U3dUtils.OnlineParams.Remove("OFFLINE_ENTER_GAME_SWITCH");
		}

		Touches.Press(UIMenuManager.GetInstance().GetMenu("ArmouryMenu").transform.Find("BackButton"));
		Engine.Run(3f, 1f / 30f);
		Assert.Equal("MainMenu", CurrentMenu());
		// Five seconds are left. The game runs, then asks to quit once they are played.
		PlayerPrefs.SetInt(Yodo1U3dImpubicProtect.PlayedKey, Yodo1U3dImpubicProtect.GuestAllowanceSeconds - 5);
		PressStart();
		Assert.Equal("ArmouryMenu", CurrentMenu());
		Assert.False(Engine.QuitRequested);
		Engine.Run(5f, 1f / 30f);
		Assert.True(Engine.QuitRequested);
	}
}
