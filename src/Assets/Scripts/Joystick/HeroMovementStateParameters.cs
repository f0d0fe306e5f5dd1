/*
 * Animator state behaviour that, when a state is entered, pushes that state's configured flags
 * onto the hero: movement speed, allowed actions, ground and attachment behaviour, weapon
 * visibility and aim, camera options, sounds and objective events. While the state runs, it stamps
 * the current frame number into the hero's cover, non-cover and dodge frame counters, so the hero
 * can tell which kind of state was active on a given frame. The Hero is looked up from the parent
 * HeroAnimator on first enter and cached.
 */
using UnityEngine;

public class HeroMovementStateParameters : StateMachineBehaviour
{
	private static int ToCoverHash = Animator.StringToHash("ToCover");

	/// <summary>
	/// Starts at -1, so the first enter never matches Time.frameCount.
	/// </summary>
	private int frameActivated = -1;

	public bool canActivateGrenade;

	[Space(10f)]
	public bool isCoverState;

	public bool isDodgeState;

	[Space(10f)]
	public bool jumpState;

	public bool sneakState;

	public bool isReloading;

	public bool canShoot = true;

	public bool canReload = true;

	public bool canJump = true;

	public bool canRoll = true;

	public HeroActionState heroActionState;

	public HeroGamePlayState gameplayState;

	public HeroAnimationStates triggerState;

	[Space(10f)]
	public bool attach;

	public float attachedPositionBlendTime = 0.1f;

	public float attachedOffsetBlendTime;

	public Vector3 attachOffset = Vector3.zero;

	public bool placeOnGround;

	public bool attachToGround;

	public bool isKinematic;

	public bool clearAttachment;

	[Space(10f)]
	public bool swichHands;

	public bool hideWeapon;

	public float handsOpenMax = 1f;

	[Space(10f)]
	public bool maintainPreviousSpeed;

	public HeroSpeedState movementSpeed;

	public bool canOverrideSpeed = true;

	public bool isTriggerable = true;

	[Space(10f)]
	public bool triggerFollowOnState;

	public bool alternateCameraFocusPoint;

	[Space(10f)]
	public WeaponAimState weaponAimState;

	public bool alwaysAimState;

	[Space(10f)]
	public AnimationStateSound soundId;

	[Space(10f)]
	public bool isRidingVehicleState;

	public bool cameraTracking = true;

	public string objectiveTrigger = "";

	private bool firstUpdate;

	private Hero hero;

	private HeroMovementStateParameters lastEnteredState;

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// On the first update after an enter, triggers are cleared and an optional follow-on state
		// is requested.
		if (firstUpdate)
		{
			firstUpdate = false;
			HeroAnimationHelper.ResetTriggers(animator);
			if (triggerFollowOnState)
			{
				hero.TriggerFollowOnAnimationState();
			}
		}
		if (isCoverState)
		{
			hero.CoverStateFrame = Time.frameCount;
		}
		if (!isCoverState)
		{
			bool flag = false;
			// Once a ToCover transition is past its halfway point, the non-cover frame is no
			// longer refreshed, so the hero counts as heading into cover from then on.
			if (animator.IsInTransition(0))
			{
				AnimatorTransitionInfo animatorTransitionInfo = animator.GetAnimatorTransitionInfo(0);
				if (animatorTransitionInfo.userNameHash == ToCoverHash && animatorTransitionInfo.normalizedTime > 0.5f)
				{
					flag = true;
				}
			}
			if (!flag)
			{
				hero.NonCoverStateFrame = Time.frameCount;
			}
		}
		if (isDodgeState)
		{
			hero.DodgeStateFrame = Time.frameCount;
		}
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// A second enter of this same behaviour within one frame is ignored, so settings, sounds
		// and objective events are applied only once.
		if (frameActivated == Time.frameCount && lastEnteredState == this)
		{
			return;
		}
		lastEnteredState = this;
		frameActivated = Time.frameCount;
		firstUpdate = true;
		if (hero == null)
		{
			hero = animator.GetComponentInParent<HeroAnimator>().Hero;
		}
		if (clearAttachment)
		{
			hero.SetAttachPoint(null);
		}
		if (!maintainPreviousSpeed)
		{
			hero.HeroSpeedState = movementSpeed;
		}
		hero.JumpState = jumpState;
		hero.CanShoot = canShoot;
		hero.CanReload = canReload;
		hero.CanThrowGrenade = canActivateGrenade;
		hero.CanJump = canJump;
		hero.CanRoll = canRoll;
		hero.Sneaking = sneakState;
		// Ground settings are skipped only when the hero is in ZeroG and this is a Revive state,
		// which leaves the zero-gravity ground behaviour as it was.
		if (hero.GamePlayState != HeroGamePlayState.ZeroG || gameplayState != HeroGamePlayState.Revive)
		{
			hero.PlaceOnGround = placeOnGround;
			hero.AttachToGround = attachToGround;
		}
		hero.IsKinematic = isKinematic;
		hero.WeaponHidden = hideWeapon;
		hero.IsTriggerable = isTriggerable;
		hero.CameraTracking = cameraTracking;
		hero.HandsOpenMax = handsOpenMax;
		// Attachment values are written only when this state attaches or clears; other states
		// leave the current attachment untouched.
		if (clearAttachment || attach)
		{
			hero.Attached = attach;
			hero.AttachedPositionBlendTime = attachedPositionBlendTime;
			hero.AttachOffset = attachOffset;
			hero.AttachOffsetBlendTime = attachedOffsetBlendTime;
		}
		hero.CanOverrideStateSpeed = canOverrideSpeed;
		hero.AlternateCameraFocusPoint = alternateCameraFocusPoint;
		hero.AlwaysAim = alwaysAimState;
		// PreviousState means keep the current value, so these enums are assigned only when a
		// concrete state is set.
		if (heroActionState != HeroActionState.PreviousState)
		{
			hero.HeroActionState = heroActionState;
		}
		if (gameplayState != HeroGamePlayState.PreviousState)
		{
			hero.GamePlayState = gameplayState;
		}
		// A zero triggerState or soundId means none.
		if (triggerState != 0)
		{
			hero.CurrentState = triggerState;
		}
		if (soundId != 0)
		{
			hero.HeroAudio.PlayAnimationStateSound(soundId);
		}
		if (hero.WeaponAimState != weaponAimState)
		{
			hero.WeaponAimState = weaponAimState;
		}
		if (!isCoverState)
		{
			hero.NonCoverStateFrame = Time.frameCount;
		}
		if (isDodgeState)
		{
			hero.DodgeStateFrame = Time.frameCount;
		}
		hero.IsRidingVehicle = isRidingVehicleState;
		if (!string.IsNullOrEmpty(objectiveTrigger))
		{
			Objective.TriggerObjectiveEvent(objectiveTrigger, 1f);
		}
		// Hand animation is refreshed last, after hideWeapon and handsOpenMax have been applied.
		hero.UpdateHandAnimation();
	}
}
