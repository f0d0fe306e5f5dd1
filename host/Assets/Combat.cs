// The host's combat assets: the hero's weapon prefabs (Weapon with its projectile and warhead), the
// pooled effects, a shootable crate prop, coins and pickups, the callout prefabs of CalloutManager, the managers the
// boot spawns (LayerManager, CalloutManager), the action callout of the persistent UI and the score, combo and coin parts
// of the in-level HUD ("HUDMenu"). Other areas take their prefabs from the public fields: the armoury's WeaponItems
// take Weapons[id] as weaponPrefab, hostages drop CoinsPickup / ArmourPickup, enemies and props use Coin and Explosion.
using System.Collections.Generic;
using UnityEngine;

public static class CombatAssets
{
	/// <summary>
	/// Keyed by weapon id. Building a weapon again under the same id replaces the earlier prefab.
	/// </summary>
	public static readonly Dictionary<WeaponId, Weapon> Weapons = new Dictionary<WeaponId, Weapon>();
	public static GameObject Explosion, BulletImpact, Crate, CoinsPickup, ArmourPickup;
	public static Coin Coin;

	/// <summary>
	/// Each prefab's build reads the fields set above it. Explosion and BulletImpact must exist
	/// before the weapons, and the pickups, which set Coin, must come before the crate.
	/// </summary>
	static void AddTo(GameAssets.Catalog c)
	{
		// Pooled with a 0.3 s timeout, so it goes back to the pool on its own.
		BulletImpact = Pooled("BulletImpact", 0.3f);
		Explosion = GameAssets.Prefab("Explosion", go =>
		{
			var effect = go.AddComponent<EffectDefinition>();
			effect.soundEffects = new SoundEffectDefinition[0];
			effect.particleEffects = new ParticleSpawnParameters[0];
			effect.spawnObject = Pooled("ExplosionFlash", 1f);
			// A blast shakes the hero camera (by its distance and whether it is in view); the effect holds the shake.
			effect.cameraShake = go.AddComponent<CameraShakeEffect>();
			effect.cameraShake.amplitude = 1f;
			effect.cameraShake.frequency = 10f;
			effect.cameraShake.duration = 0.5f;
			effect.cameraShake.shakeOnStart = false;
		});
		// The weapons take their impact effect from Explosion or BulletImpact, so both must be set
		// by now.
		AddWeapons();
		AddCallouts(c);
		// Sets Coin, which the crate's coin droppers read just below.
		AddPickups();

		Crate = GameAssets.Prefab("Crate", go =>
		{
			go.AddComponent<BoxCollider>();
			var body = go.AddComponent<Rigidbody>();
			// Kinematic, so physics leaves it where it is placed. The shootable still gets the
			// body.
			body.isKinematic = true;
			var health = go.AddComponent<Health>();
			health.maxHealth = 3;
			health.deathEffect = Explosion;
			// An empty list, not null: the crate names no objective events.
			health.objectiveDeathEvents = new string[0];
			var shootable = go.AddComponent<Shootable>();
			shootable.Rigidbody = body;
			shootable.Health = health;
			// Fetches the collider added first in this build, so the BoxCollider must stay ahead
			// of it.
			shootable.Collider = go.GetComponent<BoxCollider>();
			var coins = go.AddComponent<CoinsOnDeath>();
			coins.quantity = 3;
			coins.coinPrefab = Coin;
			coins.health = health;
			var onDamaged = go.AddComponent<CoinsOnDamaged>();
			onDamaged.coinPrefab = Coin;
			onDamaged.health = health;
		});

		c.menus.Add(GameAssets.Menu("HUDMenu", AddHudParts));
	}

