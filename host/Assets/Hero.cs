// The host's hero assets: the Hero prefab as the game's hero prefab would hold it (CharacterController, the
// Animator with its controller, the rig's attach points, armour and its default pieces, audio). Its weapon is the one the
// LoadoutManager has equipped (the armoury's items, the combat weapons).
using System;
using System.Collections.Generic;
using UnityEngine;

static class HeroAssets
{
	// The Hero prefab, for every scene that holds the hero, and its Animator controller (an avatar the hero changes to
	// needs it too, with the same rig: attach point bones and the weapon hands).
	public static GameObject Prefab;
	public static RuntimeAnimatorController AnimatorController;

	static void AddTo(GameAssets.Catalog c)
	{
		var pieces = new Dictionary<ArmourPieceId, ArmourPiece>();
		// BuildHero indexes all four of these ids, so each one must stay in this list. Naked
		// doubles as the default armour and as the rig's material.
		foreach (var id in new[] { ArmourPieceId.Naked, ArmourPieceId.Pants, ArmourPieceId.Kevlar, ArmourPieceId.Helmet })
		{
			pieces[id] = GameAssets.Prefab("Armour" + id, go => BuildArmourPiece(go, id)).GetComponent<ArmourPiece>();
		}
		// The controller is built before the Hero prefab, because every call to Rig, including the
		// one for the HeroModel prefab, hands AnimatorController to its Animator.
		AnimatorController = Controller();
		Prefab = GameAssets.Prefab("Hero", go => BuildHero(go, pieces));
	}

	static void BuildArmourPiece(GameObject go, ArmourPieceId id)
	{
		var piece = go.AddComponent<ArmourPiece>();
		piece.material = new Material(Shader.Find("Hero")) { name = "Hero" + id };
		piece.heroMesh = new Mesh { name = "Hero" + id };
		// Only the helmet sits on the head. Every other piece attaches to the chest and flies in
		// from that same point.
		piece.attachPoint = id == ArmourPieceId.Helmet ? HeroAttachPointId.Head : HeroAttachPointId.Chest;
		piece.flyFromSpawnPoint = piece.attachPoint;
		piece.renderers = new Renderer[] { go.AddComponent<MeshRenderer>() };
	}

	static void BuildHero(GameObject go, Dictionary<ArmourPieceId, ArmourPiece> pieces)
	{
		go.layer = LayerMask.NameToLayer("Hero");
		go.tag = "Player";
		// The Hero reads the swipes after shooting, so its component comes first (the prefab's execution order).
		var hero = go.AddComponent<Hero>();
		var controller = go.AddComponent<CharacterController>();
		controller.center = new Vector3(0f, 1f, 0f);
		controller.height = 2f;
		controller.radius = 0.4f;
		go.AddComponent<HeroActiveJump>();
		go.AddComponent<HeroActiveRoll>();
		var armour = go.AddComponent<HeroArmourController>();
		var costume = go.AddComponent<HeroCostume>();
		var shootable = go.AddComponent<Shootable>();
		shootable.isFriendly = false;
		shootable.isTarget = false;
		shootable.Collider = controller;
		var avatar = go.AddComponent<HeroAvatar>();

		var rig = GameAssets.Object("Avatar", go.transform);
		// The rig shares the hero's layer, so its child objects are on the same layer as the
		// controller.
		rig.layer = go.layer;
		var bones = Rig(rig, pieces[ArmourPieceId.Naked].material);
		var animator = rig.GetComponent<Animator>();
		rig.AddComponent<HeroAnimator>();
		var rendererExtra = rig.AddComponent<RendererExtra>();

		hero.defaultHeroAvatar = avatar;
		hero.Animator = animator;
		hero.ArmourController = armour;
		// GetChild(0) picks up the weapon attach object that Rig creates under each hand. A hand
		// must gain no child ahead of it.
		hero.leftHand = bones[HeroAttachPointId.LeftHand].GetChild(0);
		hero.rightHand = bones[HeroAttachPointId.RightHand].GetChild(0);
		hero.aimOrigin = bones[HeroAttachPointId.Chest];
		hero.rootNode = bones[HeroAttachPointId.Hip];
		hero.rendererExtra = rendererExtra;
		hero.Collider = controller;
		hero.controller = controller;

		armour.hero = hero;
		armour.costume = costume;
		armour.shootable = shootable;
		armour.defaultArmour = pieces[ArmourPieceId.Naked];
		armour.invulnerability = go.AddComponent<HeroInvulnerability>();
		armour.invulnerability.hero = hero;
		costume.naked = pieces[ArmourPieceId.Naked];
		costume.pants = pieces[ArmourPieceId.Pants];
		costume.kevlar = pieces[ArmourPieceId.Kevlar];
		costume.helmet = pieces[ArmourPieceId.Helmet];
		// The default avatar is the hero's model, a prefab of its own as the rig's model file is: an avatar that a costume
		// puts on replaces the hero's rig, and going back instantiates the model again.
		avatar.avatar = GameAssets.Prefab("HeroModel", model => Rig(model, pieces[ArmourPieceId.Naked].material));
		avatar.animationController = animator.runtimeAnimatorController;

		var audio = go.AddComponent<HeroAudioController>();
		audio.audioSource = go.AddComponent<AudioSource>();
		audio.defaultAudio = go.AddComponent<HeroAudio>();
		// These are two separate HeroAudio components on the one object, not one shared instance.
		audio.defaultEnvironementAudio = go.AddComponent<HeroAudio>();
		hero.HeroAudio = audio;
	}

