// Bosses and enemy vehicles run their routines to death: the bear robot's attacks (SequencedBoss) while its parts
// live, the train's missiles and reactor (SequencedTrainBoss), the dinosaur tank's bite and turrets, the tank's blast,
// bikes and boats that crash with their riders, and the jetpack henchman who flies off and explodes.
using System.Linq;
using UnityEngine;
using Xunit;

public class BossTests : EnemyTest
{
	/// <summary>
	/// The stage is parented to the hero camera's rig at local (4, 0, 10), so it stays ahead of the
	/// hero the way EnemyTest.Step places enemies.
	/// </summary>
	static Transform Stage()
	{
		var stage = GameAssets.Object("BossStage", HeroCamera.Instance.transform).transform;
		stage.localPosition = new Vector3(4f, 0f, 10f);
		return stage;
	}

	[Fact]
	public void TheBearAttacksWithEachLivingPartAndItsStepEndsWhenAllAreDestroyed()
	{
		StartRunning();
		Stop();
		SequencedBoss step = null;
		// The fight is built inside Engine.Build, and the closure hands the step back out.
		Engine.Build(() => step = EnemyAssets.BossBearFight(Stage(), null, hero));
		var bear = step.boss;
		step.StartSequence();
		Assert.True(RunUntil(() => bear.BossActivated, 1f));
		// The test waits for the bear's first hit on the hero, which takes the hero's damage stat
		// to 1.
		Assert.True(RunUntil(() => Stat(StatID.LevelHeroDamage) == 1, 6f));

		// In cover, with the arms and beams dead, the bear keeps launching bullets, but the hero's
		// damage stays at 1.
		Stop(HeroAnimationStates.CoverStand);
		foreach (var part in bear.punchingArms.Concat(bear.beamWeapons))
		{
			part.ForceKill();
		}
		int shots = EnemyBulletLauncher.EnemyBulletsLaunched;
		Assert.True(RunUntil(() => EnemyBulletLauncher.EnemyBulletsLaunched > shots, 6f));
		Assert.Equal(1, Stat(StatID.LevelHeroDamage));

		Stop();
		// Killing one turret plays BearDamaged and the boss stays active. Killing the second
		// turret ends the step and deactivates the boss.
		var turret = bear.turrets[0].health;
		Assert.True(ShootAt(turret.GetComponent<Shootable>(), () => !turret.IsAlive));
		Assert.True(RunUntil(() => step.animator.GetCurrentAnimatorStateInfo(0).IsName("BearDamaged"), 0.5f));
		Assert.True(bear.BossActivated);
		bear.turrets[1].health.ForceKill();
		Assert.True(RunUntil(() => step.Ended && !bear.BossActivated, 3f));
	}

	[Fact]
	public void TheTrainFiresItsMissilesOpensItsReactorAndBlowsUpWhenTheReactorIsShotInItsLastOpening()
	{
		StartRunning();
		Stop();
		// Invincibility lets the hero outlast the twelve or more missiles of this fight.
		hero.ArmourController.Invincible = true;
		LevelSequence fight = null;
		Engine.Build(() => fight = EnemyAssets.TrainBossFight(Stage(), null));
		var train = fight.GetComponentInChildren<SequencedTrainBoss>().boss;
		// Missiles from both launchers are counted together; the test expects 6 before the first
		// reactor opening.
		var missiles = 0;
		train.launcher1.onLaunchedDangerShot += (l, p) => missiles++;
		train.launcher2.onLaunchedDangerShot += (l, p) => missiles++;
		fight.StartSequence();
		Assert.True(RunUntil(() => missiles == 6, 4f));
		Assert.True(RunUntil(() => train.trainBossAnimator.GetCurrentAnimatorStateInfo(0).IsName("OpenReactor"), 3f));
		var reactor = train.reactorHealth.GetComponentInChildren<Shootable>();
		// One tap in the first opening leaves the reactor alive, and the next volley takes the
		// count to 12.
		Tap(reactor.Collider.bounds.center);
		Assert.True(RunUntil(() => missiles == 12, 6f));
		Assert.True(train.reactorHealth.IsAlive);

		Assert.True(RunUntil(() => train.trainBossAnimator.GetCurrentAnimatorStateInfo(0).IsName("OpenReactor"), 3f));
		// Shooting the reactor dead in its second opening drops coins, triggers KillTrainBoss and
		// ends the fight.
		Assert.True(ShootAt(reactor, () => !train.reactorHealth.IsAlive));
		Assert.NotEmpty(Object.FindObjectsOfType<Coin>());
		Assert.Contains("KillTrainBoss", events);
		Assert.True(RunUntil(() => fight.Ended, 1f));
		// After the fight ends, the core's spin rate falls within half a second.
		float spin = train.coreSpin.anglePerSecond;
		Engine.Run(0.5f, Frame);
		Assert.True(train.coreSpin.anglePerSecond < spin);
	}

