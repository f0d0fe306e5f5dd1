// The level's waves spawn enemies (SequencedEnemy -> Enemy.Spawn) that track and shoot at the hero through their
// EnemyBulletLauncher; danger shots are warned first and hurt the hero unless he rolls, takes cover or shoots them
// down; grenades reach him in cover and missiles home onto him; hats and props fly off; enemies die and end their step.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A level run with the hero, and enemy steps placed as a level's sequence holds them: on the hero camera's rig, which
// runs with the hero, ahead of him and deeper into the screen. The briefing level's waves hold no enemies, so only the
// test's own shoot there.
public abstract class EnemyTest : LevelTest
{
	protected Hero hero;
	// The objective events the game triggers during the run.
	protected readonly List<string> events = new List<string>();

	protected void StartRunning(string level = "OceanBriefing01")
	{
		StartStoryRun(level);
		// Waits until the hero exists and is in RunNGun, for up to 3 s.
		Assert.True(RunUntil(() => Hero.GetHero() != null && Hero.GetHero().GamePlayState == HeroGamePlayState.RunNGun, 3f));
		hero = Hero.GetHero();
		// Only events after this point are recorded. The list belongs to the test instance.
		Objective.onObjectEvent += (id, value) => events.Add(id);
	}

	protected static SequencedEnemy Step(Enemy prefab, float ahead = 5f, float depth = 8f, System.Action<SequencedEnemy> setup = null)
	{
		SequencedEnemy step = null;
		Engine.Build(() =>
		{
			// The step is parented to the camera rig: ahead along x, depth along z.
			step = EnemyAssets.EnemyStep(null, prefab, HeroCamera.Instance.transform, new Vector3(ahead, 0f, depth));
			// Setup runs before the step is started, so parameters such as hasHat or attackLimit
			// apply to the spawned enemy.
			setup?.Invoke(step);
		});
		return step;
	}

	// Starts the step and runs until its enemy has begun.
	protected static Enemy Spawn(SequencedEnemy step)
	{
		step.StartSequence();
		Assert.True(RunUntil(() => step.enemyInstance != null && step.enemyInstance.updateState == Enemy.EnemyUpdateState.Enabled, 2f));
		Engine.Step(Frame);
		return step.enemyInstance;
	}

	// A tap of the player's finger on a point of the world: the hero fires at it.
	protected static void Tap(Vector3 world)
	{
		Vector2 position = HeroCamera.Instance.cameraNode.WorldToScreenPoint(world);
		// Began and Ended come on separate frames, and the touches are then cleared so no finger
		// stays down.
		Engine.SetTouches(new Touch { fingerId = 1, position = position, phase = TouchPhase.Began, tapCount = 1 });
		Engine.Step(Frame);
		Engine.SetTouches(new Touch { fingerId = 1, position = position, phase = TouchPhase.Ended, tapCount = 1 });
		Engine.Step(Frame);
		Engine.SetTouches();
	}

	// Taps the shootable until the check holds, a few times at most.
	protected static bool ShootAt(Shootable target, System.Func<bool> done)
	{
		// At most 8 taps, 0.3 s apart, stopping as soon as the check holds.
		for (int i = 0; i < 8 && !done(); i++)
		{
			Tap(target.Collider.bounds.center);
			Engine.Run(0.3f, Frame);
		}
		return done();
	}

	// A trigger of the level that stops the hero where he is, in cover or standing (as the waves of a mission do).
	protected void Stop(HeroAnimationStates state = HeroAnimationStates.IdleStand)
	{
		var trigger = new GameObject("Stop").AddComponent<HeroMovementStateTrigger>();
		trigger.triggerState = state;
		trigger.OnTrigger(hero);
		// For CoverStand the hero must end up in cover, and for any other state out of it.
		Assert.True(RunUntil(() => hero.HeroSpeedState == HeroSpeedState.Stopped && hero.InCover == (state == HeroAnimationStates.CoverStand), 0.5f));
	}
}

