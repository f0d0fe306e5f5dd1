// After the hero's death the continue menu counts down; a revive for energy (or gems without energy) or a watched
// rewarded video puts the hero back at the last checkpoint in full armour, RoboMayhem on; else the run is over.
using UnityEngine;
using Xunit;

/// <summary>
/// Drives a hero level frame by frame through a death and the continue menu, then checks energy,
/// menus, armour and where the hero respawns. Die sets up every case, and
/// AssertRevivedAtTheCheckpoint is the shared check after a revive; it reads respawnX, which the
/// handler attached in Die fills. The tests change global managers (energy mode, gems, ad provider,
/// tutorial unlocks) between steps.
/// </summary>
public class ReviveTests : HeroLevelTest
{
	ContinueMenu continueMenu;
	/// <summary>
	/// Stays -1 unless the onRespawn handler attached in Die runs.
	/// </summary>
	float respawnX = -1f;

	void Die(bool tutorialDone = true)
	{
		StartRunning();
		if (tutorialDone)
		{
			TutorialManager.MarkTutorialComplete("TUTORIAL_REVIVE");
		}
		Engine.Run(1f, Frame);
		// Leaving only the pants piece so that the next Damage call brings the death the following
		// assert waits for.
		Armour.SetArmourLevel((int)ArmourPieceId.Pants);
		Armour.Damage();
		Assert.True(RunUntil(() => CurrentMenu() == "ContinueMenu", 3f));
		continueMenu = Menu<ContinueMenu>("ContinueMenu");
		// Attached after the death, so it records only the revive's respawn.
		hero.onRespawn += () => respawnX = hero.transform.position.x;
	}

	static int Energy => VirtualCurrencyManager.GetTotal(StatID.CurrencyEnergy);

	void AssertRevivedAtTheCheckpoint()
	{
		Assert.True(RunUntil(() => CurrentMenu() == "HUDMenu", 2f));
		Assert.True(hero.IsAlive && Armour.FullArmour);
		Assert.True(hero.IsInvulnerable);
		Assert.True(Armour.Invincible && Wears(ArmourPieceId.RoboMayhem));
		// Matched to one decimal place against the RunNGun object's x position.
		Assert.Equal(GameObject.Find("RunNGun").transform.position.x, respawnX, 1);
	}

	[Fact]
	public void ContinueRevivesForEnergyInFullArmourWithRoboMayhemForItsTime()
	{
		Die();
		Engine.Run(2f, Frame);
		Assert.Equal("3", continueMenu.counter.text);
		int energy = Energy;

		continueMenu.BuyRevivePressed();
		Assert.Equal(energy - 2, Energy);
		AssertRevivedAtTheCheckpoint();

		var robo = hero.GetComponentInChildren<RoboMayhem>();
		// One second before RoboMayhem's duration ends the hero must still be invincible.
		Engine.Run(robo.duration - 1f, Frame);
		Assert.True(Armour.Invincible);
		// Checked as it ends: the first fight's enemies may hit the hero from then on.
		Assert.True(RunUntil(() => !Armour.Invincible, 1.5f));
		Assert.False(Wears(ArmourPieceId.RoboMayhem));
		Assert.True(Armour.FullArmour);
	}

	[Fact]
	public void WithoutEnoughGemsARewardedVideoRevivesOnlyOnceItHasPlayed()
	{
		Die();
		// No energy mode and zero gems make the paid revive press do nothing, so the hero stays
		// dead on the continue menu.
		EnergyManager.EnergyMode = EnergyMode.NoEnergy;
		VirtualCurrencyManager.SinkCurrency(StatID.CurrencyGems, VirtualCurrencyManager.GetTotal(StatID.CurrencyGems), "test");
		continueMenu.BuyRevivePressed();
		Engine.Run(1f, Frame);
		Assert.False(hero.IsAlive);
		Assert.Equal("ContinueMenu", CurrentMenu());

		Assert.True(AdManager.HasRewardedVideoReady("freeRevive"));
		continueMenu.TryWatchReviveAd();
		// Half a second short of the video's length the hero is still dead; the next second lets
		// it finish and revive.
		Engine.Run(Yodo1U3dAds.VideoSeconds - 0.5f, Frame);
		Assert.False(hero.IsAlive);
		Assert.Equal("ContinueMenu", CurrentMenu());
		Engine.Run(1f, Frame);
		EnergyManager.EnergyMode = EnergyMode.StandardEnergy;
		AssertRevivedAtTheCheckpoint();
	}

	[Fact]
	public void TheCountdownEndsTheRunAndALateRevivePressDoesNothing()
	{
		Die();
		int energy = Energy;
		Engine.Run(2f, Frame);
		// With the default ad provider off, the ad button press neither revives nor halts the
		// countdown, which still reaches game over within 8 seconds.
		AdManager.DisableDefaultAdProvider();
		Touches.Press(continueMenu.adWatchButton.transform);
		AdManager.EnableDefaultAdProvider();
		Assert.True(RunUntil(() => continueMenu.counter.text == LocalisationManager.GetLocalisedString("ID_GAME_OVER"), 8f));
		continueMenu.BuyRevivePressed();
		// The press after game over charges no energy.
		Assert.Equal(energy, Energy);
		Assert.True(RunUntil(() => ActiveScene() == "ArmouryScene", 5f));
		Assert.True(LevelController.FailedMission);
	}

	[Fact]
	public void TheFirstDeathTeachesAFreeReviveThenRoboMayhem()
	{
		Die(tutorialDone: false);
		int energy = Energy;
		// With the tutorial unfinished, the menu stays open after 6 seconds and offers a free
		// revive.
		Engine.Run(6f, Frame);
		Assert.Equal("ContinueMenu", CurrentMenu());
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_FREE_REVIVE"), continueMenu.buttonText.text);

		continueMenu.BuyRevivePressed();
		Assert.Equal(energy, Energy);
		AssertRevivedAtTheCheckpoint();
		// After the revive the tutorial pauses time, and stays unmarked until tapped through.
		Assert.True(RunUntil(() => Time.timeScale == 0f, 2f));
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_REVIVE"));
		Engine.Run(1.5f, Frame);
		// One tap, began then ended at the same point, followed by clearing touches, completes the
		// tutorial and restores time scale 1.
		Engine.SetTouches(new Touch { fingerId = 1, position = new Vector2(900f, 500f), phase = TouchPhase.Began });
		Engine.Step(Frame);
		Engine.SetTouches(new Touch { fingerId = 1, position = new Vector2(900f, 500f), phase = TouchPhase.Ended });
		Engine.Step(Frame);
		Engine.SetTouches();
		Assert.True(RunUntil(() => UnlockablesManager.IsUnlocked("TUTORIAL_REVIVE") && Time.timeScale == 1f, 2f));
	}
}
