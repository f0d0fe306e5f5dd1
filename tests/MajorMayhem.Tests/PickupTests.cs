// J12: coins dropped by kills and damage fly to the HUD coin counter and add to the run's coins; dropped pickups
// blink out when left. (Tapping a pickup needs the Hero: Pickup.OnInputDown reads Hero.GetHero().IsAlive.)
using UnityEngine;
using Xunit;

public class PickupTests : CombatTest
{
	static StatCounter RunCoins => StatCounter.GetStatCounter(StatID.ModeRunCoins);

	static int CoinsInFlight => Object.FindObjectsOfType<Coin>().Length;

	[Fact]
	public void CoinsFromAKillFlyToTheCounterAndAddToTheRunsCoins()
	{
		BootToLevel();
		UIMenuManager.GetInstance().TransitionToMenu("HUDMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
		var pistol = Equip(WeaponId.Pistol);
		var crate = Crate(new Vector3(0f, 0f, 15f));
		int coins = RunCoins.IntValue;

		Shoot(pistol, crate.transform.position);
		Shoot(pistol, crate.transform.position);
		Shoot(pistol, crate.transform.position, settle: 0.4f);
		Assert.Equal(3, CoinsInFlight);
		Assert.Equal(coins, RunCoins.IntValue);

		Engine.Run(1f, Frame);
		Assert.Equal(0, CoinsInFlight);
		Assert.Equal(coins + 3, RunCoins.IntValue);
	}

	[Fact]
	public void DamageDropsCoinsPerHealthPointLostButNotAfterDeathAndNothingDropsWithoutACamera()
	{
		BootToLevel();
		var pistol = Equip(WeaponId.Pistol);
		var crate = Crate(new Vector3(0f, 0f, 15f));
		crate.SetActive(false);
		var onDamaged = crate.AddComponent<CoinsOnDamaged>();
		onDamaged.coinsPerHealthPoint = 2;
		onDamaged.coinPrefab = CombatAssets.Coin;
		onDamaged.health = crate.GetComponent<Health>();
		crate.SetActive(true);
		int coins = RunCoins.IntValue;

		for (int i = 0; i < 3; i++) Shoot(pistol, crate.transform.position);
		Assert.Equal(coins + 2 + 2 + 3, RunCoins.IntValue);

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
		Engine.Run(5f, Frame);
		Assert.True(waiting.activeSelf);

		RestartAsReturningPlayer();
		var pickup = ObjectPoolManager.InstantiatePooled(CombatAssets.CoinsPickup, new Vector3(0f, 1f, 10f), Quaternion.identity);
		var renderer = pickup.GetComponent<MeshRenderer>();

		Engine.Run(3.3f, Frame);
		Assert.True(pickup.activeSelf);
		Assert.False(renderer.enabled);

		Engine.Run(1.5f, Frame);
		Assert.False(pickup.activeSelf);
		Assert.True(renderer.enabled);
	}
}
