// Language and text through the LocalisationManager spawned at boot and the "LanguagePopup" of the popup manager.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots the game first; the first and third also save past the tutorial and restart, so
/// that the second boot reads the saved language.
/// </summary>
public class LocalisationTests : GameTest
{
	/// <summary>
	/// Runs before each test's boot. Where no saved language applies, the tests expect the boot to
	/// settle on "en_US", and in the third test this also covers a saved code that has no table.
	/// </summary>
	public LocalisationTests()
	{
		Environment.SetEnvironmentVariable("LC_ALL", "en_US.UTF-8");
	}

	/// <summary>
	/// Builds a "Title" prefab whose LocalisedTextMeshPro holds the string id, then instantiates it
	/// and returns the TextMeshPro that the localised component writes into.
	/// </summary>
	static TextMeshPro LocalisedText(string stringId)
	{
		var prefab = GameAssets.Prefab("Title", go =>
		{
			go.AddComponent<TextMeshPro>();
			go.AddComponent<LocalisedTextMeshPro>().stringID = stringId;
		});
		return UnityEngine.Object.Instantiate(prefab).GetComponent<TextMeshPro>();
	}

	[Fact]
	public void ALanguageButtonSwitchesEveryTextAndTheChoiceIsSavedWithTheGame()
	{
		Boot(12f);
		var title = LocalisedText("ID_MENU_TITLE_ARMOUR");
		// A second label with the same id is switched off after the first step. At the end of the
		// test it shows that an inactive label keeps the old language until it is enabled again.
		var hidden = LocalisedText("ID_MENU_TITLE_ARMOUR");
		// One step lets both labels fill in "ARMORY" before `hidden` is deactivated.
		Engine.Step();
		hidden.gameObject.SetActive(false);
		Assert.Equal("en_US", LocalisationManager.GetCurrentLanguageCode());
		Assert.Equal("ARMORY", title.text);

		var settings = SimplePopup.GetInstance("SettingsPopup").Show();
		Engine.Run(0.5f);
		Touches.Press(settings.transform.Find("Content/LanguageButton"));
		Engine.Run(0.5f);
		var popup = UIPopupMananger.GetInstance().GetCurrentMenu();
		Assert.Equal("LanguagePopup", popup.name);
		var buttons = popup.GetComponentsInChildren<LanguageButton>();
		// The buttons come in child order, UK then US, so the current en_US choice is marked on
		// index 1.
		Assert.Equal(new[] { "English (UK)", "English (US)" }, Array.ConvertAll(buttons, b => b.buttonText.text));
		Assert.True(buttons[1].selected.activeSelf);

		// The switch is immediate: the active title reads "ARMOURY" without any engine step.
		Touches.Press(buttons[0]);
		Assert.Equal("ARMOURY", title.text);
		Assert.True(buttons[0].selected.activeSelf && buttons[1].notSelected.activeSelf);
		Touches.Press(popup.transform.Find("Content/CloseButton"));
		Engine.Run(0.5f);
		Assert.Equal("SettingsPopup", UIPopupMananger.GetInstance().GetCurrentMenu().name);
		// Still the US text, because this label was inactive during the switch; enabling it on the
		// next line picks up the new language.
		Assert.Equal("ARMORY", hidden.text);
		hidden.gameObject.SetActive(true);
		Assert.Equal("ARMOURY", hidden.text);

		// With the tutorial marked complete, the save is loaded after the restart, so the saved
		// en_GB wins over LC_ALL.
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		Restart();
		Boot(12f);
		Assert.Equal("en_GB", LocalisationManager.GetCurrentLanguageCode());
		Assert.Equal("ARMOURY", LocalisedText("ID_MENU_TITLE_ARMOUR").text);
	}

