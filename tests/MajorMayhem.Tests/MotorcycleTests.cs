// In a Jungle level the hero mounts the motorcycle at its trigger, rides it with its mounted gun while the world
// scrolls past (a swipe up jumps the bike), and is thrown off at the dismount trigger while the bike crashes into the
// water.
using System.Linq;
using UnityEngine;
using Xunit;

public class MotorcycleTests : LevelTest
{
	Hero MountedHero()
	{
		StartStoryRun("Jungle01");
		var hero = Hero.GetHero();
		// RunUntil reports whether the condition came true in time, so a hero who never mounts
		// fails here.
		Assert.True(RunUntil(() => hero.GamePlayState == HeroGamePlayState.Vehicle, 5f));
		return hero;
	}

	[Fact]
	public void TheHeroMountsRidesWithTheMountedGunAndIsThrownOffAtTheDismount()
	{
		var hero = MountedHero();
		var bike = MotorcycleAssets.Bike;
		Assert.Same(bike.mountedWeapon, hero.Weapon);
		Assert.True(RunUntil(() => bike.engineAudio.engineRunning && GlobalSettings.GlobalMovement == MotorcycleAssets.ScrollSpeed, 3f));
		Vector3 seat = bike.heroMovementTrigger.attachPoint.position;
		// Checked again a second later, so the ride keeps him on the seat as well as the mount.
		Assert.True((hero.transform.position - seat).magnitude < 0.1f);
		Engine.Run(1f, Frame);
		Assert.True((hero.transform.position - seat).magnitude < 0.1f);
		int shots = 0;
		bike.mountedWeapon.onProjectileLaunched += p => shots++;
		// A point 8 ahead and 1.5 above the hero, seen through the hero camera, is where a tap
		// fires the gun.
		Vector2 ahead = HeroCamera.Instance.cameraNode.WorldToScreenPoint(hero.transform.position + new Vector3(8f, 1.5f, 0f));
		// Began and Ended on separate frames make one tap; the touches are then cleared so it
		// doesn't repeat.
		Engine.SetTouches(new Touch { fingerId = 1, position = ahead, phase = TouchPhase.Began, tapCount = 1 });
		Engine.Step(Frame);
		Engine.SetTouches(new Touch { fingerId = 1, position = ahead, phase = TouchPhase.Ended, tapCount = 1 });
		Engine.Step(Frame);
		Engine.SetTouches();
		Assert.True(RunUntil(() => shots > 0, 0.5f));

		// A swipe up jumps the bike with the hero seated: the engine's note goes airborne, the jump sound plays.
		Engine.Run(0.5f, Frame);
		var suspension = bike.vehicalSpringPhysics.transform;
		float ground = suspension.position.y, top = ground;
		Vector2 swipe = new Vector2(960f, 300f);
		Engine.SetTouches(new Touch { fingerId = 1, position = swipe, phase = TouchPhase.Began, tapCount = 1 });
		Engine.Step(Frame);
		// The Ended phase with a 120-pixel upward delta is what reads as a swipe up.
		Engine.SetTouches(new Touch { fingerId = 1, position = swipe + new Vector2(0f, 120f), phase = TouchPhase.Ended, deltaPosition = new Vector2(0f, 120f), tapCount = 1 });
		Engine.Step(Frame);
		Engine.SetTouches();
		Engine.Step(Frame);
		Assert.False(bike.engineAudio.Grounded);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip == bike.jumpSound && a.isPlaying);
		// The predicate never returns true, so this runs the whole second, keeping the
		// suspension's highest point.
		Assert.False(RunUntil(() => { top = Mathf.Max(top, suspension.position.y); return false; }, 1f));
		Assert.True(top > ground + 0.3f);
		Assert.True(bike.engineAudio.Grounded);
		Assert.Equal(HeroGamePlayState.Vehicle, hero.GamePlayState);
		Assert.True((hero.transform.position - bike.heroMovementTrigger.attachPoint.position).magnitude < 0.1f);

		// The ride's length plus 5 seconds of margin for the dismount trigger.
		Assert.True(RunUntil(() => hero.GamePlayState == HeroGamePlayState.RunNGun, MotorcycleAssets.RideSeconds + 5f));
		Assert.NotSame(bike.mountedWeapon, hero.Weapon);
		// No longer kinematic: physics throws the bike once the hero is off.
		Assert.False(bike.Rigidbody.isKinematic);
		float x = hero.transform.position.x;
		Assert.True(RunUntil(() => GameObject.Find("WaterSplash(Clone)") != null, 3f));
		// The hero is thrown more than 2 units forward by the time the splash appears.
		Assert.True(hero.transform.position.x > x + 2f);
		Assert.Equal(Vector3.zero, GlobalSettings.GlobalMovement);
	}

	// The hero dies on the bike: the engine stops and the bike is thrown; the checkpoint (the bike's trigger) puts him
	// back on the ride, the bike reset under him and its engine running.
	[Fact]
	public void AHeroKilledOnTheBikeRespawnsRidingIt()
	{
		var hero = MountedHero();
		var bike = MotorcycleAssets.Bike;
		Assert.True(RunUntil(() => bike.engineAudio.engineRunning, 3f));
		// The bike's parent stays put, so the respawn can be checked against it.
		Vector3 anchor = bike.transform.parent.position;
		// Two seconds of play follow each hit; the loop ends only when a hit kills.
		while (hero.IsAlive)
		{
			hero.ArmourController.Damage();
			Engine.Run(2f, Frame);
		}
		Assert.False(bike.engineAudio.engineRunning);
		Assert.False(bike.Rigidbody.isKinematic);
		Assert.Null(hero.AttachedToTransform);

		HeroMovementStateTrigger.TriggerCheckpoint();
		Engine.Run(1f, Frame);
		Assert.True(hero.IsAlive);
		Assert.Equal(HeroGamePlayState.Vehicle, hero.GamePlayState);
		Assert.True(bike.Rigidbody.isKinematic);
		Assert.Equal(anchor, bike.transform.position);
		Assert.Same(bike.heroMovementTrigger.attachPoint, hero.AttachedToTransform);
		Assert.True(bike.engineAudio.engineRunning);
	}
}