	// A fight's shootable crate, placed by the camera rig as the fight's enemies are: shown when the fight starts, hidden
	// once its wave runs on. Shot, it drops coins for each health point lost and more when destroyed.
	public static void WaveCrate(Transform fight, Transform rig, Vector3 offset)
	{
		// Parented to the camera rig, so the offset is local to the rig and the crate travels with
		// it like the wave's enemies.
		var crate = Object.Instantiate(Crate, rig);
		crate.transform.localPosition = offset;
		// Starts hidden. The show step on the fight brings it up.
		crate.SetActive(false);
		GameAssets.Add<SequencedShowObject>("SequencedShowObject - Crate", fight).hideObject = crate;
		// On the wave rather than the fight. The wave runs its children in order (see
		// EnemyAssets.Fight), so this runs once the fight is over.
		GameAssets.Add<SequencedHideObject>("SequencedHideObject - Crate", fight.parent).hideObject = crate;
	}

	// The action callout (level titles, RELOAD): part of the persistent UI, after its menu manager, so it lives on into
	// the levels whose events it hears. It stays up while the level HUDs change, and goes when another menu comes up.
	public static void ActionCallout(Transform ui, List<UIMenu> huds)
	{
		var callout = GameAssets.Add<ActionCallout>("ActionCallout", ui);
		callout.textMeshPro = GameAssets.Text("Text", callout.transform);
		callout.subtitleText = GameAssets.Text("Subtitle", callout.transform);
		callout.backgroundRenderer = GameAssets.Add<MeshRenderer>("Background", callout.transform);
		callout.onAnimation = GameAssets.Clip("ActionCalloutOn", 0.25f);
		callout.offAnimation = GameAssets.Clip("ActionCalloutOff", 0.25f);
		// Built after both clips are set, since the Animator is made from them.
		callout.animator = GameAssets.AnimatorWith(callout.gameObject, callout.onAnimation, callout.offAnimation);
		// The list is held by reference, so HUDs added to it later also count.
		callout.calloutActiveMenus = huds;
	}

	// The score counter, combo counter, coin counter (the coins' tween target) and time-bomb timer of the level HUD.
	public static void AddHudParts(GameObject hud)
	{
		var score = GameAssets.Add<ScoreCounter>("ScoreCounter", hud.transform);
		score.scoreCounter = GameAssets.Text("Score", score.transform);
		// Pulses from 0.2 down to 0 over 0.2 s. The bonus pulse goes from 0.5 to 0 over 0.5 s.
		score.scorePulse = AnimationCurve.EaseInOut(0f, 0.2f, 0.2f, 0f);
		score.bonusPulse = AnimationCurve.EaseInOut(0f, 0.5f, 0.5f, 0f);
		score.AudioSources = new[] { score.gameObject.AddComponent<AudioSource>() };
		score.scoreCountClip = GameAssets.Sound("ScoreCount", 0.05f);

		var combo = GameAssets.Add<ComboCounter>("ComboCounter", hud.transform);
		combo.Animator = GameAssets.AnimatorWith(combo.gameObject, GameAssets.Clip("ComboTally", 0.5f), GameAssets.Clip("ComboCounter", 0.5f), GameAssets.Clip("ComboLost", 0.5f));
		combo.counterPulse = AnimationCurve.EaseInOut(0f, 0.3f, 0.2f, 0f);
		// Rises from 0 to 0.2 over 3 s.
		combo.comboTimeoutPulse = AnimationCurve.Linear(0f, 0f, 3f, 0.2f);
		combo.hitsCounter = GameAssets.Text("Hits", combo.transform);
		combo.multiplierCounter = GameAssets.Text("Multiplier", combo.transform);
		combo.hitsScale = combo.hitsCounter.transform;
		combo.multiplierScale = combo.multiplierCounter.transform;
		combo.pulseScale = combo.transform;
		// Each sound definition is a child of the combo counter, named after its clip.
		combo.comboTallyClip = SoundDefinition(combo.gameObject, "ComboTally");
		combo.comboLostSound = SoundDefinition(combo.gameObject, "ComboLost");
		combo.multiplierAddedClip = SoundDefinition(combo.gameObject, "MultiplierAdded");

		var coins = GameAssets.Add<CoinTweenTarget>("CoinCounter", hud.transform);
		coins.target = CoinTweenTarget.TweenTarget.HudCoins;
		coins.transform.localPosition = new Vector3(-4f, 3f, 20f);

		// The time-bomb timer at the top right, beside the pause button, clear of the play area the hero's taps aim at.
		var timer = GameAssets.Add<TimeBombTimer>("TimeBombTimer", hud.transform);
		timer.transform.localPosition = new Vector3(5.5f, 4f, 0f);
		timer.gameObject.layer = LayerMask.NameToLayer("UI");
		timer.uiElement = timer.gameObject.AddComponent<UIElement>();
		timer.uiElement.transitions = new UIElement.UIElementTransition[0];
		timer.uiElement.startDisabled = true;
		timer.gameObject.AddComponent<BoxCollider>();
		timer.AudioSource = timer.gameObject.AddComponent<AudioSource>();
		timer.timeBombBeepClip = GameAssets.Sound("TimeBombBeep", 0.2f);
		timer.timeBombExplodeClip = GameAssets.Sound("TimeBombExplode", 1f);
		timer.timerTally = GameAssets.Sound("TimerTally", 0.5f);
		timer.text = GameAssets.Text("Timer", timer.transform);
	}

