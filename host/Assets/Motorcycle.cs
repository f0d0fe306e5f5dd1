// The host's motorcycle assets: in the Jungle levels (built by the world's part of the level scene, after its
// tile controller) a Motorcycle waits by the path. Its ride is a section of
// the level's sequence: the MorotcycleMountTrigger step mounts the hero (the bike's HeroMovementStateTrigger seats him
// and gives him the bike's mounted gun), the world scrolls past (SequencedGlobalMovement) over road tiles
// (SequencedBackgroundTileSetChange), then the world stops and the MorotcycleDismountTrigger step throws the hero off
// onto the path while the bike crashes away. EngineAudio revs the engine, VehicalSpringPhysics keeps the body on the
// ground. The hero's Animator controller gets the motorcycle states the game's controller has (mount, ride, dismount).
using UnityEngine;

public static class MotorcycleAssets
{
	/// <summary>
	/// The Riding step's end delay: the road tiles stay this long before the shore tiles return.
	/// </summary>
	public const float RideSeconds = 6f;
	public static readonly Vector3 ScrollSpeed = new Vector3(-20f, 0f, 0f);
	public static Motorcycle Bike;

	static void AddTo(GameAssets.Catalog c)
	{
		HeroStates((AnimatorControllerStandIn)HeroAssets.AnimatorController);
	}

	// Mount (seated on the bike, kinematic) runs into the ride; a swipe up on the ride (the Jump trigger) jumps the bike
	// with the hero seated (a jump state, back to the ride), while the other states keep the jump on foot; the dismount
	// trigger leads to the dismount; the fall after the throw lands when grounded and runs on.
	static void HeroStates(AnimatorControllerStandIn controller)
	{
		var layer = controller.layers[0];
		// Find returns null when the controller has no state of that name, and the lines after it
		// would then throw.
		AnimatorControllerStandIn.State State(HeroAnimationStates s) => layer.states.Find(x => x.name == s.ToString());
		var mount = State(HeroAnimationStates.MotorcycleMount);
		var ride = State(HeroAnimationStates.MotorcycleRide);
		var dismount = State(HeroAnimationStates.MotorcycleDismount);
		var fall = State(HeroAnimationStates.Fall);
		// These lengths match the bike's 1 s mount and dismount clips.
		mount.clip.length = dismount.clip.length = 1f;
		ride.clip.isLooping = fall.clip.isLooping = true;
		var bikeJump = layer.AddState("MotorcycleJump", 0.6f);
		foreach (var state in new[] { mount, ride, dismount, bikeJump })
		{
			state.AddBehaviour<HeroMovementStateParameters>(p =>
			{
				// MotorcycleJump is not a HeroAnimationStates value, so it reports MotorcycleRide.
				// Every other state in the list must be named after an enum value, or Enum.Parse
				// throws.
				p.triggerState = state == bikeJump ? HeroAnimationStates.MotorcycleRide : (HeroAnimationStates)System.Enum.Parse(typeof(HeroAnimationStates), state.name);
				p.jumpState = state == bikeJump;
				p.movementSpeed = HeroSpeedState.Stopped;
				p.gameplayState = HeroGamePlayState.Vehicle;
				p.heroActionState = HeroActionState.None;
				p.attach = p.isKinematic = p.isRidingVehicleState = true;
				p.attachedPositionBlendTime = 0.3f;
				p.canRoll = false;
				// Jumping is allowed only from the ride, so a bike jump cannot start from a mount,
				// a dismount or another jump.
				p.canJump = state == ride;
				p.canShoot = state == ride || state == bikeJump;
				p.weaponAimState = WeaponAimState.MotorcycleSecondaryArm;
				p.objectiveTrigger = "";
			});
		}
		fall.AddBehaviour<HeroMovementStateParameters>(p =>
		{
			p.triggerState = HeroAnimationStates.Fall;
			p.movementSpeed = HeroSpeedState.Run;
			p.gameplayState = HeroGamePlayState.RunNGun;
			p.heroActionState = HeroActionState.None;
			p.clearAttachment = true;
			// After the throw, nothing is allowed until the fall lands.
			p.canShoot = p.canJump = p.canRoll = false;
			p.objectiveTrigger = "";
		});
		mount.AddTransition(ride, exitTime: 1f);
		ride.AddTransition(dismount, HeroAnimationProperty.MotorcycleDismount.ToString());
		string jump = HeroAnimationProperty.Jump.ToString();
		// The on-foot jump is an any-state transition, which would also fire during the ride. It
		// is removed and re-added below on each state except the bike's. If there is none, onFoot
		// is null and the loop throws.
		var onFoot = layer.anyState.Find(t => t.condition == jump);
		layer.anyState.Remove(onFoot);
		foreach (var state in layer.states)
		{
			// The jump state itself is skipped, so Jump does not restart it.
			if (state != onFoot.to && state != mount && state != ride && state != dismount && state != bikeJump)
			{
				// Inserted first, so Jump is checked before the state's other transitions.
				state.transitions.Insert(0, new AnimatorControllerStandIn.Transition { to = onFoot.to, condition = jump, duration = onFoot.duration });
			}
		}
		ride.AddTransition(bikeJump, jump);
		bikeJump.AddTransition(ride, exitTime: 1f);
		fall.AddTransition(State(HeroAnimationStates.Land), HeroAnimationProperty.Grounded.ToString());
	}

