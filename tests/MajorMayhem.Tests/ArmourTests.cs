// The hero wears the equipped kevlar and helmet; each hit knocks one piece off and makes the hero invulnerable for
// a while, a bare hit kills and leads to the continue menu; an armour pickup puts a layer back on.
using UnityEngine;
using Xunit;

// A story run with the hero on the level's path, and the attacks that reach the hero.
public abstract class HeroLevelTest : LevelTest
{
	protected Hero hero;
	protected HeroArmourController Armour => hero.ArmourController;

	protected void StartRunning()
	{
		StartStoryRun("Ocean01");
		Assert.True(RunUntil(InHud, 3f));
		hero = Hero.GetHero();
	}

	// An enemy's attack as the enemy prefab holds it: DamageHero under the enemy's Health.
	protected static DamageHero Attack()
	{
		var enemy = new GameObject("Enemy");
		var health = enemy.AddComponent<Health>();
		// This enemy is killed later, so its death events get an empty array rather than being
		// left unset.
		health.objectiveDeathEvents = new string[0];
		var attack = new GameObject("Attack");
		attack.transform.SetParent(enemy.transform);
		return attack.AddComponent<DamageHero>();
	}

	protected bool Wears(ArmourPieceId id) => Armour.HasArmourPiece(id);
}

public class ArmourTests : HeroLevelTest
{
	[Fact]
	public void EachHitKnocksOffAnEquippedPieceThenABareHitKills()
	{
		StartRunning();
		Assert.StartsWith(LoadoutManager.EquippedKevlar.kevlar.name, Armour.ArmourPieces[(int)ArmourPieceId.Kevlar].name);
		Assert.StartsWith(LoadoutManager.EquippedHelmet.helmet.name, Armour.ArmourPieces[(int)ArmourPieceId.Helmet].name);
		var attack = Attack();
		int damage = Stat(StatID.LevelHeroDamage);

		// The first hit takes the top layer, the helmet, and starts invulnerability.
		attack.Damage();
		Assert.True(Wears(ArmourPieceId.Kevlar) && !Wears(ArmourPieceId.Helmet));
		Assert.True(hero.IsInvulnerable);
		// This hit lands while invulnerable and must leave the kevlar on.
		attack.Damage();
		Assert.True(Wears(ArmourPieceId.Kevlar));

		// Waiting out the invulnerability makes the next hit count.
		Engine.Run(Armour.invulnerability.duration, Frame);
		attack.Damage();
		Assert.False(Wears(ArmourPieceId.Kevlar));
		Assert.True(hero.IsAlive);
		// Only the two hits that landed are counted, not the one during invulnerability.
		Assert.Equal(damage + 2, Stat(StatID.LevelHeroDamage));

		Engine.Run(Armour.invulnerability.duration, Frame);
		attack.Damage();
		Assert.False(hero.IsAlive);
		Assert.True(RunUntil(() => CurrentMenu() == "ContinueMenu", 3f));
	}

	[Fact]
	public void ADeadEnemysAttackAndHitsWhileInvincibleOrDeadDoNothing()
	{
		StartRunning();
		var attack = Attack();
		// Kills the attacking enemy first; a dead enemy's attack must then change nothing.
		attack.GetComponentInParent<Health>().Damage(1f);
		attack.Damage();
		Assert.True(Wears(ArmourPieceId.Helmet));

		Armour.Invincible = true;
		// While invincible, the hero wears the RoboMayhem piece.
		Assert.True(Wears(ArmourPieceId.RoboMayhem));
		Attack().Damage();
		Armour.Damage();
		Assert.True(Wears(ArmourPieceId.Helmet) && Wears(ArmourPieceId.Kevlar));
		Armour.Invincible = false;
		Assert.False(Wears(ArmourPieceId.RoboMayhem));

		// Drops the armour to the Pants level, so the next hit finds the hero bare and kills.
		Armour.SetArmourLevel((int)ArmourPieceId.Pants);
		Armour.Damage();
		Assert.False(hero.IsAlive);
		int deaths = Stat(StatID.LevelHeroDeaths);
		// A hit on a dead hero must not count a second death.
		Armour.Damage();
		Assert.Equal(deaths, Stat(StatID.LevelHeroDeaths));
	}

	[Fact]
	public void AnArmourPickupPutsTheTopLayerBackOn()
	{
		StartRunning();
		Armour.Damage();
		Assert.False(Wears(ArmourPieceId.Helmet));
		var pickup = ObjectPoolManager.InstantiatePooled(CombatAssets.ArmourPickup, hero.transform.position + new Vector3(8f, 1.5f, 0f), Quaternion.identity);

		// Tapping the pickup collects it. It restores the helmet knocked off above.
		pickup.GetComponent<Pickup>().OnInputDown(new UIElementInputData(new InputData(), Camera.main, pickup.transform.position));
		Assert.True(Wears(ArmourPieceId.Helmet) && Wears(ArmourPieceId.Kevlar));
		Assert.True(Armour.FullArmour);
	}
}
