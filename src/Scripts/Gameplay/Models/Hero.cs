/*
 * Drives the player character as a Unity component. Update turns input into jump, roll or trigger
 * actions on the active weapon, gets targeting from GetTargetingInfo and schedules reloads through
 * shared timers. LateUpdate derives the cover, dodge and reload flags from frame stamps. It then
 * builds a per-frame displacement from an attach point, a follow spline or the speed state, adds
 * gravity and jumps, and applies it through the CharacterController or the transform. Weapons pass
 * through ChangeWeaponFromPrefab, ChangeWeapon or OverrideWeapon into SetWeapon, which moves event
 * subscriptions and rewrites Animator blends. SetHeroAvatar rebuilds the animated body and
 * re-attaches weapons and armour.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Handles any hero related Movement, Shooting, Input, etc.
/// </summary>
public class Hero : MonoBehaviour
{
    #region Statics
    /// <summary>
    /// Cached instance. Awake sets it, and GetHero fills it lazily while the game is playing.
    /// </summary>
    static Hero heroInstance;
    static GameObject heroObject;

    /// <summary>
    /// In play mode this searches the scene only while the cache compares equal to null, which
    /// includes a destroyed Unity object. In edit mode it searches on every call and leaves the
    /// cache untouched.
    /// </summary>
    public static Hero GetHero()
    {
        if (Application.isPlaying)
        {
            if (heroInstance == null)
            {
                heroInstance = FindObjectOfType<Hero>();
            }
            return heroInstance;
        }
        else
        {
            return FindObjectOfType<Hero>();
        }
    }

    /// <summary>
    /// Caches the hero's GameObject. When no hero exists it returns null and tries again on the
    /// next call.
    /// </summary>
    public static GameObject GetHeroObject()
    {
        if (heroObject == null)
        {
            Hero hero = Hero.GetHero();
            if (hero != null)
            {
                heroObject = hero.gameObject;
            }
        }
        return heroObject;
    }

    public static float ActiveInputStationaryTimeout = 0.1f;
    public static float ActiveInputTimeout = 0.3f;
    public static float ActiveInputDirectionThreshold = 0.9f;

    #endregion

    /// <summary>
    /// The scalar applied to the heroes Animator recoil when a gun is fired.
    /// </summary>
    public float globalRecailScalar = 0.7f;

    #region Inspector Properties

    [Header("Hero Components")]
    public HeroAvatar defaultHeroAvatar;
    /// <summary>
    /// Awake overwrites this with the Animator found among the children, and SetHeroAvatar replaces
    /// it with the new avatar's Animator, so any inspector value is only a starting point.
    /// </summary>
    public Animator Animator;
    /// <summary>
    /// Awake reassigns this from GetComponent, so the inspector value is replaced at startup.
    /// </summary>
    public HeroArmourController ArmourController;
    public Transform rightHand;
    public Transform leftHand;
    public Transform aimOrigin;
    /// <summary>
    /// Its up axis gives the vertical aim tilt in Update. SetHeroAvatar looks it up again by name
    /// on the new avatar.
    /// </summary>
    public Transform rootNode;
    /// <summary>
    /// SetHeroAvatar replaces this with a fresh component added to the new avatar's first skinned
    /// mesh.
    /// </summary>
    public RendererExtra rendererExtra;
    public Texture2D defaultMuzzleFlashHeroLight;
    public Collider Collider;
    public HeroAudioController HeroAudio;

    [Header("Weapons")]
    public Weapon defaultWeapon;
    public Weapon grenadePrefab;

    [Header("Effects")]
    public GameObject newWeaponEffect;
    public GameObject hurtEffect;
    public GameObject bloodEffect;
    public Callout closeShaveCallout;

    /// <summary>
    /// Awake disables this controller. Spawn and Respawn enable it again, and until then Move falls
    /// back to shifting the transform directly.
    /// </summary>
    public CharacterController controller;

    /// <summary>
    /// Multiplies the horizontal move direction to get the velocity handed to non-kinematic
    /// rigidbodies in OnControllerColliderHit.
    /// </summary>
    public float pushPower = 2f;

    #endregion
    #region Private Components
    /// <summary>
    /// The weapon actually in use, either normalWeapon or overrideWeapon. Only SetWeapon assigns
    /// it, and it moves the event subscriptions along with it.
    /// </summary>
    private Weapon weapon;

    public Weapon Weapon
    {
        get
        {
            return weapon;
        }
    }
    #endregion
    #region Debug
    [Header("Debug")]
    /// <summary>
    /// Debug Weapon Firing.
    /// </summary>
    public bool debugShooting = false;
    /// <summary>
    /// Forces the hero speed to zero.
    /// </summary>
    public bool debugSpeedZero = false;
    /// <summary>
    /// Dissable aiming.
    /// </summary>
    public bool debugDisableAim = false;
    /// <summary>
    /// Disable gun aim.
    /// </summary>
    public bool debugDisableGunAnimation = false;
    /// <summary>
    /// Disable gun rotation.
    /// </summary>
    public bool debugDisableGunRotation = false;
    /// <summary>
    /// Disable gun recoils.
    /// </summary>
    public bool debugDisableRecoil = false;

    /// <summary>
    /// Stored with y set to zero so that both registration and the soak-test check in LateUpdate
    /// compare horizontal distance only.
    /// </summary>
    List<Vector3> autoJumpPositions = new List<Vector3>();
    /// <summary>
    /// Counts deaths only while the soak test is enabled.
    /// </summary>
    int deathCounter;

    /// <summary>
    /// Registers a position where the soak test hero jumps automatically. Registering a position again removes it.
    /// </summary>
    public void RegisterAutoJumpPosition(Vector3 jumpHere)
    {
        // Registering acts as a toggle. Example: a stored (1,0,2) and a new (1.1,5,2) flatten to a
        // distance of 0.1, which is below 0.3, so the stored entry is removed and nothing is
        // added.
        jumpHere.y = 0;
        for (int i = autoJumpPositions.Count - 1; i >= 0; i--)
        {
            if (Vector3.Distance(jumpHere, autoJumpPositions[i]) < 0.3f)
            {
                autoJumpPositions.RemoveAt(i);
                return;
            }
        }
        autoJumpPositions.Add(jumpHere);
    }

    #endregion

    #region Tutorial
    public SpeechBubble tutorialPopup;
    /// <summary>
    /// Counts taps made while an automatic weapon fires. AutomaticWeaponTutorial needs it above 2,
    /// and CompleteReload resets it after each check.
    /// </summary>
    int automaticWeaponTutorialTrigger;
    /// <summary>
    /// Screen position handed to SpeechBubble.Show for the automatic-weapon tutorial.
    /// </summary>
    Vector3 bubblePosition = new Vector3(0.5f, 0.75f, 0f);
    #endregion

    #region Events
    public Action<int> onFootstep;
    public Action onJump;
    public Action onGrenadeThrow;
    public Action<Projectile> onGrenadeReleased;
    public Action onGrenadeAim;
    public Action onRoll;
    public Action onEnterCover;
    public Action onDeath;
    public Action onRespawn;
    public Action onRevive;
    public Action onShoot;
    public Action onDryFire;
    public Action onHurt;
    public Action<Weapon> onChangeWeapon;
    public Action<Weapon> onChangeWeaponAnimation;
    public Action<HeroAnimationStates> onTriggerAnimationState;
    public Action<HeroSpeedState, HeroSpeedState> onSpeedStateChanged;
    public Action onCanThrowGrenadeChanged;
    public Action onLedgeLanding;
    /// <summary>
    /// Static, so subscribers hear action-state changes without a reference to the hero. The
    /// HeroActionState setter raises it on every assignment.
    /// </summary>
    public static Action<HeroActionState> onActionStateChanged;
    #endregion

    #region Life Cycle

    /// <summary>
    /// Blood effect spawned when a dead hero becomes kinematic. It is destroyed on Respawn or
    /// replaced by the next one.
    /// </summary>
    GameObject bloodInstance;
    /// <summary>
    /// Updated in Update from aimOrigin on every frame the hero is grounded or kinematic.
    /// </summary>
    Vector3 lastGroundedAimPosition = Vector3.zero;

    public Vector3 LastGroundedAimPosition
    {
        get
        {
            return lastGroundedAimPosition;
        }
    }

    /// <summary>
    /// The position enemies aim at, never below the last grounded aim height.
    /// </summary>
    public Vector3 EnemyAimPosition
    {
        get
        {
            Vector3 position = transform.position;
            // Example: with a last grounded aim height of 1.2 and the feet at 0, enemies aim at y
            // 1.2. Mid-jump with the feet at 2, they aim at y 2.
            position.y = Mathf.Max(lastGroundedAimPosition.y, transform.position.y);
            return position;
        }
    }

    public bool IsAlive
    {
        get
        {
            return ArmourController.IsAlive;
        }
    }

    public bool IsReviving { get; set; }

    /// <summary>
    /// Returns early if a death state is already playing, so repeated calls do not restart it.
    /// Otherwise it picks a vehicle, ground or falling death.
    /// </summary>
    public void PlayDeathAnimation()
    {
        if (currentState == HeroAnimationStates.Death || currentState == HeroAnimationStates.VehicleDeath)
        {
            return;
        }

        if (gamePlayState == HeroGamePlayState.Vehicle)
        {
            // On a vehicle, time blends to 0.2 speed over 0.1 s. It is restored 0.3 s later
            // through an Invoke by method name, so renaming RestoreTimeScale would silently stop
            // the restore.
            TimeController.BlendToTimeScale(0.2f, 0.1f);
            TriggerAnimationState(HeroAnimationStates.VehicleDeath, 0f, 0.2f);
            Invoke("RestoreTimeScale", 0.3f);
            return;
        }

        if (Grounded)
        {
            TriggerAnimationState(HeroAnimationStates.Death, 0f, 0.2f);
            return;
        }

        TriggerAnimationState(HeroAnimationStates.FallDeath, 0f, 0.2f);
    }

    void RestoreTimeScale()
    {
        // Blends time back to normal speed over 0.6 s after a vehicle death.
        TimeController.BlendToTimeScale(1f, 0.6f);
    }

    public void Death()
    {
        if (DebugSoakTest.IsEnabled)
        {
            deathCounter++;
            // During the soak test, the auto-jump list is wiped on every fifth death, for example
            // the 5th and the 10th.
            if (deathCounter % 5 == 0)
            {
                autoJumpPositions.Clear();
            }
        }

        if (onDeath != null)
        {
            onDeath();
        }
    }

    public bool DeathTrigger { get; set; }

    public void RespawnStarted()
    {
        // IsReviving is set before Respawn runs so that the IsKinematic setter does not spawn
        // blood while the hero is being revived.
        IsReviving = true;
        Respawn();
    }

    public void RespawnFinished()
    {
        // Marks the hero alive again and undoes any parenting to a ground collider, along with its
        // scale.
        IsReviving = false;
        ArmourController.IsAlive = true;
        transform.parent = null;
        transform.localScale = Vector3.one;
    }

    public void Respawn()
    {
        // Clears the death trigger. lastClosestPointParam is set to -1 so the next LateUpdate
        // searches the whole follow spline instead of a window around the old position.
        DeathTrigger = false;
        transform.parent = null;
        transform.localScale = Vector3.one;
        lastClosestPointParam = -1f;
        // Runs before controller.enabled is set, so if the controller was disabled this goes
        // through Move's transform fallback with a zero offset.
        Move(Vector3.zero);
        ArmourController.invulnerability.Invulnerable();
        controller.enabled = true;
        IsTriggerable = true;

        if (bloodInstance != null)
        {
            Destroy(bloodInstance.gameObject);
            bloodInstance = null;
        }

        if (onRespawn != null)
        {
            onRespawn();
        }
    }

    public void Revive()
    {
        if (onRevive != null)
        {
            onRevive();
        }
    }

    /// <summary>
    /// Subscribed to LevelController.onLevelStart in Awake. It turns back on the controller and the
    /// collision detection that Awake switched off.
    /// </summary>
    public void Spawn()
    {
        controller.enabled = true;
        IsTriggerable = true;
        controller.detectCollisions = true;
        Move(Vector3.zero);
    }

    public void Hurt()
    {
        if (onHurt != null)
        {
            onHurt();
        }
    }

    #endregion

    #region Callbacks
    /// <summary>
    /// Limits close-shave callouts to one per cover entry or dodge start. LateUpdate sets it back
    /// to true on each of those edges.
    /// </summary>
    bool canCloseShave = true;

    /// <summary>
    /// If there is a collider approaching our position
    /// </summary>
    /// <param name="willImpact">Will this bullet actually hit the hero.</param>
    public Action<Projectile, bool> onDangerBulletInProximity;

    public void OnDangerBulletInProximity(Projectile projectile, bool willImpact)
    {
        // Passes the event straight to subscribers, with willImpact marking a bullet that will
        // actually hit.
        if (onDangerBulletInProximity != null)
        {
            onDangerBulletInProximity(projectile, willImpact);
        }
    }
    /// <summary>
    /// Is the bullet coming within a pre-set radius of the hero, and is the hero is cover or dodging
    /// </summary>
    /// <param name="position">The point at which the bullet was detected at</param>
    public void CheckCloseShave(Vector3 position)
    {
        // No callout while dead, or when one has already played since the last cover entry or
        // dodge start.
        if (!IsAlive)
        {
            return;
        }

        if (!canCloseShave)
        {
            return;
        }

        bool playCloseShave = false;

        // Only a bullet within closeShaveTime of entering cover or starting a dodge counts.
        // Example: cover entered at t=10, so a bullet at 10.3 plays the callout and one at 10.6
        // does not.
        if (InCover && Time.time - CoverTime < closeShaveTime)
        {
            playCloseShave = true;
        }
        if (IsDodging && Time.time - DodgeTime < closeShaveTime)
        {
            playCloseShave = true;
        }

        if (playCloseShave)
        {
            canCloseShave = false;
            // Spawned from the pool at the detected bullet position. canCloseShave is cleared
            // first so that later bullets in the same window are ignored.
            ObjectPoolManager.InstantiatePooled(closeShaveCallout, position, Quaternion.identity);
        }
    }
    float closeShaveTime = 0.5f;
    #endregion

    #region Position

    /// <summary>
    /// Time.time when SetAttachPoint received a non-null point. It starts the position blend in
    /// LateUpdate.
    /// </summary>
    float attachTime;
    bool attachToGround;
    float attachOffsetChangedTime;
    Transform attachedToTransform;
    HeroAnimationStates followOnState;
    Spline followSpline;
    /// <summary>
    /// Hero position minus the attach point at the moment of attaching. LateUpdate shrinks it to
    /// zero over AttachedPositionBlendTime, so the hero slides onto the point instead of snapping.
    /// </summary>
    Vector3 blendToAttachPointOffset = Vector3.zero;
    /// <summary>
    /// The current blended animator offset; the start of the blend; and the target set through
    /// AttachOffset.
    /// </summary>
    Vector3 attachOffsetBlended = Vector3.zero;
    Vector3 lastAttachOffset = Vector3.zero;
    Vector3 attachOffset = Vector3.zero;
    /// <summary>
    /// A value of -1 means no known spline position, which makes LateUpdate search the whole
    /// spline.
    /// </summary>
    float lastClosestPointParam = -1f;
    /// <summary>
    /// Vertical ladder movement accumulated relative to the attach point. It is reset on a new
    /// attach point or when the speed state is not a ladder state.
    /// </summary>
    Vector3 climbOffset = Vector3.zero;
    /// <summary>
    /// Summed from AddVelocity in units per second and cleared at the end of every LateUpdate, so
    /// callers must add their velocity each frame.
    /// </summary>
    Vector3 additionalVelocity = Vector3.zero;

    /// <summary>
    /// Does the hero recieve movement from the global movement.
    /// </summary>
    public bool InheritGlobalMovement { get; set; }
    /// <summary>
    /// Attaches hero to transform location
    /// </summary>
    public bool Attached { get; set; }
    /// <summary>
    /// Time in seconds to transition between attachment points.
    /// </summary>
    public float AttachOffsetBlendTime { get; set; }

    /// <summary>
    /// Set the position of hero relative to the position of attachment point.
    /// </summary>
    public Vector3 AttachOffset
    {
        set
        {
            // A new blend starts from the current blended value, not the old target, so a change
            // mid-blend has no jump. Example: halfway from (0,0,0) to (0,1,0) the blend is at
            // (0,0.5,0), and a new target (0,0,1) then blends from (0,0.5,0).
            lastAttachOffset = attachOffsetBlended;
            attachOffset = value;
            attachOffsetChangedTime = Time.time;
        }
    }

    /// <summary>
    /// Get currently attached point.
    /// </summary>
    public Transform AttachedToTransform
    {
        get
        {
            // Returns null while Attached is false, even if a transform is stored. LateUpdate
            // reads this getter, so clearing Attached detaches the hero without forgetting the
            // point.
            if (!Attached)
            {
                return null;
            }
            return attachedToTransform;
        }
    }

    /// <summary>
    /// Get Hero Animation to return to after special move.
    /// </summary>
    public HeroAnimationStates FollowOnState
    {
        get
        {
            return followOnState;
        }
    }

    /// <summary>
    /// Get Spline to move along.
    /// </summary>
    public Spline FollowSpline
    {
        get
        {
            return followSpline;
        }
    }

    /// <summary>
    /// The maximum amount the hands open when they hold nothing.
    /// </summary>
    public float HandsOpenMax { get; set; }

    #endregion

    #region Properties

    /// <summary>
    /// Speeds in units per second: LateUpdate multiplies them by Time.deltaTime. walkingSpeed and
    /// runSpeed are public constants.
    /// </summary>
    const float stoppedSpeed = 0f;
    public const float walkingSpeed = 3f;
    public const float runSpeed = 5f;
    const float rollSpeed = 5f;
    const float jumpSpeed = 6f;
    const float ladderSpeed = 3f;
    /// <summary>
    /// Vertical jump strength. The stopped jump (9) is stronger than the running jump (7). See
    /// JumpPower.
    /// </summary>
    const float stoppedJumpPower = 9f;
    const float runJumpPower = 7f;

    bool canJump;
    bool canRoll;
    HeroActionState heroActionState;
    HeroGamePlayState gamePlayState;
    bool isReloading;
    bool isKinematic;
    bool isTriggerable = true;
    /// <summary>
    /// The hero starts in the Run speed state.
    /// </summary>
    HeroSpeedState heroSpeedState = HeroSpeedState.Run;
    HeroAnimationStates currentState;
    /// <summary>
    /// The last state passed to TriggerAnimationState. SetHeroAvatar replays it on the new
    /// Animator.
    /// </summary>
    HeroAnimationStates lastTriggerState;

    public bool IsTriggerable
    {
        get
        {
            return isTriggerable;
        }
        set
        {
            isTriggerable = value;
        }
    }

    public bool CameraTracking { get; set; }

    public Shootable Shootable { get; private set; }

    public bool CanShoot { get; set; }

    public bool CanJump
    {
        get
        {
            return canJump;
        }
        set
        {
            canJump = value;
        }
    }

    public bool CanReload { get; set; }

    public bool CanRoll
    {
        get
        {
            return canRoll;
        }
        set
        {
            canRoll = value;
        }
    }

    public bool IsShooting
    {
        get
        {
            // shootingTimer is set on firing and counts down in Update, so this stays true while
            // the shooting pose is held.
            return shootingTimer > 0f;
        }
    }

    public bool InCoverState { get; set; }

    public bool Sneaking { get; set; }

    public bool TargetPrediction { get; set; }

    public bool IgnoreZeroVelocity { get; set; }

    public HeroActionState HeroActionState
    {
        get
        {
            return heroActionState;
        }
        set
        {
            // The static event fires on every assignment, even when the value does not change.
            heroActionState = value;
            if (onActionStateChanged != null)
            {
                onActionStateChanged(heroActionState);
            }
        }
    }

    public HeroGamePlayState GamePlayState
    {
        get
        {
            return gamePlayState;
        }
        set
        {
            gamePlayState = value;

            // RunBlend is 1 for these four gameplay states and 0 for every other state.
            if (gamePlayState == HeroGamePlayState.RunNGun || gamePlayState == HeroGamePlayState.ZeroG || gamePlayState == HeroGamePlayState.Sneak || gamePlayState == HeroGamePlayState.Vehicle)
            {
                Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.RunBlend), 1f);
            }
            else
            {
                Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.RunBlend), 0f);
            }

            // Entering Podium cancels any held trigger on the current weapon.
            if (gamePlayState == HeroGamePlayState.Podium && weapon != null)
            {
                weapon.OnCancelTrigger();
            }
        }
    }

    public bool NonInteractable { get; set; }

    public bool DisableJump { get; set; }

    public bool DisableDodge { get; set; }

    public float AttachOffsetTriggerScalar { get; set; }

    public int ReloadStateFrame { get; set; }

    bool ReloadCancelled { get; set; }

    public bool IsReloading
    {
        get
        {
            // A cancelled reload reads as not reloading straight away. LateUpdate also rewrites
            // isReloading every frame from ReloadStateFrame.
            return isReloading && !ReloadCancelled;
        }
        set
        {
            isReloading = value;
        }
    }

    public float AttachedPositionBlendTime { get; set; }

    public bool PlaceOnGround { get; set; }

    public bool AttachToGround
    {
        get
        {
            return attachToGround;
        }
        set
        {
            // Going from true to false unparents the hero while keeping its world position,
            // because LateUpdate may have parented it to a ground collider.
            if (attachToGround && !value)
            {
                transform.SetParent(null, true);
            }
            attachToGround = value;
        }
    }

    /// <summary>
    /// Awake sets this to -1000 so that the first real frame is far from any recorded change.
    /// </summary>
    public int IsKinematicChangedFrame { get; set; }

    public bool IsKinematic
    {
        get
        {
            return isKinematic;
        }
        set
        {
            // The frame is stamped only on an actual change; assigning the same value keeps the
            // old stamp.
            if (isKinematic != value)
            {
                IsKinematicChangedFrame = Time.frameCount;
            }
            isKinematic = value;

            // Leave a blood effect behind when a dead hero becomes kinematic
            if (value && !IsReviving && !IsAlive)
            {
                // Any previous blood effect is destroyed before a new one is spawned. The new one
                // is parented to the hero so it follows the body.
                if (bloodInstance != null)
                {
                    Destroy(bloodInstance.gameObject);
                    bloodInstance = null;
                }
                bloodInstance = ObjectPoolManager.InstantiatePooled(bloodEffect, transform.position, transform.rotation);
                bloodInstance.transform.parent = transform;
            }
        }
    }

    /// <summary>
    /// The hero move speed for the current speed state.
    /// </summary>
    public float Speed
    {
        get
        {
            // The override speed wins only when it has been enabled with OverrideSpeed and
            // CanOverrideStateSpeed is also true.
            if (overrideSpeedEnabled && CanOverrideStateSpeed)
            {
                return overrideSpeed;
            }

            switch (HeroSpeedState)
            {
                case HeroSpeedState.Stopped:
                    return stoppedSpeed;
                case HeroSpeedState.Walk:
                    return walkingSpeed;
                case HeroSpeedState.Roll:
                    return rollSpeed;
                case HeroSpeedState.Jump:
                    return jumpSpeed;
                case HeroSpeedState.Run:
                    return runSpeed;
                case HeroSpeedState.Explode:
                    return 10f;
                case HeroSpeedState.LadderClimb:
                    return ladderSpeed;
                case HeroSpeedState.LadderStopped:
                    return stoppedSpeed;
                default:
                    return stoppedSpeed;
            }
        }
    }

    public float JumpPower
    {
        get
        {
            // Only the Stopped state gives the stronger stopped jump; every other speed state,
            // including Walk, uses the running value.
            if (HeroSpeedState == HeroSpeedState.Stopped)
            {
                return stoppedJumpPower;
            }
            return runJumpPower;
        }
    }

    public HeroSpeedState HeroSpeedState
    {
        get
        {
            return heroSpeedState;
        }
        set
        {
            // The old state is captured before it is replaced, so subscribers receive (new, old).
            // The event fires even when the value is unchanged.
            HeroSpeedState lastSpeedState = heroSpeedState;
            heroSpeedState = value;
            if (onSpeedStateChanged != null)
            {
                onSpeedStateChanged(heroSpeedState, lastSpeedState);
            }
        }
    }

    public bool InCover { get; set; }

    public int CoverStateFrame { get; set; }

    public int NonCoverStateFrame { get; set; }

    public bool IsDodging { get; set; }

    public int DodgeStateFrame { get; set; }

    public bool IsOnScreen { get; set; }

    public bool JumpState { get; set; }

    public bool IsInvulnerable
    {
        get
        {
            // True until Time.time passes the stored end time. Example: setting Time.time + 2
            // gives two seconds of invulnerability.
            return InvulnerableEndTime > Time.time;
        }
    }

    public float InvulnerableEndTime { get; set; }

    public float DodgeTime { get; set; }

    public float CoverTime { get; set; }

    public bool AlternateCameraFocusPoint { get; set; }

    public bool AlwaysAim { get; set; }

    public bool IsRidingVehicle { get; set; }

    private WeaponAimState weaponAimState;

    public WeaponAimState WeaponAimState
    {
        get
        {
            return weaponAimState;
        }
        set
        {
            weaponAimState = value;
            // Hands are reattached first because GetSwitchHands and SetWeaponHands both depend on
            // the aim state. The AimTypeBlend float is then updated.
            SetWeaponHands();
            Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.AimTypeBlend), HeroAnimationHelper.Int(weaponAimState));
        }
    }

    /// <summary>
    /// time it takes to respawn the hero
    /// </summary>
    public float RespawnTime { get { return 1; } }
    /// <summary>
    /// Is hero currently grounded by controller.
    /// </summary>
    public bool Grounded { get { return controller.isGrounded; } }

    /// <summary>
    /// Set the hero animation state to a certain state
    /// </summary>
    public HeroAnimationStates CurrentState { set { currentState = value; } }
    /// <summary>
    /// Triggers the animation state that will be ran during the next Animator.Update
    /// </summary>
    /// <param name="heroState">Animation to trigger to.</param>
    /// <param name="animationStartTimeNormalised">Override the startin frame, as a percentage between 0 and 1.</param>
    /// <param name="crossfadeTime">Time in seconds (of humanly time) to crossfade between animations.</param>
    public void TriggerAnimationState(HeroAnimationStates heroState, float animationStartTimeNormalised = 0f, float crossfadeTime = 0.2f)
    {
        // && binds tighter than ||, so this skips only a repeat of Run while already in Run, or
        // the None state. Any other state restarts even if it is the current one.
        if (heroState == HeroAnimationStates.Run && heroState == currentState || heroState == HeroAnimationStates.None)
        {
            return;
        }

        // Only counts as a landing after more than 0.3 s in the air. HangFromChopper then raises
        // an objective event and Hang raises onLedgeLanding.
        if (airTime > 0.3f)
        {
            // If the hero was in the air, then do an objective event
            if (heroState == HeroAnimationStates.HangFromChopper)
            {
                Objective.TriggerObjectiveEvent("LeapOntoChopper", 1);
            }
            if (heroState == HeroAnimationStates.Hang && onLedgeLanding != null)
            {
                onLedgeLanding();
            }
        }

        lastTriggerState = heroState;


        currentState = heroState;

        // Every triggered state turns global movement inheritance off. A caller that needs it must
        // set InheritGlobalMovement again after triggering.
        InheritGlobalMovement = false;

        // Clears pending Animator triggers so that one set before the state change cannot fire
        // inside the new state.
        HeroAnimationHelper.ResetTriggers(Animator);

        if (crossfadeTime > 0f)
        {
            if (currentState == HeroAnimationStates.CoverStand)
            {
                crossfadeTime = 0.15f;
            }
            // Shortens the crossfade for states longer than one second, since it is divided by the
            // current state's length. Example: 0.2 with a 2 s state gives 0.1, while a 0.5 s state
            // keeps 0.2. A zero length divides to infinity, so the raw value is kept.
            crossfadeTime = Mathf.Min(crossfadeTime, crossfadeTime / Animator.GetCurrentAnimatorStateInfo(0).length);
            Animator.CrossFade(HeroAnimationHelper.Hash(heroState), crossfadeTime, 0, animationStartTimeNormalised);

        }
        else
        {
            // A crossfade time of zero or less jumps straight to the state at the given normalised
            // start time.
            Animator.Play(HeroAnimationHelper.Hash(heroState), 0, animationStartTimeNormalised);
        }

        // Steps the Animator by 0.01 s so that the new state is applied now, before the
        // shootable's targeting index is regenerated.
        Animator.Update(0.01f);

        Shootable.GenerateTargetingIndex();

        // If grenades have been disallowed while one is held, the held grenade is removed along
        // with the state change.
        if (!CanThrowGrenade && IsGrenadeActive)
        {
            DeactivateGrenade();
        }

        if (onTriggerAnimationState != null)
        {
            onTriggerAnimationState(heroState);
        }
    }

    /// <summary>
    /// Triggers the current follow on state
    /// </summary>
    public void TriggerFollowOnAnimationState()
    {
        TriggerAnimationState(GetFollowOnAnimationState(), 0, 0.2f);
    }

    /// <summary>
    /// Awake fills this with the first eight attach-point ids found by name. Entries can be null
    /// when a point is missing or was destroyed with an old avatar.
    /// </summary>
    Dictionary<HeroAttachPointId, Transform> heroAttachPoints = new Dictionary<HeroAttachPointId, Transform>();

    /// <summary>
    /// Gets the attach point on the Hero Prefab.
    /// </summary>
    public Transform GetAttachPoint(HeroAttachPointId pointId)
    {
        // A cached live transform is returned directly. A missing key is searched and added, a
        // null entry is searched again and replaced, and when the search fails the hero's own
        // transform is returned as a fallback.
        if (heroAttachPoints.ContainsKey(pointId) && heroAttachPoints[pointId] != null)
        {
            return heroAttachPoints[pointId];
        }

        if (!heroAttachPoints.ContainsKey(pointId))
        {
            Transform foundAttachPoint = TransformExtensions.FindChildRecursive(transform, pointId.ToString());

            if (foundAttachPoint != null)
            {
                heroAttachPoints.Add(pointId, foundAttachPoint);

                return foundAttachPoint;
            }
        }
        else if (heroAttachPoints[pointId] == null) // Attach points can move if avatar changes, so sometimes things refer to old points
        {
            Transform foundAttachPoint = TransformExtensions.FindChildRecursive(transform, pointId.ToString());

            if (foundAttachPoint != null)
            {
                heroAttachPoints[pointId] = foundAttachPoint;

                return foundAttachPoint;
            }
        }

        return transform;
    }

    /// <summary>
    /// Sets the follow on state for after some trigger has happned.
    /// </summary>
    /// <param name="heroState">Animation to trigger to.</param>
    public void SetFollowOnAnimationState(HeroAnimationStates heroState)
    {
        followOnState = heroState;
    }
    /// <summary>
    /// Gets the follow on animation state.
    /// </summary>
    /// <returns>The follow on animation state.</returns>
    public HeroAnimationStates GetFollowOnAnimationState()
    {
        // An unset follow-on state of None falls back to Run.
        if (followOnState == HeroAnimationStates.None)
        {
            return HeroAnimationStates.Run;
        }
        return followOnState;
    }
    /// <summary>
    /// Set this to the point in the world to attach to. Pass in null to go back to run.
    /// </summary>
    /// <param name="newAttachPoint">New attach point.</param>
    public void SetAttachPoint(Transform newAttachPoint)
    {
        // Flushes pending transform changes to the physics engine before the new attach point is
        // recorded.
        Physics.SyncTransforms();

        // Passing null keeps the old attach time and blend offset. The climb offset is reset in
        // both cases.
        if (newAttachPoint != null)
        {
            attachTime = Time.time;
            blendToAttachPointOffset = transform.position - newAttachPoint.position;
        }
        climbOffset = Vector3.zero;

        attachedToTransform = newAttachPoint;
    }
    /// <summary>
    /// Set the spline for the hero to follow. Use GetFollowSpline to return set splines.
    /// </summary>
    /// <param name="newFollowSpline">New follow spline.</param>
    public void SetFollowSpline(Spline newFollowSpline)
    {
        if (followSpline != newFollowSpline)
        {
            // A different spline invalidates the remembered parameter, so the next LateUpdate
            // searches the whole new spline.
            lastClosestPointParam = -1f;
        }
        followSpline = newFollowSpline;
    }

    /// <summary>
    /// Is speed overriden (e.g., on a mount, attached to something moving independently).
    /// </summary>
    public bool CanOverrideStateSpeed { get; set; }
    bool overrideSpeedEnabled;
    float overrideSpeed;

    /// <summary>
    /// Sets the hero's move speed.
    /// </summary>
    /// <param name="overrideEnabled">Is overriding enabled.</param>
    /// <param name="speed">Move speed.</param>
    public void OverrideSpeed(bool overrideEnabled, float speed)
    {
        // Only the Speed getter reads this, and only while CanOverrideStateSpeed is also true.
        overrideSpeedEnabled = overrideEnabled;
        overrideSpeed = speed;
    }
    #endregion

    #region Weapons

    Weapon currentWeaponPrefab;
    public Weapon CurrentWeaponPrefab
    {
        get
        {
            return currentWeaponPrefab;
        }
    }

    /// <summary>
    /// Changes to a new weapon.
    /// </summary>
    /// <param name="newWeaponPrefab">The new weapon to change to.</param>
    /// <param name="newWeaponAnimation">Play Weapon Change Animation (default to true).</param>
    public void ChangeWeaponFromPrefab(Weapon newWeaponPrefab, bool newWeaponAnimation = true)
    {
        // Compares prefab references, so re-equipping the same prefab neither creates an instance
        // nor plays an animation.
        if (currentWeaponPrefab == newWeaponPrefab)
        {
            return;
        }

        currentWeaponPrefab = newWeaponPrefab;

        // We've switched to a new weapon so get rid of any reload action callout.
        ActionCallout.Dismiss(ActionCalloutText.Reload);

        if (normalWeapon != null)
        {
            normalWeapon.DestroyMe(); // doesn't destroy, returns to object pool
        }
        // The instance is created as a child of the hero. Its local position is then zeroed so
        // that the weapon sits exactly on the hero's origin.
        GameObject newWeapon = Instantiate(newWeaponPrefab.gameObject, transform) as GameObject;
        // get rid of the offsets, we like triggers to have zero position
        newWeapon.transform.localPosition = Vector3.zero;
        newWeapon.SetActive(true); // instantiated prefabs are inactive by default and the activewatcher doesn't actually hide behaviours

        // rendererExtra takes over visibility of the new weapon's renderers before the weapon is
        // activated as the normal weapon.
        rendererExtra.ControlVisibility(newWeapon.GetComponent<Weapon>().renderers);

        ChangeWeapon(newWeapon, newWeaponAnimation);
    }

    /// <summary>
    /// Forward on renderer visibility calls to rendererExtra.
    /// </summary>
    public void ControlVisibility(GameObject go)
    {
        rendererExtra.ControlVisibility(go);
    }

    /// <summary>
    /// Forward on renderer visibility calls to rendererExtra.
    /// </summary>
    public void StopControllingVisibility(GameObject go)
    {
        rendererExtra.StopControllingVisibility(go);
    }

    #region Override Weapons
    Weapon overrideWeapon;
    Weapon normalWeapon;
    /// <summary>
    /// Overrides the current weapon.
    /// </summary>
    /// <param name="newWeapon">New weapon.</param>
    /// <param name="newWeaponAnimation">If set to <c>true</c> trigger new weapon animation.</param>
    public void OverrideWeapon(GameObject newWeapon, bool newWeaponAnimation = false)
    {
        // Overriding with the object that is already the override does nothing. normalWeapon is
        // left in place so RemoveOverrideWeapon can restore it.
        if (overrideWeapon != null && overrideWeapon.gameObject == newWeapon)
        {
            return;
        }

        overrideWeapon = newWeapon.GetComponent<Weapon>();
        SetWeapon(overrideWeapon, newWeaponAnimation);
    }

    /// <summary>
    /// Removes any weapon overrides.
    /// </summary>
    public void RemoveOverrideWeapon()
    {
        // Restores the normal weapon without the new-weapon animation, and only when an override
        // was actually set.
        if (overrideWeapon != null)
        {
            overrideWeapon = null;
            SetWeapon(normalWeapon, false);
        }
    }
    #endregion

    /// <summary>
    /// Changes to a new weapon, spawned as a gameobject that has a Weapon component.
    /// </summary>
    /// <param name="newWeapon">The new weapon prefab. Must contain a Weapon component.</param>
    /// <param name="newWeaponAnimation">Play Weapon Change Animation.</param>
    public void ChangeWeapon(GameObject newWeapon, bool newWeaponAnimation = true)
    {
        // normalWeapon is replaced even while an override is active. SetWeapon then keeps the
        // override as the weapon in use until it is removed.
        normalWeapon = newWeapon.GetComponent<Weapon>();
        SetWeapon(normalWeapon, newWeaponAnimation);
    }

    private void SetWeapon(Weapon newWeapon, bool newWeaponAnimation = true)
    {
        // Setting the weapon already in use skips all rebinding and effects.
        if (weapon == newWeapon)
        {
            return;
        }

        if (weapon != null)
        {
            // Unsubscribes from the outgoing weapon so that its fire and dry-fire events stop
            // reaching this hero.
            weapon.onProjectileLaunched -= OnWeaponFired;
            weapon.onPreLaunchedProjectile -= OnPreWeaponFired;
            weapon.onDryFire -= OnWeaponDryFire;
        }

        // Only change weapon if its an override or matching non 0 override
        if (overrideWeapon == null || newWeapon == overrideWeapon)
        {
            // Example: with a rocket override active, ChangeWeapon(pistol) stores the pistol as
            // normalWeapon, but the rocket stays as weapon.
            weapon = newWeapon;
        }

        weapon.onProjectileLaunched += OnWeaponFired;
        weapon.onDryFire += OnWeaponDryFire;
        weapon.onPreLaunchedProjectile += OnPreWeaponFired;

        // The weapon's animation type and reload speed drive Animator floats, so the blend tree
        // follows whichever weapon is in use.
        Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.WeaponTypeBlend), HeroAnimationHelper.Int(weapon.heroWeaponAnimationType));
        Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.ReloadSpeed), weapon.reloadSpeed);

        // cancel reload if we're reloading and weapon changes
        if (IsReloading)
        {
            // Changing weapons mid-reload cancels the reload through the flag that IsReloading
            // reads.
            CancelReload();
        }

        SetWeaponHands();

        // Match the mirror
        weapon.SetMirror(mirror);

        // Spawn the new weapon effect
        if (newWeaponAnimation)
        {
            // The new-weapon trigger and effects run only when the caller asks for the animation;
            // the effects spawn at each primary attachment that exists.
            Animator.SetTrigger(HeroAnimationHelper.Hash(HeroAnimationProperty.NewWeapon));

            if (weapon.primaryAttachment != null)
            {
                EffectManager.SpawnEffect(newWeaponEffect, newWeapon.primaryAttachment.position, Quaternion.identity, null);
            }
            if (weapon.triggerActivationType == TriggerActivationType.DualWield && weapon.dualPrimaryAttachment != null)
            {
                EffectManager.SpawnEffect(newWeaponEffect, newWeapon.dualPrimaryAttachment.position, Quaternion.identity, null);
            }

            if (onChangeWeaponAnimation != null)
            {
                onChangeWeaponAnimation(newWeapon);
            }
        }

        // Muzzle light brightness is reset, and the weapon's own light texture, or the default
        // when it has none, is set on the hero's material.
        muzzleFlashLightStength = 0;

        // pass in the hero light texture for the muzzle flash shader.
        Texture2D flashLightTexture = (weapon.muzzleFlashHeroLight != null) ? weapon.muzzleFlashHeroLight : defaultMuzzleFlashHeroLight;
        Renderer.material.SetTexture(Constants.ShaderProperties.MuzzleLightTextureId, flashLightTexture);

        if (onChangeWeapon != null)
        {
            onChangeWeapon(weapon);
        }
    }
    public void DelayedExcitement(float delay)
    {
        // Calls Excitement by method name after the delay, so a rename of Excitement would
        // silently stop it.
        Invoke("Excitement", delay);
    }

    /// <summary>
    /// Excited Hero that plays the new weapon effect.
    /// </summary>
    public void Excitement()
    {
        Animator.SetTrigger(HeroAnimationHelper.Hash(HeroAnimationProperty.NewWeapon));
    }
    public void ScreamEmotion()
    {
        // These emotion methods forward straight to the matching HeroAudio sound calls.
        HeroAudio.OnScream();
    }
    public void OnEffortEmotion()
    {
        HeroAudio.OnEffort();
    }
    public void OnChickensEmotion()
    {
        HeroAudio.OnChickens();
    }
    public void OnSurpriseEmotion()
    {
        HeroAudio.OnSurprise();
    }

    /// <summary>
    /// Is the weapon hidden. Accessed by TrainingActivationTutorial.cs.
    /// </summary>
    /// <value>The weapon hidden.</value>
    public bool WeaponHidden
    {
        get
        {
            // With no weapon the hero counts as having a hidden weapon, and assigning the property
            // does nothing.
            if (weapon == null)
            {
                return true;
            }

            return weapon.Hidden;
        }
        set
        {
            if (weapon != null)
            {
                weapon.Hidden = value;
            }
        }
    }
    #endregion

    #region Grenade
    /// <summary>
    /// Bool indicating whether the grenade ability is enabled at this time.
    /// Determines whether the grenade icon may be displayed and the grenade button correspondingly.
    /// </summary>
    public bool CanThrowGrenade { get; set; }

    public Action onGrenadeActivated;
    public Action onGrenadeDeactivated;
    public Action onGrenadeProximity;
    /// <summary>
    /// Whether the grenade is currently activated (i.e. the grenade input has been touched once).
    /// </summary>
    public bool IsGrenadeActive
    {
        get
        {
            // A grenade is active exactly while an instance exists. ActiveWeapon therefore returns
            // the grenade, and Update routes input to it.
            return grenadeInstance != null;
        }
    }
    /// <summary>
    /// Called via animation message, it calls onGrenadeProximity action.
    /// </summary>
    public void GrenadeProximityWarning()
    {
        // Forwards to subscribers of onGrenadeProximity.
        if (onGrenadeProximity != null)
        {
            onGrenadeProximity();
        }
    }
    /// <summary>
    /// Grenade instance
    /// </summary>
    Weapon grenadeInstance;
    /// <summary>
    /// Instantiate a grenade and attach it to the hero's hand, start the grenade charge animation.
    /// </summary>
    public void ActivateGrenade()
    {
        // The grenade is spawned at the primary hand and its attachment is parented there with a
        // zero local pose. onFire plays the throw, and onProjectileLaunched cleans up through
        // OnThrowOver.
        ActionCallout.Dismiss(ActionCalloutText.Reload);
        // This runs before grenadeInstance is assigned, so the IsGrenadeActive check inside
        // TriggerAnimationState still sees any earlier grenade.
        TriggerAnimationState(HeroAnimationStates.GrenadeReady, 0, 0.2f);
        Transform primaryHand = GetPrimaryHand();
        grenadeInstance = Instantiate(grenadePrefab, primaryHand.position, primaryHand.rotation) as Weapon;
        grenadeInstance.primaryAttachment.parent = primaryHand;
        grenadeInstance.primaryAttachment.localPosition = Vector3.zero;
        grenadeInstance.primaryAttachment.localRotation = Quaternion.identity;
        grenadeInstance.onFire += OnThrowGrenade;
        grenadeInstance.onProjectileLaunched += OnThrowOver;
        ComboCounter.ResetComboTimer();
        if (onGrenadeActivated != null)
        {
            onGrenadeActivated();
        }
    }

    private void OnThrowGrenade()
    {
        // The instance may already have been cleared by DeactivateGrenade, in which case the throw
        // animation and events are skipped.
        if (grenadeInstance != null)
        {
            Objective.TriggerObjectiveEvent("HeroThrowGrenade", 1);
            TriggerAnimationState(HeroAnimationStates.GrenadeThrow, 0, 0.2f);
            if (onGrenadeThrow != null)
            {
                onGrenadeThrow();
            }
        }
    }

    public void OnThrowOver(Projectile grenade)
    {
        // Cleans up the held grenade before telling subscribers which projectile was released.
        DeactivateGrenade();
        if (onGrenadeReleased != null)
        {
            onGrenadeReleased(grenade);
        }
    }
    /// <summary>
    /// Deactivates grenade, changes back to default animations.
    /// </summary>
    public void DeactivateGrenade()
    {
        // The Animator grenade state is reset even when there is no instance, so this is safe to
        // call repeatedly.
        Animator.SetInteger(HeroAnimationHelper.Hash(HeroAnimationProperty.GrenadeState), (int)GrenadeStates.NoGrenade);
        if (grenadeInstance != null) // sometimes the grenade can be thrown before the grenade throwing has been completed causing some nullref
        {
            grenadeInstance.onFire -= OnThrowGrenade;
            grenadeInstance.onProjectileLaunched -= OnThrowOver;
            // The grenade is unparented from the hand before DestroyMe, then the reference is
            // cleared so IsGrenadeActive turns false.
            grenadeInstance.transform.parent = null;
            grenadeInstance.DestroyMe();
            grenadeInstance = null;

            if (onGrenadeDeactivated != null)
            {
                onGrenadeDeactivated();
            }
        }

    }

    #endregion

    #region Weapon Animation & Hands
    /// <summary>
    /// Targets come from UpdateHandAnimation. LateUpdate moves the values toward them at 5 per
    /// second; for example, going from 0 to 1 takes 0.2 s.
    /// </summary>
    float rightHandOpenTarget;
    float leftHandOpenTarget;
    float rightHandOpenValue;
    float leftHandOpenValue;

    /// <summary>
    /// Calculate which hand left or right, accounting for mirror, dualwield and sneaking
    /// </summary>
    int GetSwitchHands()
    {
        // Works as a parity count: each rule that applies adds one, and an odd total puts the
        // primary weapon in the left hand. Example: mirrored (1) plus HangPrimaryArm with a
        // two-handed weapon (2) is even, so the right hand is primary.
        int switchHands = 0;

        if (Mirror)
        {
            switchHands++;
        }

        if (WeaponAimState == WeaponAimState.MotorcycleSecondaryArm || WeaponAimState == WeaponAimState.HangSecondaryArm)
        {
            if (weapon != null && weapon.triggerActivationType != TriggerActivationType.TwoHanded)
            {
                switchHands++;
            }
        }

        if (WeaponAimState == WeaponAimState.HangPrimaryArm && weapon != null && weapon.triggerActivationType == TriggerActivationType.TwoHanded)
        {
            switchHands++;
        }

        return switchHands;
    }

    // What hand is this hero using based off the rules in GetSwitchHands
    Transform GetPrimaryHand()
    {
        Transform primaryHand = rightHand;
        // An odd switch count swaps to the left hand; GetSecondaryHand applies the mirror image of
        // this rule.
        if (GetSwitchHands() % 2 == 1)
        {
            primaryHand = leftHand;
        }

        return primaryHand;
    }

    // What hand is this hero using based off the rules in GetSwitchHands
    Transform GetSecondaryHand()
    {
        Transform secondaryHand = leftHand;
        if (GetSwitchHands() % 2 == 1)
        {
            secondaryHand = rightHand;
        }
        return secondaryHand;
    }

    /// <summary>
    /// Sets the weapon hands, e.g., in sneak, hold weapon with one hand.
    /// </summary>
    public void SetWeaponHands()
    {
        // Reattaches every weapon the hero holds (normal, override and grenade), since any of them
        // can be parented to the hands.
        if (normalWeapon != null)
        {
            SetWeaponHands(normalWeapon);
        }
        if (overrideWeapon != null)
        {
            SetWeaponHands(overrideWeapon);
        }
        if (grenadeInstance != null)
        {
            SetWeaponHands(grenadeInstance);
        }
    }
    
    public float WeaponScale
    {
        get
        {
            // Read from the current avatar; SetHeroAvatar also applies it to both hand scales.
            return currentAvatar.weaponScale;
        }
    }

    public Vector3 GetHelmetOffset(HeroAttachPointId attachPoint)
    {
        // The Head point uses the avatar's head offset, and every other attach point uses the
        // helmet offset.
        if (attachPoint == HeroAttachPointId.Head) {
            return currentAvatar.headOffset;
        } else {
            return currentAvatar.helmetOffset;
        }
    }
    public Vector3 GetJetpackRotationOffset() {
        return currentAvatar.jetpackRotationOffset;
    }
    /// <summary>
    /// Set hands for a certain weapon
    /// </summary>
    /// <param name="thisWeapon">The weapon we want to update hands for</param>
    public void SetWeaponHands(Weapon thisWeapon)
    {
        // Skipped outside play mode so that edit-time previews do not move weapons onto hands.
        if (!Application.isPlaying)
        {
            return;
        }

        Transform primaryHand = GetPrimaryHand();
        Transform secondaryHand = GetSecondaryHand();

        // Secondary-arm aim states switch off the weapon's secondary trigger; every other aim
        // state switches it on.
        if (WeaponAimState == WeaponAimState.MotorcycleSecondaryArm || WeaponAimState == WeaponAimState.HangSecondaryArm)
        {
            thisWeapon.SecondaryTriggerActive = false;
        }
        else
        {
            thisWeapon.SecondaryTriggerActive = true;
        }
        // After attaching, the hand open targets are recomputed, since they depend on which hand
        // children are active.
        thisWeapon.AttachToTransforms(primaryHand, secondaryHand, this);
        UpdateHandAnimation();
    }

    public void UpdateHandAnimation()
    {
        Transform primaryHand = GetPrimaryHand();
        Transform secondaryHand = GetSecondaryHand();

        // Check for active Weapon parts on primary hand
        bool primaryActive = false;
        // A hand holding any active child closes (target 0); an empty hand opens to HandsOpenMax.
        // The primary hand's result goes to the right-hand target.
        for (int i = 0; i < primaryHand.childCount; i++)
        {
            if (primaryHand.GetChild(i).gameObject.activeSelf)
            {
                primaryActive = true;
                break;
            }
        }

        if (primaryActive)
        {
            rightHandOpenTarget = 0;
        }
        else
        {
            rightHandOpenTarget = HandsOpenMax;
        }

        // Check for active weapon parts and item on secondary hand
        bool secondaryActive = false;
        // Same check for the secondary hand; its result goes to the left-hand target.
        for (int i = 0; i < secondaryHand.childCount; i++)
        {
            if (secondaryHand.GetChild(i).gameObject.activeSelf)
            {
                secondaryActive = true;
                break;
            }
        }

        // Assign values to target
        if (secondaryActive)
        {
            leftHandOpenTarget = 0;
        }
        else
        {
            leftHandOpenTarget = HandsOpenMax;
        }
    }

    #endregion

    #region Internal Unity Functions

    private void OnEnable()
    {
    }

    /// <summary>
    /// Found in Awake and replaced in SetHeroAvatar. It receives the mirror property block and the
    /// muzzle-light texture.
    /// </summary>
    public SkinnedMeshRenderer Renderer { get; private set; }
    HeroAvatar currentAvatar;
    private void Awake()
    {
        // Sets defaults before anything reads them. inverseShootingPoseTimeHeld is computed here:
        // 1 / 0.1 = 10.
        HandsOpenMax = 1;

        currentAvatar = defaultHeroAvatar;

        AttachOffsetTriggerScalar = 1;

        mirrorId = Shader.PropertyToID("_Mirror");

        mirrorBlock = new MaterialPropertyBlock();

        inverseShootingPoseTimeHeld = 1 / shootingPoseTimeHeld;

        // The controller and collisions stay off until Spawn or Respawn turns them on, so the hero
        // is not moved or hit before the level starts.
        controller.enabled = false;
        IsTriggerable = false;
        DeathTrigger = false;

        controller.detectCollisions = false;

        // Registers this instance as the one GetHero returns.
        heroInstance = this;

        IsKinematicChangedFrame = -1000;

        CameraTracking = true;

        IsTriggerable = true;

        // Casts the first eight enum values and looks each one up by its name. A missing point is
        // stored as null, and GetAttachPoint searches for it again later.
        for (int i = 0; i < 8; ++i)
        {
            HeroAttachPointId index = (HeroAttachPointId)i;
            heroAttachPoints.Add(index, TransformExtensions.FindChildRecursive(transform, index.ToString()));
        }

        // Replaces any inspector Animator with the child one and turns off foot stabilisation,
        // root motion and warnings. All movement comes from LateUpdate instead.
        Animator = GetComponentInChildren<Animator>();
        if (Animator != null)
        {
            Animator.stabilizeFeet = false;
            Animator.feetPivotActive = 0f;
            Animator.applyRootMotion = false;
            Animator.logWarnings = false;
        }

        ArmourController = GetComponent<HeroArmourController>();

        SetupShootable();

        Renderer = GetComponentInChildren<SkinnedMeshRenderer>();

        muzzleFlashLightStength = 0;

        // The weapon and aim layers start at zero weight until shooting raises them.
        Animator.SetLayerWeight(HeroAnimationHelper.Int(HeroAnimationLayers.Weapon), 0f);
        Animator.SetLayerWeight(HeroAnimationHelper.Int(HeroAnimationLayers.AimMixer), 0f);

        // Equips the loadout weapon without the change animation. This must come after Animator
        // and Renderer are set, because SetWeapon writes to both.
        UpdateWeapon(false);

        InheritGlobalMovement = false;
        // Both subscriptions are removed in OnDestroy.
        LoadoutManager.onWeaponChanged += UpdateWeapon;
        LevelController.onLevelStart += Spawn;
    }

    void SetupShootable()
    {
        // The targeting transform is aimOrigin. SetHeroAvatar calls this again after remapping
        // aimOrigin to the new avatar.
        Shootable = GetComponentInChildren<Shootable>();
        Shootable.TargetingTransform = aimOrigin;
    }

    public void UpdateWeapon(bool newWeaponAnimation)
    {
        // Takes the equipped loadout weapon. ChangeWeaponFromPrefab ignores it if the prefab is
        // unchanged.
        Weapon newWeaponPrefab = LoadoutManager.EquippedWeapon.ModifiedWeaponPrefab;
        // Change to the default weapon.
        ChangeWeaponFromPrefab(newWeaponPrefab, newWeaponAnimation);
    }

    /// <summary>
    /// A sign, +1 or -1, used as a multiplier for aim angles, the weapon mirror and the shader
    /// property.
    /// </summary>
    float mirror = 1f;

    // Is the hero mirroring.
    public bool Mirror
    {
        get { return mirror < 0; }
        set
        {
            // The Animator bool is written on every set, but OnMirrorChanged runs only when the
            // value actually flips.
            bool oldMirror = Mirror;
            if (value)
            {
                mirror = -1;
            }
            else
            {
                mirror = 1;
            }

            Animator.SetBool(
                HeroAnimationHelper.Hash(HeroAnimationProperty.Mirror),
                Mirror
            );

            if (oldMirror != Mirror)
            {
                OnMirrorChanged();
            }
        }
    }

    private int mirrorId;

    private MaterialPropertyBlock mirrorBlock;

    /// <summary>
    /// A nesting counter: each true adds one and each false subtracts one. Example: two enables and
    /// one disable leave Herotime true.
    /// </summary>
    private int herotime;

    private void OnMirrorChanged()
    {
        // Flipping the mirror changes the hand parity, so weapons are reattached. The shader
        // receives the sign through a property block on the renderer.
        SetWeaponHands();

        if (mirrorBlock != null)
        {
            mirrorBlock.SetFloat(mirrorId, mirror);
            Renderer.SetPropertyBlock(mirrorBlock);
        }

        if (weapon != null)
        {
            weapon.SetMirror(mirror);
        }
    }

    #region Shooting

    /// <summary>
    /// Counts down the shooting pose. Update sets it to 0.15 on a press and at least 0.1 while
    /// held.
    /// </summary>
    float shootingTimer;
    float muzzleFlashLightStength;
    /// <summary>
    /// Grace window for jumping. It is reset to jumpTimeout on every grounded frame and counted
    /// down in the air, so TryJump still works for 0.2 s after leaving a ledge.
    /// </summary>
    float jumpTimeoutTimer;
    float jumpTimeout = 0.2f;
    /// <summary>
    /// Set when reloadTimer drops below zero and consumed by StartReload or the cancel crossfade.
    /// </summary>
    bool triggerReload;
    /// <summary>
    /// Counts down once the shooting pose and reloadWait have expired. A negative value asks for a
    /// reload.
    /// </summary>
    float reloadTimer;
    /// <summary>
    /// Seconds airborne while not kinematic. It gates landing events in TriggerAnimationState and
    /// feeds the AirTime Animator float.
    /// </summary>
    float airTime;
    /// <summary>
    /// Set by TryJump; LateUpdate turns it into vertical velocity, calls Jump and clears it.
    /// </summary>
    bool jumpped;
    /// <summary>
    /// Extra hold, after firing, before the reload countdown starts. It also adds to the weapon
    /// layer weight.
    /// </summary>
    float reloadWait;
    /// <summary>
    /// Feet height on the last grounded or kinematic frame, used for landing sounds and the
    /// BelowLastGroundedHeight flag.
    /// </summary>
    float lastGroundedHeight;
    float maxHeight;
    Spline debugSpline;
    bool shootingLateUpdate;
    float recoil;
    float inverseShootingPoseTimeHeld = 1f;
    /// <summary>
    /// Pose durations in seconds: 0.1 while holding the trigger and 0.15 after a press. The reload
    /// delays are 0.5 normally and 0.1 once the weapon is empty.
    /// </summary>
    float shootingPoseTimeHeld = 0.1f;
    float shootingPoseTimePressed = 0.15f;
    float reloadDelay = 0.5f;
    float reloadDelayEmpty = 0.1f;

    /// <summary>
    /// Gets the targeting info for a given ray. Pass in your own ray to combine with GetShootableForRay().
    /// </summary>
    public TargetingInfo GetTargetingInfo(
        ref Ray aimRay,
        Weapon activeWeapon,
        bool autoAimEnabled = true,
        Rigidbody ignoreBody = null,
        Camera cam = null)
    {
        // Without a camera, the hero camera's node is used.
        if (cam == null)
        {
            cam = HeroCamera.Instance.cameraNode;
        }

        // Max range of the line to consider
        float maxCameraAimRange = 50f;

        // The default target lies 55 units along the ray when nothing is hit.
        float approximateAimPointDistance = maxCameraAimRange + 5f;
        Vector3 targetPoint = aimRay.GetPoint(approximateAimPointDistance);

        Shootable targetingShootable = null;

        // Now we raycast for long walls and immovable objects
        bool willHit = false;

        RaycastHit hitInfo;
        // First pass: a hit on the always-hit mask is a definite target. Second pass: a shootable
        // hit counts as willHit only if its layer is also in the auto-aim mask. With no hit at
        // all, the distance becomes infinite at the default point.
        if (Physics.Raycast(aimRay, out hitInfo, float.MaxValue, LayerManager.autoAimAlwaysHitLayerMask.layerMask))
        {
            // A hit on the ignored body is treated as no hit, with infinite distance, so any
            // sphere-cast candidate later counts as nearer.
            if (ignoreBody != null && ignoreBody == hitInfo.rigidbody)
            {
                hitInfo.distance = float.MaxValue;
                hitInfo.point = targetPoint;
            }
            else
            {
                willHit = true;
                targetPoint = hitInfo.point;
                targetingShootable = hitInfo.collider.GetComponent<Shootable>();
            }
        }
        else if (Physics.Raycast(aimRay, out hitInfo, float.MaxValue, LayerManager.heroShootableLayerMask.layerMask))
        {
            // An ignored body is treated as a far away hit so it doesn't need subtracting from the next result
            if (ignoreBody != null && ignoreBody == hitInfo.rigidbody)
            {
                hitInfo.distance = float.MaxValue;
                hitInfo.point = targetPoint;
            }
            else
            {
                // Activate auto-aim if the object we found is in the layer mask
                willHit = LayerMaskUtility.Contains(LayerManager.autoAimLayerMask.layerMask, hitInfo.collider.gameObject.layer);
                targetPoint = hitInfo.point;
                targetingShootable = hitInfo.collider.GetComponent<Shootable>();
            }
        }
        else
        {
            hitInfo.distance = float.MaxValue;
            hitInfo.point = targetPoint;
        }

        // Auto-Aim disabled...
        if (!autoAimEnabled)
        {
            // Without auto-aim, the ray is pointed at the raycast result and returned immediately.
            aimRay.direction = (targetPoint - aimRay.origin).normalized;
            return new TargetingInfo(targetPoint, targetingShootable, TargetPrediction);
        }

        if (debugShooting)
        {
            if (willHit)
            {
                Debug.DrawLine(aimRay.origin, targetPoint, Color.green, 10f);
            }
        }

        if (!willHit)
        {
            // The rest of this uses a couple of tricks:
            //  • Sphere casting along the aim ray with a radius scaled by platform and weapon
            //  • Using dot product to find what target you are angularly closest to, and colliding
            //    if that is angularly closer than the wall, forcing you to shoot in the right direction
            float aimRadius = autoAimRadius * platformAutoAimScalar;

            if (activeWeapon != null)
            {
                aimRadius *= activeWeapon.autoAimScalar;
                aimRadius += activeWeapon.autoAimAddition;
            }
            // A shared buffer, so results are only valid until the next cast that uses it, and the
            // number of hits is limited by its length.
            RaycastHit[] array = PhysicsNoAllocHelper.raycastResults;
            int hits = Physics.SphereCastNonAlloc(aimRay, aimRadius, array, float.MaxValue, LayerManager.autoAimLayerMask.layerMask);

            RaycastHit cachedHitInfo = new RaycastHit();
            bool foundClosest = false;
            float maxProj = float.MinValue;

            for (int i = 0; i < hits; i++)
            {
                if (ignoreBody != null && ignoreBody == array[i].rigidbody)
                {
                    // Ignore
                }
                else
                {
                    // Find the projection of this point onto the vector
                    Vector3 direction = (array[i].point - aimRay.origin).normalized;
                    // Keeps the candidate with the largest dot between the ray and the direction
                    // to the hit, which is the smallest angle off the aim line.
                    float proj = Vector3.Dot(aimRay.direction, direction);

                    if (proj > maxProj)
                    {
                        cachedHitInfo = array[i];
                        maxProj = proj;
                        foundClosest = true;
                    }
                }
            }

            // Now we compare the two possibilities:
            //  a) that we should target the wall right at the centre of the screen
            //  b) that the probably target is at the angle
            if (foundClosest && cachedHitInfo.distance < hitInfo.distance)
            {
                // The target is placed on the aim ray itself at the candidate's distance, not on
                // the candidate. Example: a candidate 10 units away off to the side moves the
                // target to 10 units along the ray.
                targetPoint = aimRay.GetPoint((cachedHitInfo.point - aimRay.origin).magnitude);
                targetingShootable = cachedHitInfo.collider.GetComponent<Shootable>();

                if (debugShooting)
                {
                    Debug.DrawLine(aimRay.origin, targetPoint, Color.blue, 10f);
                }
            }
            else
            {
                if (debugShooting)
                {
                    Debug.DrawLine(aimRay.origin, targetPoint, Color.red, 10f);
                }
            }

            // Apply autoaim without independent camera consideration
            aimRay.direction = (targetPoint - aimRay.origin).normalized;

            if (debugShooting)
            {
                Debug.DrawLine(aimRay.origin, targetPoint, Color.blue, 10f);
            }
        }

        // Every auto-aim path ends with the ray pointing at the final target point.
        aimRay.direction = (targetPoint - aimRay.origin).normalized;

        return new TargetingInfo(targetPoint, targetingShootable, TargetPrediction);
    }

    /// <summary>
    /// Does hero have herotime enabled.
    /// </summary>
    public bool Herotime
    {
        get
        {
            return herotime > 0;
        }
        set
        {
            if (value)
            {
                herotime++;
            }
            else
            {
                herotime--;
            }

            Animator.SetBool(HeroAnimationHelper.Hash(HeroAnimationProperty.Herotime), Herotime);
        }
    }

    public bool TryRoll()
    {
        // Blocked when the hero is non-interactable or dodging is disabled. A roll that starts
        // cancels the shooting pose.
        if (NonInteractable || DisableDodge)
        {
            return false;
        }

        if (CanRoll)
        {
            shootingTimer = 0f;
            Animator.SetTrigger(HeroAnimationHelper.Hash(HeroAnimationProperty.Roll));
            if (onRoll != null)
            {
                onRoll();
            }
            return true;
        }
        return false;
    }

    public bool TryJump()
    {
        if (NonInteractable)
        {
            return false;
        }

        if (CanJump && !DisableJump)
        {
            // Allowed while kinematic, grounded or inside the grace window. The actual lift is
            // applied in the next LateUpdate through jumpped.
            if (IsKinematic || Grounded || jumpTimeoutTimer > 0)
            {
                shootingTimer = 0f;

                Animator.SetTrigger(HeroAnimationHelper.Hash(HeroAnimationProperty.Jump));

                jumpped = true;
                return true;
            }
        }
        return false;
    }

    float aimingWeight = 0;
    float aimWeight
    {
        get
        {
            // AlwaysAim forces a reading of 1, but the setter still stores the value, which is
            // used again once AlwaysAim is off.
            if (AlwaysAim)
            {
                return 1;
            }
            return aimingWeight;
        }
        set
        {
            aimingWeight = value;
        }
    }

    void AimWeapon()
    {
        // Can only fire if there is an active weapon!
        if (ActiveWeapon != weapon)
        {
            return;
        }

        if ((weapon.primaryAttachment != null) && weapon.PrimaryTriggerActive)
        {
            Quaternion rot = Quaternion.LookRotation(GetGunPointingDirection(aimDirection), weapon.primaryAttachment.parent.up);
            weapon.primaryAttachment.rotation = rot;
        }
        if (weapon.dualPrimaryAttachment != null  && weapon.SecondaryTriggerActive)
        {
            Quaternion rot = Quaternion.LookRotation(GetGunPointingDirection(aimDirection), weapon.dualPrimaryAttachment.parent.up);
            weapon.dualPrimaryAttachment.rotation = rot;
        }
    }

    Weapon ActiveWeapon
    {
        get
        {
            // While a grenade is held, input and late updates go to the grenade instead of the
            // gun.
            if (!IsGrenadeActive)
            {
                return weapon;
            }
            else
            {
                return grenadeInstance;
            }
        }
    }

    /// <summary>
    /// Stored on firing so that LateUpdate can recompute aimDirection from where the hero stands
    /// after moving.
    /// </summary>
    Vector3 shootingTargetingPoint = Vector3.zero;
    #endregion

    #region Update
    /// <summary>
    /// Order matters: ground state and air time are updated first, input then becomes a fire
    /// decision, the weapon gets its trigger action, reload scheduling runs, and the muzzle light
    /// decays last.
    /// </summary>
    private void Update()
    {
        if (Grounded || IsKinematic)
        {
            // A landing sound plays when the last grounded height is more than 0.3 above the feet.
            // Example: 2.0 last grounded and now 1.5, and 2.0 > 1.8. The height is then reset so
            // it plays once.
            if (!IsKinematic && lastGroundedHeight > transform.position.y + 0.3f)
            {
                HeroAudio.OnLanded(controller.velocity.y);
            }
            maxHeight = 0;
            lastGroundedHeight = transform.position.y;
        }
        else
        {
            // Peak height reached above the last grounded height during the current airborne
            // stretch.
            maxHeight = Mathf.Max(maxHeight, transform.position.y - lastGroundedHeight);
        }

        Animator.SetBool(HeroAnimationHelper.Hash(HeroAnimationProperty.Grounded), Grounded);
        Animator.SetBool(HeroAnimationHelper.Hash(HeroAnimationProperty.BelowLastGroundedHeight), lastGroundedHeight > transform.position.y + 0.3f);

        // Editor debug keys.
        if (Application.isEditor)
        {
            if (followSpline != null)
            {
                debugSpline = followSpline;
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                if (currentState == HeroAnimationStates.ZeroG || currentState == HeroAnimationStates.ZeroGCover)
                {
                    TriggerAnimationState(HeroAnimationStates.ZeroG, 0f, 0.2f);
                    followSpline = debugSpline;
                }
                else
                {
                    TriggerAnimationState(HeroAnimationStates.Run, 0f, 0.2f);
                    followSpline = debugSpline;
                }
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                ArmourController.Damage();
            }

            if (Input.GetKeyDown(KeyCode.Clear))
            {
                // Restart
                UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            }
            if (Input.GetKeyDown(KeyCode.G) && !IsGrenadeActive && CanThrowGrenade)
            {
                ActivateGrenade();
            }
            if (Input.GetKeyDown(KeyCode.T))
            {
                if (HeroAnimationHelper.ToggleBool(Animator, HeroAnimationHelper.Hash(HeroAnimationProperty.Herotime)))
                {
                    TimeController.BlendToTimeScale(0.5f, 0.3f);
                }
                else
                {
                    TimeController.BlendToTimeScale(1f, 0.3f);
                }
            }
            if (Input.GetKeyDown(KeyCode.I))
            {
                GetComponent<HeroArmourController>().Invincible = !GetComponent<HeroArmourController>().Invincible;
            }
            if (Input.GetKeyDown(KeyCode.H))
            {
                if (!IsAlive)
                {
                    HeroMovementStateTrigger.TriggerCheckpoint(true);
                }
                ArmourController.AddLowestLayerArmour();
            }
            if (Input.GetKeyDown(KeyCode.P))
            {
                debugSpeedZero = !debugSpeedZero;
            }
        }

        if (!IsKinematic && !Grounded)
        {
            // Air time grows only while airborne and not kinematic. Any other frame resets it and
            // records the grounded aim position.
            airTime += Time.deltaTime;
        }
        else
        {
            airTime = 0;
            lastGroundedAimPosition = aimOrigin.position;
        }

        Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.AirTime), airTime);

        var activeWeapon = ActiveWeapon;
        bool fired = false;

        if (CanJump)
        {
            // With jumping allowed, W, exactly two touches or the right mouse button jump;
            // otherwise S rolls; otherwise shooting becomes a candidate. fired here means only a
            // candidate for firing.
            if (Input.GetKeyDown(KeyCode.W) || InputManager.inputData.Count == 2 || Input.GetMouseButton(1))
            {
                TryJump();
            }
            else if (CanRoll && Input.GetKeyDown(KeyCode.S))
            {
                TryRoll();
            }
            else if (CanShoot)
            {
                // The weapon may fire unless it is reloading with no ammo. Example: reloading with
                // zero rounds gives no fire.
                if (!activeWeapon.Reloading || activeWeapon.HasAmmo())
                fired = true;
            }
        }
        else if (CanRoll && Input.GetKeyDown(KeyCode.S))
        {
            TryRoll();
        }
        else if (CanShoot)
        {
            // You cannot fire while reloading
            if (!activeWeapon.Reloading || activeWeapon.HasAmmo())
                fired = true;
        }

        List<InputData> inputData = InputManager.inputData;

        // Firing needs at least one unprocessed input; otherwise the candidate is dropped.
        if (fired && inputData.Count > 0 && !inputData[0].processed)
        {
            if (!activeWeapon.CanAim())
                fired = false;

            // Once the pose has expired, a jump or roll in progress blocks firing. The exception
            // is a trigger-released weapon whose touch has not ended yet, which keeps firing.
            if (shootingTimer <= 0f)
            {
                if (CanJump)
                {
                    if (HeroActiveJump.Processing)
                    {
                        if (activeWeapon.triggerType != TriggerType.TriggerReleased || inputData[0].phase == TouchPhase.Ended)
                        {
                            fired = false;
                        }
                    }
                }

                if (CanRoll)
                {
                    if (HeroActiveRoll.Processing)
                    {
                        if (activeWeapon.triggerType != TriggerType.TriggerReleased || inputData[0].phase == TouchPhase.Ended)
                        {
                            fired = false;
                        }
                    }
                }
            }
        }
        else
        {
            fired = false;
        }

        if (NonInteractable)
        {
            fired = false;
        }

        // Subtracts the larger of the scaled and real frame time so that slow motion does not
        // stretch the pose. Example: at time scale 0.5 and 60 fps, 0.0167 is used instead of
        // 0.0083.
        shootingTimer -= Mathf.Max(TimeController.deltaTime, TimeController.deltaRealtime);
        bool heroShotThisFrame = false;

        if (fired)
        {
            heroShotThisFrame = true;
            if (IsReloading)
            {
                // Shooting cancels a reload in progress.
                CancelReload();
            }

            // Two rays from the touch: the camera-node ray gets auto-aim for the shot, and the
            // aim-camera ray without auto-aim gives the scope zoom target.
            Ray autoAimRay = HeroCamera.Instance.cameraNode.ScreenPointToRay(inputData[0].position);
            TargetingInfo targetingInfo = GetTargetingInfo(ref autoAimRay, activeWeapon);

            Ray aimRay = HeroCamera.Instance.aimCamera.ScreenPointToRay(inputData[0].position);
            TargetingInfo actualTargetingInfo = GetTargetingInfo(ref aimRay, activeWeapon, false, null, HeroCamera.Instance.aimCamera);

            shootingLateUpdate = true;

            // This finds the direction (normalized vector) from the aim origin to the target point
            shootingTargetingPoint = targetingInfo.targetPoint;
            // Aims from 0.65 above aimOrigin here. LateUpdate later recomputes the direction from
            // aimOrigin itself.
            aimDirection = (targetingInfo.targetPoint - (aimOrigin.position + new Vector3(0f, 0.65f, 0f))).normalized;

            // This is the angular offset of the aimCameraEndPoint above the forward direction
            float aimTiltAngleVertical = Vector3.Dot(rootNode.up, aimDirection);

            // This is the aimDirection projected along the vector orthogonal to the up axis
            Vector3 aimDirectionXZProjection = aimDirection;
            aimDirectionXZProjection.y = 0;
            aimDirectionXZProjection = aimDirectionXZProjection.normalized;

            // The weapon's extra yaw applies only when adjustAimAngle is above 1, and its sign
            // follows the mirror.
            if (activeWeapon.adjustAimAngle > 1)
            {
                aimDirectionXZProjection =
                    Quaternion.Euler(0, activeWeapon.adjustAimAngle * mirror, 0) *
                    aimDirectionXZProjection;
            }
            // One minus the cosine of the yaw, signed by side. Example: 90 degrees right gives 1,
            // straight ahead 0, 60 degrees left gives -0.5; the result is then flipped when
            // mirrored.
            float aimTiltAngleHorizontal = (1 - Vector3.Dot(transform.forward, aimDirectionXZProjection)) * Mathf.Sign(Vector3.Dot(transform.right, aimDirectionXZProjection));
            aimTiltAngleHorizontal *= mirror;

            aimWeight = 1f;

            if (!debugDisableGunAnimation)
            {
                Animator.SetLayerWeight(HeroAnimationHelper.Int(HeroAnimationLayers.Weapon), GetWeaponLayerWeight());
            }
            if (!debugDisableAim)
            {
                Animator.SetLayerWeight(HeroAnimationHelper.Int(HeroAnimationLayers.AimMixer), aimWeight);

                Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.AimHorizontal), aimTiltAngleHorizontal);
                // Recoil set by OnWeaponFired is added on top of the vertical aim.
                Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.AimVertical), aimTiltAngleVertical + recoil);
            }

            TriggerAction triggerState = TriggerAction.Held;

            // Change the triggerState to pressed if the weapon has been released or just started shooting
            if (inputData[0].phase == TouchPhase.Began || activeWeapon.TriggerAction == TriggerAction.Released)
            {
                triggerState = TriggerAction.Pressed;
            }
            else if (inputData[0].phase == TouchPhase.Ended)
            {
                // Released
                triggerState = TriggerAction.Released;
            }

            if (inputData[0].wasTap && weapon.automatic)
            {
                automaticWeaponTutorialTrigger++;
            }

            // This controls how long the shooting pose is shown for after firing...
            if (triggerState == TriggerAction.Pressed)
            {
                shootingTimer = shootingPoseTimePressed;
            }
            else
            {
                shootingTimer = Mathf.Max(shootingPoseTimeHeld, shootingTimer);
            }
            Animator.SetBool(HeroAnimationHelper.Hash(HeroAnimationProperty.Shooting), shootingTimer > 0);
            Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.ShootingFloat), shootingTimer * inverseShootingPoseTimeHeld);

            if (triggerState == TriggerAction.Pressed)
            {
                // Each press restarts the Aim state on the weapon layer from its first frame.
                Animator.Play(HeroAnimationHelper.Hash(HeroAnimationStates.Aim), HeroAnimationHelper.Int(HeroAnimationLayers.Weapon), 0f);

                Animator.SetTrigger(HeroAnimationHelper.Hash(HeroAnimationProperty.Aim));
            }
            bool weaponWillFire = false;

            if (activeWeapon.WillFire(triggerState) && activeWeapon.HasAmmo())
            {
                weaponWillFire = true;
            }

            // Need to take parallax into account when gun is firing at something very close to the camera
            Vector3 heroAimOffset = transform.position - HeroCamera.Instance.cameraNode.transform.position; // Distance from where aimRay starts, to the hero centre
            
            // Foreshortening applies only when the ray runs roughly toward the hero's side.
            // Example: target 20 away and hero 8 away gives (20 - 8) * 0.33 = 3.96, so the target
            // is pulled back 3.96 along the ray (at most 10).
            if (activeWeapon.foreshortenAiming)
            {
                // We're only interested (for now) in foreshortening the aim if the crosshair is going behind, i.e.
                // if it's between us and our target
                if (Vector3.Dot(autoAimRay.direction.normalized, heroAimOffset.normalized) > 0)
                {
                    // Now adjust for camera parallax effect
                    Vector3 towardsShootable = (targetingInfo.targetPoint - autoAimRay.origin);

                    // The arbitrary number is how quick this foreshortening should happen
                    float foreshortenBy = Mathf.Clamp((towardsShootable.magnitude - heroAimOffset.magnitude) * 0.33f, 0, 10);

                    targetingInfo.targetPoint = targetingInfo.targetPoint - autoAimRay.direction.normalized * foreshortenBy;
                    targetingInfo.targetPointOffset = targetingInfo.targetPointOffset - autoAimRay.direction.normalized * foreshortenBy;
                }
            }

            // Scope zoom happens only with no weapon aim state and outside the listed gameplay
            // states. Otherwise zoom stops. Herotime weapons slow time to half while zoomed.
            if (weaponAimState == WeaponAimState.NoAim && gamePlayState != HeroGamePlayState.RunNGun && gamePlayState != HeroGamePlayState.Vehicle && gamePlayState != HeroGamePlayState.Climbing && gamePlayState != HeroGamePlayState.Podium && gamePlayState != HeroGamePlayState.Revive)
            {
                CameraZoom.SetZoomTarget(actualTargetingInfo.targetPoint, weapon.ScopeZoom, weapon.ScopeTime, weapon.ScopeCanMove);

                if (weapon.heroTime)
                {
                    TimeController.BlendToTimeScale(0.5f, 0.3f);
                }
            }
            else
            {
                CameraZoom.StopZoom();

                if (weapon.heroTime)
                {
                    TimeController.BlendToTimeScale(1f, 0.3f);
                }
            }

            // Reload waits at least 0.15 after a shot, and not at all once the weapon is empty.
            reloadWait = Mathf.Max(shootingTimer, 0.15f);
            if (!weapon.HasAmmo())
            {
                // If the gun doesn't have ammo, its just gonna switch anyway so don't wait.
                reloadWait = 0;
            }

            if (triggerState == TriggerAction.Pressed)
            {
                // Hand open targets are recomputed after a press or release, because they follow
                // which hand children are active at that moment.
                Crosshair.Show();

                activeWeapon.OnTriggerPressed(autoAimRay, targetingInfo);
                UpdateHandAnimation();
            }
            else if (triggerState == TriggerAction.Released)
            {
                activeWeapon.OnTriggerReleased(autoAimRay, targetingInfo);
                UpdateHandAnimation();
            }
            else
            {
                activeWeapon.OnTriggerHeld(autoAimRay, targetingInfo);
            }

            // After a shot from a finite-ammo weapon: reloadTimer = max(1/rate, delay) -
            // (animation length / reload speed) * complete percent. Example: 10 rounds/s, delay
            // 0.5, a 2 s animation at speed 1 and percent 0.5 give 0.5 - 1 = -0.5, so the reload
            // starts as soon as reloadWait runs out.
            if (weaponWillFire && !weapon.infiniteAmmo)
            {
                triggerReload = false;
                float reloadDelay = this.reloadDelay;

                // Once out of ammo, the grace period after the last shot before reloading is shorter
                if (weapon.HasAmmo())
                {
                    reloadDelay = this.reloadDelay;
                }
                else
                {
                    reloadDelay = this.reloadDelayEmpty;
                }

                if (weapon.reloadAnimation != null)
                {

                    reloadTimer = Mathf.Max(1 / weapon.bulletsPerSecond, reloadDelay) - (weapon.reloadAnimation.length / activeWeapon.reloadSpeed) * ReloadAnimationState.reloadCompletePercent;
                }
                else
                {
                    reloadTimer =  0;
                }
            }

            // Check for grenade's OnAim state
            if (triggerState == TriggerAction.Pressed && grenadeInstance != null && onGrenadeAim != null)
            {
                onGrenadeAim();
            }

        }
        else
        {
            // If the weapon was released then let it finish its actions.
            if (activeWeapon.TriggerAction != TriggerAction.Released)
            {
                activeWeapon.OnCancelTrigger();
            }
            activeWeapon.OnTriggerIdle();

            // The aiming pose is active for the pressedTime.
            shootingTimer = Mathf.Clamp(shootingTimer, 0, shootingPoseTimePressed);
            Animator.SetBool(HeroAnimationHelper.Hash(HeroAnimationProperty.Shooting), shootingTimer > 0);

            Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.ShootingFloat), shootingTimer * inverseShootingPoseTimeHeld);

            if (activeWeapon.instantDescope)
            {
                CameraZoom.StopZoom();
                if (weapon.heroTime)
                {
                    TimeController.BlendToTimeScale(1f, 0.3f);
                }
            }

            // When the pose ends, or the weapon is empty with 0.1 or less left, the aim weight
            // falls at 1 / max(0.1, AttachOffsetBlendTime) per second. For example, a blend time
            // of 0 gives 10 per second, so 0.1 s. reloadWait shrinks at the weapon's reload speed.
            if (shootingTimer <= 0 || (!weapon.HasAmmo() && shootingTimer <= shootingPoseTimeHeld))
            {

                if (!activeWeapon.instantDescope)
                {
                    CameraZoom.StopZoom();
                    if (weapon.heroTime)
                    {
                        TimeController.BlendToTimeScale(1f, 0.3f);
                    }
                }

                aimWeight -= Time.deltaTime * (1 / Mathf.Max(0.1f, AttachOffsetBlendTime));
                aimWeight = Mathf.Clamp(aimWeight, 0f, 1f);

                reloadWait -= Time.deltaTime * weapon.reloadSpeed;
                reloadWait = Mathf.Clamp(reloadWait, 0f, 1f);
            }

            if (!debugDisableGunAnimation)
            {
                Animator.SetLayerWeight(HeroAnimationHelper.Int(HeroAnimationLayers.Weapon), GetWeaponLayerWeight());
            }
            if (!debugDisableAim)
            {
                Animator.SetLayerWeight(HeroAnimationHelper.Int(HeroAnimationLayers.AimMixer), aimWeight);
            }
        }

        // Interpolate towards 0
        recoil = Mathf.MoveTowards(recoil, 0, Time.deltaTime * 10f);

        // The reload countdown runs only while not reloading, not already triggered, and once the
        // post-shot wait is over.
        if (!IsReloading && !triggerReload && (reloadWait <= 0))
        {
            reloadTimer -= Mathf.Max(TimeController.deltaTime, TimeController.deltaRealtime);
            if (reloadTimer < 0f)
            {
                triggerReload = true;
            }
        }

        bool canWeaponReload = true;
        
        // Blocked for a hidden weapon, one that cannot reload, a hero that cannot reload, or a
        // reload already running.
        if (weapon.Hidden || !weapon.CanReload() || !CanReload || IsReloading)
        {
            canWeaponReload = false;
        }
        // Don't take into account shooting this frame so we don't miss a reload for earlier when the reload timer expired.
        if (canWeaponReload && !heroShotThisFrame && triggerReload)
        {
            StartReload();
        }
        else if (!heroShotThisFrame && triggerReload)
        {
            // A requested reload that cannot start is dropped, and the weapon layer crossfades
            // back to idle.
            triggerReload = false;
            // Cancel the reload on crossfade
            Animator.CrossFade(
                HeroAnimationHelper.Hash(HeroAnimationStates.WeaponIdle), // new state
                0.1f, // transition duration
                (int)HeroAnimationLayers.Weapon // layer
            );
        }

        // OnWeaponFired sets the light to 1, and it fades at 10 per second, so it lasts 0.1 s. It
        // is written to the shared material, so everything using it sees the change.
        muzzleFlashLightStength = Mathf.MoveTowards(muzzleFlashLightStength, 0, Time.deltaTime * 10);

        Renderer.sharedMaterial.SetFloat(Constants.ShaderProperties.MuzzleLightStengthId, muzzleFlashLightStength);
    }
    #endregion
    private float GetWeaponLayerWeight()
    {
        // Zero for the no-aim and grenade-aim states, full while reloading, and otherwise aim plus
        // reload wait. Example: 0.4 + 0.15 gives 0.55, capped at 1.
        if (weaponAimState == WeaponAimState.NoAim || weaponAimState == WeaponAimState.GrenadeAim)
        {
            return 0f;
        }

        if (IsReloading)
        {
            return 1f;
        }
        else
        {
            return Mathf.Clamp(aimWeight + reloadWait, 0, 1);
        }
    }

    /// <summary>
    /// The current aim vector of the weapon
    /// </summary>
    // If you need to access you should be using the aimRay which will include additional properties like autoAim
    Vector3 aimDirection = Vector3.forward;

    /// <summary>
    /// Get the Gun's pointing direction for a target direction.
    /// </summary>
    private Vector3 GetGunPointingDirection(Vector3 targetDirection)
    {
        // Returns the target direction unchanged.
        return targetDirection;
    }

    private void OnPreWeaponFired(WeaponProjectileInfo projectileInfo)
    {
    }

    private void OnWeaponFired(Projectile projectile)
    {
        // Example: a weapon recoil scalar of 1 gives 0.7 of recoil on the vertical aim, which then
        // decays in Update.
        recoil = weapon.heroAnimationRecoilScalar * globalRecailScalar;

        muzzleFlashLightStength = 1;

        if (onShoot != null)
        {
            onShoot();
        }
    }

    private void OnWeaponDryFire()
    {
        if (onDryFire != null)
        {
            onDryFire();
        }
    }

    public void StartReload()
    {
        // Clears the request and the cancel flag, stamps the reload frame and zeroes reloadTimer,
        // then starts the weapon layer's reload crossfade over 0.25 s.
        triggerReload = false;
        ReloadCancelled = false;

        IsReloading = true;

        // Open hands up
        leftHandOpenTarget = 0f;
        rightHandOpenTarget = 0f;

        // Update the animation state as soon as the weapon layer allows it
        ReloadStateFrame = Time.frameCount;

        // Don't reload again until we have reloaded..
        reloadTimer = 0f;

        Animator.SetLayerWeight(HeroAnimationHelper.Int(HeroAnimationLayers.Weapon), GetWeaponLayerWeight());

        // Trigger
        Animator.SetTrigger(HeroAnimationHelper.Hash(HeroAnimationProperty.Reload));

        Animator.CrossFade(
            HeroAnimationHelper.Hash(HeroAnimationStates.Reload), // new state
            0.25f, // transition duration
            (int)HeroAnimationLayers.Weapon // layer
        );

        weapon.StartReload();
    }

    public void CompleteReload()
    {
        // A cancelled reload skips ending it. Otherwise, if ammo is still below max, another
        // reload is requested 0.01 s later.
        if (!ReloadCancelled)
        {
            weapon.EndReload();

            if (weapon.Ammo < weapon.ammoMax)
            {
                reloadTimer = 0.01f;
            }

            // Outside tutorial levels, an automatic weapon runs the tutorial check and resets the
            // tap counter.
            if (!TutorialManager.TutorialLevelActive && weapon.automatic)
            {
                AutomaticWeaponTutorial();
                // Trigger for next reload does not happen this tutorial.
                automaticWeaponTutorialTrigger = 0;
            }

            IsReloading = false;

            UpdateHandAnimation();
            Objective.TriggerObjectiveEvent("HeroReload", 1);

        }

        // The cancel flag and the reload callout are cleared whether or not the reload completed.
        ReloadCancelled = false;

        ActionCallout.Dismiss(ActionCalloutText.Reload);
    }


    /// <summary>
    /// Ends the reload aniamtion .
    /// </summary>
    public void EndReloadAniamtion()
    {
        Animator.SetTrigger(HeroAnimationHelper.Hash(HeroAnimationProperty.ReloadFinished));
    }

    public void CancelReload()
    {
        // The flag makes IsReloading read false immediately, even before LateUpdate clears the
        // stamp.
        ReloadCancelled = true;

        Animator.SetTrigger(HeroAnimationHelper.Hash(HeroAnimationProperty.ReloadFinished));
        weapon.CancelReload();
    }

    private void AutomaticWeaponTutorial()
    {
        // Shows the tutorial once, after three or more automatic taps and only if it is not
        // already unlocked. It pauses the game while the bubble is up.
        if (automaticWeaponTutorialTrigger > 2 && !UnlockablesManager.IsUnlocked("TUTORIAL_WEAPON_AUTOMATIC"))
        {
            // The unlock is here to stop the tutorial being displayed again as there is no other check for it
            TutorialManager.MarkTutorialStart("TUTORIAL_WEAPON_AUTOMATIC");

            SpeechBubble autoWeaponTutorial = Instantiate(tutorialPopup) as SpeechBubble;
            autoWeaponTutorial.pauseGame = true;
            autoWeaponTutorial.Show("ID_TUTORIAL_WEAPON_AUTOMATIC",
                                    bubblePosition,
                                    false,
                                    SpeechBubbleTagPosition.Right,
                                    SpeechBubbleTagPosition.Right,
                                    PopupAvatarType.Default,
                                    0.5f,
                                    true,
                                    false,
                                    1);

            TutorialManager.MarkTutorialComplete("TUTORIAL_WEAPON_AUTOMATIC");
        }
    }
    /// <summary>
    /// A dirty trick to play sounds from the animation
    /// </summary>
    public void OnFootstep(int index)
    {
        if (onFootstep != null)
        {
            // Footstep events pass through only while grounded or kinematic, so steps from
            // animations played in mid-air stay silent.
            if (Grounded || IsKinematic)
            {
                onFootstep(index);
            }
        }
    }

    void OnTriggerEnter(Collider trigger)
    {
        // Entering an audio area trigger switches the hero's environment sound set.
        var area = trigger.GetComponent<ProxyHeroAudio>();
        if (area != null)
        {
            HeroAudio.SetEnvironmentAudio(area.heroAudio);
        }
    }


    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Hits against the same collider as last time are ignored, so triggers and audio run once
        // per new collider touched.
        if (lastHeroHitCollider == hit.collider)
        {
            return;
        }

        lastHeroHitCollider = hit.collider;

        HeroEnvironmentTrigger envTrigger = hit.collider.GetComponent<HeroEnvironmentTrigger>();

        if (envTrigger != null)
        {
            envTrigger.OnControllerColliderEnter(controller);
        }

        var area = hit.collider.GetComponent<ProxyHeroAudio>();
        if (area != null)
        {
            HeroAudio.SetEnvironmentAudio(area.heroAudio);
        }

        var body = hit.collider.attachedRigidbody;

        // Only push non kinematic bodies
        if (body == null || body.isKinematic)
        {
            return;
        }

        // We dont want to push objects below us
        if (hit.moveDirection.y < -0.3f)
        {
            return;
        }

        // Calculate push direction from move direction,
        // we only push objects to the sides never up and down
        Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);

        // Apply the push
        body.velocity = pushDir * pushPower;
    }

    private void Move(Vector3 movement)
    {
        // With an active controller, the Velocity Animator float is the horizontal speed, or 1
        // when forced; otherwise the transform is shifted directly.
        if (gameObject.activeInHierarchy && controller.enabled)
        {
            controller.Move(movement);
            Vector3 playerVelocity = controller.velocity;
            playerVelocity.y = 0;
            if (this.IgnoreZeroVelocity || debugSpeedZero)
            {
                Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.Velocity), 1f);
            }
            else
            {
                Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.Velocity), playerVelocity.magnitude);
            }
        }
        else
        {
            transform.position += movement;
        }

        // Running distance is reported as an objective only while alive in RunNGun.
        if (IsAlive && gamePlayState == HeroGamePlayState.RunNGun)
        {
            Objective.TriggerObjectiveEvent("HeroRunDistance", movement.magnitude);
        }
    }

    private void LateUpdate()
    {
        // Skipped while paused, since every step below divides or scales by frame time.
        if (Time.deltaTime <= 0)
        {
            return;
        }

        // Repoints the aim at the stored target from the hero's position after this frame's
        // animation.
        if (shootingLateUpdate)
        {
            // Recalculate the aim direction to take moving the hero into consideration
            shootingLateUpdate = false;
            aimDirection = (shootingTargetingPoint - aimOrigin.position).normalized;
        }

        var activeWeapon = ActiveWeapon;

        // The weapon's own late update runs before the attachments are rotated here.
        activeWeapon.WeaponLateUpdate();

        if (activeWeapon.lookAtTarget && !debugDisableGunRotation)
        {
            if ((activeWeapon.primaryAttachment != null) && activeWeapon.PrimaryTriggerActive)
            {
                // The Gun's parent is the hand, but this is assigned in Weapon.cs late update.
                activeWeapon.primaryAttachment.localRotation = Quaternion.identity; // Note: If another anim overrides rotation make it additive.
                // Local rotation is reset, then turned toward the aim direction by aimWeight, so a
                // weight of 0 leaves the hand's pose and 1 aims fully.
                activeWeapon.primaryAttachment.rotation = Quaternion.Slerp(activeWeapon.primaryAttachment.rotation, Quaternion.LookRotation(GetGunPointingDirection(aimDirection), activeWeapon.primaryAttachment.parent.up), aimWeight);
            }

            if ((activeWeapon.dualPrimaryAttachment != null) && activeWeapon.SecondaryTriggerActive)
            {
                // The Gun's parent is the hand, but this is assigned in Weapon.cs late update.
                activeWeapon.dualPrimaryAttachment.localRotation = Quaternion.identity; // Note: If another anim overrides rotation make it additive.
                activeWeapon.dualPrimaryAttachment.rotation = Quaternion.Slerp(activeWeapon.dualPrimaryAttachment.rotation, Quaternion.LookRotation(GetGunPointingDirection(aimDirection), activeWeapon.dualPrimaryAttachment.parent.up), aimWeight);
            }
        }

        bool timeBombTriggered = gamePlayState == HeroGamePlayState.RunNGun && !NonInteractable;

        // The time bomb timer runs only while in RunNGun and interactable; leaving that state
        // tallies its score.
        if (TimeBombTimer.IsActive && !timeBombTriggered)
        {
            TimeBombTimer.TallyTimerScore();
        }
        else if (timeBombTriggered && !TimeBombTimer.IsActive)
        {
            TimeBombTimer.StartTimer();
        }

        // Example: a gravity scale of 0.2 gives a multiplier of 0.6, and 1 gives 1.
        Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.MoonSpeedMultiplier), (1f + PhysicsManager.GravityScale) * 0.5f);

        // Check what frame the hero state was determined to be this frame.
        int lastFrame = Time.frameCount - 1;

        // See if we changed state last frame
        bool lastInCover = InCover;
        // States are stamped with frame numbers and must be re-stamped every frame. Example: on
        // frame 100 a stamp of 99 means in cover, while 98 does not.
        InCover = CoverStateFrame >= lastFrame;
        bool lastInDodging = IsDodging;
        IsDodging = DodgeStateFrame >= lastFrame;

        // Uses the enemy aim position, with a viewport margin of 0.1 on each axis.
        IsOnScreen = CameraExtensions.WorldPointInViewport(HeroCamera.Instance.aimCamera, EnemyAimPosition, Vector2.one * 0.1f);

        leftHandOpenValue = Mathf.MoveTowards(leftHandOpenValue, leftHandOpenTarget, Time.deltaTime * 5f);
        rightHandOpenValue = Mathf.MoveTowards(rightHandOpenValue, rightHandOpenTarget, Time.deltaTime * 5f);

        // Check tweens
        if (!lastInCover && InCover)
        {
            canCloseShave = true;

            CoverTime = Time.time;
            if (onEnterCover != null)
            {
                onEnterCover();
            }
        }

        if (!lastInDodging && IsDodging)
        {
            canCloseShave = true;

            DodgeTime = Time.time;
        }

        IsReloading = ReloadStateFrame >= lastFrame;

        float speed = Speed;

        if (debugSpeedZero)
        {
            speed = 0;
        }

        // Calculate velocity

        Vector3 velocity = Vector3.zero;
        // Free movement defaults to world +X; a kinematic hero faces its own forward instead.
        Vector3 forwardDirection = Vector3.right;
        Vector3 forwardRotation = Vector3.right;
        Vector3 upDirection = Vector3.up;

        if (IsKinematic)
        {
            forwardDirection = transform.forward;
            forwardRotation = transform.forward;
        }

        Vector3 followingPostion = transform.position;

        if (AttachedToTransform != null)
        {
            followingPostion = AttachedToTransform.position;
        }

        if (PlaceOnGround)
        {
            // Sphere-casts 10 units down from the controller centre. It keeps the nearest
            // non-trigger hit with positive distance, and its height becomes the following height.
            float closestDistance = float.MaxValue;
            int closestIndex = -1;

            // Sphere cast handles fall through world so is better than a raycast
            RaycastHit[] array = PhysicsNoAllocHelper.raycastResults;
            int hits = Physics.SphereCastNonAlloc(transform.TransformVector(controller.center) + followingPostion, controller.radius - 0.1f,
                                     Vector3.down, array, 10, LayerManager.GetGroundLayerMask());

            for (int i = 0; i < hits; ++i)
            {
                if (controller != array[i].collider && array[i].distance > 0 && array[i].collider.isTrigger == false && array[i].distance < closestDistance)
                {
                    closestIndex = i;
                    closestDistance = array[i].distance;
                    followingPostion.y = array[i].point.y;
                }
            }

            // With AttachToGround, the hero is parented to the nearest ground hit so it rides on
            // moving platforms.
            if (AttachToGround && closestIndex >= 0)
            {
                transform.SetParent(array[closestIndex].transform, true);
            }
        }

        // InverseLerp runs from 1 to 0 over the blend, so this goes from 0 to 1. Example: blend
        // time 0.5, changed at 10 and now 10.25, gives 0.5. A blend time of 0 gives 1 at once.
        float attachOffsetBlendPercent = 1 - Mathf.InverseLerp(attachOffsetChangedTime + AttachOffsetBlendTime, attachOffsetChangedTime, Time.time);

        attachOffsetBlended = Vector3.Lerp(lastAttachOffset, attachOffset, attachOffsetBlendPercent) * AttachOffsetTriggerScalar;

        // The offset moves only the animated body, not the controller.
        Animator.transform.localPosition = attachOffsetBlended;

        if (AttachedToTransform != null)
        {
            Vector3 movementPosition = AttachedToTransform.position;

            // We still need to calculate the height offset so we don't end up using the followPosition when 'OnGround' is true
            // and then blend into being Attached
            if (PlaceOnGround)
            {
                // On the ground, the attach target takes the ground height instead of the attach
                // point's height.
                movementPosition.y = followingPostion.y;
            }

            if (HeroSpeedState == HeroSpeedState.LadderClimb || HeroSpeedState == HeroSpeedState.LadderStopped)
            {
                // Ladder speed climbs the offset each frame; LadderStopped has speed 0, so it
                // holds its height.
                climbOffset.y += speed * Time.deltaTime;
            }
            else
            {
                climbOffset = Vector3.zero;
            }

            // Example: starting 1 unit behind the point with a 0.5 s blend, 0.25 s later the
            // offset is 0.5.
            float blend = 1 - Mathf.InverseLerp(attachTime + AttachedPositionBlendTime, attachTime, Time.time);

            Vector3 attachPointBlend = Vector3.Lerp(blendToAttachPointOffset, Vector3.zero, blend);

            Vector3 movementResult = movementPosition + attachPointBlend + climbOffset;

            // A non-kinematic hero keeps its own height so gravity and jumps still apply.
            if (!IsKinematic)
            {
                movementResult.y = transform.position.y;
            }

            // velocity here is a displacement for this frame, not a rate per second.
            velocity += movementResult - transform.position;

            forwardDirection = AttachedToTransform.right;
            forwardRotation = AttachedToTransform.right;
            upDirection = Vector3.up;
        }
        else
        {

            if (IsAlive && !IsKinematic && !controller.isGrounded)
            {
                // In the air the hero keeps at least its current horizontal speed, so momentum is
                // not lost when the state speed is lower.
                Vector3 controllerVelocity = controller.velocity;
                controllerVelocity.y = 0;
                speed = Mathf.Max(speed, controllerVelocity.magnitude);
            }

            if (followSpline != null)
            {
                Vector3 lastPosition = transform.position;

                // Search window in spline parameter units. Example: speed 5 on a spline of length
                // 100 gives 0.3 * 5 / 100 = 0.015.
                float interval = 0.3f * Mathf.Max(1, speed) / followSpline.Length;

                float lowerBoxParameter = Mathf.Clamp01(lastClosestPointParam - interval);
                float upperBoxParameter = Mathf.Clamp01(lastClosestPointParam + interval);

                if (lastClosestPointParam < 0)
                {
                    lowerBoxParameter = 0;
                    upperBoxParameter = 1;
                }

                // Finds the closest parameter inside the window, with a search step of 10% of the
                // window.
                lastClosestPointParam =
                    followSpline.GetClosestPointParamToRayOptimised(
                        new Ray(transform.position, Vector3.down * 1000f),
                        1,
                        lowerBoxParameter,
                        upperBoxParameter,
                        (upperBoxParameter - lowerBoxParameter) * 0.1f);

                // Looks ahead by one window, clamped to the spline's end.
                float targetParameter = (lastClosestPointParam + interval);

                if (targetParameter > 1f)
                {
                    targetParameter = 1f;
                }

                forwardDirection = followSpline.GetPositionOnSpline(targetParameter) - lastPosition;

                // Stopped uses the tangent here; past 0.99 the hero stops at the end's tangent; a
                // look-ahead shorter than this frame's step also falls back to the tangent.
                if (speed < 0.01f)
                {
                    forwardDirection = followSpline.GetTangentToSpline(lastClosestPointParam);
                }
                else if (targetParameter > 0.99f)
                {
                    speed = 0f;
                    forwardDirection = followSpline.GetTangentToSpline(targetParameter);
                }
                else if (forwardDirection.magnitude < speed * Time.deltaTime)
                {
                    forwardDirection = followSpline.GetTangentToSpline(targetParameter);
                }

                // Vertical heading is kept only when the hero is kinematic, airborne and not
                // placed on ground.
                if (!IsKinematic)
                {
                    forwardDirection.y = 0;
                }

                if (controller.isGrounded)
                {
                    forwardDirection.y = 0;
                }

                if (PlaceOnGround)
                {
                    forwardDirection.y = 0;
                }

                forwardDirection = forwardDirection.normalized;
                forwardRotation = forwardDirection;

                // Better way to do this - but more computationally intensive
                if (followSpline.rotationMode == Spline.RotationMode.Tangent)
                {
                    // In tangent mode, the spline's orientation at the hero's position sets both
                    // the facing and the up direction.
                    float closestParam = followSpline.GetClosestPointParamOptimised(
                        transform.position,
                        0,
                        lowerBoxParameter,
                        upperBoxParameter,
                        0.1f / followSpline.Length);

                    forwardRotation = followSpline.GetOrientationOnSpline(closestParam) * (Vector3.forward);
                    upDirection = followSpline.GetOrientationOnSpline(closestParam) * (Vector3.up);
                }
            }

            velocity += forwardDirection * speed * Time.deltaTime;
        }

        if (!IsKinematic)
        {
            if (DebugSoakTest.IsEnabled)
            {
                // Soak test: the hero jumps when its flattened position is within 0.3 of a
                // registered point.
                Vector3 heroPos = transform.position;
                heroPos.y = 0;

                for (int i = 0; i < autoJumpPositions.Count; ++i)
                {
                    if (Vector3.Distance(autoJumpPositions[i], heroPos) < 0.3f)
                    {
                        TryJump();
                    }
                }
            }

            velocity += additionalVelocity * Time.deltaTime;

            // Grounded, only downward controller velocity carries over; airborne, all of it does.
            // A jump then replaces the vertical part, and gravity * dt² is added.
            if (controller.isGrounded)
            {
                velocity.y += Mathf.Min(controller.velocity.y, 0) * Time.deltaTime;
            }
            else
            {
                velocity.y += controller.velocity.y * Time.deltaTime;
            }

            if (jumpped)
            {
                velocity.y = JumpPower * Time.deltaTime * (1f + PhysicsManager.GravityScale) * 0.5f;
            }

            velocity += Physics.gravity * Time.deltaTime * Time.deltaTime;

        }

        // Turns toward the facing at up to 720 degrees per second, but only 9 in spline tangent
        // mode.
        float degs = 720f;
        if (followSpline != null && followSpline.rotationMode == Spline.RotationMode.Tangent)
        {
            degs = 9f;
        }

        transform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(transform.forward,
            forwardRotation, Mathf.Deg2Rad * degs * Time.deltaTime, 0), upDirection);

        if (IsKinematic || Grounded)
        {
            // Global movement is added only while grounded or kinematic, and only if the last
            // triggered state did not turn it off.
            if (InheritGlobalMovement)
            {
                velocity += GlobalSettings.GlobalMovement * Time.deltaTime;
            }
        }

        // A non-kinematic hero moves through the controller. Ladders, climbs and hangs shift the
        // transform and sync physics. A kinematic hero on a spline uses the controller, and any
        // other kinematic hero shifts the transform.
        if (!IsKinematic)
        {
            Move(velocity);
        }
        else if (HeroSpeedState == HeroSpeedState.LadderClimb || HeroSpeedState == HeroSpeedState.LadderStopped ||
                    currentState == HeroAnimationStates.Climb || currentState == HeroAnimationStates.Hang)
        {
                // Normal movements are done using teh character controller, so when they start using forward kinematics 
                // e.g., climbing, ledge hangs, etc., we need the character to hug the 3D models better and the player to
                // hit an exact point, hence this... FPhew 
            transform.position += velocity;
            Physics.SyncTransforms();
            Move(Vector3.zero);
        }
        else if (followSpline != null)
        {
            Move(velocity);
        }
        else
        {
            transform.position = transform.position + velocity;
            Physics.SyncTransforms();
            Move(Vector3.zero);
        }

        if (jumpped)
        {
            // Zeroing the grace timer stops TryJump from allowing another jump until the hero
            // touches the ground.
            Jump();
            jumpped = false;

            // After jumping temporarily prevent the jump animation from being triggere again
            // We use it here cos Jump() might be called when wall running, with attach point.
            jumpTimeoutTimer = 0;
        }
        else
        {
            // We count up until the next jump
            jumpTimeoutTimer -= Time.deltaTime;

            if (controller.isGrounded)
            {
                jumpTimeoutTimer = jumpTimeout;
            }
        }

        // Cleared so that velocity added through AddVelocity lasts only one frame.
        additionalVelocity = Vector3.zero;
    }

    /// <summary>
    /// Adds the additional velocity, used to add velocity from vehicles that the hero can interact with.
    /// </summary>
    /// <param name="addVelocity">Add velocity.</param>
    public void AddVelocity(Vector3 addVelocity)
    {
        // Units per second; LateUpdate scales them by frame time and then clears them.
        additionalVelocity += addVelocity;
    }

    private void Jump()
    {
        //when the jumping anim us played, everything pops back to the hip pose
        if (aimWeight > 0)
        {
            weapon.HideMuzzleEffect();
            shootingTimer = 0;
            Animator.SetBool(HeroAnimationHelper.Hash(HeroAnimationProperty.Shooting), shootingTimer > 0);
            Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.ShootingFloat), 0);
            aimWeight = 0;
            recoil = 0;
            if (!debugDisableGunAnimation)
            {
                Animator.SetLayerWeight(HeroAnimationHelper.Int(HeroAnimationLayers.Weapon), GetWeaponLayerWeight());
            }
            if (!debugDisableAim)
            {
                Animator.SetLayerWeight(HeroAnimationHelper.Int(HeroAnimationLayers.AimMixer), GetWeaponLayerWeight());
            }


        }

        if (onJump != null)
        {
            onJump();
        }
        Objective.TriggerObjectiveEvent("Jump", 1);
    }
    #endregion

    #region Preview State

    private void SetHeroAnimationState(HeroAnimationStates heroState)
    {
        // Editor preview: the Animator is rebound only when the preview state changes, then the
        // state is played from its start with two 0.1 s steps so it takes hold.
        if (heroState == HeroAnimationStates.None)
        {
            return;
        }

        Animator anim = GetComponentInChildren<Animator>();

        if (heroState != previewState)
        {
            anim.Rebind();
        }
        previewState = heroState;
        if (anim.isInitialized && anim.runtimeAnimatorController != null)
        {
            anim.Play(HeroAnimationHelper.Hash(previewState), 0, 0);

            anim.SetBool(
                HeroAnimationHelper.Hash(HeroAnimationProperty.Mirror),
                Mirror
            );

            anim.Update(0.1f);
            anim.Update(0.1f);
        }
    }

    //This is a bit of a hack to get around the fact that animation callback functions don't seem to be able to disambiguate between collisions and collider events!
    Collider lastHeroHitCollider = null;

    HeroAnimationStates previewState = HeroAnimationStates.IdleStand;

    public void PreviewState(HeroAnimationStates heroState)
    {
        SetHeroAnimationState(heroState);
    }

    void OnDestroy()
    {
        // The static events would otherwise keep calling into this destroyed hero.
        LoadoutManager.onWeaponChanged -= UpdateWeapon;
        LevelController.onLevelStart -= Spawn;
    }

    void OnDrawGizmos()
    {
        // In edit mode, each gizmo draw re-applies the preview state so the scene view shows that
        // pose.
        if (!Application.isPlaying)
        {
            SetHeroAnimationState(previewState);
        }
    }

    #endregion

    #region Custom Avatar

    public void ResetHeroAvatar()
    {
        // Delegates to the default avatar asset.
        defaultHeroAvatar.SetAvatar();
    }

    public void SetHeroAvatar(HeroAvatar newAvatar)
    {
        HeroAnimationStates lastActiveState = lastTriggerState;

        if(Application.isPlaying)
        {
			 // In play mode the same avatar is skipped; in the editor it is always rebuilt.
			 if (currentAvatar == newAvatar)
			 {
				return;
			 }
		}

		if (newAvatar == null) {
			return;
		}

        Animator oldAnimator = GetComponentInChildren<Animator>();
        // During prefab creation in the editor this is null.
        if (oldAnimator == null)
        {
            return;
        }
        // Detach all the weapons so they don't get destroyed while attached to their avatar
        if (normalWeapon != null)
        {
            normalWeapon.DetachTransformsTo(transform);
        }
        if (overrideWeapon != null)
        {
            overrideWeapon.DetachTransformsTo(transform);
        }
        if (grenadeInstance != null)
        {
            grenadeInstance.DetachTransformsTo(transform);
        }

        ArmourController.DetachAllArmour();

        // Save current avatar for later retrieval
        currentAvatar = newAvatar;

        // Store current material.
        Material currentMaterial = null;
        // The current material is kept and re-applied to the new body.
        if (GetComponentInChildren<SkinnedMeshRenderer>() != null)
        {
            currentMaterial = GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial;
        }

        // Create new armour
        GameObject newAvatarInstance = Instantiate(newAvatar.avatar, Vector3.zero, Quaternion.identity) as GameObject;

        Animator newAnimator = newAvatarInstance.GetComponent<Animator>();

        newAvatarInstance.transform.SetParent(oldAnimator.transform.parent, false);
        newAvatarInstance.name = oldAnimator.gameObject.name;

        newAnimator.updateMode = oldAnimator.updateMode;
        newAnimator.runtimeAnimatorController = newAvatar.animationController;
        newAnimator.applyRootMotion = oldAnimator.applyRootMotion;
        newAnimator.gameObject.AddComponent<HeroAnimator>();

        SkinnedMeshRenderer[] skinnedMeshRenderers = newAvatarInstance.GetComponentsInChildren<SkinnedMeshRenderer>();
        // For now abandon any other body parts.
        for (int i = 1; i < skinnedMeshRenderers.Length; i++)
        {
            DestroyImmediate(skinnedMeshRenderers[i].gameObject);
        }
        foreach (MeshRenderer meshRenderer in newAvatarInstance.GetComponentsInChildren<MeshRenderer>())
        {
            DestroyImmediate(meshRenderer.gameObject);
        }

        rendererExtra = skinnedMeshRenderers[0].gameObject.AddComponent<RendererExtra>();
        Renderer = newAvatarInstance.GetComponentInChildren<SkinnedMeshRenderer>();

        // Restore material.
        if (currentMaterial != null)
        {
            Renderer.sharedMaterial = currentMaterial;
        }

        // Map weapon attach points. 
        if (leftHand != null)
        {
            leftHand = TransformExtensions.FindChildRecursive(newAvatarInstance.transform, leftHand.name);
        }
        else
        {
            leftHand = TransformExtensions.FindChildRecursive(newAvatarInstance.transform, "WaponAttatchLeft");
        }

        if (rightHand != null)
        {
            rightHand   = TransformExtensions.FindChildRecursive(newAvatarInstance.transform, rightHand.name);
        }
        else
        {
            rightHand = TransformExtensions.FindChildRecursive(newAvatarInstance.transform, "WeaponAttatchRight");
        }

        if (aimOrigin != null)
        {
            aimOrigin   = TransformExtensions.FindChildRecursive(newAvatarInstance.transform, aimOrigin.name);
        }
        else
        {
            aimOrigin = TransformExtensions.FindChildRecursive(newAvatarInstance.transform, "Chest");
        }
        if (rootNode != null)
        {
            rootNode    = TransformExtensions.FindChildRecursive(newAvatarInstance.transform, rootNode.name);
        }
        else
        {
            rootNode = TransformExtensions.FindChildRecursive(newAvatarInstance.transform, "Hip");
        }
        // Reassigns the shootable's targeting transform to the remapped aimOrigin.
        SetupShootable();

        // Set up physics layers.
        GameObjectExtensions.SetLayerRecursively(newAvatarInstance, oldAnimator.gameObject.layer);

        // The old body is destroyed only after the new one is parented and its transforms are
        // mapped.
        DestroyImmediate(oldAnimator.gameObject);

        Animator = newAnimator;

        // Restore animation state.
        newAnimator.Rebind();
        newAnimator.Update(0.1f);
        // Clearing currentState lets a saved Run state replay. The last state is played at
        // normalised time 1 with no crossfade.
        currentState = HeroAnimationStates.None;
        TriggerAnimationState(lastActiveState, 1, 0);

        // Hand scale follows the new avatar's weapon scale.
        rightHand.localScale = Vector3.one * currentAvatar.weaponScale;
        leftHand.localScale = Vector3.one * currentAvatar.weaponScale;

        ArmourController.AttachAllArmour();

        if (normalWeapon != null)
        {
            SetWeaponHands(normalWeapon);

            if (rendererExtra != null && normalWeapon.renderers != null)
            {
                rendererExtra.ControlVisibility(normalWeapon.renderers);
            }
        }
        if (overrideWeapon != null)
        {
            SetWeaponHands(overrideWeapon);
        }
        if (grenadeInstance != null)
        {
            SetWeaponHands(grenadeInstance);
        }

        // The new Animator is given the weapon's mirror sign and its blend floats.
        if (weapon != null)
        {
            weapon.SetMirror(mirror);

            Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.WeaponTypeBlend), HeroAnimationHelper.Int(weapon.heroWeaponAnimationType));
            Animator.SetFloat(HeroAnimationHelper.Hash(HeroAnimationProperty.ReloadSpeed), weapon.reloadSpeed);
        }
    }

    #endregion

    #region Autoaim
    [Header("Aiming")]
    public float autoAimRadius = 1f;
    public float phoneAutoAimScalar = 1f;
    public float tabletAutoAimScalar = 0.75f;
    public float PCAutoAimScalar = 0.5f;

    float platformAutoAimScalar {
        get
        {
            // The editor uses the phone scalar; a mouse selects the PC scalar; a screen taller
            // than 3 inches gets the tablet one. Example: 2048 px at 264 dpi is about 7.8 inches.
            // An unknown dpi of 0 divides to infinity, which also counts as a tablet.
            if (Application.isEditor)
            {
                return phoneAutoAimScalar;
            }
            else if (Input.mousePresent)
            {
                return PCAutoAimScalar;
            }
            else if (Screen.height / Screen.dpi > 3)
            {
                return tabletAutoAimScalar;
            }

            return phoneAutoAimScalar;
        }
    }
    #endregion
}