	[Fact]
	public void TheDinosaurTankBitesAndItsTurretsShootUntilItDiesTakingThemWithIt()
	{
		StartRunning();
		Stop();
		var step = Step(EnemyAssets.Tankasaurus, 4f, 10f);
		var dino = Spawn(step);
		var turrets = dino.GetComponentsInChildren<SequencedEnemy>();
		// The test waits for every turret's enemy to be alive before it looks for a hit on the
		// hero and for turret bullets.
		Assert.True(RunUntil(() => turrets.All(t => t.enemyInstance != null && t.enemyInstance.IsAlive), 2f));
		int shots = EnemyBulletLauncher.EnemyBulletsLaunched;
		Assert.True(RunUntil(() => Stat(StatID.LevelHeroDamage) == 1 && EnemyBulletLauncher.EnemyBulletsLaunched > shots, 6f));

		var turretEnemies = turrets.Select(t => t.enemyInstance).ToArray();
		// The turret enemies are gathered first because killing the tank's health must kill every
		// one of them too.
		dino.health.ForceKill();
		Assert.All(turretEnemies, t => Assert.False(t.IsAlive));
		Assert.True(RunUntil(() => step.Ended, 1f));
	}

	[Fact]
	public void ABikeCrashesWhenItsRiderIsShotAndABoatOnceBothItsRidersAre()
	{
		StartRunning();
		Stop();
		var bikeStep = Step(EnemyAssets.Bike, 3f, 6f);
		var bike = Spawn(bikeStep);
		var rider = bike.GetComponentInChildren<SequencedEnemy>();
		Assert.True(RunUntil(() => rider.enemyInstance != null, 2f));
		var riderEnemy = rider.enemyInstance;
		// Killing the rider also kills the bike, and the bike's step ends.
		Assert.True(ShootAt(riderEnemy.shootables[1], () => !riderEnemy.IsAlive));
		Assert.False(bike.IsAlive);
		Assert.True(RunUntil(() => bikeStep.Ended, 1f));

		var boatStep = Step(EnemyAssets.Zodiac, 3f, 7f);
		var boat = Spawn(boatStep);
		var riders = boat.GetComponentsInChildren<SequencedEnemy>();
		Assert.True(RunUntil(() => riders.All(r => r.enemyInstance != null), 2f));
		var crew = riders.Select(r => r.enemyInstance).ToArray();
		// The boat survives its first rider's death and dies with the second; each rider triggers
		// one KillZodiacRider event, two in all.
		Assert.True(ShootAt(crew[0].shootables[1], () => !crew[0].IsAlive));
		Assert.True(boat.IsAlive);
		Assert.True(ShootAt(crew[1].shootables[1], () => !crew[1].IsAlive));
		Assert.False(boat.IsAlive);
		Assert.Equal(2, events.Count(e => e == "KillZodiacRider"));
		Assert.True(RunUntil(() => boatStep.Ended, 1f));
	}

	[Fact]
	public void ATankBlowsUpWithItsCalloutAndAJetpackHenchmanFliesOffAndExplodes()
	{
		StartRunning();
		Stop();
		var tank = Spawn(Step(EnemyAssets.Tank, 3f, 10f));
		var turret = tank.GetComponent<Tank>().turretRigidbody;
		// Force-killing the tank frees its turret rigidbody, shows a TankDestroyed callout, and
		// drops the time scale below 0.5 before it returns to 1.
		tank.health.ForceKill();
		Assert.False(turret.isKinematic);
		Assert.True(RunUntil(() => Object.FindObjectsOfType<Callout>().Any(c => c.name.StartsWith("TankDestroyed")), 0.5f));
		Assert.True(RunUntil(() => Time.timeScale < 0.5f, 0.5f));
		Assert.True(RunUntil(() => Time.timeScale == 1f, 2f));

		var jetpack = Spawn(Step(EnemyAssets.JetpackHenchman, 3f, 6f));
		Assert.True(ShootAt(jetpack.shootables[1], () => !jetpack.IsAlive));
		// After death the jetpack henchman's height rises over half a second, then its object is
		// deactivated.
		float height = jetpack.Rigidbody.position.y;
		Engine.Run(0.5f, Frame);
		Assert.True(jetpack.Rigidbody.position.y > height);
		Assert.True(RunUntil(() => !jetpack.gameObject.activeSelf, 2f));
	}
}
