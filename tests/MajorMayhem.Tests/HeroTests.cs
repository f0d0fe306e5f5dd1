// Touches fed through the engine drive the hero: taps aim (with auto-aim) and fire, an empty clip reloads, swipes
// jump and roll; the hero follows the level's path and the hero camera follows and shakes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HeroTests : LevelTest
{
	/// <summary>
	/// Set by StartRunning, which each test calls first, because Target, Tap and OnScreen all read
	/// the hero or its camera.
	/// </summary>
	Hero hero;

	void StartRunning()
	{
		StartStoryRun("Ocean01");
		// The hero is looked up only once the HUD is up, within 3 s of starting the Ocean01 run.
		Assert.True(RunUntil(InHud, 3f));
		hero = Hero.GetHero();
	}

	// A shootable target (as an enemy's body would be), ahead of the hero and in the camera's view, clear of the HUD.
	Shootable Target(float ahead, float height = 1.5f)
	{
		var go = new GameObject("Target", typeof(BoxCollider));
		// The object stays inactive while it is built, so the added components wake on activation
		// with maxHealth already set.
		go.SetActive(false);
		go.transform.position = hero.transform.position + new Vector3(ahead, height, 0f);
		// 1000 health means one shot hurts the target without destroying it.
		go.AddComponent<Health>().maxHealth = 1000f;
		var shootable = go.AddComponent<Shootable>();
		go.SetActive(true);
		return shootable;
	}

	/// <summary>
	/// Projects through cameraNode, the camera that renders the view, rather than through the
	/// HeroCamera rig's transform.
	/// </summary>
	static Vector2 OnScreen(Vector3 world) => HeroCamera.Instance.cameraNode.WorldToScreenPoint(world);

	/// <summary>
	/// fingerId is fixed, so the Began, Moved and Ended frames read as one finger.
	/// </summary>
	static Touch Finger(Vector2 position, TouchPhase phase, Vector2 delta = default) =>
		new Touch { fingerId = 1, position = position, phase = phase, deltaPosition = delta, tapCount = 1 };

	// A tap (touch began, then ended), returning the projectile the hero's weapon launched, if any.
	Projectile Tap(Vector2 position)
	{
		Projectile launched = null;
		// The handler captures the shot of this tap alone and is removed at the end, so a later
		// launch cannot overwrite it.
		System.Action<Projectile> onLaunched = p => launched = p;
		hero.Weapon.onProjectileLaunched += onLaunched;
		Engine.SetTouches(Finger(position, TouchPhase.Began));
		Engine.Step(Frame);
		Engine.SetTouches(Finger(position, TouchPhase.Ended));
		Engine.Step(Frame);
		// A third frame with no touches leaves no finger down before the next tap.
		Engine.SetTouches();
		Engine.Step(Frame);
		hero.Weapon.onProjectileLaunched -= onLaunched;
		return launched;
	}

	void Swipe(Vector2 start, Vector2 move)
	{
		Engine.SetTouches(Finger(start, TouchPhase.Began));
		Engine.Step(Frame);
		// The move is split into two halves, each carrying half the move as its delta: for (0,
		// 120) the Moved frame is at +60 with delta 60, and the Ended frame is at +120 with delta
		// 60.
		Engine.SetTouches(Finger(start + move * 0.5f, TouchPhase.Moved, move * 0.5f));
		Engine.Step(Frame);
		Engine.SetTouches(Finger(start + move, TouchPhase.Ended, move * 0.5f));
		Engine.Step(Frame);
		// No step follows, so the caller's next frame is the first one without the finger.
		Engine.SetTouches();
	}

	[Fact]
	public void ATapFiresAtTheTappedTargetAndAnEmptyClipReloads()
	{
		StartRunning();
		var target = Target(3f, 1f);
		var shot = Tap(OnScreen(target.transform.position));
		Assert.NotNull(shot);
		Assert.Same(target, shot.projectileInfo.targetingInfo.targetedShootable);
		// One shot takes exactly one round from the clip.
		Assert.Equal(hero.Weapon.ammoMax - 1, hero.Weapon.Ammo);

		// Taps 0.3 s apart, each of which must launch, empty the clip.
		while (hero.Weapon.Ammo > 0)
		{
			Engine.Run(0.3f, Frame);
			Assert.NotNull(Tap(OnScreen(target.transform.position)));
		}
		Assert.True(RunUntil(() => hero.IsReloading && hero.Weapon.Reloading, 1f));
		// While reloading, a tap launches nothing.
		Assert.Null(Tap(OnScreen(target.transform.position)));
		Assert.True(RunUntil(() => hero.Weapon.Ammo == hero.Weapon.ammoMax && !hero.Weapon.Reloading, 2f));
	}

	[Fact]
	public void TheEquippedArmouryWeaponsShotLandsOnTheTappedTarget()
	{
		StartRunning();
		var health = Target(3f, 1f).GetComponent<Health>();
		float before = health.CurrentHealth;
		Tap(OnScreen(health.transform.position));
		Engine.Run(0.5f, Frame);
		Assert.True(health.CurrentHealth < before);
	}

	[Fact]
	public void AutoAimTakesTheTargetNearATapAndATouchElsewhereFiresNoShotAtIt()
	{
		StartRunning();
		var target = Target(3f, 1f);
		// At 0.9 above the centre, the point is off the 1-unit box, so only auto-aim can pick the
		// target.
		var nearTarget = OnScreen(target.transform.position + new Vector3(0f, 0.9f, 0f));
		Assert.Same(target, Tap(nearTarget).projectileInfo.targetingInfo.targetedShootable);

		Engine.Run(0.3f, Frame);
		var elsewhere = Tap(new Vector2(200f, 1000f));
		Assert.NotNull(elsewhere);
		Assert.Null(elsewhere.projectileInfo.targetingInfo.targetedShootable);
		// A tap elsewhere still fires, with no target, at a point more than 5 units from the
		// target.
		Assert.True(Vector3.Distance(elsewhere.projectileInfo.targetingInfo.targetPoint, target.transform.position) > 5f);
	}

	[Fact]
	public void ASwipeUpJumpsASwipeDownRollsAndAShortDragDoesNeither()
	{
		StartRunning();
		int jumps = 0, rolls = 0;
		hero.onJump += () => jumps++;
		hero.onRoll += () => rolls++;
		var start = new Vector2(960f, 300f);

		// A 20-pixel drag is too short to jump; the 120-pixel swipe below does jump.
		Swipe(start, new Vector2(0f, 20f));
		Engine.Run(0.5f, Frame);
		Assert.Equal(0, jumps);

		Swipe(start, new Vector2(0f, 120f));
		float top = 0f;
		// The predicate never holds, so RunUntil runs the full second and returns false, recording
		// the hero's highest y.
		Assert.False(RunUntil(() => { top = Mathf.Max(top, hero.transform.position.y); return false; }, 1f));
		Assert.Equal(1, jumps);
		Assert.True(top > 1f);
		// The roll swipe waits until the hero is grounded and can roll.
		Assert.True(RunUntil(() => hero.Grounded && hero.CanRoll, 2f));

		Swipe(start, new Vector2(0f, -120f));
		Assert.Equal(1, rolls);
		Assert.True(RunUntil(() => hero.IsDodging && hero.HeroSpeedState == HeroSpeedState.Roll, 0.5f));
		Assert.True(RunUntil(() => !hero.IsDodging && hero.HeroSpeedState == HeroSpeedState.Run, 2f));
		Assert.Equal(1, jumps);
	}

	[Fact]
	public void TheHeroFollowsThePathAndTheCameraFollowsAndShakes()
	{
		StartRunning();
		Vector3 from = hero.transform.position;
		Engine.Run(2f, Frame);
		Vector3 to = hero.transform.position;
		// In 2 s the hero covers 9 to 11 units of x, about 5 units a second, and z stays within
		// one frame's length of 0.
		Assert.InRange(to.x - from.x, 9f, 11f);
		Assert.InRange(Mathf.Abs(to.z), 0f, Frame);
		var heroCamera = HeroCamera.Instance;
		Assert.True(Vector3.Distance(heroCamera.transform.position, to) < 1f);
		// The rig stays within 1 unit of the hero, while its camera node sits more than 5 units
		// behind in z.
		Assert.True(heroCamera.cameraNode.transform.position.z < to.z - 5f);

		// A grenade fired at a target ahead: its blast (the Explosion effect) shakes the camera.
		var shake = heroCamera.cameraShake.transform;
		Assert.Equal(Vector3.zero, shake.localPosition);
		hero.ChangeWeaponFromPrefab(CombatAssets.Weapons[WeaponId.GrenadeLauncher], false);
		// Half a second lets the weapon change settle before the shot.
		Engine.Run(0.5f, Frame);
		var target = Target(8f, 1f);
		Assert.NotNull(Tap(OnScreen(target.transform.position)));
		var offsets = new List<float>();
		// 45 frames at 1/30 s give 1.5 s of shake magnitudes.
		for (int i = 0; i < 45; i++)
		{
			Engine.Step(Frame);
			offsets.Add(shake.localPosition.magnitude);
		}
		// The shake comes to rest (the enemies' blasts of the first fight may shake it again afterwards).
		Assert.Contains(offsets.SkipWhile(o => o <= 0.02f), o => o < 0.001f);

		var focus = heroCamera.GetComponentInChildren<CameraFocusMoment>().transform;
		var subject = new GameObject("Subject").transform;
		// The subject is 30 units ahead, so a pull toward it shows as an offset of more than 5 in
		// x.
		subject.position = to + new Vector3(30f, 0f, 0f);
		var moment = CameraFocusMomentParameters.Default();
		moment.subjects = new[] { subject };
		moment.duration = 1f;
		moment.blendSpeed = 0.25f;
		CameraFocusMoment.StartFocusMomentStatic(moment);
		Engine.Run(0.5f, Frame);
		Assert.True(focus.position.x > focus.parent.position.x + 5f);
		Engine.Run(1f, Frame);
		// After the 1 s moment and its blend, the focus node is back on its parent.
		Assert.Equal(focus.parent.position, focus.position);
	}

	[Fact]
	public void ACoverTriggerStopsTheHeroInCoverAndTheCoverCameraShifts()
	{
		StartRunning();
		var cover = new GameObject("Cover").AddComponent<HeroMovementStateTrigger>();
		cover.triggerState = HeroAnimationStates.CoverStand;
		cover.transform.position = hero.transform.position;
		// The trigger is fired directly instead of by collision.
		cover.OnTrigger(hero);
		Assert.True(RunUntil(() => hero.InCover, 0.5f));
		Vector3 at = hero.transform.position;
		Engine.Run(1f, Frame);
		// A running hero covers about 5 units a second, so moving under 0.1 in a second means it
		// has stopped.
		Assert.True(Vector3.Distance(at, hero.transform.position) < 0.1f);
		Assert.True(HeroCamera.Instance.GetComponentInChildren<CoverCamera>().transform.localPosition.magnitude > 0.3f);
		Assert.Equal(1, cover.TriggeredCount);
	}
}