	static void AddWeapons()
	{
		// Each projectile prefab is handed to the weapons as its Projectile component.
		var bullet = GameAssets.Prefab("Bullet", go => go.AddComponent<Bullet>()).GetComponent<Projectile>();
		var arrow = GameAssets.Prefab("Arrow", go =>
		{
			var arc = go.AddComponent<ArcingBullet>();
			arc.range = new MinMaxValue(15f, 40f);
			arc.rangeSpeed = new MinMaxValue(20f, 60f);
		}).GetComponent<Projectile>();
		var rocket = GameAssets.Prefab("Rocket", go =>
		{
			var crazy = go.AddComponent<CrazyBullet>();
			crazy.Collider = go.AddComponent<SphereCollider>();
			crazy.Collider.radius = 0.3f;
			crazy.Collider.enabled = false;
			crazy.acceleration = 40f;
			crazy.amplitude = new Vector3(0.5f, 0.5f, 0f);
			crazy.selfDetonate = true;
		}).GetComponent<Projectile>();
		var grenade = GameAssets.Prefab("GrenadeShell", go =>
		{
			var shell = go.AddComponent<GrenadeProjectile>();
			shell.Rigidbody = go.AddComponent<Rigidbody>();
			go.AddComponent<SphereCollider>().radius = 0.15f;
			// On Unity's Ignore Raycast layer, so raycasts with the default mask pass through the
			// shell.
			go.layer = LayerMask.NameToLayer("Ignore Raycast");
			shell.trailRenderer = go.AddComponent<TrailRenderer>();
			shell.flightTime = 0.8f;
			shell.extraDetonationTime = 0.2f;
		}).GetComponent<Projectile>();
		var bolt = GameAssets.Prefab("LightningBolt", go =>
		{
			var lightning = go.AddComponent<LightningBolt>();
			lightning.lineRenderer = go.AddComponent<RJLineRenderer>();
			lightning.startAlpha = AnimationCurve.Linear(0f, 1f, 0.2f, 0f);
			lightning.endAlpha = AnimationCurve.Linear(0f, 1f, 0.2f, 0f);
			// 4 frames at 0.05 s make 0.2 s. That equals the bolt's lifetime and the span of both
			// alpha fades, so change them together.
			lightning.flipBookFrameCount = 4;
			lightning.flipBookRate = 0.05f;
			lightning.lifeTime = 0.2f;
		}).GetComponent<Projectile>();

		var ray = WarheadAsset<CameraRayWarhead>();
		var blast = WarheadAsset<ExplosionWarhead>();
		var chain = WarheadAsset<LightningChainWarhead>();
		// One pooled flash with a 0.1 s timeout, shared by every weapon.
		var flash = Pooled("MuzzleFlash", 0.1f);

		// The arguments are ammo, shots per second, base damage and then projectile speed. The
		// pistol's 12 rounds at 4 a second last 3 s, and the M4's 30 at 10 a second also last 3 s.
		Weapon(WeaponId.Pistol, TriggerType.TriggerPressed, 12, 4f, 1f, bullet, ray, ImpactType.Bullet, 80f, flash);
		Weapon(WeaponId.M4, TriggerType.TriggerPressedAndHeld, 30, 10f, 1f, bullet, ray, ImpactType.Bullet, 100f, flash, w => w.automatic = true);
		Weapon(WeaponId.Shotgun, TriggerType.TriggerPressed, 6, 1.5f, 1f, bullet, ray, ImpactType.Bullet, 80f, flash, w =>
		{
			// Five burst shots and five pattern offsets: one centred and four around it.
			w.burst = 5;
			w.burstConsumesAmmo = false;
			w.reloadType = ReloadType.SingleShell;
			w.burstPattern = new List<Vector3> { Vector3.zero, new Vector3(2f, 1f, 0f), new Vector3(-2f, 1f, 0f), new Vector3(2f, -1f, 0f), new Vector3(-2f, -1f, 0f) };
		});
		// One round, fired when the trigger is let go, after a 0.5 s warm-up.
		Weapon(WeaponId.Bow, TriggerType.TriggerReleased, 1, 2f, 2f, arrow, ray, ImpactType.Pin, 30f, flash, w =>
		{
			w.requiresWarmUp = true;
			w.warmUpDuration = 0.5f;
			w.coolDownDuration = 0.5f;
			w.headshotDamageBonus = 1f;
			w.reloadType = ReloadType.SingleShell;
		});
		// Both explosive weapons share one blast warhead asset. The radius is set per weapon: 5
		// here, 6 for the bazooka.
		Weapon(WeaponId.GrenadeLauncher, TriggerType.TriggerPressed, 6, 1.5f, 2f, grenade, blast, ImpactType.Explosion, 20f, flash, w => w.warheadRadius = 5f);
		Weapon(WeaponId.Bazooka, TriggerType.TriggerPressed, 1, 1f, 3f, rocket, blast, ImpactType.Explosion, 30f, flash, w => w.warheadRadius = 6f);
		Weapon(WeaponId.LightningGun, TriggerType.TriggerPressedAndHeld, 20, 5f, 1f, bolt, chain, ImpactType.Lightning, 100f, flash);
	}

