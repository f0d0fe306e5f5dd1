// The hero's weapons fire by their trigger modes, spend ammo, reload, and their projectiles detonate warheads that
// lower the target's health by the shot's damage.
using UnityEngine;
using Xunit;

// Stands in for the Hero's part in firing (the Hero prefab is built elsewhere): it holds the weapon instance and calls
// the weapon's late update each frame, as Hero.LateUpdate does.
public class WeaponOwner : MonoBehaviour
{
	public Weapon weapon;

	void LateUpdate()
	{
		weapon.WeaponLateUpdate();
	}
}

public abstract class CombatTest : LevelTest
{
	// Boots the game into the tutorial level as the host does on a first run (a new game), with the level camera the
	// hero camera holds.
	protected static void BootToLevel()
	{
		Boot(12f);
		AddCamera();
	}

	// The next run of a player who finished the tutorial: the save is loaded and the game starts at the main menu.
	protected void RestartAsReturningPlayer()
	{
		// The flag is marked and saved before the restart, so the next boot loads it as a
		// returning player's save.
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		Restart();
		BootToLevel();
	}

	static void AddCamera()
	{
		// A level that brings its own main camera keeps it.
		if (Camera.main == null)
		{
			var rig = new GameObject("HeroCamera");
			// The rig stays inactive while its cameras are wired, so HeroCamera's Awake runs only
			// once cameraNode is set.
			rig.SetActive(false);
			var heroCamera = rig.AddComponent<HeroCamera>();
			heroCamera.cameraNode = heroCamera.aimCamera = GameAssets.Add<Camera>("Camera", rig.transform);
			// The tag is what lets Camera.main find this camera.
			heroCamera.cameraNode.gameObject.tag = "MainCamera";
			heroCamera.heroOnTopCamera = GameAssets.Add<Camera>("HeroOnTop", rig.transform);
			rig.transform.position = new Vector3(0f, 1f, -10f);
			rig.SetActive(true);
		}
	}

	// A weapon instanced from its prefab as Hero.ChangeWeaponFromPrefab does, held at the origin.
	protected static Weapon Equip(WeaponId id)
	{
		var weapon = Object.Instantiate(CombatAssets.Weapons[id].gameObject).GetComponent<Weapon>();
		// Drives WeaponLateUpdate each frame.
		weapon.gameObject.AddComponent<WeaponOwner>().weapon = weapon;
		return weapon;
	}

	protected static GameObject Crate(Vector3 at)
	{
		return Object.Instantiate(CombatAssets.Crate, at, Quaternion.identity);
	}

	// One trigger call as the Hero makes it from the touch (aim ray from the muzzle and the targeting point).
	protected static void Trigger(Weapon weapon, TriggerAction action, Vector3 target)
	{
		var ray = new Ray(weapon.muzzel.position, target - weapon.muzzel.position);
		var info = new TargetingInfo(target, null, false);
		if (action == TriggerAction.Pressed) weapon.OnTriggerPressed(ray, info);
		if (action == TriggerAction.Held) weapon.OnTriggerHeld(ray, info);
		if (action == TriggerAction.Released) weapon.OnTriggerReleased(ray, info);
	}

	// A tap: press, hold for the given time (one trigger call a frame), release, then let the shots land.
	protected static void Shoot(Weapon weapon, Vector3 target, float hold = 0f, float settle = 1.5f)
	{
		Trigger(weapon, TriggerAction.Pressed, target);
		// With hold 0 no Held call is made; one frame still runs between press and release.
		for (float t = 0f; t < hold; t += Frame)
		{
			Engine.Step(Frame);
			Trigger(weapon, TriggerAction.Held, target);
		}
		Engine.Step(Frame);
		Trigger(weapon, TriggerAction.Released, target);
		Engine.Run(settle, Frame);
	}

	// Pooled effects and callouts in play (each carries a RecycleObject that returns it to its pool).
	protected static int ActiveCopies(string name)
	{
		// Instantiate appends "(Clone)" to a copy's name, so counting by name finds only copies
		// from the pool.
		return System.Linq.Enumerable.Count(Object.FindObjectsOfType<RecycleObject>(), r => r.name == name + "(Clone)");
	}
}