public class EnemyTests : EnemyTest
{
	[Fact]
	public void AWaveEnemyShootsAtTheHeroAndTheHerosShotsKillItEndingItsStep()
	{
		StartRunning("Ocean01");
		// A wave step sits three levels below an object named Waves. A step with fewer ancestors
		// would throw here.
		var steps = Object.FindObjectsOfType<SequencedEnemy>().Where(s => s.transform.parent.parent.parent.name == "Waves").ToArray();
		Assert.NotEmpty(steps);
		Assert.NotNull(GameObject.Find("HostageWave"));
		SequencedEnemy step = null;
		Assert.True(RunUntil(() => (step = steps.FirstOrDefault(s => s.enemyInstance != null && s.enemyInstance.updateState == Enemy.EnemyUpdateState.Enabled)) != null, 8f));
		var enemy = step.enemyInstance;
		Assert.True(HeroCamera.Instance.cameraNode.WorldPointInViewport(enemy.transform.position));
		int shots = EnemyBulletLauncher.EnemyBulletsLaunched;
		Assert.True(RunUntil(() => enemy.Animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"), 5f));
		Assert.True(RunUntil(() => EnemyBulletLauncher.EnemyBulletsLaunched > shots, 2f));
		var toHero = hero.EnemyAimPosition - enemy.heroTrackingNode.position;
		// The tracking node's back (minus its forward) must point at the hero's aim position
		// within 10 degrees.
		Assert.InRange(Vector3.Angle(-enemy.heroTrackingNode.forward, toHero), 0f, 10f);
		Assert.True(ShootAt(enemy.shootables[0], () => !enemy.IsAlive));
		Assert.True(RunUntil(() => step.Ended, 2f));
		Assert.Contains("KillEnemy", events);
	}

	[Fact]
	public void ADangerShotIsWarnedFirstAndHurtsTheHeroUnlessHeRollsOrShootsItDown()
	{
		StartRunning();
		var enemy = Spawn(Step(EnemyAssets.Henchman));
		var launcher = enemy.GetComponent<EnemyBulletLauncher>();
		// A chance of 1 makes every shot of this launcher a danger shot.
		launcher.dangerShotChance = 1f;
		DangerShotWarning warning = null;
		Projectile shot = null;
		bool atMuzzle = false;
		launcher.onChargingDangerShot += l =>
		{
			// The warning is looked up on the first charge and kept for later checks.
			warning = warning ?? Object.FindObjectOfType<DangerShotWarning>();
			atMuzzle = warning.transform.position == l.muzzle.position;
		};
		launcher.onLaunchedDangerShot += (l, p) => shot = p;

		Assert.True(RunUntil(() => warning != null, 4f));
		Assert.True(atMuzzle);
		Assert.Null(shot);
		Assert.True(RunUntil(() => shot != null, 1f));
		Assert.Equal(shot.transform.position, warning.transform.position);
		// The first danger shot, not dodged, costs the hero one damage.
		Assert.True(RunUntil(() => Stat(StatID.LevelHeroDamage) == 1, 1f));
		Assert.False(warning.gameObject.activeSelf);

		shot = null;
		Assert.True(RunUntil(() => shot != null, 4f));
		Engine.SetTouches(new Touch { fingerId = 1, position = new Vector2(960f, 300f), phase = TouchPhase.Began });
		Engine.Step(Frame);
		// A downward swipe of 120 px makes the hero roll. The shot then ends without hurting him.
		Engine.SetTouches(new Touch { fingerId = 1, position = new Vector2(960f, 180f), phase = TouchPhase.Ended, deltaPosition = new Vector2(0f, -120f) });
		Engine.Step(Frame);
		Engine.SetTouches();
		Assert.True(RunUntil(() => shot.destroyed, 1f));
		Assert.Contains("DodgeDanger", events);

		shot = null;
		Assert.True(RunUntil(() => shot != null, 4f));
		Engine.Run(0.2f, Frame);
		Tap(shot.transform.position);
		Assert.True(RunUntil(() => ((EnemyBullet)shot).Deflected, 0.5f));
		Engine.Run(1f, Frame);
		// The damage is still the 1 from the first shot.
		Assert.Equal(1, Stat(StatID.LevelHeroDamage));
		Assert.Contains("DeflectedDangerShot", events);
	}

	[Fact]
	public void GrenadesReachTheHeroInCoverWhereMortarShellsDoNotAndAMissileShotDownHurtsNoOne()
	{
		StartRunning();
		Stop(HeroAnimationStates.CoverStand);
		var near = new List<(string, bool)>();
		hero.onDangerBulletInProximity += (p, hit) => near.Add((p.name, hit));
		Spawn(Step(EnemyAssets.MortarHenchman, 3f, 6f));
		Spawn(Step(EnemyAssets.GrenadeHenchman, 5f, 9f));
		Assert.True(RunUntil(() => near.Any(n => n.Item1.StartsWith("EnemyGrenade")) && near.Any(n => n.Item1.StartsWith("EnemyMortar")), 6f));
		// Each danger bullet near the covered hero hits him if it is a grenade and misses if it is
		// a mortar shell.
		Assert.All(near, n => Assert.Equal(n.Item1.StartsWith("EnemyGrenade"), n.Item2));
		Assert.Equal(near.Count(n => n.Item2), Stat(StatID.LevelHeroDamage));
		// Both are killed so the rocket henchman is the only launcher left.
		Object.FindObjectsOfType<Enemy>().ToList().ForEach(e => e.health.ForceKill());

		var rocket = Spawn(Step(EnemyAssets.RocketHenchman, 4f, 8f));
		Projectile missile = null;
		bool intercepted = false;
		rocket.GetComponent<EnemyBulletLauncher>().onLaunchedDangerShot += (l, p) => (missile = p).onIntercepted += m => intercepted = true;
		Assert.True(RunUntil(() => missile != null, 4f));
		int damage = Stat(StatID.LevelHeroDamage);
		Engine.Run(0.15f, Frame);
		Tap(missile.transform.position);
		Assert.True(RunUntil(() => intercepted && missile.destroyed, 0.5f));
		Engine.Run(1f, Frame);
		// The intercepted missile adds no damage.
		Assert.Equal(damage, Stat(StatID.LevelHeroDamage));
	}

	[Fact]
	public void AHatIsShotOffForCoinsAPropDropsAtHalfHealthAndTheKilledEnemyEndsItsStep()
	{
		StartRunning();
		Stop();
		var step = Step(EnemyAssets.Henchman, setup: s => s.enemyParameters.hasHat = true);
		var enemy = Spawn(step);
		var hat = Object.FindObjectsOfType<EnemyHat>().Single(h => h.Enemy == enemy);
		// The hat counts as off once its rigidbody stops being kinematic.
		Assert.True(ShootAt(hat.shootable, () => !hat.Rigidbody.isKinematic));
		Assert.Equal(1, Stat(StatID.LevelHatsHit));
		Assert.NotEmpty(Object.FindObjectsOfType<Coin>());
		Assert.Contains(Object.FindObjectsOfType<Callout>(), c => c.name.StartsWith("HatHit"));
		Assert.True(enemy.IsAlive);

		var prop = enemy.GetComponentInChildren<EnemyProp>();
		// The prop drops when it leaves its parent, while the enemy still lives.
		Assert.True(ShootAt(enemy.shootables[0], () => prop.transform.parent == null));
		Assert.True(enemy.IsAlive);
		Assert.False(prop.Rigidbody.isKinematic);
		Assert.Contains("PropShotOff", events);

		Assert.True(ShootAt(enemy.shootables[0], () => !enemy.IsAlive));
		Assert.False(enemy.Rigidbody.isKinematic);
		Assert.True(RunUntil(() => enemy.touchedGround, 1f));
		Assert.Equal(1, Stat(StatID.LevelHenchmanKills));
		Assert.True(RunUntil(() => step.Ended, 1f));
		Assert.True(RunUntil(() => !enemy.gameObject.activeSelf && !hat.gameObject.activeSelf, 3f));
		// Once the enemy is gone, the prop is back under the enemy's Animator.
		Assert.Same(enemy.Animator.transform, prop.transform.parent);
	}

	[Fact]
	public void KillingAnEnemyWhileItsDangerShotIsWarnedCallsQuickDrawAndTheShotNeverComes()
	{
		StartRunning();
		Stop();
		var enemy = Spawn(Step(EnemyAssets.Henchman));
		var launcher = enemy.GetComponent<EnemyBulletLauncher>();
		launcher.dangerShotChance = 1f;
		bool charging = false, launched = false;
		launcher.onChargingDangerShot += l => charging = true;
		launcher.onLaunchedDangerShot += (l, p) => launched = true;
		Assert.True(RunUntil(() => charging, 4f));
		Tap(enemy.shootables[1].Collider.bounds.center);
		Assert.True(RunUntil(() => !enemy.IsAlive, 0.3f));
		Assert.True(RunUntil(() => Object.FindObjectsOfType<Callout>().Any(c => c.name.StartsWith("QuickDraw")), 0.5f));
		Engine.Run(1f, Frame);
		// Killing the enemy during the warning cancels the shot, leaves no warning behind and does
		// no damage.
		Assert.False(launched);
		Assert.Empty(Object.FindObjectsOfType<DangerShotWarning>());
		Assert.Equal(0, Stat(StatID.LevelHeroDamage));
	}

	// As the bosses and tutorials call Enemy.PrepareShot: only the first volley of a launcher whose first shot is always
	// dangerous starts with a danger shot; a burst fires each shot from the next muzzle; a volley asked for while one is
	// queued skips only the shots that would come too soon; a harmless enemy fires no danger shot.
	[Fact]
	public void OnlyTheFirstVolleyIsDangerousBurstsTakeTurnsAtTheMuzzlesAndHarmlessEnemiesFireNoDangerShots()
	{
		StartRunning();
		Stop();
		var turret = Spawn(Step(EnemyAssets.Turret, 3f, 6f));
		var harmless = Spawn(Step(EnemyAssets.Turret, 5f, 9f, s => s.enemyParameters.isHarmless = true));
		var shots = new List<(EnemyBulletLauncher launcher, bool danger, Transform muzzle)>();
		foreach (var enemy in new[] { turret, harmless })
		{
			var launcher = enemy.GetComponent<EnemyBulletLauncher>();
			// Always dangerous first and a chance of 0 later: only the first shot of a volley can
			// be a danger shot.
			launcher.firstShotAlwaysDangerous = true;
			launcher.dangerShotChance = 0f;
			// Every volley is exactly 5 shots.
			launcher.burst = new MinMaxValue(5f, 5f);
			launcher.muzzles = new[] { -0.3f, 0f, 0.3f }.Select(x => GameAssets.Object("Muzzle", launcher.muzzle.parent).transform).ToArray();
			launcher.onLaunchedShot += (l, p) => shots.Add((l, false, p.projectileInfo.muzzel));
			launcher.onLaunchedDangerShot += (l, p) => shots.Add((l, true, p.projectileInfo.muzzel));
		}
		var first = turret.GetComponent<EnemyBulletLauncher>();

		turret.PrepareShot(0);
		harmless.PrepareShot(0);
		Engine.Run(0.5f, Frame);
		turret.PrepareShot(0);
		// The second volley is asked for 0.5 s into the first. Three of its shots would come too
		// soon, so 5 + 5 - 3 = 7.
		Assert.True(RunUntil(() => shots.Count(s => s.launcher == first) == 7, 3f));
		Assert.Equal(new[] { true, false, false, false, false, false, false }, shots.Where(s => s.launcher == first).Select(s => s.danger));
		var muzzles = shots.Where(s => s.launcher == first).Take(5).Select(s => System.Array.IndexOf(first.muzzles, s.muzzle)).ToArray();
		// Each shot moves to the next muzzle, wrapping from 2 back to 0: (0 - 2 + 3) % 3 = 1.
		Assert.All(muzzles.Zip(muzzles.Skip(1), (a, b) => (b - a + 3) % 3), step => Assert.Equal(1, step));
		// The harmless turret fires its full 5 shots, none of them dangerous.
		Assert.Equal(5, shots.Count(s => s.launcher != first));
		Assert.DoesNotContain(shots, s => s.launcher != first && s.danger);

		shots.Clear();
		Engine.Run(1f, Frame);
		// A volley after the first is never dangerous.
		turret.PrepareShot(0);
		Assert.True(RunUntil(() => shots.Count == 5, 3f));
		Assert.DoesNotContain(shots, s => s.danger);
	}

	[Fact]
	public void AnEnemyThatLeavesAfterItsAttackEndsOnlyAStepThatWaitsForItToGo()
	{
		StartRunning();
		Stop();
		var leaving = Step(EnemyAssets.Henchman, 3f, 6f, s =>
		{
			s.enemyParameters.attackLimit = 1;
			// This step ends when its enemy is disabled. The other step keeps the default
			// progression.
			s.sequenceProgressionEvent = SequencedEnemy.ProgressionEvent.OnEnemyDisabled;
		});
		var waiting = Step(EnemyAssets.Henchman, 5f, 9f, s => s.enemyParameters.attackLimit = 1);
		var left = Spawn(leaving);
		var stayed = Spawn(waiting);
		Assert.True(RunUntil(() => !left.gameObject.activeSelf && !stayed.gameObject.activeSelf, 8f));
		Assert.True(RunUntil(() => leaving.Ended, 1f));
		Engine.Run(1f, Frame);
		// The default step keeps running after its enemy has left.
		Assert.True(waiting.Running);
		Assert.False(waiting.Ended);
	}

	// Enemy.Spawn draws a random alternative whose chances add up over the draws and which the player's progress allows;
	// the level's difficulty, set at its start, scales the warning time of launchers that follow it.
	[Fact]
	public void RandomEnemiesAreDrawnByChanceAndProgressAndTheLevelsDifficultyScalesWarnings()
	{
		StartRunning("Ocean01");
		var collection = EnemyAssets.RandomHenchman.randomAlternatives;
		var ahead = hero.transform.position + new Vector3(5f, 0f, 8f);
		var drawn = Enumerable.Range(0, 20).Select(i => collection.GetRandomEnemy(hero, ahead)).ToList();
		Assert.Contains(EnemyAssets.Henchman, drawn);
		Assert.Contains(EnemyAssets.GrenadeHenchman, drawn);
		// At the starting progress, 20 draws hold no rocket henchman. With 3 unique missions
		// completed, they do.
		Assert.DoesNotContain(EnemyAssets.RocketHenchman, drawn);
		StatCounter.GetStatCounter(StatID.UniqueMissionsCompleted).IntValue = 3;
		Assert.Contains(EnemyAssets.RocketHenchman, Enumerable.Range(0, 20).Select(i => collection.GetRandomEnemy(hero, ahead)));
		var spawned = Spawn(Step(EnemyAssets.RandomHenchman));
		// The spawned enemy is one of the alternatives, not the random prefab itself.
		Assert.NotEqual("RandomHenchman(Clone)", spawned.name);

		var difficulty = Object.FindObjectOfType<DifficultyManager>();
		float scalar = difficulty.EnemyTargetingPerScalarPerDifficultyLevel.Evaluate(LevelController.CurrentLevel.difficulty);
		Assert.Equal(scalar, DifficultyManager.EnemyTargetingTimeScalar);
		var gunner = Spawn(Step(EnemyAssets.Gunner)).GetComponent<EnemyBulletLauncher>();
		// The gunner's warning time is the prefab's value times the difficulty scalar, to 4
		// places.
		Assert.Equal(EnemyAssets.Gunner.GetComponent<EnemyBulletLauncher>().dangerWarningTime * scalar, gunner.dangerWarningTime, 4);

		// The gunner's tracers fly from its muzzle past the hero.
		Projectile tracer = null;
		// Only the first tracer is kept.
		gunner.onLaunchedShot += (l, p) => tracer = tracer ?? p;
		Assert.True(RunUntil(() => tracer != null, 4f));
		float nearest = float.MaxValue;
		Assert.True(RunUntil(() => { nearest = Mathf.Min(nearest, Vector3.Distance(tracer.transform.position, hero.EnemyAimPosition)); return tracer.destroyed; }, 1f));
		// The tracer passes within 1.5 m of the hero's aim position.
		Assert.InRange(nearest, 0f, 1.5f);
	}
}
