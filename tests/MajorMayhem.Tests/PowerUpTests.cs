// A power-up on the hero acts when activated (a strike on the tapped spot, grenades, hero time, a medipack's
// armour) and then recharges for its time; activating one that is recharging, or a medipack at full armour, does nothing.
using UnityEngine;
using Xunit;

public class PowerUpTests : HeroLevelTest
{
	int activations;

	// A power-up as the hero holds it once equipped: under the hero, initialised for the run.
	PowerUp Equip(PowerUp prefab)
	{
		// Parenting to the hero makes the copy a power-up the hero holds, and Initialise readies
		// it for the run before the counter subscribes.
		var powerUp = Object.Instantiate(prefab, hero.transform);
		powerUp.Initialise();
		// onActivate is the test's only sign that an activation went through: a call that does
		// nothing leaves activations unchanged, as the medipack test relies on.
		powerUp.onActivate += () => activations++;
		return powerUp;
	}

	Health Crate(float ahead)
	{
		// The crate stands `ahead` units along world x from the hero and one unit up, so Crate(6f)
		// lands at hero position + (6, 1, 0).
		return Object.Instantiate(CombatAssets.Crate, hero.transform.position + new Vector3(ahead, 1f, 0f), Quaternion.identity).GetComponent<Health>();
	}

	void Tap(Vector3 world)
	{
		// The world point goes through the camera node to screen space so the touch hits that
		// spot; Began and Ended each last one frame, and the final SetTouches() clears the finger
		// so no touch carries into later frames.
		Vector2 position = HeroCamera.Instance.cameraNode.WorldToScreenPoint(world);
		Engine.SetTouches(new Touch { fingerId = 1, position = position, phase = TouchPhase.Began, tapCount = 1 });
		Engine.Step(Frame);
		Engine.SetTouches(new Touch { fingerId = 1, position = position, phase = TouchPhase.Ended, tapCount = 1 });
		Engine.Step(Frame);
		Engine.SetTouches();
	}

	[Fact]
	public void AnAirStrikeBombsTheTappedSpotThenRechargesForItsTime()
	{
		StartRunning();
		var strike = Equip(PowerUpAssets.AirStrike);
		var crate = Crate(6f);

		strike.Activate();
		// The clock is read right after the activation so the recharge is timed from that moment.
		float activated = Time.time;
		Assert.Equal(1, activations);
		Engine.Run(1f, Frame);
		// A second of play without a tap leaves the crate standing, so its later death comes from
		// the tapped spot.
		Assert.True(crate.IsAlive);
		Tap(crate.transform.position);
		Assert.True(RunUntil(() => !crate.IsAlive, 2f));

		// This call comes while recharging, so activations stays at 1.
		strike.Activate();
		Assert.Equal(1, activations);
		Assert.False(strike.CanActivate);
		Assert.True(RunUntil(() => strike.CanActivate, 40f));
		// Precision 0 rounds both values to whole seconds before comparing, which absorbs the
		// frame step and RunUntil's granularity.
		Assert.Equal(strike.rechargeTime, Time.time - activated, 0);
		strike.Activate();
		Assert.Equal(2, activations);
	}

	[Fact]
	public void NapalmAndThorsHammerStrikeTheTappedSpot()
	{
		StartRunning();
		foreach (var prefab in new[] { PowerUpAssets.NapalmStrike, PowerUpAssets.ThorsHammer })
		{
			var crate = Crate(6f);
			Equip(prefab).Activate();
			Tap(crate.transform.position);
			Assert.True(RunUntil(() => !crate.IsAlive, 2f), prefab.name);
		}
	}

	[Fact]
	public void ARechargeUpgradeShortensTheRechargeTime()
	{
		StartRunning();
		var strike = Equip(PowerUpAssets.AirStrike);
		var upgrade = Object.Instantiate(PowerUpAssets.RechargeUpgrade);
		float rechargeTime = strike.rechargeTime;

		// The upgrade is applied before activating so the recharge this activation starts already
		// has the shorter time; checked to one decimal place.
		upgrade.Modify(strike);
		strike.Activate();
		Assert.Equal(rechargeTime - upgrade.rechargeTimeReduction, strike.GetRechargeTimeLeft(), 1);
	}

	[Fact]
	public void HeroTimeSlowsTimeForItsDurationAndAResetEndsIt()
	{
		StartRunning();
		var heroTime = Equip(PowerUpAssets.HeroTime);
		var music = AudioController.GetInstance().musicSource;

		heroTime.Activate();
		Engine.Run(1f, Frame);
		Assert.True(hero.Herotime);
		Assert.Equal(0.5f, Time.timeScale, 2);
		Assert.Same(heroTime.GetComponent<HeroTime>().powerUpMusicClip, music.CurrentTrack);
		// Deactivating the power-up's object ends hero time early: within half a second Herotime
		// is off and timeScale is back to 1.
		heroTime.gameObject.SetActive(false);
		Engine.Run(0.5f, Frame);
		Assert.False(hero.Herotime);
		Assert.Equal(1f, Time.timeScale, 2);

		heroTime.gameObject.SetActive(true);
		heroTime.Activate();
		// Half a second short of the duration hero time is still on; one more second carries it
		// past the end, after which the music has left the power-up clip.
		Engine.Run(heroTime.GetComponent<HeroTime>().duration - 0.5f, Frame);
		Assert.True(hero.Herotime);
		Engine.Run(1f, Frame);
		Assert.False(hero.Herotime);
		Assert.Equal(1f, Time.timeScale, 2);
		Assert.NotSame(heroTime.GetComponent<HeroTime>().powerUpMusicClip, music.CurrentTrack);
	}

	[Fact]
	public void AMedipackPutsALayerBackButDoesNothingAtFullArmour()
	{
		StartRunning();
		var medipack = Equip(PowerUpAssets.MediPack);

		// At full armour the activation is refused, so activations stays 0.
		medipack.Activate();
		Assert.Equal(0, activations);
		// One hit takes off the helmet layer, giving the medipack something to restore.
		Armour.Damage();
		Assert.False(Wears(ArmourPieceId.Helmet));

		medipack.Activate();
		Assert.Equal(1, activations);
		Assert.True(Armour.FullArmour);
		// A successful activation starts the recharge.
		Assert.True(medipack.GetRechargeTimeLeft() > 0f);
	}

	[Fact]
	public void AGrenadePowerUpHandsTheHeroItsGrenadesOneAfterAnother()
	{
		StartRunning();
		var grenades = Equip(PowerUpAssets.Grenade);
		int thrown = 0;
		hero.onGrenadeReleased += grenade => thrown++;
		var crate = Crate(6f);

		// One activation hands over three grenades in turn: each loop waits for a grenade in hand,
		// taps the crate to throw it, then waits for the release; the last second lets them land.
		grenades.Activate();
		for (int i = 0; i < 3; i++)
		{
			Assert.True(RunUntil(() => hero.IsGrenadeActive, 1f));
			Tap(crate.transform.position);
			Assert.True(RunUntil(() => !hero.IsGrenadeActive, 1f));
		}
		Engine.Run(1f, Frame);
		Assert.Equal(3, thrown);
		Assert.False(hero.IsGrenadeActive);
		Assert.False(crate.IsAlive);
	}
}