	// A weapon prefab as the weapon's asset holds it: the Weapon on the root (also its primary attachment, which the Hero
	// parents to its hand), its muzzle, the projectile and warhead prefabs it fires and the effects it spawns.
	static void Weapon(WeaponId id, TriggerType trigger, int ammo, float rate, float damage, Projectile projectile, Warhead warhead, ImpactType impactType, float speed, GameObject muzzleFlash, System.Action<Weapon> extra = null)
	{
		// The prefab takes the id's name, e.g. "Pistol".
		Weapons[id] = GameAssets.Prefab(id.ToString(), go =>
		{
			var weapon = go.AddComponent<Weapon>();
			weapon.weaponId = id;
			weapon.triggerType = trigger;
			weapon.ammoMax = ammo;
			weapon.bulletsPerSecond = rate;
			weapon.baseDamage = damage;
			weapon.projectileSpeed = speed;
			weapon.projectile = projectile;
			weapon.warhead = warhead;
			weapon.impactType = impactType;
			weapon.impactForce = 10f;
			// Only explosive weapons get Explosion. Bullet, pin and lightning hits all show
			// BulletImpact. Both fields are read now, at build.
			weapon.warheadImpactEffect = impactType == ImpactType.Explosion ? Explosion : BulletImpact;
			weapon.fireEffect = muzzleFlash;
			weapon.muzzel = GameAssets.Object("Muzzle", go.transform).transform;
			// Half a unit ahead of the root, along +Z.
			weapon.muzzel.localPosition = new Vector3(0f, 0f, 0.5f);
			weapon.primaryAttachment = go.transform;
			var model = LoadoutAssets.Model("Model", go.transform, new Vector3(0.15f, 0.3f, 1f), "Weapon");
			model.gameObject.AddComponent<ProxyMesh>().mesh = model.GetComponent<MeshFilter>().sharedMesh;
			// Shot recoil runs 0 to 1 on X and 0 to 2 on Y over key times 0 to 1. The burst curves
			// run 0 to 1 over key times 0 to 5.
			weapon.recoilX = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			weapon.recoilY = AnimationCurve.Linear(0f, 0f, 1f, 2f);
			weapon.burstRecoilX = AnimationCurve.Linear(0f, 0f, 5f, 1f);
			weapon.burstRecoilY = AnimationCurve.Linear(0f, 0f, 5f, 1f);
			// An empty default pattern, which a weapon's extra can replace.
			weapon.burstPattern = new List<Vector3>();
			weapon.attachments = new Weapon.AttachTransform[0];
			weapon.renderers = new Renderer[] { model };
			// E.g. "ShotgunReload", one second long.
			weapon.reloadAnimation = GameAssets.Clip(id + "Reload", 1f);
			// Runs last, so its values override the defaults set above.
			extra?.Invoke(weapon);
		}).GetComponent<Weapon>();
	}