	[Fact]
	public void StringsResolveNestedIdsInsertsPluralsPlacesAndTimers()
	{
		Boot(4f);
		// An unknown id comes back unchanged, and an empty id gives an empty string.
		Assert.Equal("ID_NOT_A_STRING", LocalisationManager.GetLocalisedString("ID_NOT_A_STRING"));
		Assert.Equal("", LocalisationManager.GetLocalisedString(""));
		Assert.Equal("Ocean Levels", LocalisationManager.GetLocalisedString("ID_SURVIVAL_OCEAN"));
		Assert.Equal("Mission 2/3", LocalisationManager.GetLocalisedString("ID_SURVIVAL_MISSION_TEXT", "2", "3"));
		Assert.Equal("lv4", LocalisationManager.GetLocalisedString("ID_SURVIVAL_LEVEL_COUNTER", "4"));

		// A count of 1 takes the singular and 0 the plural. Passing false drops the number, and an
		// unknown rule yields the count followed by the id, with no nobr wrapper.
		Assert.Equal("<nobr>1 Gem</nobr>", LocalisationManager.GetPluralString(1, "PLURAL_CURRENCYGEMS"));
		Assert.Equal("<nobr>0 Gems</nobr>", LocalisationManager.GetPluralString(0, "PLURAL_CURRENCYGEMS"));
		Assert.Equal("<nobr>Gems</nobr>", LocalisationManager.GetPluralString(7, "PLURAL_CURRENCYGEMS", false));
		Assert.Equal("3PLURAL_NOT_A_RULE", LocalisationManager.GetPluralString(3, "PLURAL_NOT_A_RULE"));
		Assert.StartsWith("<nobr><sprite=\"InlineIcons01\" name=\"Coin\">2 Coins", LocalisationManager.GetPluralString(2, "PLURAL_ICON_CURRENCYCOINS"));

		Assert.Equal("1<sup>st</sup>", LocalisationManager.GetPlaceString(1));
		// 12 takes "th" where 22 takes "nd".
		Assert.Equal("12<sup>th</sup>", LocalisationManager.GetPlaceString(12));
		Assert.Equal("22<sup>nd</sup>", LocalisationManager.GetPlaceString(22));

		// For 1 d 2 h 3 m 4 s with 1, 2 only the two largest units show. Five minutes with 2, 2
		// still shows "0" seconds, and nine seconds with 1, 2 shows one unit, with true adding the
		// clock sprite in front.
		Assert.Equal("1<sub>d</sub> 2<sub>h</sub>", LocalisationManager.GetTimerString(new TimeSpan(1, 2, 3, 4), 1, 2, false));
		Assert.Equal("5<sub>m</sub> 0<sub>s</sub>", LocalisationManager.GetTimerString(TimeSpan.FromMinutes(5), 2, 2, false));
		Assert.Equal("<sprite=\"ClockIconFlipbook01\" name=\"Clock03\">9<sub>s</sub>", LocalisationManager.GetTimerString(TimeSpan.FromSeconds(9), 1, 2, true));
	}

	[Fact]
	public void ASavedLanguageNoTableHasFallsBackToTheSystemLanguage()
	{
		Boot(4f);
		// The one-entry table becomes the lookup for the invented code.
		LocalisationManager.ChangeLanguage("xx_XX", new List<StringPair> { new StringPair("ID_LANGUAGE", "Xx") });
		Assert.Equal("Xx", LocalisationManager.GetLocalisedString("ID_LANGUAGE"));
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		Restart();
		Boot(4f);
		// The saved code stays in global data, but with no table for it the boot uses en_US and
		// its strings.
		Assert.Equal("xx_XX", GlobalDataManager.GetString("LANGUAGE_CODE"));
		Assert.Equal("en_US", LocalisationManager.GetCurrentLanguageCode());
		Assert.Equal("Language", LocalisationManager.GetLocalisedString("ID_LANGUAGE"));
	}

	[Fact]
	public void TheNavigationWarningShowsItsStringsInTurnEachTimeItIsShown()
	{
		Boot(4f);
		var prefab = GameAssets.Prefab("NavWarning", go =>
		{
			// The prefab starts inactive with its text and ids set, so the instance is first
			// enabled inside the loop.
			go.SetActive(false);
			var component = go.AddComponent<NavWarningTextSwapper>();
			component.text = go.AddComponent<TextMeshPro>();
			component.strings = new[] { "ID_CRASH_SEQUENCE_HUD", "ID_CRASH_SEQUENCE_HUD2" };
		});
		var swapper = UnityEngine.Object.Instantiate(prefab).GetComponent<NavWarningTextSwapper>();
		var shown = new List<string>();
		// Each enable shows the next id in turn; after two ids it wraps, so the third text equals
		// the first.
		for (int i = 0; i < 3; i++)
		{
			swapper.gameObject.SetActive(true);
			shown.Add(swapper.text.text);
			swapper.gameObject.SetActive(false);
		}
		Assert.EndsWith("NAVIGATION FAILURE -", shown[0]);
		Assert.EndsWith("CRASH IMMINENT -", shown[1]);
		Assert.Equal(shown[0], shown[2]);
	}
}
