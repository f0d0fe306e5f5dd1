// How hits turn into damage: explosions reach within their radius with a force that falls off, cover blocks them,
// loose rigidbodies are pushed; lightning's first hit ignores power-shot immunity; arcing shots land within range;
// and the health rules of Shootable.Impact (headshots, friendly fire, invincibility, caps, one projectile counted once).
using UnityEngine;
using Xunit;

public class DamageTests : CombatTest
{
	[Fact]
	public void AnExplosionReachesTargetsInItsRadiusWithFallingForceButNotBehindCover()
	{
		BootToLevel();
		var centre = new Vector3(0f, 0f, 15f);
		// The crates start at 3 health. Near is 1 unit from the centre, far is 4 units, outside is
		// 10 units, and covered is 4 units away behind a wall at 2 units.
		var near = Crate(centre + new Vector3(1f, 0f, 0f)).GetComponent<Shootable>();
		var far = Crate(centre + new Vector3(0f, 0f, 4f)).GetComponent<Shootable>();
		var outside = Crate(centre + new Vector3(10f, 0f, 0f)).GetComponent<Shootable>();
		var covered = Crate(centre + new Vector3(-4f, 0f, 0f)).GetComponent<Shootable>();
		var wall = GameAssets.Object("Wall", null, typeof(BoxCollider));
		wall.transform.position = centre + new Vector3(-2f, 0f, 0f);
		wall.GetComponent<BoxCollider>().size = new Vector3(0.5f, 3f, 3f);
		// The barrel has no gravity, so any velocity it gains comes from the blast.
		var loose = GameAssets.Object("Barrel", null, typeof(BoxCollider), typeof(Rigidbody)).GetComponent<Rigidbody>();
		loose.useGravity = false;
		loose.transform.position = centre + new Vector3(2f, 0f, -2f);
		float nearForce = 0f, farForce = 0f;
		int nearHits = 0;
		// nearHits shows the explosion hits a shootable only once.
		near.onImpact += r => { nearForce = r.force; nearHits++; };
		far.onImpact += r => farForce = r.force;

		Shoot(Equip(WeaponId.Bazooka), centre);

		Assert.Equal(0f, near.Health.CurrentHealth);
		Assert.Equal(0f, far.Health.CurrentHealth);
		Assert.True(nearForce > farForce && farForce > 0f);
		Assert.Equal(3f, outside.Health.CurrentHealth);
		Assert.Equal(3f, covered.Health.CurrentHealth);
		Assert.True(loose.velocity.magnitude > 0f);
		Assert.Equal(1, nearHits);
	}

	[Fact]
	public void LightningHitsATargetImmuneToPowerShotsWithItsFirstHit()
	{
		BootToLevel();
		var crate = Crate(new Vector3(0f, 0f, 10f)).GetComponent<Shootable>();
		// The lightning gun's first hit still lands on a target immune to power shots and takes
		// its health from 3 to 2.
		crate.immuneToPowerShots = true;

		Shoot(Equip(WeaponId.LightningGun), crate.transform.position);

		Assert.Equal(2f, crate.Health.CurrentHealth);
	}

	[Fact]
	public void AnArcingShotBeyondItsRangeLandsShortOfTheTarget()
	{
		BootToLevel();
		var bow = Equip(WeaponId.Bow);
		var crate = Crate(new Vector3(0f, 0f, 40f));
		Projectile arrow = null;
		bow.onProjectileLaunched += p => arrow = p;

		// Aimed at a crate 40 units away, the arrow's target lands between z 20 and 35, and the
		// crate stays at 3.
		Shoot(bow, crate.transform.position, hold: 0.6f, settle: 3f);

		Assert.InRange(arrow.projectileInfo.targetingInfo.GetTargetingPosition().z, 20f, 35f);
		Assert.Equal(3f, crate.GetComponent<Health>().CurrentHealth);
	}

	[Fact]
	public void ImpactsApplyHeadshotFriendlyInvincibleAndCapRulesAndCountAProjectileOnce()
	{
		BootToLevel();
		var target = Crate(Vector3.zero).GetComponent<Shootable>();
		var health = target.Health;
		// ResetHealth after raising maxHealth makes the hits below start from 20.
		health.maxHealth = 20;
		health.ResetHealth();

		// A 2-damage hit takes 20 to 18. Impacting the same ImpactInfo again leaves 18, so one
		// projectile counts once.
		var shot = Hit(target, 2f);
		Assert.Equal(18f, health.CurrentHealth);
		target.Impact(shot);
		Assert.Equal(18f, health.CurrentHealth);

		target.victomType = VictomType.EnemyHead;
		// On an enemy head, a 2-damage hit with a bonus of 1 costs 4, taking 18 to 14.
		Hit(target, 2f, headshotBonus: 1f);
		Assert.Equal(14f, health.CurrentHealth);

		target.victomType = VictomType.None;
		// With no victim type and a damageMultiplier of 5, the hit still costs only 2, taking 14
		// to 12.
		target.damageMultiplier = 5f;
		Hit(target, 2f);
		Assert.Equal(12f, health.CurrentHealth);

		// A friendly target ignores hits unless they hurt friendlies; that one costs 2, taking 12
		// to 10.
		target.isFriendly = true;
		Hit(target, 2f);
		Assert.Equal(12f, health.CurrentHealth);
		Hit(target, 2f, hurtsFriendly: true);
		Assert.Equal(10f, health.CurrentHealth);

		// With max damage enabled, a 5-damage hit costs only 1, taking 10 to 9.
		health.enableMaxDamage = true;
		Hit(target, 5f, hurtsFriendly: true);
		Assert.Equal(9f, health.CurrentHealth);

		// An invincible target takes nothing, even from 50 damage.
		health.Invincible = true;
		Hit(target, 50f, hurtsFriendly: true);
		Assert.Equal(9f, health.CurrentHealth);
	}

	// A bullet's impact as CameraRayWarhead hands it to the shootable.
	static ImpactInfo Hit(Shootable target, float damage, float headshotBonus = 0f, bool hurtsFriendly = false)
	{
		// The impact is returned so a test can hand the same projectile to Impact again.
		var impact = ImpactInfo.GetDefault();
		impact.weaponProjectileInfo.damage = damage;
		impact.weaponProjectileInfo.headshotDamageBonus = headshotBonus;
		impact.weaponProjectileInfo.hurtsFriendly = hurtsFriendly;
		target.Impact(impact);
		return impact;
	}
}