	// Warheads are prefab assets the weapons point at; an explosion's radius comes from the weapon's warheadRadius.
	static Warhead WarheadAsset<T>() where T : Warhead
	{
		// The prefab is named after the warhead type, e.g. "ExplosionWarhead".
		return GameAssets.Prefab(typeof(T).Name, go => go.AddComponent<T>()).GetComponent<Warhead>();
	}

	static void AddCallouts(GameAssets.Catalog c)
	{
		// The arguments are priority, score bonus, multiplier bonus and damage bonus. DoubleKill
		// has priority 10 and adds 250 and a multiplier of 1.
		var multiKill = new[] { Callout("DoubleKill", 10, 250, 1), Callout("TripleKill", 11, 500, 2), Callout("MultiKill", 12, 1000, 3) };
		var headshot = new[] { Callout("HeadshotStreak", 5, 0, 1) };
		var powerShot = new[] { Callout("PowerShot", 6, 0, 1) };
		var chainKill = new[] { Callout("ChainKill", 4, 100, 0) };
		var rapidKill = new[] { Callout("RapidKill", 1, 50, 0) };
		// Read back by index below, in this order: QuickDraw, Juggle, Pinned, CriticalHit.
		// CriticalHit alone adds damage, 5.
		var singles = new[] { Callout("QuickDraw", 3, 100, 0), Callout("Juggle", 7, 0, 1), Callout("Pinned", 2, 100, 0), Callout("CriticalHit", 8, 0, 0, 5) };
		BootAssets.Persistent(c, "CalloutManager", go =>
		{
			var manager = go.AddComponent<CalloutManager>();
			manager.multiKill = multiKill;
			manager.headshotStreak = headshot;
			manager.powerShot = powerShot;
			manager.chainKill = chainKill;
			manager.rapidKill = rapidKill;
			manager.quickDraw = singles[0];
			manager.juggle = singles[1];
			manager.pinned = singles[2];
			manager.criticalHit = singles[3];
			// Empty arrays rather than null. No chicken callouts are built here.
			manager.chickenMultiKillCallouts = new Callout[0];
			manager.chickenChainKillCallouts = new Callout[0];
			// Every callout handed to the manager goes into preAllocate, so keep this list in step
			// when adding a callout field.
			var all = new List<Callout>(multiKill);
			all.AddRange(headshot);
			all.AddRange(powerShot);
			all.AddRange(chainKill);
			all.AddRange(rapidKill);
			all.AddRange(singles);
			manager.preAllocate = all.ToArray();
		});
	}

	// A callout prefab: its text faces the camera at a set distance, it adds its bonus when it starts, and is pooled again.
	public static Callout Callout(string name, int priority, int score, int multiplier, int damage = 0)
	{
		return GameAssets.Prefab(name, go =>
		{
			var callout = go.AddComponent<Callout>();
			callout.priority = priority;
			callout.scoreAddition = score;
			callout.multiplierAddition = multiplier;
			callout.damageAddition = damage;
			var scale = GameAssets.Object("Scale", go.transform);
			callout.distanceScaleTransforms = new[] { scale.transform };
			callout.counterText = GameAssets.Text("Counter", scale.transform);
			// Pooled again 1.5 s after it starts.
			Recycler(go, 1.5f);
		}).GetComponent<Callout>();
	}

