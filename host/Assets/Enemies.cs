// The host's enemy assets: the enemy prefabs as the game's enemy prefab files would hold them (Enemy with its
// Animator controller of EnemyAnimationState states, whose attack clips call PrepareShot through EnemyAnimator; health,
// a ragdoll body with body and head shootables, gun, eyes, hat node and prop; EnemyAwards; an EnemyBulletLauncher with
// its projectiles and DangerShotWarning), their hat, projectile and warning prefabs, the enemy vehicles and the dinosaur
// tank, the hostage with its pickups, and the DifficultyManager the boot spawns. In each level scene the layer matrix
// keeps enemy projectiles off the hero's collider (danger shots reach him through their own checks) and a strip of
// ground lies behind the path for the enemies; a mission's waves (through LevelAssets.WaveParts) get their fights,
// hostage and boss, whose steps spawn the prefabs through SequencedEnemy, SequencedHostage and the boss steps.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EnemyAssets
{
	public static Enemy Henchman, Gunner, GrenadeHenchman, RocketHenchman, MortarHenchman, JetpackHenchman, RandomHenchman, Turret, Bike, Zodiac, Tank, Tankasaurus;
	public static Hostage Hostage;
	public static Projectile Bullet, DangerBullet, Tracer, Grenade, Missile, Mortar;
	public static DangerShotWarning Warning;
	public static EnemyHat Hat;
	static Blinker blinkout;
	static Warhead blast;
	static RuntimeAnimatorController enemyController;

	/// <summary>
	/// Reads CombatAssets' prefabs at build, so the combat assets must be added first. Within this
	/// method, the controller, blinkout, blast warhead, warning, projectiles and hat come before
	/// any enemy. Henchman, GrenadeHenchman and RocketHenchman come before RandomHenchman and the
	/// vehicles that name them.
	/// </summary>
	static void AddTo(GameAssets.Catalog c)
	{
		BootAssets.Persistent(c, "DifficultyManager", go =>
		{
			var difficulty = go.AddComponent<DifficultyManager>();
			// Targeting runs from 1.2 at difficulty 0 down to 0.8 at 3. The danger-shot chance
			// scalar runs from 0.5 up to 1.5.
			difficulty.EnemyTargetingPerScalarPerDifficultyLevel = AnimationCurve.Linear(0f, 1.2f, 3f, 0.8f);
			difficulty.EnemyDangerShotChanceScalarPerDifficultyLevel = AnimationCurve.Linear(0f, 0.5f, 3f, 1.5f);
		});
		enemyController = EnemyController();
		blinkout = GameAssets.Prefab("EnemyBlinkout", go =>
		{
			var curve = go.AddComponent<ProxyCurve>();
			// On, off, on, off at each quarter second, then off for good from 0.75 s.
			curve.curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.25f, 0f), new Keyframe(0.5f, 1f), new Keyframe(0.75f, 0f), new Keyframe(1f, 0f));
			go.AddComponent<Blinker>().blink = curve;
		}).GetComponent<Blinker>();
		// A blast warhead of its own for enemy launchers and chain reactions, apart from the one
		// the hero's weapons use.
		blast = GameAssets.Prefab("EnemyBlastWarhead", go => go.AddComponent<ExplosionWarhead>()).GetComponent<Warhead>();
		Warning = GameAssets.Prefab("DangerShotWarning", go =>
		{
			var warning = go.AddComponent<DangerShotWarning>();
			warning.animationClip = GameAssets.Clip("DangerShotWarning", 1f);
			warning.Animator = GameAssets.AnimatorWith(go, warning.animationClip);
			warning.charge = CombatAssets.SoundDefinition(go, "DangerCharge");
			warning.launch = CombatAssets.SoundDefinition(go, "DangerLaunch");
			go.AddComponent<MeshRenderer>();
		}).GetComponent<DangerShotWarning>();
		AddProjectiles();
		Hat = GameAssets.Prefab("EnemyHat", BuildHat).GetComponent<EnemyHat>();

		// One clip shared by Henchman, JetpackHenchman and RandomHenchman, so an event added to it
		// reaches all three.
		var shoot = Shoot("HenchmanShoot", 1f, 0.3f);
		Henchman = EnemyPrefab("Henchman", 2f, shoot, (enemy, launcher) =>
		{
			// Sets the projectiles of the launcher that EnemyPrefab made with none.
			Launcher(launcher, Bullet, DangerBullet);
			Prop(enemy, "Cap", 0.5f);
			enemy.randomiseHat = false;
		});
		Gunner = EnemyPrefab("Gunner", 3f, Shoot("GunnerShoot", 1.2f, 0.2f), (enemy, launcher) =>
		{
			Launcher(launcher, Tracer, DangerBullet);
			// A fixed burst of 3.
			launcher.burst = new MinMaxValue(3f, 3f);
			launcher.dangerShotBurstChance = 0.5f;
			launcher.ignoreScalingDifficulty = false;
		});
		// Grenades and missiles are danger shots, each warned of (the grenade and missile lessons wait on them).
		GrenadeHenchman = EnemyPrefab("GrenadeHenchman", 2f, Shoot("GrenadeThrow", 1f, 0.4f), (enemy, launcher) =>
		{
			Launcher(launcher, Grenade, Grenade);
			launcher.dangerShotChance = 1f;
		});
		RocketHenchman = EnemyPrefab("RocketHenchman", 2f, Shoot("RocketFire", 1f, 0.4f), (enemy, launcher) =>
		{
			Launcher(launcher, Missile, Missile);
			launcher.dangerShotChance = 1f;
			// Replaces the muzzle rotation set in EnemyPrefab. It keeps the half turn toward the
			// hero, now tilted 40° up.
			launcher.muzzle.localRotation = Quaternion.Euler(-40f, 180f, 0f);
		});
		// Mortar both ways, so this launcher also gets the blast warhead.
		MortarHenchman = EnemyPrefab("MortarHenchman", 2f, Shoot("MortarFire", 1f, 0.4f), (enemy, launcher) => Launcher(launcher, Mortar, Mortar));
		JetpackHenchman = EnemyPrefab("JetpackHenchman", 1f, shoot, (enemy, launcher) =>
		{
			Launcher(launcher, Bullet, DangerBullet);
			// global:: reaches the type, because the static field JetpackHenchman hides its name
			// inside this class. The same holds for Tank and Tankasaurus below.
			var jetpack = enemy.gameObject.AddComponent<global::JetpackHenchman>();
			jetpack.enemy = enemy;
			jetpack.health = enemy.health;
			jetpack.Rigidbody = enemy.Rigidbody;
			jetpack.explosionEffect = CombatAssets.Explosion;
			jetpack.jetpackLoop = CombatAssets.SoundDefinition(enemy.gameObject, "JetpackLoop");
			// A loop sound: it plays again in the frame it last played (the pool enables each enemy it pre-allocates twice in one frame).
			jetpack.jetpackLoop.loop = true;
			jetpack.deathLaunch = CombatAssets.SoundDefinition(enemy.gameObject, "JetpackLaunch");
		});
		RandomHenchman = EnemyPrefab("RandomHenchman", 2f, shoot, (enemy, launcher) =>
		{
			Launcher(launcher, Bullet, DangerBullet);
			// Built after Henchman, GrenadeHenchman and RocketHenchman, which it names.
			var random = GameAssets.Add<RandomEnemyCollection>("RandomAlternatives", enemy.transform);
			random.defaultEnemy = Henchman;
			random.enemies.Add(new RandomEnemyCollection.RandomEnemy { enemyPrefab = Henchman, chance = 1f });
			random.enemies.Add(new RandomEnemyCollection.RandomEnemy { enemyPrefab = GrenadeHenchman, chance = 0.5f, runNGunChance = 0.5f });
			// The rocket alternative needs at least 3 missions.
			random.enemies.Add(new RandomEnemyCollection.RandomEnemy { enemyPrefab = RocketHenchman, chance = 0.5f, minimumMissionCount = 3 });
			enemy.randomAlternatives = random;
		});
		AddVehicles();
		Hostage = GameAssets.Prefab("Hostage", BuildHostage).GetComponent<Hostage>();
		c.levelScene.Add(level =>
		{
			// The names must exist as layers. NameToLayer gives -1 for a missing one.
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Hero"), LayerMask.NameToLayer("EnemyBulletTravel"));
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Hero"), LayerMask.NameToLayer("EnemyDangerBullet"));
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Hero"), LayerMask.NameToLayer("BulletTravel"));
			// Spans x from -30 to PathLength + 30, i.e. 30 past each end, and z from 5.5 to 12.5.
			// Its top face sits at y -0.05, just under the path.
			var field = GameAssets.Add<BoxCollider>("EnemyGround");
			field.size = new Vector3(LevelAssets.PathLength + 60f, 1f, 7f);
			field.transform.position = new Vector3(LevelAssets.PathLength * 0.5f, -0.55f, 9f);
		});
		LevelAssets.WaveParts.Add(AddWaves);
	}

	// The enemy vehicles and the dinosaur tank: riders and turrets are SequencedEnemy steps inside the vehicle's prefab.
	static void AddVehicles()
	{
		// With no attack clip EnemyPrefab makes no launcher and passes null, so the turret builds
		// its own on the root.
		Turret = EnemyPrefab("Turret", 3f, null, (enemy, none) =>
		{
			// Aim, then Gun, then Muzzle. The gun must stay the tracking node's first child and
			// the muzzle the gun's first child, so nothing may be added ahead of them in
			// EnemyPrefab.
			var launcher = Launcher(enemy.gameObject, enemy.heroTrackingNode.GetChild(0).GetChild(0), Bullet, DangerBullet);
			launcher.enemy = enemy;
			launcher.dangerShotChance = 0.5f;
		});
		Bike = EnemyPrefab("Bike", 3f, null, (enemy, none) =>
		{
			var bike = enemy.gameObject.AddComponent<EnemyBike>();
			bike.enemy = enemy;
			bike.health = enemy.health;
			bike.Rigidbody = enemy.Rigidbody;
			bike.crashEffect = bike.explosionEffect = CombatAssets.Explosion;
			bike.throttleSound = CombatAssets.SoundDefinition(enemy.gameObject, "BikeThrottle");
			// The rider is a step inside the bike's prefab, 0.6 above its root.
			bike.rider = Rider(enemy, "Rider", new Vector3(0f, 0.6f, 0f), Henchman);
		});
		Zodiac = EnemyPrefab("Zodiac", 4f, null, (enemy, none) =>
		{
			var boat = enemy.gameObject.AddComponent<EnemyZodiac>();
			boat.enemy = enemy;
			boat.health = enemy.health;
			boat.Rigidbody = enemy.Rigidbody;
			boat.crashEffect = boat.explosionEffect = CombatAssets.Explosion;
			boat.throttleSource = enemy.gameObject.AddComponent<AudioSource>();
			boat.riderDeathObjectiveEvent = "KillZodiacRider";
			// A Henchman at the front and a GrenadeHenchman at the back, a unit either side of the
			// middle.
			boat.riders = new[] { Rider(enemy, "FrontRider", new Vector3(-1f, 0.4f, 0f), Henchman), Rider(enemy, "BackRider", new Vector3(1f, 0.4f, 0f), GrenadeHenchman) };
		});
		Tank = EnemyPrefab("Tank", 8f, Shoot("TankFire", 2f, 1f), (enemy, launcher) =>
		{
			Launcher(launcher, Mortar, Mortar);
			var tank = enemy.gameObject.AddComponent<global::Tank>();
			tank.enemy = enemy;
			tank.bodyRigidbody = enemy.Rigidbody;
			tank.turretRigidbody = GameAssets.Add<Rigidbody>("Turret", enemy.transform);
			tank.turretRigidbody.isKinematic = true;
			tank.turretRigidbody.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 0.6f, 1.5f);
			// Under the ragdoll body and 1.8 above it, so it moves with the body.
			tank.turretLocator = GameAssets.Object("TurretLocator", enemy.Rigidbody.transform).transform;
			tank.turretLocator.localPosition = new Vector3(0f, 1.8f, 0f);
			tank.explosionEffect = CombatAssets.Explosion;
			// Pitch goes from 1 to 1.5, and engine and track volume from 0.2 to 1, over an input
			// of 0 to 10.
			tank.tankEnginePitch = AnimationCurve.Linear(0f, 1f, 10f, 1.5f);
			tank.tankEngineVolume = tank.tankTracksVolume = AnimationCurve.Linear(0f, 0.2f, 10f, 1f);
			tank.tankEngineSound = GameAssets.Add<AudioSource>("Engine", enemy.transform);
			tank.tankTracksSound = GameAssets.Add<AudioSource>("Tracks", enemy.transform);
			var callout = enemy.gameObject.AddComponent<DeathCallout>();
			callout.health = enemy.health;
			// Priority 9, 1000 points.
			callout.callout = CombatAssets.Callout("TankDestroyed", 9, 1000, 0);
			callout.offest = new Vector3(0f, 3f, 0f);
		});
		// Event returns the same clip, so all three events land on one 2 s clip: Explosion at 0.1
		// s, Bite at 0.8 s, PrepareShot at 1.4 s.
		var bite = Event(Event(Shoot("DinoAttack", 2f, 1.4f), "Bite", 0.8f), "Explosion", 0.1f);
		// With armed false there is no launcher despite the attack clip, and the extra gets null.
		Tankasaurus = EnemyPrefab("Tankasaurus", 20f, bite, (enemy, none) =>
		{
			// On the model, beside the Animator whose object Unity sends the clip's events to,
			// rather than on the root.
			var dino = enemy.Animator.gameObject.AddComponent<global::Tankasaurus>();
			dino.health = enemy.health;
			dino.destroyTurretsOnDeath = true;
			dino.biteEffect = dino.explosionPrefab = CombatAssets.Explosion;
			dino.biteTransform = enemy.heroTrackingNode;
			dino.explosionNodes = new List<Transform> { enemy.hatNode };
			dino.randomOffset = 1f;
			// Two Turret enemies as riders, 2 up and a unit either side. Turret is built at the
			// top of this method, ahead of this.
			dino.turrets = new[] { Rider(enemy, "LeftTurret", new Vector3(-1f, 2f, 0f), Turret), Rider(enemy, "RightTurret", new Vector3(1f, 2f, 0f), Turret) };
			foreach (var turret in dino.turrets)
			{
				turret.startSelf = true;
				turret.killIfAliveAtDespawn = true;
			}
		}, false);
	}

	// The enemies of a mission's waves: at each wave of the level's tree the hero stops to fight two enemies, then runs on
	// along the path (in the Alpine levels, where a boulder chases him, he fights on the run); a hostage wave follows, and
	// a boss mission ends with its world's boss. The enemy steps hang on the hero camera's rig, so each wave comes in
	// ahead of the hero wherever he is.
	static void AddWaves(LevelDefinition level, LevelSequence waves)
	{
		// Only missions get waves. A null level gets none.
		if (level == null || level.levelType != LevelType.Mission)
		{
			return;
		}
		// Needs "HeroCamera" in the scene, and "HeroPath" outside the Alpine world. If either is
		// missing, Find returns null and the member access throws.
		var rig = GameObject.Find("HeroCamera").transform;
		// No path in the Alpine levels, so Fight adds no stop or run triggers.
		var path = level.world == World.Alpine ? null : GameObject.Find("HeroPath").GetComponent<Spline>();
		var prefabs = new[] { Henchman, RandomHenchman, Gunner, GrenadeHenchman, RocketHenchman, MortarHenchman, JetpackHenchman, Bike, Zodiac };
		// Counted before the hostage and boss waves are added below, so only the level's own waves
		// get two-enemy fights.
		int count = waves.transform.childCount;
		for (int i = 0; i < count; i++)
		{
			// Each wave child must carry a LevelSequence.
			var fight = Fight(waves.transform.GetChild(i).GetComponent<LevelSequence>(), path);
			for (int j = 0; j < 2; j++)
			{
				// Each wave moves two along the list, shifted by the difficulty. At difficulty 1,
				// wave 0 gets RandomHenchman and Gunner, and wave 1 gets GrenadeHenchman and
				// RocketHenchman. The second of each pair, 2 units right and 3 deeper, has the
				// hat.
				EnemyStep(fight, prefabs[(2 * i + j + level.difficulty) % prefabs.Length], rig, new Vector3(3f + 2f * j, 0f, 6f + 3f * j)).enemyParameters.hasHat = j == 1;
			}
			CombatAssets.WaveCrate(fight, rig, new Vector3(6f, 0.5f, 3f));
		}
		HostageWave(waves.transform, rig, path);
		if (level.isBossMission)
		{
			var boss = Fight(GameAssets.Add<LevelSequence>("BossWave", waves.transform), path);
			// The stage hangs on the rig 5 across and 14 ahead. The tank bosses take its offset,
			// and the bear and train are built under it.
			var stage = GameAssets.Object("BossStage", rig).transform;
			stage.localPosition = new Vector3(5f, 0f, 14f);
			switch (level.world)
			{
				case World.Jungle: EnemyStep(boss, Tankasaurus, rig, stage.localPosition); break;
				case World.Alpine: TrainBossFight(stage, boss); break;
				case World.RocketBase: EnemyStep(boss, Tank, rig, stage.localPosition); break;
				// Any other world gets the bear, which needs the HeroCamera's hero.
				default: BossBearFight(stage, boss, rig.GetComponent<HeroCamera>().hero); break;
			}
		}
	}

	// A hostage held where the hero stops, with a guard: once the guard is down the hostage is rescued.
	public static LevelSequence HostageWave(Transform waves, Transform rig, Spline path)
	{
		var wave = GameAssets.Add<LevelSequence>("HostageWave", waves);
		var fight = Fight(wave, path);
		// The guard stands at (5, 0, 9) on the rig and the hostage at (2, 0, 6), both in the same
		// fight.
		EnemyStep(fight, Henchman, rig, new Vector3(5f, 0f, 9f));
		var hostage = GameAssets.Add<SequencedHostage>("SequencedHostage", fight);
		hostage.spawnParameters.hostagePrefab = Hostage;
		hostage.spawnParameters.faceHero = true;
		hostage.parentObject = rig;
		hostage.parentOffsetPosition = new Vector3(2f, 0f, 6f);
		return wave;
	}

	// A wave runs its fight, whose steps start together, with the hero stopped for it and then sent running on along the
	// path (without a path he keeps running).
	static Transform Fight(LevelSequence wave, Spline path)
	{
		// Sequential, so the fight runs first and the run trigger added after it follows.
		wave.subSequenceExecution = LevelSequence.SubSequenceExecution.Sequential;
		// Waits 3 to 6 s before starting.
		wave.startDelay = new MinMaxValue(3f, 6f);
		var fight = GameAssets.Add<LevelSequence>("Fight", wave.transform);
		fight.subSequenceExecution = LevelSequence.SubSequenceExecution.Simultaneous;
		if (path != null)
		{
			// The stop trigger sits in the fight, so it starts together with the enemies.
			HeroTrigger("Stop", fight.transform, HeroAnimationStates.IdleStand, null);
			// Added to the wave after the fight, so the hero runs on once the fight is over.
			HeroTrigger("Run", wave.transform, HeroAnimationStates.Run, path);
		}
		return fight.transform;
	}

	internal static void HeroTrigger(string name, Transform parent, HeroAnimationStates state, Spline path)
	{
		var trigger = GameAssets.Add<HeroEnvironmentTriggerSequence>(name, parent).gameObject.AddComponent<HeroMovementStateTrigger>();
		trigger.triggerState = state;
		// A null path leaves the hero following no spline.
		trigger.followSpline = path;
	}

	public static SequencedEnemy EnemyStep(Transform wave, Enemy prefab, Transform rig, Vector3 offset)
	{
		// The step is named after the prefab.
		var step = GameAssets.Add<SequencedEnemy>(prefab.name, wave);
		step.enemyParameters.enemyPrefab = prefab;
		// The parent and offset place the enemy relative to the camera rig.
		step.parentObject = rig;
		step.parentOffsetPosition = offset;
		step.enemyParameters.detachOnDeath = true;
		step.enemyParameters.heroTracking = EnemyTrackHeroType.Track;
		return step;
	}

	// The bear robot: SequencedBoss triggers its attack states (each named by its clip) while the parts that attack with
	// them live; the clips' events punch, fire the turrets, hit with the beam and set off explosions.
	public static SequencedBoss BossBearFight(Transform stage, Transform sequence, Hero hero)
	{
		var bear = GameAssets.Add<BossBear>("BossBear", stage);
		bear.hero = hero;
		bear.bodyLook = Node("Body", bear.transform, new Vector3(0f, 2f, 0f));
		bear.leftArmAim = Node("LeftArm", bear.bodyLook, new Vector3(-2f, 0f, 0f));
		bear.rightArmAim = Node("RightArm", bear.bodyLook, new Vector3(2f, 0f, 0f));
		bear.leftArmFist = Node("LeftFist", bear.leftArmAim, new Vector3(0f, -1f, -1f));
		bear.rightArmFist = Node("RightFist", bear.rightArmAim, new Vector3(0f, -1f, -1f));
		bear.punchEffect = bear.explosionPrefab = CombatAssets.Explosion;
		bear.explosionNodes = new List<Transform> { bear.bodyLook };
		bear.randomOffset = 1f;
		// Left arm first, right second. The punch events below carry 0 for the left and 1 for the
		// right.
		bear.punchingArms = new List<Health> { Part(bear.leftArmFist, 4f), Part(bear.rightArmFist, 4f) };
		bear.beamWeapons = new[] { Part(Node("Beam", bear.bodyLook, new Vector3(0f, 1f, -1f)), 4f) };
		// Left turret at x -1, right at +1, added to bear.turrets in that order.
		foreach (float x in new[] { -1f, 1f })
		{
			var turret = Node(x < 0f ? "LeftTurret" : "RightTurret", bear.bodyLook, new Vector3(x, -0.5f, -1f));
			var launcher = Launcher(turret.gameObject, Node("Muzzle", turret, new Vector3(0f, 0f, -0.5f)), Bullet, DangerBullet);
			// A half turn, as on the enemies' muzzles.
			launcher.muzzle.localRotation = Quaternion.Euler(0f, 180f, 0f);
			launcher.health = Part(turret, 3f);
			launcher.dangerShotChance = 0.5f;
			bear.turrets.Add(launcher);
		}

		var step = GameAssets.Add<SequencedBoss>("SequencedBoss", sequence);
		step.boss = bear;
		step.waitBetweenStates = new MinMaxValue(0.5f, 1f);
		step.damaged = Event(GameAssets.Clip("BearDamaged", 0.5f), "Explosion", 0.1f);
		var punchLeft = Event(GameAssets.Clip("BearPunchLeft", 1f), "Punch", 0.6f, 0);
		var punchRight = Event(GameAssets.Clip("BearPunchRight", 1f), "Punch", 0.6f, 1);
		// Two PrepareShot events, at 0.2 and 0.8 s, in one 1.2 s clip.
		var shoot = Event(Event(GameAssets.Clip("BearShoot", 1.2f), "PrepareShot", 0.2f), "PrepareShot", 0.8f);
		var beam = Event(GameAssets.Clip("BearBeam", 1.5f), "BeamHit", 1f);
		// Each attack runs while at least one of its parts lives (OneAlive).
		step.attackState = new[]
		{
			Attack(punchLeft, bear.punchingArms[0]),
			Attack(punchRight, bear.punchingArms[1]),
			Attack(shoot, bear.turrets[0].health, bear.turrets[1].health),
			Attack(beam, bear.beamWeapons[0]),
		};
		// State and trigger names come from the clip names, so every clip here needs a distinct
		// name.
		step.animator = TriggeredAnimator(bear.gameObject, GameAssets.Clip("BearIdle", 1f, true), step.damaged, punchLeft, punchRight, shoot, beam);
		return step;
	}

	static SequencedBoss.AnimationHealthPair Attack(AnimationClip clip, params Health[] healths)
	{
		return new SequencedBoss.AnimationHealthPair { animation = clip, healths = healths, requiredType = SequencedBoss.AnimationHealthPairType.OneAlive };
	}

	// An Animator whose controller idles in its first clip's state and goes to each other clip's state on the trigger of
	// the clip's name, back to idle when it ends.
	static Animator TriggeredAnimator(GameObject go, AnimationClip idle, params AnimationClip[] triggered)
	{
		var animator = GameAssets.AnimatorWith(go, idle);
		// The cast needs AnimatorWith's controller to be an AnimatorControllerStandIn. Anything
		// else throws InvalidCastException.
		var controller = (AnimatorControllerStandIn)animator.runtimeAnimatorController;
		var idleState = controller.BaseLayer.defaultState;
		foreach (var clip in triggered)
		{
			var state = controller.AddState(clip.name, clip);
			controller.AddTrigger(clip.name);
			// Enters from any state on the trigger named after the clip.
			controller.BaseLayer.AddAnyStateTransition(state, clip.name);
			// Exit time 1: back to idle once the clip has played through.
			state.AddTransition(idleState, exitTime: 1f);
		}
		return animator;
	}

	// The armoured train: its launchers fire missiles through the clips' events, and its reactor opens to be shot.
	public static LevelSequence TrainBossFight(Transform stage, Transform sequence)
	{
		var go = GameAssets.Object("TrainBoss", stage);
		var reactor = go.AddComponent<Health>();
		// Five points of health. Its death raises "KillTrainBoss".
		reactor.maxHealth = 5f;
		reactor.objectiveDeathEvents = new[] { "KillTrainBoss" };
		var train = go.AddComponent<TrainBoss>();
		train.reactorHealth = reactor;
		Hitbox(Node("Reactor", go.transform, new Vector3(0f, 2f, -1f)), reactor, 1f);
		train.reactorOpenClip = GameAssets.Clip("OpenReactor", 3f);
		train.missileShootClip = GameAssets.Clip("ShootMissiles", 2f);
		var single = GameAssets.Clip("ShootMissilesSingle", 2f);
		// Three shots in the 2 s volley, at 0.5, 1 and 1.5 s. The single shot fires at 1 s.
		foreach (float time in new[] { 0.5f, 1f, 1.5f })
		{
			Event(train.missileShootClip, "OnPrepareShot", time);
		}
		Event(single, "OnPrepareShot", 1f);
		train.trainBossAnimator = GameAssets.AnimatorWith(go, GameAssets.Clip("TrainIdle", 1f, true), train.reactorOpenClip, train.missileShootClip, single);
		train.explosionPositions = new List<Transform> { Node("Front", go.transform, new Vector3(-3f, 2f, 0f)), Node("Back", go.transform, new Vector3(3f, 2f, 0f)) };
		train.explosionEffect = CombatAssets.Explosion;
		// Made without a muzzle. The loop below gives each one a muzzle with the half turn, tilted
		// 60° up.
		train.launcher1 = Launcher(Node("Launcher1", go.transform, new Vector3(-2f, 3f, 0f)).gameObject, null, Missile, Missile);
		train.launcher2 = Launcher(Node("Launcher2", go.transform, new Vector3(2f, 3f, 0f)).gameObject, null, Missile, Missile);
		foreach (var launcher in new[] { train.launcher1, train.launcher2 })
		{
			launcher.muzzle = Node("Muzzle", launcher.transform, Vector3.zero);
			launcher.muzzle.localRotation = Quaternion.Euler(-60f, 180f, 0f);
		}
		train.coinSpawn = reactor.transform;
		train.coinQuantity = 10;
		train.coinPrefab = CombatAssets.Coin;
		train.coreSpin = GameAssets.Add<Rotate>("Core", go.transform);
		// Half a turn a second.
		train.coreSpin.anglePerSecond = 180f;

		var fight = GameAssets.Add<LevelSequence>("TrainBossFight", sequence);
		// Steps are added in this order: missiles, reactor, missiles, then the final reactor.
		foreach (var type in new[] { SequencedTrainBoss.SequenceType.Missiles, SequencedTrainBoss.SequenceType.Reactor, SequencedTrainBoss.SequenceType.Missiles, SequencedTrainBoss.SequenceType.FinalReactor })
		{
			var step = GameAssets.Add<SequencedTrainBoss>("SequencedTrainBoss - " + type, fight.transform);
			step.boss = train;
			step.trainBossSequenceType = type;
		}
		return fight;
	}

	static Transform Node(string name, Transform parent, Vector3 at)
	{
		var node = GameAssets.Object(name, parent).transform;
		node.localPosition = at;
		return node;
	}

	static AnimationClip Event(AnimationClip clip, string function, float time, int value = 0)
	{
		// Returns the clip so calls chain. The value goes out as the event's int parameter, 0 by
		// default.
		clip.AddEvent(new UnityEngine.AnimationEvent { functionName = function, time = time, intParameter = value });
		return clip;
	}

	// A part of a boss with its own health, shot through its collider.
	static Health Part(Transform node, float health)
	{
		var part = node.gameObject.AddComponent<Health>();
		part.maxHealth = health;
		part.objectiveDeathEvents = new string[0];
		// A 0.8-unit box on the node. The shootable gets no Rigidbody.
		Hitbox(node, part, 0.8f);
		return part;
	}

	static void Hitbox(Transform node, Health health, float size)
	{
		var collider = node.gameObject.AddComponent<BoxCollider>();
		collider.size = Vector3.one * size;
		var shootable = node.gameObject.AddComponent<Shootable>();
		shootable.Health = health;
		shootable.Collider = collider;
	}

	// A rider (or turret) of a vehicle: its own enemy, spawned by the vehicle and killed with it.
	static SequencedEnemy Rider(Enemy vehicle, string name, Vector3 seat, Enemy prefab)
	{
		// Placed at its seat under the vehicle, with no parentObject set, unlike EnemyStep.
		var step = GameAssets.Add<SequencedEnemy>(name, vehicle.transform);
		step.transform.localPosition = seat;
		step.enemyParameters.enemyPrefab = prefab;
		step.enemyParameters.heroTracking = EnemyTrackHeroType.Track;
		// Despawned when the vehicle's sequence ends.
		step.despawnEnemyEvent = SequencedEnemy.DespawnEnemyEvent.OnSequenceEnd;
		return step;
	}

	// The enemies' Animator controller: the base layer holds one state per EnemyAnimationState, each playing a clip of
	// the same name that Enemy.Spawn overrides with the spawn parameters' clips; the shooting layer holds Static and Shoot.
	static RuntimeAnimatorController EnemyController()
	{
		var controller = new AnimatorControllerStandIn("Enemy");
		var baseLayer = controller.AddLayer(EnemyAnimationLayer.BaseLayer.ToString());
		// State names are the enum names, so renaming a member renames its state.
		foreach (var state in new[] { EnemyAnimationState.Default, EnemyAnimationState.Spawn, EnemyAnimationState.Idle, EnemyAnimationState.Attack, EnemyAnimationState.Despawn, EnemyAnimationState.Death })
		{
			baseLayer.AddState(state.ToString(), 1f, state == EnemyAnimationState.Idle);
		}
		var shooting = controller.AddLayer(EnemyAnimationLayer.ShootingLayer.ToString());
		shooting.AddState(EnemyAnimationState.Static.ToString(), 1f, true);
		// Shoot lasts 0.3 s.
		shooting.AddState(EnemyAnimationState.Shoot.ToString(), 0.3f);
		return controller;
	}

	// An attack clip with the animation event that readies a shot (EnemyAnimator.PrepareShot -> Enemy.PrepareShot).
	static AnimationClip Shoot(string name, float length, float shotTime)
	{
		// E.g. "HenchmanShoot", 1 s long, readies its shot at 0.3 s.
		return Event(GameAssets.Clip(name, length), "PrepareShot", shotTime);
	}

	// An enemy prefab: Enemy and its health on the root with EnemyAwards and the bullet launcher; the model carries the
	// Animator (with EnemyAnimator for its events), eyes, the hero-tracking node with the gun and muzzle, and the hat node
	// (the model faces -Z, as the tracking node and EnemyGun turn it, and the muzzle fires the other way, at the hero);
	// the ragdoll body under its parent node holds the body and head shootables.
	static Enemy EnemyPrefab(string name, float health, AnimationClip attack, Action<Enemy, EnemyBulletLauncher> extra, bool armed = true)
	{
		return GameAssets.Prefab(name, go =>
		{
			var enemy = go.AddComponent<Enemy>();
			enemy.health = go.AddComponent<Health>();
			enemy.health.maxHealth = health;
			enemy.health.objectiveDeathEvents = new[] { "KillEnemy" };
			enemy.isCountedAsHenchman = true;
			enemy.hatPrefab = Hat;
			enemy.blinkout = blinkout;
			enemy.death = CombatAssets.SoundDefinition(go, name + "Death");
			enemy.hurtAlive = CombatAssets.SoundDefinition(go, name + "Hurt");
			enemy.rendererExtra = go.AddComponent<RendererExtra>();

			var model = GameAssets.Object("Model", go.transform);
			enemy.Animator = model.AddComponent<Animator>();
			// One controller shared by every enemy prefab.
			enemy.Animator.runtimeAnimatorController = enemyController;
			model.AddComponent<EnemyAnimator>().enemy = enemy;
			enemy.flailRenderer = model.AddComponent<MeshRenderer>();
			enemy.rendererExtra.Renderer = enemy.flailRenderer;
			var eyes = GameAssets.Add<EnemyEyes>("Eyes", model.transform);
			eyes.Renderer = eyes.gameObject.AddComponent<MeshRenderer>();
			eyes.health = enemy.health;
			enemy.heroTrackingNode = GameAssets.Object("Aim", model.transform).transform;
			// The tracking node sits 1.4 above the root and the hat node 1.9.
			enemy.heroTrackingNode.localPosition = new Vector3(0f, 1.4f, 0f);
			var gun = GameAssets.Add<EnemyGun>("Gun", enemy.heroTrackingNode);
			var muzzle = GameAssets.Object("Muzzle", gun.transform).transform;
			muzzle.localPosition = new Vector3(0f, 0f, -0.6f);
			// A half turn, so the muzzle fires opposite the model's facing.
			muzzle.localRotation = Quaternion.Euler(0f, 180f, 0f);
			enemy.hatNode = GameAssets.Object("HatNode", model.transform).transform;
			enemy.hatNode.localPosition = new Vector3(0f, 1.9f, 0f);

			var body = GameAssets.Object("Body", GameAssets.Object("RagdollParent", go.transform).transform);
			enemy.Rigidbody = body.AddComponent<Rigidbody>();
			enemy.Rigidbody.isKinematic = true;
			enemy.rigidbodyEvents = body.AddComponent<RigidbodyEvents>();
			// The body capsule spans 0 to 1.6 up. The head sphere spans 1.5 to 2.0, overlapping
			// the body's top by 0.1.
			var capsule = body.AddComponent<CapsuleCollider>();
			capsule.center = new Vector3(0f, 0.8f, 0f);
			capsule.height = 1.6f;
			capsule.radius = 0.35f;
			var head = GameAssets.Add<SphereCollider>("Head", body.transform);
			head.center = new Vector3(0f, 1.75f, 0f);
			head.radius = 0.25f;
			// Both shootables share the enemy's health and body. The head is told apart by its
			// victim type.
			enemy.shootables = new[] { Hitbox(body, capsule, enemy, VictomType.Enemy), Hitbox(head.gameObject, head, enemy, VictomType.EnemyHead) };

			var awards = go.AddComponent<EnemyAwards>();
			awards.enemy = enemy;
			awards.health = enemy.health;
			awards.awardSpawnOffset = new Vector3(0f, 2f, 0f);

			EnemyBulletLauncher launcher = null;
			// Only an armed enemy with an attack clip gets a launcher. Otherwise the extra gets
			// null.
			if (attack != null && armed)
			{
				// Made with no projectiles. The prefab's extra sets them.
				launcher = Launcher(go, muzzle, null, null);
				launcher.enemy = enemy;
			}

			enemy.defaultParameters = new EnemySpawnParameters
			{
				defaultPosition = GameAssets.Clip(name + "Default", 0.1f),
				spawnAnimation = GameAssets.Clip(name + "PopUp", 0.5f),
				idleLoopAnimation = GameAssets.Clip(name + "Idle", 1f, true),
				attackAnimation = attack,
				despawnAniation = GameAssets.Clip(name + "Duck", 0.5f),
				shootAnimation = GameAssets.Clip(name + "Recoil", 0.2f),
				heroTracking = EnemyTrackHeroType.Track,
			};
			// Runs last, so the extra can read every part above and override its defaults.
			extra(enemy, launcher);
		}).GetComponent<Enemy>();
	}

	static Shootable Hitbox(GameObject go, Collider collider, Enemy enemy, VictomType type)
	{
		var shootable = go.AddComponent<Shootable>();
		shootable.Health = enemy.health;
		shootable.Collider = collider;
		shootable.Rigidbody = enemy.Rigidbody;
		shootable.victomType = type;
		return shootable;
	}

	// The launcher of an enemy or a boss's turret, firing from its muzzle with a warning before each danger shot.
	static EnemyBulletLauncher Launcher(GameObject go, Transform muzzle, Projectile projectile, Projectile danger)
	{
		var launcher = go.AddComponent<EnemyBulletLauncher>();
		launcher.muzzle = muzzle;
		launcher.dangerShotWarning = Warning;
		// Named after the launcher's object plus "Shot".
		launcher.shotSound = CombatAssets.SoundDefinition(go, go.name + "Shot");
		launcher.muzzleFlashEffect = CombatAssets.BulletImpact;
		launcher.warheadImpactEffect = CombatAssets.Explosion;
		Launcher(launcher, projectile, danger);
		return launcher;
	}

	/// <summary>
	/// The blast warhead goes only to a launcher firing the same projectile both ways, other than
	/// the danger bullet: the grenade, missile and mortar launchers. Bullet and tracer launchers
	/// get none.
	/// </summary>
	static void Launcher(EnemyBulletLauncher launcher, Projectile projectile, Projectile danger)
	{
		launcher.defaultProjectile = projectile;
		launcher.dangerProjectile = danger;
		if (projectile == danger && projectile != DangerBullet)
		{
			launcher.warhead = blast;
		}
		else
		{
			launcher.warhead = null;
		}
	}

	// A prop the enemy wears (cap, goggles ...) that flies off once its health drops to the given fraction.
	static void Prop(Enemy enemy, string name, float healthFraction)
	{
		// On the model, beside the hat node, 1.8 up and 0.1 toward -Z.
		var prop = GameAssets.Add<EnemyProp>(name, enemy.hatNode.parent);
		prop.transform.localPosition = new Vector3(0f, 1.8f, -0.1f);
		prop.enemy = enemy;
		// A fraction of health: the Henchman's cap, at 0.5 of 2, comes off at 1.
		prop.dorpPropHealthPercent = healthFraction;
		prop.objectiveEvent = "PropShotOff";
		prop.Rigidbody = prop.gameObject.AddComponent<Rigidbody>();
		prop.Rigidbody.isKinematic = true;
		prop.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.1f, 0.3f);
		// On Ignore Raycast, so default raycasts pass through it.
		prop.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	// The hat some enemies spawn with: it follows the hat node, is shot off (coins and a callout) and blinks away.
	static void BuildHat(GameObject go)
	{
		var hat = go.AddComponent<EnemyHat>();
		hat.health = go.AddComponent<Health>();
		hat.health.objectiveDeathEvents = new string[0];
		hat.Rigidbody = go.AddComponent<Rigidbody>();
		hat.Rigidbody.isKinematic = true;
		var collider = go.AddComponent<BoxCollider>();
		collider.size = new Vector3(0.5f, 0.3f, 0.5f);
		hat.shootable = go.AddComponent<Shootable>();
		hat.shootable.Health = hat.health;
		hat.shootable.Collider = collider;
		hat.shootable.Rigidbody = hat.Rigidbody;
		hat.shootable.victomType = VictomType.Hat;
		// Friendly, like the projectile interceptors.
		hat.shootable.isFriendly = true;
		// Priority 4, 50 points.
		hat.hatHitCallout = CombatAssets.Callout("HatHit", 4, 50, 0);
		hat.coinPrefab = CombatAssets.Coin;
		hat.rendererExtra = go.AddComponent<RendererExtra>();
		hat.rendererExtra.Renderer = go.AddComponent<MeshRenderer>();
		hat.blinkout = blinkout;
	}

	static void AddProjectiles()
	{
		// Plain bullets have a 0.1 radius at speed 40. Danger bullets have a 0.3 radius at 12 and
		// can be shot.
		Bullet = GameAssets.Prefab("EnemyBullet", go => BuildBullet(go.AddComponent<EnemyBullet>(), false)).GetComponent<Projectile>();
		DangerBullet = GameAssets.Prefab("EnemyDangerBullet", go => BuildBullet(go.AddComponent<EnemyBullet>(), true)).GetComponent<Projectile>();
		Tracer = GameAssets.Prefab("EnemyTracer", go =>
		{
			var tracer = go.AddComponent<EnemyBulletTracer>();
			tracer.lineRenderer = go.AddComponent<RJLineRenderer>();
			tracer.speed = 120f;
			tracer.length = 6f;
			BuildBullet(tracer, false);
		}).GetComponent<Projectile>();
		Grenade = GameAssets.Prefab("EnemyGrenade", go =>
		{
			var grenade = go.AddComponent<EnemyDangerGrenade>();
			// Falls under gravity and is moved by physics, with a 0.2 radius.
			grenade.Rigidbody = Body(go, out grenade.sphereCollider, 0.2f, true, false);
			grenade.shootable = Interceptor(go, grenade.Rigidbody);
			grenade.chainReaction = Chain(go, grenade.shootable);
			grenade.bounceSound = CombatAssets.SoundDefinition(go, "GrenadeBounce");
			grenade.warningBeep = GameAssets.Sound("GrenadeBeep", 0.1f);
			grenade.flightTime = 1.2f;
		}).GetComponent<Projectile>();
		Missile = GameAssets.Prefab("EnemyMissile", go =>
		{
			var missile = go.AddComponent<EnemyDangerHomingMissile>();
			// Moved by physics without gravity, with a 0.3 radius, at speed 12.
			missile.Rigidbody = Body(go, out missile.sphereCollider, 0.3f, false, false);
			missile.shootable = Interceptor(go, missile.Rigidbody);
			missile.chainReaction = Chain(go, missile.shootable);
			missile.warningBeep = GameAssets.Sound("MissileBeep", 0.1f);
			missile.speed = 12f;
			go.AddComponent<MeshRenderer>();
			// The missile's model spins about its flight (MissileTutorial sets it to real time while the game stands still,
			// and back as the missile goes: shot down, it pools itself, so its chain reaction leaves it active till then).
			missile.chainReaction.disableAfterReaction = false;
			var spin = GameAssets.Add<Rotate>("Model", go.transform);
			spin.axis = Vector3.forward;
			// One full turn a second about its flight axis.
			spin.anglePerSecond = 360f;
		}).GetComponent<Projectile>();
		Mortar = GameAssets.Prefab("EnemyMortar", go =>
		{
			var mortar = go.AddComponent<EnemyArcingBullet>();
			// Kinematic by default, like the bullets.
			mortar.Rigidbody = Body(go, out mortar.sphereCollider, 0.3f, false);
			mortar.shootable = Interceptor(go, mortar.Rigidbody);
			mortar.dangerous = true;
			mortar.speed = 20f;
		}).GetComponent<Projectile>();
	}

	// An enemy bullet: its body flies without gravity; a danger bullet can be shot (deflected) on the way.
	static void BuildBullet(EnemyBullet bullet, bool dangerous)
	{
		GameObject go = bullet.gameObject;
		// Body puts the object on EnemyDangerBullet. The layer set below must stay after this call
		// so plain bullets move to EnemyBulletTravel.
		bullet.Rigidbody = Body(go, out bullet.sphereCollider, dangerous ? 0.3f : 0.1f, false);
		bullet.onTopRenderer = go.AddComponent<MeshRenderer>();
		bullet.speed = dangerous ? 12f : 40f;
		bullet.dangerous = dangerous;
		go.layer = LayerMask.NameToLayer(dangerous ? "EnemyDangerBullet" : "EnemyBulletTravel");
		if (dangerous)
		{
			bullet.shootable = Interceptor(go, bullet.Rigidbody);
		}
	}

	// The body of an enemy projectile: bullets and arcing shots move it themselves, grenades and missiles fly by physics.
	static Rigidbody Body(GameObject go, out SphereCollider sphere, float radius, bool gravity, bool kinematic = true)
	{
		// Every enemy projectile starts on this layer. BuildBullet moves plain bullets off it
		// afterwards.
		go.layer = LayerMask.NameToLayer("EnemyDangerBullet");
		var body = go.AddComponent<Rigidbody>();
		body.useGravity = gravity;
		body.isKinematic = kinematic;
		sphere = go.AddComponent<SphereCollider>();
		sphere.radius = radius;
		return body;
	}

	// The shootable of a projectile the hero can shoot down: no health, so a hit only intercepts it; the hero's shots
	// follow it.
	static Shootable Interceptor(GameObject go, Rigidbody body)
	{
		var shootable = go.AddComponent<Shootable>();
		// Finds the SphereCollider that Body added, so Body must run first.
		shootable.Collider = go.GetComponent<Collider>();
		shootable.Rigidbody = body;
		shootable.isFriendly = true;
		shootable.forceTrackPosition = true;
		return shootable;
	}

	// A projectile shot down explodes where it was, hurting the enemies around it.
	static ChainReaction Chain(GameObject go, Shootable shootable)
	{
		var chain = go.AddComponent<ChainReaction>();
		chain.Shootable = shootable;
		chain.warhead = blast;
		chain.warheadEffect = CombatAssets.Explosion;
		chain.damage = 5f;
		// No delay before it goes off, for 5 damage.
		chain.chainDelay = 0f;
		return chain;
	}

	// The hostage: tied up where its step puts it until rescued (it flies off by rocket and drops a pickup) or shot.
	static void BuildHostage(GameObject go)
	{
		var hostage = go.AddComponent<Hostage>();
		hostage.health = go.AddComponent<Health>();
		hostage.health.objectiveDeathEvents = new string[0];
		var pickups = go.AddComponent<HostagePickups>();
		pickups.armourPickup = CombatAssets.ArmourPickup;
		pickups.bonusPickups = new List<GameObject> { CombatAssets.CoinsPickup };
		hostage.hostagePickups = pickups;
		hostage.calloutKilled = CombatAssets.Callout("HostageKilled", 9, 0, 0);
		hostage.calloutRescued = CombatAssets.Callout("HostageRescued", 9, 500, 0);
		hostage.death = CombatAssets.SoundDefinition(go, "HostageDeath");
		hostage.rescuedVO = CombatAssets.SoundDefinition(go, "HostageThanks");
		hostage.rocketLaunch = CombatAssets.SoundDefinition(go, "HostageRocket");

		var model = GameAssets.Object("Model", go.transform);
		var controller = new AnimatorControllerStandIn("Hostage");
		var states = new Dictionary<HostageAnimationState, AnimatorControllerStandIn.State>();
		foreach (var state in new[] { HostageAnimationState.DefaultState, HostageAnimationState.Spawn, HostageAnimationState.Idle, HostageAnimationState.Rescued })
		{
			states[state] = controller.AddState(state.ToString(), 1f, state == HostageAnimationState.Idle);
		}
		// Spawn plays through to Idle.
		states[HostageAnimationState.Spawn].AddTransition(states[HostageAnimationState.Idle], exitTime: 1f);
		controller.AddTrigger(HostageAnimationState.Rescued.ToString());
		// Enters Rescued from any state on the trigger of the same name.
		controller.BaseLayer.AddAnyStateTransition(states[HostageAnimationState.Rescued], HostageAnimationState.Rescued.ToString());
		hostage.Animator = model.AddComponent<Animator>();
		hostage.Animator.runtimeAnimatorController = controller;
		hostage.hostageRenderer = model.AddComponent<MeshRenderer>();
		hostage.rescuedRenderer = GameAssets.Add<MeshRenderer>("Rocket", model.transform);
		hostage.launchSmoke = LoadoutAssets.Defaults(GameAssets.Add<SharedParticleEmitter>("LaunchSmoke", model.transform));
		hostage.rocketTrail = LoadoutAssets.Defaults(GameAssets.Add<SharedParticleEmitter>("RocketTrail", model.transform));
		// Neither emitter fires on start or on enable.
		hostage.launchSmoke.emitOnStart = hostage.launchSmoke.emitOnEnable = hostage.rocketTrail.emitOnStart = hostage.rocketTrail.emitOnEnable = false;
		hostage.launchSmoke.particleSystemPrefab = ProgressAssets.SharedParticles("LaunchSmoke");
		hostage.rocketTrail.particleSystemPrefab = ProgressAssets.SharedParticles("RocketTrail");
		hostage.heroTrackingNode = GameAssets.Object("Facing", model.transform).transform;

		var body = GameAssets.Object("Body", GameAssets.Object("RagdollParent", go.transform).transform);
		hostage.Rigidbody = body.AddComponent<Rigidbody>();
		hostage.Rigidbody.isKinematic = true;
		var capsule = body.AddComponent<CapsuleCollider>();
		capsule.center = new Vector3(0f, 0.8f, 0f);
		capsule.height = 1.6f;
		capsule.radius = 0.35f;
		var shootable = body.AddComponent<Shootable>();
		shootable.Health = hostage.health;
		shootable.Collider = capsule;
		shootable.Rigidbody = hostage.Rigidbody;
		shootable.isFriendly = true;
		hostage.shootables = new[] { shootable };
		hostage.defaultParameters = new HostageSpawnParameters
		{
			defaultPosition = GameAssets.Clip("HostageDefault", 0.1f),
			spawnAnimation = GameAssets.Clip("HostageTiedUp", 0.5f),
			idleLoopAnimation = GameAssets.Clip("HostageStruggle", 1f, true),
			rescuedAniamtion = GameAssets.Clip("HostageRocketAway", 1.5f),
		};
	}
}