	// Built by the world's part of a Jungle level scene, after its tile controller.
	public static Motorcycle BuildRide()
	{
		// GameObject.Find returns null when there is no HeroPath, and GetComponent would then
		// throw.
		var path = GameObject.Find("HeroPath").GetComponent<Spline>();
		var anchor = GameAssets.Object("MotorcycleAnchor");
		anchor.transform.position = new Vector3(12f, 0f, 2f);
		var bike = GameAssets.Add<Motorcycle>("Motorcycle", anchor.transform);
		bike.Rigidbody = bike.gameObject.AddComponent<Rigidbody>();
		bike.Rigidbody.isKinematic = true;
		var body = bike.gameObject.AddComponent<BoxCollider>();
		body.center = new Vector3(0f, 0.6f, 0f);
		body.size = new Vector3(2f, 1.2f, 0.6f);
		bike.Collider = body;
		bike.Animator = BikeAnimator(bike.gameObject);
		bike.heroMountAnimation = GameAssets.Clip("HeroMotorcycleMount", 1f);
		bike.dismountAnimation = GameAssets.Clip("HeroMotorcycleDismount", 1f);
		bike.respawnHeroAnimation = HeroAnimationStates.MotorcycleRide;
		bike.crashEffect = CombatAssets.BulletImpact;
		bike.explosionEffect = CombatAssets.Explosion;
		bike.jumpSound = GameAssets.Sound("BikeJump");
		bike.landingSound = GameAssets.Sound("BikeLand");

		var suspension = GameAssets.Add<VehicalSpringPhysics>("Suspension", bike.transform);
		suspension.groundLayers = new ProxyLayerMask { layerMask = LayerMask.GetMask("Default") };
		var trigger = bike.heroMovementTrigger = suspension.gameObject.AddComponent<HeroMovementStateTrigger>();
		trigger.followSpline = path;
		trigger.attachPoint = GameAssets.Object("Seat", suspension.transform).transform;
		trigger.attachPoint.localPosition = new Vector3(-0.2f, 0.5f, 0f);
		// Instantiate puts a copy on the bike, leaving the shared M4 prefab untouched.
		bike.mountedWeapon = Object.Instantiate(CombatAssets.Weapons[WeaponId.M4], suspension.transform);
		bike.mountedWeapon.transform.localPosition = new Vector3(0.8f, 0.9f, 0f);

		bike.engineAudio = suspension.engineAudio = bike.gameObject.AddComponent<EngineAudio>();
		bike.engineAudio.engineStart = Sound("EngineStart", bike.transform, 0.8f);
		bike.engineAudio.engineThrottle = Sound("EngineThrottle", bike.transform, 2f);
		bike.vehicalSpringPhysics = suspension;

		var ride = WorldAssets.Section("MotorcycleRide");
		// The steps are added as children in the order the header describes the ride.
		var mount = Step<LevelSequence>("Mount", ride.transform);
		mount.startDelay = new MinMaxValue(1f, 1f);
		mount.gameObject.AddComponent<MorotcycleMountTrigger>().motorcycle = bike;
		Step<SequencedGlobalMovement>("Scroll", ride.transform).globalMovement = ScrollSpeed;
		TileChange("ToRoad", ride.transform, WorldAssets.Road);
		Step<LevelSequence>("Riding", ride.transform).endDelay = new MinMaxValue(RideSeconds, RideSeconds);
		TileChange("ToShore", ride.transform, WorldAssets.Shore);
		// The scroll stops before the dismount throws the hero.
		Step<SequencedGlobalMovement>("Stop", ride.transform).globalMovement = Vector3.zero;
		var dismount = Step<LevelSequence>("Dismount", ride.transform);
		// The 1 s matches the dismount clip.
		dismount.endDelay = new MinMaxValue(1f, 1f);
		dismount.gameObject.AddComponent<MorotcycleDismountTrigger>().motorcycle = bike;
		return bike;
	}

	static T Step<T>(string name, Transform parent) where T : LevelSequence
	{
		return LoadoutAssets.Defaults(GameAssets.Add<T>(name, parent));
	}

	static void TileChange(string name, Transform parent, EnvironmentTileSet set)
	{
		var change = Step<SequencedBackgroundTileSetChange>(name, parent);
		change.tileSetController = WorldAssets.Tiles;
		change.tileSet = set;
	}

	// The bike's Animator: idle, then the triggers of MotorbikeAnimationState (wheelie, jump, ramp dismount ...).
	static Animator BikeAnimator(GameObject go)
	{
		var controller = new AnimatorControllerStandIn("Motorcycle");
		var layer = controller.AddLayer("Base Layer");
		var idle = layer.AddState("Idle", 1f, true);
		// Each value gets a trigger, a state reached from any state and a return to Idle once its
		// 1 s clip ends.
		foreach (MotorbikeAnimationState state in System.Enum.GetValues(typeof(MotorbikeAnimationState)))
		{
			controller.AddTrigger(state.ToString());
			var played = layer.AddState(state.ToString(), 1f);
			played.AddTransition(idle, exitTime: 1f);
			layer.AddAnyStateTransition(played, state.ToString());
		}
		var animator = go.AddComponent<Animator>();
		animator.runtimeAnimatorController = controller;
		return animator;
	}

	static SoundEffectDefinition Sound(string name, Transform parent, float seconds)
	{
		var sound = LoadoutAssets.Defaults(GameAssets.Add<SoundEffectDefinition>(name, parent));
		sound.clips.Add(GameAssets.Sound(name, seconds));
		sound.attachType = AttachType.Attached;
		sound.onePlayPerFrame = false;
		return sound;
	}
}
