// Coins dropped by kills and damage fly to the HUD coin counter and add to the run's coins; dropped pickups
// blink out when left. (Tapping a pickup needs the Hero: Pickup.OnInputDown reads Hero.GetHero().IsAlive.)
using UnityEngine;
using Xunit;

public class PickupTests : CombatTest
{
	static StatCounter RunCoins => StatCounter.GetStatCounter(StatID.ModeRunCoins);

	static int CoinsInFlight => Object.FindObjectsOfType<Coin>().Length;

	// A mission's fight shows its crate; the hero's shots at it drop a coin for each health point lost and three when it
	// breaks, and the coins fly to the counter.
	[Fact]
	public void CoinsFromAShotCrateFlyToTheCounterAndAddToTheRunsCoins()
	{
		StartStoryRun("Ocean01");
		GameObject crate = null;
		// Waits for the fight that shows the crate; finding it ends the wait before the enemies
		// are dealt with.
		Assert.True(RunUntil(() => (crate = GameObject.Find("Crate(Clone)")) != null || EnemiesFall(), 30f));
		var health = crate.GetComponent<Health>();
		int coins = RunCoins.IntValue;

		Touches.Press(crate.GetComponent<Collider>());
		// The first hit costs one health point and sends out one coin. The run's coins stay
		// unchanged until that coin reaches the counter.
		Assert.True(RunUntil(() => CoinsInFlight == 1, 1f));
		Assert.Equal(coins, RunCoins.IntValue);
		// Five shots at most, with pauses so each one lands apart. The loop stops as soon as the
		// crate breaks.
		for (int shot = 0; shot < 5 && health.IsAlive; shot++)
		{
			Engine.Run(0.3f, Frame);
			Touches.Press(crate.GetComponent<Collider>());
			Engine.Run(0.3f, Frame);
		}
		Assert.False(health.IsAlive);
		Assert.True(RunUntil(() => CoinsInFlight == 0, 2f));
		// Two coins for the two health points lost and three for the break.
		Assert.Equal(coins + 2 + 3, RunCoins.IntValue);
	}

	[Fact]
	public void DamageDropsCoinsPerHealthPointLostButNotAfterDeathAndNothingDropsWithoutACamera()
	{
		BootToLevel();
		var pistol = Equip(WeaponId.Pistol);
		var crate = Crate(new Vector3(0f, 0f, 15f));
		crate.GetComponent<CoinsOnDamaged>().coinsPerHealthPoint = 2;
		int coins = RunCoins.IntValue;

		for (int i = 0; i < 3; i++) Shoot(pistol, crate.transform.position);
		// At two coins per health point, two hits give 2 + 2 and the third shot breaks the crate
		// for 3.
		Assert.Equal(coins + 2 + 2 + 3, RunCoins.IntValue);

		// With no main camera, the fresh crate's hits drop no coins, so none fly and the total
		// stays at +7.
		Camera.main.gameObject.SetActive(false);
		Shoot(pistol, Crate(new Vector3(0f, 0f, 15f)).transform.position, settle: 0.1f);
		Shoot(pistol, new Vector3(0f, 0f, 15f), settle: 0.1f);
		Shoot(pistol, new Vector3(0f, 0f, 15f));
		Assert.Equal(0, CoinsInFlight);
		Assert.Equal(coins + 7, RunCoins.IntValue);
	}

	[Fact]
	public void ALeftPickupWaitsInTheTutorialLevelAndElsewhereBlinksOutAndGoesBackToItsPool()
	{
		BootToLevel();
		var waiting = ObjectPoolManager.InstantiatePooled(CombatAssets.CoinsPickup, new Vector3(0f, 1f, 10f), Quaternion.identity);
		// BootToLevel's level keeps a left pickup; five seconds pass and it is still there.
		Engine.Run(5f, Frame);
		Assert.True(waiting.activeSelf);

		RestartAsReturningPlayer();
		var pickup = ObjectPoolManager.InstantiatePooled(CombatAssets.CoinsPickup, new Vector3(0f, 1f, 10f), Quaternion.identity);
		var renderer = pickup.GetComponent<MeshRenderer>();

		// After 3.3 seconds the pickup is blinking: still active, with its renderer off.
		Engine.Run(3.3f, Frame);
		Assert.True(pickup.activeSelf);
		Assert.False(renderer.enabled);

		// Once it goes back to the pool its renderer is on again, so a reused pickup shows.
		Engine.Run(1.5f, Frame);
		Assert.False(pickup.activeSelf);
		Assert.True(renderer.enabled);
	}
}
