/*
 * Holds the handler methods that UI buttons call: starting the game, moving between menus, abort
 * and restart confirmations, popups, store focus, rating, sharing and external pages. Most
 * handlers pass straight on to UIFlowController, UIMenuManager, the popup classes or
 * RateGamePopup. The only logic of its own is in the abort confirmation, which builds a summary of
 * what the current run would lose, and in ShowStoreFocused, which picks how to open the store.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using Syvovio.GDT;

public class MMUIHelpers : MonoBehaviour
{
	public GameObject red_icon_cloth;

	public void StartGame()
	{
		// The main menu flow starts only when the login callback reports success; on failure
		// nothing happens.
		GDTYodo1SDK.Instance.Login((sucess) =>
		{
			if (sucess)
			{
				UIFlowController.StartFromMainMenu();
			}
		});
	}

	public void SelectNextLevel()
	{
		GameModeController.SelectNextLevel ();
	}

	public void OpenMoreGame()
	{
		Debug.Log("show more game");
		Yodo1U3dUtils.ShowMoreGame();
	}

	public void MainMenu()
	{
		UIFlowController.ShowMainMenu ();
	}

	public void LevelMapInstant()
	{
		UIMenuManager.GetInstance().ShowMenu ("LevelMapMenu", UIMenuManager.StackOptions.Pop);
		UIFlowController.InstantTransitionEffect ();
	}

	public void SurvivalMenuInstant()
	{
		UIMenuManager.GetInstance().ShowMenu ("SurvivalMenu", UIMenuManager.StackOptions.Pop);
		UIFlowController.InstantTransitionEffect ();
		GDTYodo1SDK.Instance.Analyze("startSurvival");
	}

	public void ArmouryMenuInstant()
	{
		PodiumMenuBackground.SetArmouryState ();
		UIMenuManager.GetInstance().ShowMenu ("ArmouryMenu", UIMenuManager.StackOptions.Pop);
		UIFlowController.InstantTransitionEffect ();
	}

	public void LevelMap()
	{
		UIFlowController.ShowLevelMap (UIMenuManager.TransitionType.Forward);
	}

	public void SurvivalMenu()
	{
		UIFlowController.ShowSurvivalMenu (UIMenuManager.TransitionType.Forward);
	}

	public void Armoury(bool forceLoadScreen)
	{
		UIFlowController.ShowArmoury (UIMenuManager.TransitionType.Forward, null, forceLoadScreen);
	}

	public void TransitionToCurrentLevel()
	{
		GameModeController.StartStoryRun ("interstitialStartLevel");
	}

	/// <summary>
	/// Asks for confirmation only when the run has earned something; otherwise it calls action at
	/// once.
	/// </summary>
	void ShowAbortMissionConfirmationDialog(string messageId, System.Action action)
	{
		StatCounter coinCounter = StatCounter.GetStatCounter(StatID.ModeRunCoins);
		StatCounter gemsCounter = StatCounter.GetStatCounter(StatID.ModeRunGems);
		StatCounter scoreCounter = StatCounter.GetStatCounter(StatID.ModeRunScore);

		// Builds a comma-joined line from the counters above zero. Example: 5 coins, 0 gems and 3
		// score give the coin icon value, then ", ", then the plural mayhem text for 3.
		if(coinCounter.IntValue > 0 || gemsCounter.IntValue > 0 || scoreCounter.IntValue > 0)
		{
			string abortLine = "";
			if (coinCounter.IntValue > 0)
				abortLine = VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyCoins, coinCounter.IntValue);
			if (gemsCounter.IntValue > 0)
			{
				if (abortLine.Length > 0)
					abortLine += ", ";
				abortLine += VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyGems, gemsCounter.IntValue);
			}
			if (scoreCounter.IntValue > 0)
			{
				if (abortLine.Length > 0)
					abortLine += ", ";
				abortLine += LocalisationManager.GetPluralString(scoreCounter.IntValue, "PLURAL_MAYHEM", includeValue: true);
			}
			var message = LocalisationManager.GetLocalisedString(messageId, abortLine);

			// The left button text is empty and the right text is not, so GenericPopup shows one
			// centre button labelled with the abort text, and that button runs action.
			GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).Show(message.ToString(), "", null, LocalisationManager.GetLocalisedString("ID_ABORT"), action, true);
		}
		else
		{
			action();
		}
	}

	public void ShowRestartMissionConfirmationDialog()
	{
		// While a repeat-level soak test runs, both confirmation handlers do nothing.
		if (DebugSoakTest.IsEnabled && DebugSoakTest.repeatLevelSoak)
			return;

		ShowAbortMissionConfirmationDialog("ID_ABORT_MISSION_TEXT", RestartMission);
	}

	public void ShowAbortMissionConfirmationDialog()
	{
		if (DebugSoakTest.IsEnabled && DebugSoakTest.repeatLevelSoak)
			return;

		ShowAbortMissionConfirmationDialog("ID_ABORT_MISSION_TEXT", AbortMission);
	}

	public void AbortMission()
	{
		// The flag is set only around ApplyNewTheme, so only this theme change fades from the
		// previous one.
		AudioTheme.DefaultTheme.fadePreviousTheme = true;
		AudioTheme.ApplyNewTheme (AudioTheme.DefaultTheme);
		AudioTheme.DefaultTheme.fadePreviousTheme = false;
		// The game stays paused while the level aborts; it is unpaused only in the callback passed
		// to ShowArmoury.
		TimeController.PauseStatic (true);

		LevelController.AbortLevel ();
		UIFlowController.ShowArmoury (UIMenuManager.TransitionType.Forward, () => {
			TimeController.UnpauseStatic (true);
		}, true, true);
	}

	public void RestartMission()
	{
		GameModeController.RestartRun ("interstitialRestartLevel");
	}

	public void ShowLoginPopup()
	{
		SimplePopup.GetInstance ("LoginPopup", UIMenuManager.StackOptions.Pop).Show ();
	}

	public void DisplaySettingsMenu()
	{
		SimplePopup.GetInstance ("SettingsPopup", UIMenuManager.StackOptions.Pop).Show ();
	}

	public void DisplayAccountSettingsMenu()
	{
		SimplePopup.GetInstance ("AccountPopup", UIMenuManager.StackOptions.Pop).Show ();
	}

	public void DisplaySupportSettingsMenu()
	{
		SimplePopup.GetInstance ("SupportPopup", UIMenuManager.StackOptions.Pop).Show ();
	}

	public void DisplayLanguagePopup()
	{
		SimplePopup.GetInstance ("LanguagePopup", UIMenuManager.StackOptions.Push).Show ();
	}

	public void DisplayInGameSettingsMenu()
	{
		SimplePopup.GetInstance ("SettingsPopupInGame", UIMenuManager.StackOptions.Push).Show ();
	}

	public void DisplayShopMenu(StatID currenyType)
	{
		NotEnoughCurrencyOptionsPopup.Show (currenyType);
	}

	public void DisplayShopMenu()
	{
		StoreMenu.ShowStore ();
	}

	public void ShowStorePage()
	{
		ShowStorePageStatic();
	}

	public void DisplayCostumeMenu()
	{
		UIMenuManager.GetInstance().TransitionToMenu("CostumeMenu", UIMenuManager.TransitionType.Forward);
		// Opening the costume menu hides the red marker object, if one is assigned.
		Set_Cloth_Red_Icon_State();
	}

	public static string GetAppleAppStoreLink()
	{
		return "itms-apps://itunes.apple.com/app/major-mayhem-2/id0000000000";
	}

	public static string GetGooglePlayStoreLink()
	{
		return "https://play.google.com/store/apps/details?id=" + Application.identifier;
	}

	public static string GetWebsiteLink()
	{
		return "https://www.gamestudio.example/majormayhem2";
	}

	public static string GetRedirectStoreLink()
	{
		// The share text uses this link.
		return GetWebsiteLink ();
	}

	public static void ShowStorePageStatic()
	{
		Application.OpenURL(GetGooglePlayStoreLink());
	}

	/// <summary>
	/// Tries three routes in order. First it refocuses a store popup already open. Next, on the
	/// armoury menu, it opens the focused store. Otherwise gems, coins and energy go to the
	/// not-enough-currency popup, and any other section opens the focused store.
	/// </summary>
	public void ShowStoreFocused(StoreSection focusSection)
	{
		if (UIPopupMananger.IsShowingPopup && UIPopupMananger.IsCurrentPopup ("StoreMenu")) 
		{
			// GetComponent can return null here; in that case it falls through to the other
			// routes.
			StoreMenu menu = UIPopupMananger.GetInstance ().GetCurrentMenu ().GetComponent<StoreMenu> ();
			if (menu != null) 
			{
				menu.Focus (focusSection, true);
				return;
			}
		}

		if (UIMenuManager.GetInstance ().IsCurrentMenu ("ArmouryMenu"))
		{
			StoreMenu.ShowStoreFocused (focusSection);
			return;
		}

		switch (focusSection)
		{
		case StoreSection.Gems :
			DisplayShopMenu (StatID.CurrencyGems);
			break;
		case StoreSection.Coins :
			DisplayShopMenu (StatID.CurrencyCoins);
			break;
		case StoreSection.Energy :
			DisplayShopMenu (StatID.CurrencyEnergy);
			break;
		default:
			StoreMenu.ShowStoreFocused (focusSection);
			break;
		} 
	}

	public void DisplayMedalHelpTip()
	{
		GenericPopup.GetInstance(UIMenuManager.StackOptions.Push).ShowLocalisedWithNoOptions("[ID_HELP_EARN_MEDALS]", showCancelButton: true);
	}

	public void RateGame()
	{
		RateGamePopup.RateGame();
	}

	public void SetNeverRate()
	{
		RateGamePopup.SetNeverRate();
	}

	public void DelayRate()
	{
		RateGamePopup.DelayRating();
	}

	public void RecoverAccount()
	{
	}

	public void ShowInvitePopup()
	{
	}

	public void ShareNativeGameLink()
	{
		NativeShare share = new NativeShare();
		share.SetTitle(LocalisationManager.GetLocalisedString("ID_SHARE_EMAIL_SUBJECT_TEXT"))
			.SetSubject(LocalisationManager.GetLocalisedString("ID_SHARE_EMAIL_SUBJECT_TEXT"))
			.SetText(LocalisationManager.GetLocalisedString("ID_SHARE_EMAIL_BODY_TEXT") + " " + GetRedirectStoreLink())
			.Share();
	}

	public void ShowSharePopup()
	{
		SimplePopup.GetInstance("ShareRewardedPopup", UIMenuManager.StackOptions.Push).Show();
	}

	public void OpenTwitterPage()
	{
		Application.OpenURL("https://twitter.com/ExampleGameStudio");
	}

	public void OpenFacebookPage()
	{
		Application.OpenURL("https://www.facebook.com/ExampleGameStudioPage");
	}

	public void OpenFAQPage()
	{
		Application.OpenURL("https://www.gamestudio.example/majormayhem2faq");
	}

	public void SendSupportEmail()
	{
		var canSendEmail = !DebugSoakTest.IsEnabled;
	}

	void Set_Cloth_Red_Icon_State()
	{
		if (red_icon_cloth != null)
			red_icon_cloth.SetActive(false);
	}
}
