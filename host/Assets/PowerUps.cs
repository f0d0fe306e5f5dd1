// The host's power-up assets: the PowerUp prefabs (air strike, napalm strike, Thor's hammer, grenades, hero
// time, medipack), each a PowerUp with the component that acts on its onActivate; the strikes carry their own weapon
// (fired from the sky at the tapped target), and a recharge-time upgrade (PowerUpRechargeTimeModifier on its
// InventoryItem). Nothing in the game equips power-ups (PowerUpItem is an empty shell, the loadout has no power-up slot
// and the HUD no button), so the level holds none; PowerUp.Initialise and Activate are the entry points. Also the parts
// of the Hero prefab and continue menu: the hero's hand grenade, RoboMayhem with its armour piece (put on after a
// revive) and the avatar's companion, who speaks the revive tutorial in the continue menu's speech bubble.
using System.Collections.Generic;
using UnityEngine;

public static class PowerUpAssets
{
	public static PowerUp AirStrike, NapalmStrike, ThorsHammer, Grenade, HeroTime, MediPack;
	public static Weapon HandGrenade;
	public static PowerUpRechargeTimeModifier RechargeUpgrade;
	static Blinker activationBlink, expiringBlink;
	static GameObject flash;

	static void AddTo(GameAssets.Catalog c)
	{
		var bomb = CombatAssets.Weapons[WeaponId.Pistol].projectile;
		var blast = CombatAssets.Weapons[WeaponId.GrenadeLauncher].warhead;
		var lightning = CombatAssets.Weapons[WeaponId.LightningGun];
		flash = GameAssets.Prefab("PowerUpFlash", go =>
		{
			var recycler = go.AddComponent<RecycleObject>();
			// Recycled only by its timeout, 0.5 s after it is spawned.
			recycler.onEmitterLifetime = recycler.onSoundEnd = false;
			recycler.onTimeout = true;
			recycler.timeout = 0.5f;
		});
		activationBlink = Blink("PowerUpBlink", 0.6f);
		expiringBlink = Blink("PowerUpExpiringBlink", 2f);

		AirStrike = PowerUpPrefab("AirStrike", 30f, go =>
		{
			var strike = go.AddComponent<AirStrike>();
			// Eight bombs at 8 a second fire for about 1 s, with radius 6 and damage 5. The napalm
			// strike, six at 6 a second, also lasts about 1 s.
			strike.weapon = StrikeWeapon(go, "AirStrikeBombs", 8, 8f, bomb, blast, ImpactType.Explosion, 6f, 5f);
			strike.activatedClip = GameAssets.Sound("AirStrikeActivated");
			strike.fireClip = GameAssets.Sound("AirStrikeFire");
		});
		NapalmStrike = PowerUpPrefab("NapalmStrike", 40f, go =>
		{
			var strike = go.AddComponent<NapalmStrike>();
			strike.weapon = StrikeWeapon(go, "NapalmBombs", 6, 6f, bomb, blast, ImpactType.Flame, 8f, 4f);
			strike.activatedClip = GameAssets.Sound("NapalmActivated");
			strike.fireClip = GameAssets.Sound("NapalmFire");
		});
		ThorsHammer = PowerUpPrefab("ThorsHammer", 45f, go =>
		{
			var hammer = go.AddComponent<ThorsHammer>();
			// Five bolts at 10 a second last about 0.5 s. With a radius of 0, each bolt hits only
			// what it strikes.
			hammer.weapon = StrikeWeapon(go, "ThorsHammerBolts", 5, 10f, lightning.projectile, lightning.warhead, ImpactType.Lightning, 0f, 10f);
			hammer.activatedClip = GameAssets.Sound("ThorsHammerActivated");
			hammer.fireClip = GameAssets.Sound("ThorsHammerFire");
		});

		var grenadeWeapon = CombatAssets.Weapons[WeaponId.GrenadeLauncher];
		HandGrenade = GameAssets.Prefab("HandGrenade", go =>
		{
			var weapon = WeaponOn(go, 1, 1f, grenadeWeapon.projectile, blast, ImpactType.Explosion, 5f, 10f);
			weapon.triggerType = TriggerType.TriggerReleased;
			weapon.weaponId = WeaponId.GrenadeLauncher;
			// The grenade the hand holds (Hero.ActivateGrenade parents it to the hand), with the point it leaves from; the
			// hand's throw carries it, it is not turned to the target as a gun is (the throw destroys it in that late update).
			weapon.primaryAttachment = GameAssets.Object("Grenade", go.transform).transform;
			// WeaponOn set the primary attachment to the grenade's root. The muzzle is moved under
			// the new Grenade child and keeps its local pose.
			weapon.muzzel.SetParent(weapon.primaryAttachment, false);
			weapon.lookAtTarget = false;
		}).GetComponent<Weapon>();
		Grenade = PowerUpPrefab("Grenade", 20f, go =>
		{
			var grenade = go.AddComponent<Grenade>();
			// PowerUpPrefab adds the PowerUp before calling build, so it is found here.
			grenade.powerUp = go.GetComponent<PowerUp>();
			grenade.ammo = 3;
			grenade.activatedClip = GameAssets.Sound("GrenadeActivated");
			grenade.activationEffect = flash;
		});
		HeroTime = PowerUpPrefab("HeroTime", 40f, go =>
		{
			var heroTime = go.AddComponent<HeroTime>();
			heroTime.duration = 10f;
			heroTime.activationEffect = flash;
			heroTime.powerUpMusicClip = GameAssets.Sound("HeroTimeMusic", 12f);
			heroTime.timerBlipClip = GameAssets.Sound("TimerBlip", 0.1f);
			heroTime.activatedClip = GameAssets.Sound("HeroTimeActivated");
			heroTime.expiredClip = GameAssets.Sound("HeroTimeExpired");
		});
		MediPack = PowerUpPrefab("MediPack", 30f, go =>
		{
			var medipack = go.AddComponent<MediPack>();
			medipack.activationEffect = flash;
			medipack.activationBlink = activationBlink;
			medipack.activatedClip = GameAssets.Sound("MediPackActivated");
		});

		RechargeUpgrade = GameAssets.Prefab("PowerUpRechargeUpgrade", go =>
		{
			var item = go.AddComponent<InventoryItem>();
			item.ItemId = "PowerUpRecharge";
			item.tierIcons = new Material[0];
			go.AddComponent<PowerUpRechargeTimeModifier>().rechargeTimeReduction = 5;
		}).GetComponent<PowerUpRechargeTimeModifier>();

		// Uses flash and both blinks, so it must run after they are built above.
		AddToHero(HeroAssets.Prefab.GetComponent<Hero>());
		// The continue menu's revive tutorial speaks in the armoury's speech bubble.
		c.menus.Find(m => m.name == "ContinueMenu").GetComponent<ContinueMenu>().bubblePrefab = c.menus.Find(m => m.name == "ArmouryMenu").GetComponent<ArmouryMenu>().tutorialBubblePrefab;
	}

