// The host's enemy assets (J9, J11): the enemy prefabs as the game's enemy prefab files would hold them (Enemy with its
// Animator controller of EnemyAnimationState states, whose attack clips call PrepareShot through EnemyAnimator; health,
// a ragdoll body with body and head shootables, gun, eyes, hat node and prop; EnemyAwards; an EnemyBulletLauncher with
// its projectiles and DangerShotWarning), their hat, projectile and warning prefabs, the enemy vehicles, the hostage with
// its pickups, and the DifficultyManager the boot spawns. Level sequences spawn them through SequencedEnemy and
// SequencedHostage steps.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EnemyAssets
{
	public static Enemy Henchman, Gunner, GrenadeHenchman, RocketHenchman, MortarHenchman, JetpackHenchman, RandomHenchman, Bike, Zodiac, Tank;
	public static Hostage Hostage;
	public static Projectile Bullet, DangerBullet, Tracer, Grenade, Missile, Mortar;
	public static DangerShotWarning Warning;
	public static EnemyHat Hat;
	static Blinker blinkout;
	static Warhead blast;
	static RuntimeAnimatorController enemyController;

	static void AddTo(GameAssets.Catalog c)
	{
		BootAssets.Persistent(c, "DifficultyManager", go =>
		{
			var difficulty = go.AddComponent<DifficultyManager>();
			difficulty.EnemyTargetingPerScalarPerDifficultyLevel = AnimationCurve.Linear(0f, 1.2f, 3f, 0.8f);
			difficulty.EnemyDangerShotChanceScalarPerDifficultyLevel = AnimationCurve.Linear(0f, 0.5f, 3f, 1.5f);
		});
		enemyController = EnemyController();
		blinkout = GameAssets.Prefab("EnemyBlinkout", go =>
		{
			var curve = go.AddComponent<ProxyCurve>();
			curve.curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.25f, 0f), new Keyframe(0.5f, 1f), new Keyframe(0.75f, 0f), new Keyframe(1f, 0f));
			go.AddComponent<Blinker>().blink = curve;
		}).GetComponent<Blinker>();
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

		var shoot = Shoot("HenchmanShoot", 1f, 0.3f);
		Henchman = EnemyPrefab("Henchman", 2f, shoot, (enemy, launcher) =>
		{
			Launcher(launcher, Bullet, DangerBullet);
			Prop(enemy, "Cap", 0.5f);
		});
		Gunner = EnemyPrefab("Gunner", 3f, Shoot("GunnerShoot", 1.2f, 0.2f), (enemy, launcher) =>
		{
			Launcher(launcher, Tracer, DangerBullet);
			launcher.burst = new MinMaxValue(3f, 3f);
			launcher.dangerShotBurstChance = 0.5f;
		});
		GrenadeHenchman = EnemyPrefab("GrenadeHenchman", 2f, Shoot("GrenadeThrow", 1f, 0.4f), (enemy, launcher) => Launcher(launcher, Grenade, Grenade));
		RocketHenchman = EnemyPrefab("RocketHenchman", 2f, Shoot("RocketFire", 1f, 0.4f), (enemy, launcher) => Launcher(launcher, Missile, Missile));
		MortarHenchman = EnemyPrefab("MortarHenchman", 2f, Shoot("MortarFire", 1f, 0.4f), (enemy, launcher) => Launcher(launcher, Mortar, Mortar));
		JetpackHenchman = EnemyPrefab("JetpackHenchman", 1f, shoot, (enemy, launcher) =>
		{
			Launcher(launcher, Bullet, DangerBullet);
			var jetpack = enemy.gameObject.AddComponent<global::JetpackHenchman>();
			jetpack.enemy = enemy;
			jetpack.health = enemy.health;
			jetpack.Rigidbody = enemy.Rigidbody;
			jetpack.explosionEffect = CombatAssets.Explosion;
			jetpack.jetpackLoop = CombatAssets.SoundDefinition(enemy.gameObject, "JetpackLoop");
			jetpack.deathLaunch = CombatAssets.SoundDefinition(enemy.gameObject, "JetpackLaunch");
		});
		RandomHenchman = EnemyPrefab("RandomHenchman", 2f, shoot, (enemy, launcher) =>
		{
			Launcher(launcher, Bullet, DangerBullet);
			var random = GameAssets.Add<RandomEnemyCollection>("RandomAlternatives", enemy.transform);
			random.defaultEnemy = Henchman;
			random.enemies.Add(new RandomEnemyCollection.RandomEnemy { enemyPrefab = Henchman, chance = 1f });
			random.enemies.Add(new RandomEnemyCollection.RandomEnemy { enemyPrefab = GrenadeHenchman, chance = 0.5f, runNGunChance = 0.5f });
			random.enemies.Add(new RandomEnemyCollection.RandomEnemy { enemyPrefab = RocketHenchman, chance = 0.5f, minimumMissionCount = 3 });
			enemy.randomAlternatives = random;
		});
		Hostage = GameAssets.Prefab("Hostage", BuildHostage).GetComponent<Hostage>();
	}

	// The enemies' Animator controller: the base layer holds one state per EnemyAnimationState, each playing a clip of
	// the same name that Enemy.Spawn overrides with the spawn parameters' clips; the shooting layer holds Static and Shoot.
	static RuntimeAnimatorController EnemyController()
	{
		var controller = new AnimatorControllerStandIn("Enemy");
		var baseLayer = controller.AddLayer(EnemyAnimationLayer.BaseLayer.ToString());
		foreach (var state in new[] { EnemyAnimationState.Default, EnemyAnimationState.Spawn, EnemyAnimationState.Idle, EnemyAnimationState.Attack, EnemyAnimationState.Despawn, EnemyAnimationState.Death })
		{
			baseLayer.AddState(state.ToString(), 1f, state == EnemyAnimationState.Idle);
		}
		var shooting = controller.AddLayer(EnemyAnimationLayer.ShootingLayer.ToString());
		shooting.AddState(EnemyAnimationState.Static.ToString(), 1f, true);
		shooting.AddState(EnemyAnimationState.Shoot.ToString(), 0.3f);
		return controller;
	}

	// An attack clip with the animation event that readies a shot (EnemyAnimator.PrepareShot -> Enemy.PrepareShot).
	static AnimationClip Shoot(string name, float length, float shotTime)
	{
		var clip = GameAssets.Clip(name, length);
		clip.AddEvent(new UnityEngine.AnimationEvent { functionName = "PrepareShot", time = shotTime, intParameter = 0 });
		return clip;
	}

	// An enemy prefab: Enemy and its health on the root with EnemyAwards and the bullet launcher; the model carries the
	// Animator (with EnemyAnimator for its events), eyes, the hero-tracking node with the gun and muzzle, and the hat node;
	// the ragdoll body under its parent node holds the body and head shootables.
	static Enemy EnemyPrefab(string name, float health, AnimationClip attack, Action<Enemy, EnemyBulletLauncher> extra)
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
			enemy.Animator.runtimeAnimatorController = enemyController;
			model.AddComponent<EnemyAnimator>().enemy = enemy;
			enemy.flailRenderer = model.AddComponent<MeshRenderer>();
			enemy.rendererExtra.Renderer = enemy.flailRenderer;
			var eyes = GameAssets.Add<EnemyEyes>("Eyes", model.transform);
			eyes.Renderer = eyes.gameObject.AddComponent<MeshRenderer>();
			eyes.health = enemy.health;
			enemy.heroTrackingNode = GameAssets.Object("Aim", model.transform).transform;
			enemy.heroTrackingNode.localPosition = new Vector3(0f, 1.4f, 0f);
			var gun = GameAssets.Add<EnemyGun>("Gun", enemy.heroTrackingNode);
			var muzzle = GameAssets.Object("Muzzle", gun.transform).transform;
			muzzle.localPosition = new Vector3(0f, 0f, -0.6f);
			enemy.hatNode = GameAssets.Object("HatNode", model.transform).transform;
			enemy.hatNode.localPosition = new Vector3(0f, 1.9f, 0f);

			var body = GameAssets.Object("Body", GameAssets.Object("RagdollParent", go.transform).transform);
			enemy.Rigidbody = body.AddComponent<Rigidbody>();
			enemy.Rigidbody.isKinematic = true;
			enemy.rigidbodyEvents = body.AddComponent<RigidbodyEvents>();
			var capsule = body.AddComponent<CapsuleCollider>();
			capsule.center = new Vector3(0f, 0.8f, 0f);
			capsule.height = 1.6f;
			capsule.radius = 0.35f;
			var head = GameAssets.Add<SphereCollider>("Head", body.transform);
			head.center = new Vector3(0f, 1.75f, 0f);
			head.radius = 0.25f;
			enemy.shootables = new[] { Hitbox(body, capsule, enemy, VictomType.Enemy), Hitbox(head.gameObject, head, enemy, VictomType.EnemyHead) };

			var awards = go.AddComponent<EnemyAwards>();
			awards.enemy = enemy;
			awards.health = enemy.health;
			awards.awardSpawnOffset = new Vector3(0f, 2f, 0f);

			var launcher = go.AddComponent<EnemyBulletLauncher>();
			launcher.enemy = enemy;
			launcher.muzzle = muzzle;
			launcher.dangerShotWarning = Warning;
			launcher.shotSound = CombatAssets.SoundDefinition(go, name + "Shot");
			launcher.muzzleFlashEffect = CombatAssets.BulletImpact;
			launcher.warheadImpactEffect = CombatAssets.Explosion;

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

	static void Launcher(EnemyBulletLauncher launcher, Projectile projectile, Projectile danger)
	{
		launcher.defaultProjectile = projectile;
		launcher.dangerProjectile = danger;
		if (projectile == danger && projectile != DangerBullet)
		{
			launcher.warhead = blast;
		}
	}

	// A prop the enemy wears (cap, goggles ...) that flies off once its health drops to the given fraction.
	static void Prop(Enemy enemy, string name, float healthFraction)
	{
		var prop = GameAssets.Add<EnemyProp>(name, enemy.hatNode.parent);
		prop.transform.localPosition = new Vector3(0f, 1.8f, -0.1f);
		prop.enemy = enemy;
		prop.dorpPropHealthPercent = healthFraction;
		prop.objectiveEvent = "PropShotOff";
		prop.Rigidbody = prop.gameObject.AddComponent<Rigidbody>();
		prop.Rigidbody.isKinematic = true;
		prop.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.1f, 0.3f);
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
		hat.shootable.isFriendly = true;
		hat.hatHitCallout = CombatAssets.Callout("HatHit", 4, 50, 0);
		hat.coinPrefab = CombatAssets.Coin;
		hat.rendererExtra = go.AddComponent<RendererExtra>();
		hat.rendererExtra.Renderer = go.AddComponent<MeshRenderer>();
		hat.blinkout = blinkout;
	}

	static void AddProjectiles()
	{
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
			grenade.Rigidbody = Body(go, out grenade.sphereCollider, 0.2f, true);
			grenade.shootable = Interceptor(go, grenade.Rigidbody);
			grenade.chainReaction = Chain(go, grenade.shootable);
			grenade.bounceSound = CombatAssets.SoundDefinition(go, "GrenadeBounce");
			grenade.warningBeep = GameAssets.Sound("GrenadeBeep", 0.1f);
			grenade.flightTime = 1.2f;
		}).GetComponent<Projectile>();
		Missile = GameAssets.Prefab("EnemyMissile", go =>
		{
			var missile = go.AddComponent<EnemyDangerHomingMissile>();
			missile.Rigidbody = Body(go, out missile.sphereCollider, 0.3f, false);
			missile.shootable = Interceptor(go, missile.Rigidbody);
			missile.chainReaction = Chain(go, missile.shootable);
			missile.warningBeep = GameAssets.Sound("MissileBeep", 0.1f);
			missile.speed = 12f;
			go.AddComponent<MeshRenderer>();
		}).GetComponent<Projectile>();
		Mortar = GameAssets.Prefab("EnemyMortar", go =>
		{
			var mortar = go.AddComponent<EnemyArcingBullet>();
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
		bullet.Rigidbody = Body(go, out bullet.sphereCollider, dangerous ? 0.3f : 0.1f, false);
		bullet.onTopRenderer = go.AddComponent<MeshRenderer>();
		bullet.speed = dangerous ? 25f : 40f;
		bullet.dangerous = dangerous;
		if (dangerous)
		{
			bullet.shootable = Interceptor(go, bullet.Rigidbody);
		}
	}

	static Rigidbody Body(GameObject go, out SphereCollider sphere, float radius, bool gravity)
	{
		var body = go.AddComponent<Rigidbody>();
		body.useGravity = gravity;
		body.isKinematic = true;
		sphere = go.AddComponent<SphereCollider>();
		sphere.radius = radius;
		return body;
	}

	// The shootable of a projectile the hero can shoot down: no health, so a hit only intercepts it.
	static Shootable Interceptor(GameObject go, Rigidbody body)
	{
		var shootable = go.AddComponent<Shootable>();
		shootable.Collider = go.GetComponent<Collider>();
		shootable.Rigidbody = body;
		shootable.isFriendly = true;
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
		foreach (var state in new[] { HostageAnimationState.DefaultState, HostageAnimationState.Spawn, HostageAnimationState.Idle, HostageAnimationState.Rescued })
		{
			controller.AddState(state.ToString(), 1f, state == HostageAnimationState.Idle);
		}
		controller.AddTrigger(HostageAnimationState.Rescued.ToString());
		hostage.Animator = model.AddComponent<Animator>();
		hostage.Animator.runtimeAnimatorController = controller;
		hostage.hostageRenderer = model.AddComponent<MeshRenderer>();
		hostage.rescuedRenderer = GameAssets.Add<MeshRenderer>("Rocket", model.transform);
		hostage.launchSmoke = GameAssets.Add<SharedParticleEmitter>("LaunchSmoke", model.transform);
		hostage.rocketTrail = GameAssets.Add<SharedParticleEmitter>("RocketTrail", model.transform);
		hostage.launchSmoke.emitOnStart = hostage.launchSmoke.emitOnEnable = hostage.rocketTrail.emitOnStart = hostage.rocketTrail.emitOnEnable = false;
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