public class WeaponTests : CombatTest
{
	[Fact]
	public void EachShotSpendsAmmoAndLowersHealthByItsDamageUntilTheKillFiresOnDeathAndAPooledEffect()
	{
		BootToLevel();
		var pistol = Equip(WeaponId.Pistol);
		var crate = Crate(new Vector3(0f, 0f, 20f));
		var health = crate.GetComponent<Health>();
		int deaths = 0;
		health.onDeath += () => deaths++;

		Shoot(pistol, crate.transform.position);
		// One pistol shot: ammo 12 to 11 and the crate's health 3 to 2, one point a shot.
		Assert.Equal(11, pistol.Ammo);
		Assert.Equal(2f, health.CurrentHealth);

		Shoot(pistol, crate.transform.position);
		// The shorter settle catches the flash while it is still in play; 1.5 s later it is back
		// in its pool.
		Shoot(pistol, crate.transform.position, settle: 0.5f);
		Assert.Equal(9, pistol.Ammo);
		Assert.Equal(1, deaths);
		Assert.Equal(1, ActiveCopies("ExplosionFlash"));
		Engine.Run(1.5f, Frame);
		Assert.Equal(0, ActiveCopies("ExplosionFlash"));

		var aside = Crate(new Vector3(-5f, 0f, 20f)).GetComponent<Health>();
		Shoot(pistol, new Vector3(5f, 0f, 20f));
		Assert.Equal(8, pistol.Ammo);
		// Aimed 5 units to the right, the shot misses the crate at -5, which keeps all 3 points.
		Assert.Equal(3f, aside.CurrentHealth);
	}

	[Theory]
	[InlineData(WeaponId.M4)]
	[InlineData(WeaponId.Shotgun)]
	[InlineData(WeaponId.Bow)]
	[InlineData(WeaponId.GrenadeLauncher)]
	[InlineData(WeaponId.Bazooka)]
	[InlineData(WeaponId.LightningGun)]
	public void EachProjectileTypeFliesToTheTargetAndDetonatesItsWarhead(WeaponId id)
	{
		BootToLevel();
		var weapon = Equip(id);
		var health = Crate(new Vector3(0f, 0f, 12f)).GetComponent<Health>();
		// Raised to 100 so no single shot kills it; ResetHealth refills to the new maximum.
		health.maxHealth = 100;
		health.ResetHealth();

		// The bow only fires after a 0.6 s hold; 0.2 s fires nothing.
		Shoot(weapon, health.transform.position, hold: id == WeaponId.Bow ? 0.6f : 0f, settle: 2f);

		Assert.True(health.CurrentHealth < 100f, id + " did no damage");
		// Exactly one round spent, whatever the weapon.
		Assert.Equal(weapon.ammoMax - 1, weapon.Ammo);
	}

	[Fact]
	public void TriggerModesDecideWhenAShotLeaves()
	{
		BootToLevel();
		var pistol = Equip(WeaponId.Pistol);
		var rifle = Equip(WeaponId.M4);
		var bow = Equip(WeaponId.Bow);
		var target = new Vector3(0f, 0f, 30f);

		Shoot(pistol, target, hold: 1f);
		Shoot(rifle, target, hold: 1f);
		Shoot(bow, target, hold: 0.2f);
		Assert.Equal(11, pistol.Ammo);
		// Held for 1 s the rifle keeps firing, unlike the pistol, which fires once.
		Assert.InRange(rifle.Ammo, 19, 21);
		Assert.Equal(1, bow.Ammo);

		Shoot(bow, target, hold: 0.6f);
		Assert.Equal(0, bow.Ammo);
	}

	[Fact]
	public void AnEmptyClipDryFiresAndAsksForAReloadWhichRefillsByClipOrByShell()
	{
		BootToLevel();
		var bazooka = Equip(WeaponId.Bazooka);
		var shotgun = Equip(WeaponId.Shotgun);
		int dryFires = 0, launched = 0, pellets = 0;
		bazooka.onDryFire += () => dryFires++;
		bazooka.onProjectileLaunched += p => launched++;
		shotgun.onProjectileLaunched += p => pellets++;

		Shoot(bazooka, new Vector3(0f, 0f, 30f));
		Shoot(bazooka, new Vector3(0f, 0f, 30f));
		Assert.Equal(1, launched);
		// The bazooka's single round is gone, so the second shot dry fires and the reload callout
		// shows.
		Assert.Equal(1, dryFires);
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_ACTION_CALLOUT_RELOAD"), Object.FindObjectOfType<ActionCallout>().textMeshPro.text);

		bazooka.StartReload();
		bazooka.EndReload();
		Assert.Equal(1, bazooka.Ammo);

		Shoot(shotgun, new Vector3(0f, 0f, 30f));
		Shoot(shotgun, new Vector3(0f, 0f, 30f));
		Assert.Equal(4, shotgun.Ammo);
		// Each shotgun shot launches 5 pellets: two shots, 10 pellets.
		Assert.Equal(2 * 5, pellets);
		// Without StartReload, EndReload adds one shell (4 to 5) and leaves the weapon not
		// reloading.
		shotgun.EndReload();
		Assert.Equal(5, shotgun.Ammo);
		Assert.False(shotgun.Reloading);
	}
}
