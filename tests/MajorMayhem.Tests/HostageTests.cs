// A mission's hostage wave (SequencedHostage -> Hostage.Spawn) holds a hostage by a guard; once the guard is down
// the hostage is rescued, flies off and drops a pickup; a shot hostage dies; the level's stats and objectives count both.
using System.Linq;
using UnityEngine;
using Xunit;

public class HostageTests : EnemyTest
{
	// The hostage wave as a mission holds it, started at once.
	LevelSequence HostageWave()
	{
		LevelSequence wave = null;
		Engine.Build(() => wave = EnemyAssets.HostageWave(null, HeroCamera.Instance.transform, GameObject.Find("HeroPath").GetComponent<Spline>()));
		// A zero start delay starts the wave without a random wait.
		wave.startDelay = new MinMaxValue(0f, 0f);
		wave.StartSequence();
		// Both the hostage and its guard must exist before the test goes on.
		Assert.True(RunUntil(() => Held() != null && Guard(wave) != null, 2f));
		return wave;
	}

	/// <summary>
	/// Only a living, unrescued hostage counts as held; once rescued or dead, none is found.
	/// </summary>
	static Hostage Held() => Object.FindObjectsOfType<Hostage>().FirstOrDefault(h => h.IsAlive && !h.IsRescued);

	static Enemy Guard(LevelSequence wave) => wave.GetComponentInChildren<SequencedEnemy>().enemyInstance;

	[Fact]
	public void AHostageIsRescuedOnceItsGuardIsDownAndDropsItsPickup()
	{
		StartRunning();
		var wave = HostageWave();
		Assert.True(RunUntil(() => hero.HeroSpeedState == HeroSpeedState.Stopped, 1f));
		var hostage = Held();
		var guard = Guard(wave);
		Assert.Equal(1, Stat(StatID.LevelHostages));
		Assert.False(hostage.IsRescued);

		Assert.True(ShootAt(guard.shootables[1], () => !guard.IsAlive));
		Assert.True(RunUntil(() => hostage.IsRescued, 1f));
		Assert.Equal(1, Stat(StatID.LevelRescuedHostages));
		Assert.True(hostage.rescuedRenderer.enabled && !hostage.hostageRenderer.enabled);
		Assert.True(RunUntil(() => hostage.Animator.GetCurrentAnimatorStateInfo(0).IsName("Rescued"), 0.5f));
		Assert.True(RunUntil(() => Object.FindObjectsOfType<CoinsPickup>().Any(p => p.gameObject.activeInHierarchy), 1.5f));
		Assert.True(RunUntil(() => wave.Ended && hero.HeroSpeedState == HeroSpeedState.Run, 2f));
		// The rescued hostage is deactivated once it has flown off.
		Assert.True(RunUntil(() => !hostage.gameObject.activeSelf, 2f));
	}

	[Fact]
	public void AShotHostageDiesEndingTheWaveWithoutAPickup()
	{
		StartRunning();
		var wave = HostageWave();
		var hostage = Held();
		var hostageStep = wave.GetComponentInChildren<SequencedHostage>();
		Assert.True(ShootAt(hostage.shootables[0], () => !hostage.IsAlive));
		Assert.Equal(1, Stat(StatID.LevelHostageKills));
		Assert.Contains("HostageDeath", events);
		// The dead hostage's rigidbody stops being kinematic.
		Assert.False(hostage.Rigidbody.isKinematic);
		Assert.True(RunUntil(() => hostageStep.Ended, 1f));
		Engine.Run(1.5f, Frame);
		Assert.DoesNotContain(Object.FindObjectsOfType<Pickup>(), p => p.gameObject.activeInHierarchy);
		Assert.False(hostage.IsRescued);
		// A shot hostage leaves the wave unfinished.
		Assert.False(wave.Ended);
	}

	// The hostage lesson has the fight of a shot hostage come again (HostageTutorial): a player quick to down the captors
	// frees the new hostage as the shot one's body is cleared (2 s after its death), and the rescue still drops its pickup.
	[Fact]
	public void ARepeatedFightsHostageFreedAsTheShotOnesBodyIsClearedDropsItsPickup()
	{
		StartRunning();
		var wave = HostageWave();
		var shot = Held();
		var fight = wave.GetComponentInChildren<SequencedHostage>().ParentSequence;
		// The fight repeats only for the first run; repeat is cleared once its guard is down, so
		// the second fight is the last.
		fight.repeat = true;
		float killedAt = 0f;
		shot.onKilled += () => killedAt = Time.time;
		Assert.True(ShootAt(shot.shootables[0], () => !shot.IsAlive));
		var guard = Guard(wave);
		Assert.True(ShootAt(guard.shootables[1], () => !guard.IsAlive));
		fight.repeat = false;
		// The new guard must be a different enemy, and enabled, before it is shot.
		Assert.True(RunUntil(() => Held() != null && Guard(wave) is Enemy next && next != guard && next.updateState == Enemy.EnemyUpdateState.Enabled, 1f));
		var hostage = Held();
		guard = Guard(wave);
		// The new captor falls 1.5 s after the hostage died: the rescue's pickup is due after the body is cleared.
		Engine.Run(killedAt + 1.5f - Time.time, Frame);
		Assert.True(ShootAt(guard.shootables[1], () => !guard.IsAlive));
		Assert.True(RunUntil(() => hostage.IsRescued, 1f));
		// The shot hostage's body is still active when the new one is rescued.
		Assert.True(shot.gameObject.activeSelf);
		Assert.True(RunUntil(() => !shot.gameObject.activeSelf, 1f));
		Assert.True(RunUntil(() => Object.FindObjectsOfType<CoinsPickup>().Any(p => p.gameObject.activeInHierarchy), 1f));
	}

	// The game mode's armour drop: a hero missing armour gets an armour pickup from a rescued hostage, up to the mode's
	// limit per level; after that, and with full armour, hostages drop their bonus pickup.
	[Fact]
	public void ARescuedHostageDropsArmourToAHurtHeroUpToTheLevelsLimit()
	{
		StartRunning();
		var mode = GameModeController.GetSelectedGameModeDefinition();
		// A chance of 1 makes the armour drop certain while under the limit of 1.
		mode.hostageArmourDropChance = 1f;
		mode.maxHostageArmourPerLevel = 1;
		hero.ArmourController.Damage();
		Assert.False(hero.ArmourController.FullArmour);
		// The first wave drops armour; the second, over the limit, drops coins.
		foreach (var drop in new[] { typeof(ArmourPickup), typeof(CoinsPickup) })
		{
			var wave = HostageWave();
			var guard = Guard(wave);
			Assert.True(ShootAt(guard.shootables[1], () => !guard.IsAlive));
			Assert.True(RunUntil(() => Object.FindObjectsOfType(drop).Any(p => ((Component)p).gameObject.activeInHierarchy), 2f));
			Assert.True(RunUntil(() => wave.Ended, 3f));
		}
	}
}