	// The hero prefab's parts: the grenade its hand holds (Hero.grenadePrefab), the RoboMayhem armour piece its costume
	// puts on while invincible, RoboMayhem on a child, which puts it on after a revive for its time, and the companion.
	static void AddToHero(Hero hero)
	{
		hero.grenadePrefab = HandGrenade;
		hero.GetComponent<HeroCostume>().roboMayhem = GameAssets.Prefab("ArmourRoboMayhem", go =>
		{
			var piece = go.AddComponent<ArmourPiece>();
			piece.material = new Material(Shader.Find("Hero")) { name = "HeroRoboMayhem" };
			piece.heroMesh = new Mesh { name = "HeroRoboMayhem" };
			piece.attachPoint = piece.flyFromSpawnPoint = HeroAttachPointId.Chest;
			piece.renderers = new Renderer[] { go.AddComponent<MeshRenderer>() };
			piece.flyOffObjective = "";
		}).GetComponent<ArmourPiece>();
		var robo = GameAssets.Prefab("RoboMayhem", go => go.AddComponent<RoboMayhem>()).GetComponent<RoboMayhem>();
		// Passing false keeps RoboMayhem's local pose under the hero.
		robo.transform.SetParent(hero.transform, false);
		robo.hero = hero;
		robo.duration = 10f;
		robo.activationEffect = flash;
		robo.activationBlink = activationBlink;
		robo.expiringBlink = expiringBlink;
		robo.powerUpMusicClip = GameAssets.Sound("RoboMayhemMusic", 12f);
		robo.timerBlipClip = GameAssets.Sound("TimerBlip", 0.1f);
		robo.activatedClip = GameAssets.Sound("RoboMayhemActivated");
		robo.expiredClip = GameAssets.Sound("RoboMayhemExpired");
		hero.defaultHeroAvatar.companion = hero.gameObject.AddComponent<Companion>();
		hero.defaultHeroAvatar.companion.popupAvatars = new[] { new Material(Shader.Find("UI")) { name = "CompanionDefault" }, new Material(Shader.Find("UI")) { name = "CompanionDistressed" } };
	}

