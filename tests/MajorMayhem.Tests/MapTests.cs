// The world map: locked levels tell the medals needed or are bought with gems; unlocked ones open the start popup,
// whose Play spends energy and starts the story run, or opens the energy top-up.
using System.Linq;
using UnityEngine;
using Xunit;

// Shared by the map, energy, store and offer tests: taps, popups and the save kept across a restart.
public abstract class StoreGameTest : GameTest
{
	/// <summary>
	/// Null when no popup is up, which the tests assert after a dismiss.
	/// </summary>
	protected static string Popup => UIPopupMananger.GetInstance().GetCurrentMenu()?.name;
	protected static int Gems => VirtualCurrencyManager.GetTotal(StatID.CurrencyGems);
	protected static int Coins => VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins);
	protected static int Energy => VirtualCurrencyManager.GetTotal(StatID.CurrencyEnergy);

	// A finger on a button: a touch where its input camera sees it.
	protected static void Tap(Component root, string path = null)
	{
		// With no path the root's own button is pressed, otherwise the one under the child at
		// `path`; one second at 30 frames lets the popup or menu it opens settle.
		Touches.Press((path == null ? root.transform : root.transform.Find(path)).GetComponentInChildren<UIButton>());
		Engine.Run(1f, 1f / 30f);
	}

	protected static T Shown<T>() where T : Component => Object.FindObjectOfType<T>();

	protected static void Earn(StatID currency, int amount)
	{
		VirtualCurrencyManager.SourceCurrency(currency, amount, VirtualCurrencyManager.VirutalCurrencySourceType.Purchase);
	}

	// Past the tutorial a boot loads the save instead of starting a new game.
	protected void SaveAndRestart()
	{
		// Marked before the save so the stored game is past the tutorial when it loads.
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		Restart();
		Boot(12f);
	}
}

public class MapTests : StoreGameTest
{
	static LevelDefinition Level(string name) => LevelController.GetLevelDefinition(name);
	/// <summary>
	/// Throws when no selector has that name, so a renamed map pin fails here rather than at the
	/// tap.
	/// </summary>
	static MapLevelSelector Selector(string name) => Object.FindObjectsOfType<MapLevelSelector>().First(s => s.name == name);

	// Every level before `name` unlocked and complete.
	static void CompleteUpTo(string name)
	{
		// Stops at the first definition named `name`, so the order of LevelDefinitions decides
		// what counts as before. A name that isn't there unlocks and completes every level.
		foreach (var level in LevelController.LevelDefinitions.TakeWhile(l => l.levelNameId != name))
		{
			level.Unlock();
			level.MarkAsComplete();
		}
	}

	static void ShowMap(string selectedLevel)
	{
		LevelController.SetSelectedLevel(Level(selectedLevel));
		UIFlowController.ShowLevelMap();
		Engine.Run(4f, 1f / 30f);
	}

	[Fact]
	public void AnUnlockedMissionOpensTheStartPopupAndPlaySpendsEnergyAndLoadsTheLevel()
	{
		Boot(12f);
		CompleteUpTo("Ocean02");
		// 45000 passes the second medal (44000) but not the third (66000), and shows as the best
		// score.
		Level("Ocean01").SetHighScore(45000);
		ShowMap("Ocean01");
		Assert.Equal("LevelMapMenu", CurrentMenu());
		PressInMenu("MedalsHelpButton");
		Assert.Equal(LocalisationManager.GetLocalisedString("[ID_HELP_EARN_MEDALS]"), Shown<GenericPopup>().info.text);
		Touches.Press(Shown<GenericPopup>().dismissButton.transform);
		Engine.Run(1f, 1f / 30f);
		Assert.Null(Popup);

		Tap(Selector("Ocean01"));
		Assert.Equal("StartLevelPopup", Popup);
		var popup = Shown<StartLevelPopup>();
		// The medal scores are one, two and three times 22000.
		Assert.Equal(new[] { "22000", "44000", "66000" }, new[] { popup.medal1Score.text, popup.medal2Score.text, popup.medal3Score.text });
		Assert.Equal("45000", popup.bestScore.text);
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_PLAY_LEVEL_BUTTON", VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyEnergy, 1)), popup.playButtonText.text);

		Tap(popup, "Content/PlayButton");
		// A booted game holds 10 energy; Play takes the 1 its button shows.
		Assert.Equal(9, Energy);
		// Checked again after the wait, so a timeout still fails on the scene's name.
		Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Ocean01", 5f, 1f / 30f);
		Assert.Equal("Ocean01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(GameMode.Story, GameModeController.SelectedMode);
	}

	[Fact]
	public void ALockedLevelTellsTheMedalsNeededAndCanBeBoughtWithGems()
	{
		Boot(12f);
		CompleteUpTo("Jungle01");
		// 22000 just meets Ocean01's first medal, so the pin counts 15 − 1 = 14 medals still
		// needed.
		Level("Ocean01").SetHighScore(22000);
		ShowMap("OceanBoss01");
		// Of the medal-gated levels only Jungle01 is next, so only its pin shows, near the camera.
		var pin = Object.FindObjectsOfType<MapLockedPin>().Single(p => p.Animator.gameObject.activeSelf);
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_MEDAL_REQUIRED_UNLOCK", "14"), pin.number.text);

		Tap(Selector("Jungle01"));
		var popup = Shown<LevelLockedPopup>();
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_LEVEL_LOCKED_POPUP_REQUIRED", "15"), popup.medalsRequired.text);
		Assert.Equal(VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyGems, 140), popup.unlockNowPrice.text);

		// Ten gems do not cover the 140: the gem top-up opens and the level stays locked.
		Tap(popup, "Content/UnlockNowButton");
		Assert.Equal("NotEnoughCurrencyOptionsPopup", Popup);
		Assert.False(Level("Jungle01").IsUnlocked);
		Tap(Shown<NotEnoughCurrencyOptionsPopup>().dismissButton.transform);

		// 10 + 200 = 210 gems, and the 140 unlock leaves 70.
		Earn(StatID.CurrencyGems, 200);
		Tap(Selector("Jungle01"));
		Tap(Shown<LevelLockedPopup>(), "Content/UnlockNowButton");
		Assert.True(Level("Jungle01").IsUnlocked);
		Assert.Equal(70, Gems);

		PressInMenu("StoreButton");
		Assert.Equal("StoreMenu", Popup);
	}