	static void AddPickups()
	{
		// Built first, because the crate, the coins pickup and the enemies and props read Coin at
		// their own build.
		Coin = GameAssets.Prefab("Coin", go =>
		{
			go.AddComponent<MeshRenderer>();
			go.AddComponent<Coin>();
		}).GetComponent<Coin>();
		var blinker = GameAssets.Prefab("PickupTimeout", go =>
		{
			var curve = go.AddComponent<ProxyCurve>();
			// Fully shown for 3 s, then off and on every quarter second, ending off at 4.5 s.
			curve.curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(3f, 1f), new Keyframe(3.25f, 0f), new Keyframe(3.5f, 1f), new Keyframe(3.75f, 0f), new Keyframe(4f, 1f), new Keyframe(4.5f, 0f));
			// One blinker prefab is shared by both pickups.
			go.AddComponent<Blinker>().blink = curve;
		}).GetComponent<Blinker>();
		CoinsPickup = Pickup("CoinsPickup", blinker, go =>
		{
			var coins = go.AddComponent<CoinsPickup>();
			// Finds the Pickup that Pickup() added before calling this build.
			coins.pickup = go.GetComponent<Pickup>();
			coins.coinPrefab = Coin;
		});
		ArmourPickup = Pickup("ArmourPickup", blinker, go => go.AddComponent<ArmourPickup>().pickup = go.GetComponent<Pickup>());
	}

	// A pickup floats where it dropped, faces the camera, is tapped through its UIElement and blinks out when left.
	static GameObject Pickup(string name, Blinker blinker, System.Action<GameObject> build)
	{
		return GameAssets.Prefab(name, go =>
		{
			go.AddComponent<BoxCollider>();
			var element = go.AddComponent<UIElement>();
			element.transitions = new UIElement.UIElementTransition[0];
			var pickup = go.AddComponent<Pickup>();
			pickup.timeoutBlinker = blinker;
			pickup.rendererExtra = go.AddComponent<RendererExtra>();
			pickup.rendererExtra.Renderer = go.AddComponent<MeshRenderer>();
			// A lifetime of 0 turns the timeout off, so the pickup decides when it is pooled
			// (Custom).
			pickup.recycler = Recycler(go, 0f);
			pickup.recycler.recycleWhen = RecycleObject.RecycleWhen.Custom;
			pickup.pickedUpEffect = Explosion;
			// Runs last, once the Pickup exists, so the build can reach it.
			build(go);
		});
	}

	static GameObject Pooled(string name, float lifetime)
	{
		return GameAssets.Prefab(name, go => Recycler(go, lifetime));
	}

	static RecycleObject Recycler(GameObject go, float lifetime)
	{
		var recycler = go.AddComponent<RecycleObject>();
		recycler.onEmitterLifetime = false;
		recycler.onSoundEnd = false;
		// Only a positive lifetime sets a timeout. A lifetime of 0 or less leaves the object to be
		// pooled by something else.
		recycler.onTimeout = lifetime > 0f;
		recycler.timeout = lifetime;
		return recycler;
	}

	/// <summary>
	/// One SFX group, shared by every SoundDefinition here and in the enemy assets.
	/// </summary>
	static readonly UnityEngine.Audio.AudioMixerGroup Sfx = new UnityEngine.Audio.AudioMixer("Combat").AddGroup("SFX");

	public static SoundEffectDefinition SoundDefinition(GameObject owner, string clip)
	{
		// A child named after the clip, holding just that clip.
		var definition = GameAssets.Add<SoundEffectDefinition>(clip, owner.transform);
		definition.clips = new List<AudioClip> { GameAssets.Sound(clip) };
		definition.attachType = AttachType.Attached;
		definition.audioMixerGroup = Sfx;
		return definition;
	}
}