	static PowerUp PowerUpPrefab(string name, float rechargeTime, System.Action<GameObject> build)
	{
		return GameAssets.Prefab(name, go =>
		{
			// Added before build, so builds can read the PowerUp from the same object.
			go.AddComponent<PowerUp>().rechargeTime = rechargeTime;
			build(go);
		}).GetComponent<PowerUp>();
	}

	// A strike's weapon is a child of its power-up: the strike moves its muzzle across the sky while it fires.
	static Weapon StrikeWeapon(GameObject powerUp, string name, int ammo, float rate, Projectile projectile, Warhead warhead, ImpactType impactType, float radius, float damage)
	{
		var weapon = WeaponOn(GameAssets.Object(name, powerUp.transform), ammo, rate, projectile, warhead, impactType, radius, damage);
		weapon.triggerType = TriggerType.TriggerPressedAndHeld;
		// The strike stops when its ammo runs out.
		weapon.infiniteAmmo = false;
		return weapon;
	}

	static Weapon WeaponOn(GameObject go, int ammo, float rate, Projectile projectile, Warhead warhead, ImpactType impactType, float radius, float damage)
	{
		var weapon = go.AddComponent<Weapon>();
		weapon.ammoMax = ammo;
		weapon.bulletsPerSecond = rate;
		weapon.baseDamage = damage;
		weapon.projectileSpeed = 60f;
		weapon.projectile = projectile;
		weapon.warhead = warhead;
		weapon.warheadRadius = radius;
		weapon.impactType = impactType;
		weapon.impactForce = 10f;
		// Lightning impacts use the bullet impact; every other type uses the explosion.
		weapon.warheadImpactEffect = impactType == ImpactType.Lightning ? CombatAssets.BulletImpact : CombatAssets.Explosion;
		weapon.fireEffect = CombatAssets.BulletImpact;
		weapon.muzzel = GameAssets.Object("Muzzle", go.transform).transform;
		weapon.primaryAttachment = go.transform;
		// These flat zero curves give no recoil.
		weapon.recoilX = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		weapon.recoilY = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		weapon.burstRecoilX = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		weapon.burstRecoilY = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		weapon.burstPattern = new List<Vector3>();
		weapon.attachments = new Weapon.AttachTransform[0];
		weapon.renderers = new Renderer[0];
		weapon.reloadAnimation = GameAssets.Clip(go.name + "Reload", 0.5f);
		return weapon;
	}

	// A pooled blink of the hero's renderers: on and off every 0.1 s for its length.
	static Blinker Blink(string name, float length)
	{
		return GameAssets.Prefab(name, go =>
		{
			var keys = new List<Keyframe>();
			// For 0.6 s, keys at roughly 0, 0.1, 0.2 and on alternate 0 and 1, starting at 0.
			for (float t = 0f; t <= length; t += 0.1f)
			{
				keys.Add(new Keyframe(t, keys.Count % 2 == 0 ? 0f : 1f));
			}
			// This final key, 0.01 past the length, makes the curve end on 1 whichever value the
			// loop stopped on.
			keys.Add(new Keyframe(length + 0.01f, 1f));
			var curve = go.AddComponent<ProxyCurve>();
			curve.curve = new AnimationCurve(keys.ToArray());
			go.AddComponent<Blinker>().blink = curve;
		}).GetComponent<Blinker>();
	}
}