	// The hero's rig: the Animator with the hero's controller, the body and the attach point bones with the weapon hands.
	// An avatar the hero changes to is such a rig too: Hero.SetHeroAvatar finds its bones and hands by name.
	public static Dictionary<HeroAttachPointId, Transform> Rig(GameObject rig, Material material)
	{
		rig.AddComponent<Animator>().runtimeAnimatorController = AnimatorController;
		rig.AddComponent<SkinnedMeshRenderer>().sharedMaterial = material;
		var bones = new Dictionary<HeroAttachPointId, Transform>();
		Transform parent = rig.transform;
		foreach (var id in new[] { HeroAttachPointId.Root, HeroAttachPointId.Hip, HeroAttachPointId.Spine, HeroAttachPointId.Chest, HeroAttachPointId.Neck, HeroAttachPointId.Head })
		{
			// Each bone is parented to the one before it, giving the chain Root, Hip, Spine,
			// Chest, Neck, Head. Neck must come before Head in the array, since Head reads
			// bones[Neck].
			parent = bones[id] = GameAssets.Object(id.ToString(), id == HeroAttachPointId.Head ? bones[HeroAttachPointId.Neck] : parent).transform;
		}
		// In rig space the hip sits at 1, the chest at 1.4 and the head at 1.7. All of these fall
		// inside the controller's capsule, whose centre is at 1 and height is 2, so it spans 0 to
		// 2.
		bones[HeroAttachPointId.Hip].localPosition = new Vector3(0f, 1f, 0f);
		bones[HeroAttachPointId.Chest].localPosition = new Vector3(0f, 0.4f, 0f);
		bones[HeroAttachPointId.Head].localPosition = new Vector3(0f, 0.3f, 0f);
		bones[HeroAttachPointId.LeftHand] = GameAssets.Object("LeftHand", bones[HeroAttachPointId.Chest]).transform;
		bones[HeroAttachPointId.RightHand] = GameAssets.Object("RightHand", bones[HeroAttachPointId.Chest]).transform;
		// The hands end up at (±0.3, 1.4, 0.3) in rig space, beside the chest and ahead of it.
		bones[HeroAttachPointId.LeftHand].localPosition = new Vector3(-0.3f, 0f, 0.3f);
		bones[HeroAttachPointId.RightHand].localPosition = new Vector3(0.3f, 0f, 0.3f);
		// An avatar's hands are found by name, so these names must stay exactly as written.
		GameAssets.Object("WaponAttatchLeft", bones[HeroAttachPointId.LeftHand]);
		GameAssets.Object("WeaponAttatchRight", bones[HeroAttachPointId.RightHand]);
		return bones;
	}