	[Fact]
	public void AMissionWaitsForThePreviousOneThenForItsMedalsAndUnlocksOnTheMapWhenBothAreMet()
	{
		Boot(12f);
		CompleteUpTo("OceanBoss01");
		ShowMap("Ocean09");

		// The boss's previous mission is done, so the map unlocked it by itself; Jungle01 waits for the boss.
		Assert.True(Level("OceanBoss01").IsUnlocked);
		Tap(Selector("Jungle01"));
		Assert.Null(Popup);

		// With the boss done and the 15 medals earned, a tap unlocks Jungle01.
		Level("OceanBoss01").MarkAsComplete();
		// Five Ocean levels at their third-medal score give 5 × 3 = 15 medals, the number Jungle01
		// asks for. Take(5) follows the definitions' order.
		foreach (var level in LevelController.LevelDefinitions.Where(l => l.world == World.Ocean).Take(5))
		{
			level.SetHighScore(level.targetScore3);
		}
		Tap(Selector("Jungle01"));
		// With both conditions met the tap unlocks at once, with no locked popup.
		Assert.Null(Popup);
		Assert.True(Level("Jungle01").IsUnlocked);

		// Back in the armoury and on to the map again, the map shows survival mode open (6 medals or more).
		PressInMenu("BackButton");
		Assert.Equal("ArmouryMenu", CurrentMenu());
		// Play shows the map at once, flashing the flow controller's instant transition.
		Touches.Press(UIMenuManager.GetInstance().GetCurrentMenu().transform.Find("PlayButton"));
		// Checked before any frame runs: the flash exists the moment Play is pressed.
		Assert.NotNull(GameObject.Find("InstantTransitionFlash(Clone)"));
		Engine.Run(1f, 1f / 30f);
		Assert.Equal("LevelMapMenu", CurrentMenu());
		PressInMenu("SurvivalButton/Unlocked/SurvivalModeButton");
		Assert.Equal("SurvivalMenu", CurrentMenu());
	}

	[Fact]
	public void WithoutEnoughEnergyPlayOpensTheTopUpAndBuyingEnergyStartsTheRun()
	{
		Boot(12f);
		CompleteUpTo("Ocean02");
		// Boot's 10 energy sunk leaves none for the 1 that Play costs; the 10 gems earned make 20.
		VirtualCurrencyManager.SinkCurrency(StatID.CurrencyEnergy, 10, "test");
		Earn(StatID.CurrencyGems, 10);
		ShowMap("Ocean02");

		Tap(Selector("Ocean02"));
		Tap(Shown<StartLevelPopup>(), "Content/PlayButton");
		Assert.Equal("NotEnoughCurrencyOptionsPopup", Popup);
		Assert.Equal(0, Energy);

		// The cheapest energy pack (5 for 10 gems) covers the shortfall; the play then goes through.
		var option = Shown<NotEnoughCurrencyOptionsPopup>().GetComponentsInChildren<NotEnoughCurrencyOptionButton>().First();
		Tap(option);
		// 5 bought, 1 spent on the play: 4 left. 20 − 10 gems leaves 10.
		Assert.Equal(4, Energy);
		Assert.Equal(10, Gems);
		// The start popup is gone and the chosen level is current, so the play went on without a
		// second tap.
		Assert.Null(Shown<StartLevelPopup>());
		Assert.Equal("Ocean02", LevelController.CurrentLevel.levelNameId);
	}
}