	// The hero's Animator controller: one state per HeroAnimationStates name on the base layer, the weapon layer's aim
	// and reload states, the AimMixer layer, the HeroAnimationProperty parameters, and the transitions the triggers take.
	static AnimatorControllerStandIn Controller()
	{
		var controller = new AnimatorControllerStandIn("Hero");
		var states = new Dictionary<HeroAnimationStates, AnimatorControllerStandIn.State>();
		var baseLayer = controller.AddLayer(HeroAnimationLayers.BaseLayer.ToString());
		foreach (HeroAnimationStates state in Enum.GetValues(typeof(HeroAnimationStates)))
		{
			// None gets no state, so states[None] would throw.
			if (state != HeroAnimationStates.None)
			{
				// Jump, Roll and Land play once. Every other state loops. Jump lasts 0.6 and the
				// rest last 0.5.
				bool loop = state != HeroAnimationStates.Jump && state != HeroAnimationStates.Roll && state != HeroAnimationStates.Land;
				states[state] = baseLayer.AddState(state.ToString(), state == HeroAnimationStates.Jump ? 0.6f : 0.5f, loop);
			}
		}
		baseLayer.defaultState = states[HeroAnimationStates.IdleStand];
		Parameters(states[HeroAnimationStates.IdleStand], HeroSpeedState.Stopped, HeroGamePlayState.None);
		Parameters(states[HeroAnimationStates.Run], HeroSpeedState.Run, HeroGamePlayState.RunNGun, p => p.canActivateGrenade = true);
		Parameters(states[HeroAnimationStates.Walk], HeroSpeedState.Walk, HeroGamePlayState.RunNGun);
		Parameters(states[HeroAnimationStates.CoverStand], HeroSpeedState.Stopped, HeroGamePlayState.None, p => p.isCoverState = true);
		// In cover the hero stands up to shoot (CoverExit) and ducks back once he stops shooting (the "ToCover" transition).
		Parameters(states[HeroAnimationStates.CoverExit], HeroSpeedState.Stopped, HeroGamePlayState.None);
		states[HeroAnimationStates.CoverStand].AddTransition(states[HeroAnimationStates.CoverExit], HeroAnimationProperty.Shooting.ToString());
		states[HeroAnimationStates.CoverExit].AddTransition(states[HeroAnimationStates.CoverStand], "!" + HeroAnimationProperty.Shooting);
		Parameters(states[HeroAnimationStates.Jump], HeroSpeedState.Jump, HeroGamePlayState.PreviousState, p => { p.jumpState = true; p.canJump = false; p.canRoll = false; });
		Parameters(states[HeroAnimationStates.Roll], HeroSpeedState.Roll, HeroGamePlayState.PreviousState, p => { p.isDodgeState = true; p.canShoot = false; p.canJump = false; p.canRoll = false; p.soundId = AnimationStateSound.Roll; });
		Parameters(states[HeroAnimationStates.Land], HeroSpeedState.Run, HeroGamePlayState.PreviousState, p => p.triggerFollowOnState = true);
		foreach (var death in new[] { HeroAnimationStates.Death, HeroAnimationStates.FallDeath, HeroAnimationStates.VehicleDeath })
		{
			Parameters(states[death], HeroSpeedState.Stopped, HeroGamePlayState.PreviousState, p => { p.canShoot = false; p.canJump = false; p.canRoll = false; p.canReload = false; p.soundId = AnimationStateSound.Death; });
		}
		Parameters(states[HeroAnimationStates.Podium], HeroSpeedState.Stopped, HeroGamePlayState.Podium, p => { p.canShoot = false; p.canJump = false; p.canRoll = false; p.attach = true; p.isKinematic = true; p.weaponAimState = WeaponAimState.NoAim; });
		baseLayer.AddAnyStateTransition(states[HeroAnimationStates.Jump], HeroAnimationProperty.Jump.ToString());
		baseLayer.AddAnyStateTransition(states[HeroAnimationStates.Roll], HeroAnimationProperty.Roll.ToString());
		// Jump and Roll both end in Land once they have finished.
		states[HeroAnimationStates.Jump].AddTransition(states[HeroAnimationStates.Land], exitTime: 1f);
		states[HeroAnimationStates.Roll].AddTransition(states[HeroAnimationStates.Land], exitTime: 1f);

		var weaponLayer = controller.AddLayer(HeroAnimationLayers.Weapon.ToString(), 0f);
		var idle = weaponLayer.AddState(HeroAnimationStates.WeaponIdle.ToString(), 0.5f, true);
		weaponLayer.AddState(HeroAnimationStates.Aim.ToString(), 0.25f).AddTransition(idle, exitTime: 1f);
		weaponLayer.AddState(HeroAnimationStates.Reload.ToString(), 1f).AddBehaviour<ReloadAnimationState>()
			.AddTransition(idle, exitTime: 1f);
		controller.AddLayer(HeroAnimationLayers.AimMixer.ToString(), 0f).AddState(HeroAnimationStates.Aim.ToString(), 0.25f, true);

		foreach (HeroAnimationProperty property in Enum.GetValues(typeof(HeroAnimationProperty)))
		{
			int i = (int)property;
			// Whether a property becomes a trigger depends on its numeric value: 18 to 26, which
			// is nine properties. Reordering HeroAnimationProperty changes which ones are
			// triggers.
			if (i >= 18 && i < 27)
			{
				controller.AddTrigger(property.ToString());
			}
			else if (property == HeroAnimationProperty.GrenadeState)
			{
				controller.AddInt(property.ToString());
			}
			else if (property == HeroAnimationProperty.Grounded || property == HeroAnimationProperty.BelowLastGroundedHeight || property == HeroAnimationProperty.Mirror
				|| property == HeroAnimationProperty.Herotime || property == HeroAnimationProperty.Shooting || property == HeroAnimationProperty.Sneaking)
			{
				controller.AddBool(property.ToString());
			}
			else
			{
				// ReloadSpeed starts at 1, while every other float starts at 0.
				controller.AddFloat(property.ToString(), property == HeroAnimationProperty.ReloadSpeed ? 1f : 0f);
			}
		}
		return controller;
	}

	static void Parameters(AnimatorControllerStandIn.State state, HeroSpeedState speed, HeroGamePlayState gameplay, Action<HeroMovementStateParameters> configure = null)
	{
		state.AddBehaviour<HeroMovementStateParameters>(p =>
		{
			p.movementSpeed = speed;
			p.gameplayState = gameplay;
			p.heroActionState = HeroActionState.None;
			// The state's name must be a HeroAnimationStates name, or Enum.Parse throws. The
			// base-layer states are named with ToString, so they meet this.
			p.triggerState = (HeroAnimationStates)Enum.Parse(typeof(HeroAnimationStates), state.name);
			p.objectiveTrigger = "";
			// configure runs last, so whatever it sets overrides the defaults above.
			configure?.Invoke(p);
		});
	}
}
