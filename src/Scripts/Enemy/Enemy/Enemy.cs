/*
 * Drives one pooled enemy from spawn to removal: the static Spawn takes an instance from the pool
 * and sets it up, then Begin starts it, LateUpdate runs it each frame, and DestroyMe returns it to
 * the pool. Spawn merges defaultParameters with the caller's parameters into SpawnParameters,
 * picks a hat, installs per-state clips in an AnimatorOverrideController, and leaves the animator
 * frozen until Begin. Each frame, LateUpdate counts down attackTimer and the state timers, runs
 * the Default→Spawn→Idle/Attack→Despawn state machine, and places the root relative to
 * SpawnParameters.parentTransform plus a spline offset. After death, OnImpact, FixedUpdate and
 * OnCollisionEnter move the freed rigidbody, sharing lastImpact and killedRotation to juggle, burn
 * or pin the body.
 */
using UnityEngine;
using System;



public partial class Enemy : MonoBehaviour
{
    /// <summary>
    /// Spawn sets Initialised, and Begin sets Enabled or BeginWhenOnScreen. LateUpdate advances
    /// attack, animation and spline only in Enabled. In BeginWhenOnScreen it waits for visibility
    /// before starting. Hero tracking is skipped only in Disabled.
    /// </summary>
    public enum EnemyUpdateState
    {
        Disabled,
        Enabled,
        BeginWhenOnScreen,
        Initialised,
    }

    [Header("Optimisation")]
    public int preAllocationCount = 1;

    [Header("Difficulty")]
    public MinMaxValue noHatAttackInterval = new MinMaxValue(0, 2);
    public MinMaxValue hatAttackInterval = new MinMaxValue(0, 1);
    public bool dynamicDifficulty = true;

    /// <summary>
    /// When the Spawn state is entered, a Random.value at or below this chance zeroes attackTimer
    /// before firstAttackDelay is added. The hat variant below is used instead when hasHat is set.
    /// </summary>
    [Range(0, 1)]
    public float attackImmediateChance = 0.5f;
    [Range(0, 1)]
    public float attackImmediateChanceHat = 1f;

    /// <summary>
    /// Per-spawn copy of the hat or no-hat range, read by StateChange on leaving Attack.
    /// </summary>
    MinMaxValue attackInterval = new MinMaxValue(1, 3);

    /// <summary>
    /// Awake stores 1/splineSpeed in inverseSplineSpeed. Spline travel time is then Length ×
    /// inverse; for example, a 30-unit spline at 15 takes 2 s.
    /// </summary>
    public float splineSpeed = 15;
    public bool juggleable = true;
    

    /// <summary>
    /// Multiplied by PhysicsManager.GravityScale in AnimationSpeedScale, and used wherever
    /// Animator.speed is set.
    /// </summary>
    public float animationSpeedScale = 1;

    /// <summary>
    /// Subtracted from each clip's length to get the state duration, so the next crossfade overlaps
    /// the clip's end. When a state has no clip, this value is the whole duration.
    /// </summary>
    public float crossfadeTime = 0.2f;

    public bool randomiseHat = true;
    /// <summary>
    /// Spawn compares Random.value with this chance multiplied by 1 in BattleOfHatArms and by 0.5
    /// otherwise. For example, 0.3 gives a hat 15% of the time outside that mode.
    /// </summary>
    [Range(0, 1)]
    public float hatChance = 0.3f;

    /// <summary>
    /// When the requested prefab has this set, Spawn replaces the prefab with the one the
    /// collection picks, using the hero, the spawn position and whether the camera can see that
    /// point.
    /// </summary>
    public RandomEnemyCollection randomAlternatives;

    public Color editorColour = Color.red;

    public SoundEffectDefinition spawn;
    public SoundEffectDefinition endSpawn;
    public SoundEffectDefinition attackSound;
    public SoundEffectDefinition hurtAlive;
    public SoundEffectDefinition hurtDead;
    public SoundEffectDefinition death;
    public SoundEffectDefinition deathExplosion;
    
    /// <summary>
    /// Stopped in OnKilled.
    /// </summary>
    public SoundEffect idleAliveSoundEffect = null;

    [Header("Audio")]
    [MinMaxRange(0, 2)]
    private float instanceVoicePitch = 1;

    [Header("Hat")]
    public EnemyHat hatPrefab;
    public Transform hatNode;

    [Header("Transforms")]
    Transform rigidbodyParentNode;

    /// <summary>
    /// Degrees per second passed to RotateTowards for hero tracking; 360 allows at most 6° per
    /// frame at 60 fps.
    /// </summary>
    public float trackingSpeed = 360;
    public Transform heroTrackingNode;

    [Header("Components")]
    public Animator Animator;
    public Rigidbody Rigidbody;
    public RigidbodyEvents rigidbodyEvents;
    public Health health;
    public Shootable[] shootables;

    public Renderer flailRenderer;
    public bool flail = true;
    public bool blinkyEyes = false;
    /// <summary>
    /// Created in Awake and reused to write the flail and eye shader values onto flailRenderer.
    /// </summary>
    MaterialPropertyBlock propertyBlock = null;
    /// <summary>
    /// Counts up in LateUpdate and restarts at nextBlink. The eyes stay dark while it is at or
    /// below 0.1, and OnImpact sets it to -0.1, which gives about 0.2 s of darkness.
    /// </summary>
    float blinkTimer = 0;

   /// <summary>
   /// Added in Awake on the rigidbody's object and shared by all voice lines, so each new line
   /// stops the one before it.
   /// </summary>
   AudioSource voiceAudioSource = null;

    [Header("Defaults")]
    public EnemySpawnParameters defaultParameters;

    /// <summary>
    /// Live parameters for the current life. Pinning and detachOnDeath rewrite its parentTransform
    /// and offsets at runtime.
    /// </summary>
    public EnemySpawnParameters SpawnParameters = new EnemySpawnParameters();

    /// <summary>
    /// Offset from the spline's own transform, added to the parent-relative position in
    /// UpdatePuppetPosition.
    /// </summary>
    Vector3 splinePosition = Vector3.zero;
    Quaternion splineRotation = Quaternion.identity;
    /// <summary>
    /// The rotation at the last state change. It is blended out over splineRotationBlendTime
    /// seconds.
    /// </summary>
    Quaternion oldSplineRotation = Quaternion.identity;
    float splineRotationBlendTime = 0.1f;

    public bool physicsOnDeath = true;
    float defaultDestroyTimer = 2;
    /// <summary>
    /// A value of -1 means no pending removal. LateUpdate counts down non-negative values and calls
    /// DestroyMe once the value drops below zero.
    /// </summary>
    float destroyTimer = -1;
    float inverseSplineSpeed = 1;
    /// <summary>
    /// Read from health.maxHealth in Awake and restored by every ResetEnemy.
    /// </summary>
    float defaultHealth = 2;

    Vector3 lastPosition = Vector3.zero;
    /// <summary>
    /// Rigidbody velocity found by finite difference in LateUpdate. It sets the flail rate and is
    /// added to juggle impulses.
    /// </summary>
    Vector3 velocity = Vector3.zero;

    public Action onSpawn;
    public Action onDestroyed;
    public Action onKilled;
    public Action onBegin;
    public Action onReset;

    /// <summary>
    /// Receives the shot index and whether the shot should be harmless; see PrepareShot.
    /// </summary>
    public Action<int, bool> onPrepareShot;

    public Action<ImpactResult> onImpact;

    public EnemyUpdateState updateState { get; private set; }

    AudioSource instanceAudioSource = null;

    public bool isPreview = false;

    /// <summary>
    /// The most recent impact, which FixedUpdate and OnCollisionEnter read to choose juggle, fire
    /// or pin handling. The parity of impactCount alternates juggle spin. Both are cleared in
    /// OnDisable.
    /// </summary>
    ImpactResult lastImpact;
    int impactCount = 0;

    /// <summary>
    /// Counts down only while Enabled, the hero is not sneaking and the enemy is not paused. Attack
    /// can start once it is at or below zero.
    /// </summary>
    float attackTimer = 0;
    /// <summary>
    /// Random 0.3–3 s wait before blinkTimer restarts.
    /// </summary>
    float nextBlink = 1;

    /// <summary>
    /// juggleCount rises only when an impact's roundIndex differs from the previous one, so
    /// consecutive hits from the same round count once.
    /// </summary>
    int lastRoundIndex = -1;

    /// <summary>
    /// Static, so every enemy shares one lookup of the hero, fetched lazily by HeroCache.
    /// </summary>
    static Hero heroCache;

    EnemyAnimationState animationState = EnemyAnimationState.Default;
    Spline currentSpline = null;

    /// <summary>
    /// Time.time of the last StateChange, used to blend splineRotation.
    /// </summary>
    float splineChangeTime = 0;

    public Blinker blinkout;
    public RendererExtra rendererExtra;

    /// <summary>
    /// Fetched lazily from HeroCamera for the off-screen despawn check.
    /// </summary>
    Camera cam;

    /// <summary>
    /// Turns the state time left into a spline parameter that runs from 0 to 1 as stateTimer counts
    /// down. For example, with stateLength 2 and stateTimer 0.5, tParam is 0.75.
    /// </summary>
    void UpdateSplineMovement()
    {
        Quaternion targetSplineRotation = Quaternion.identity;

        splinePosition = Vector3.zero;

        if (currentSpline != null)
        {
            float tParam = Mathf.InverseLerp(stateLength, 0, stateTimer);

            if (loopAnimationOnSplineSegements)
            {
                // With 4 segments and t = 0.6, the segment is floor(2.4) = 2 and subT is 0.4. Min
                // keeps t = 1 on the last segment, giving index 3 with subT 1, rather than an
                // out-of-range index.
                int segmentIndex = Mathf.Min(Mathf.FloorToInt(tParam * currentSpline.SegmentCount), currentSpline.SegmentCount - 1);

                float subT = (tParam * currentSpline.SegmentCount) - segmentIndex;

                tParam = currentSpline.SplineSegments[segmentIndex].ConvertSegmentToSplineParamter(subT);
            }

            // Subtracting the spline's position makes this an offset that UpdatePuppetPosition
            // adds to the parent-relative position.
            splinePosition = currentSpline.GetPositionOnSpline(tParam) - currentSpline.transform.position;

            if (faceSplineDirection)
            {
                if (currentSpline.rotationMode == Spline.RotationMode.Tangent)
                {
                    // The tangent is taken in the spline's local space and flattened, so the enemy
                    // only yaws. FromToRotation then turns its -Z axis along the direction of
                    // travel.
                    Vector3 tangent = currentSpline.transform.InverseTransformDirection(currentSpline.GetTangentToSpline(tParam));
                    tangent.y = 0;

                    targetSplineRotation = Quaternion.FromToRotation(-Vector3.forward, tangent);
                }
                else
                {
                    // Other rotation modes use the spline's own orientation turned 180° about Y.
                    targetSplineRotation = currentSpline.GetOrientationOnSpline(tParam) * Quaternion.Euler(0, 180, 0);
                }
            }
            else
            {
                targetSplineRotation = Quaternion.identity;
            }
        }

        ///Interpolate rotation from last spline and this one.
        float blend = Mathf.InverseLerp(splineRotationBlendTime, 0, Time.time - splineChangeTime);
        // blend is 1 at the state change and 0 after splineRotationBlendTime, so the rotation
        // starts at oldSplineRotation. For example, 0.05 s after a change with 0.1 s blend time,
        // it is halfway. Without a spline the target is identity, so the rotation eases back.
        splineRotation = Quaternion.Slerp(targetSplineRotation, oldSplineRotation, blend);
    }


    /// <summary>
    /// Scaling by Animator.speed keeps stateTimer in clip time, so a speed of 0 freezes the state.
    /// Transitions: Default goes to Spawn, or to Idle when there is no spawn clip. Spawn goes to
    /// Despawn, Attack or Idle. Idle changes only when an attack is ready; its timer is not
    /// refreshed, so it is rechecked every frame. Attack returns to Idle, and Despawn ends in
    /// DestroyMe.
    /// </summary>
    void UpdateAnimationState()
    {
        stateTimer -= Time.deltaTime * Animator.speed;

        if (stateTimer <= 0)
        {
            bool changeState = false;
            EnemyAnimationState newState = animationState;

            switch (animationState)
            {
                case EnemyAnimationState.Default:
                    if (SpawnParameters.spawnAnimation != null)
                    {
                        changeState = true;
                        newState = EnemyAnimationState.Spawn;
                    }
                    else
                    {
                        changeState = true;
                        newState = EnemyAnimationState.Idle;
                    }
                    break;

                case EnemyAnimationState.Spawn:

                    // Leaving Spawn also ends spawn invincibility unless
                    // SpawnParameters.invincible keeps it.
                    if (SpawnParameters.disableAfterSpawn)
                    {
                        changeState = true;
                        newState = EnemyAnimationState.Despawn;
                    }
                    else
                    {
                        if (endSpawn != null)
                        {
                            PlayVoiceSound(endSpawn);
                        }
                        
                        if (!SpawnParameters.invincible)
                        {
                            health.Invincible = false;
                        }

                        if (SpawnParameters.attackAnimation != null && attackTimer <= 0 && !Hero.Sneaking)
                        {
                            changeState = true;
                            newState = EnemyAnimationState.Attack;
                        }
                        else
                        {
                            changeState = true;
                            newState = EnemyAnimationState.Idle;
                        }
                    }


                    break;

                case EnemyAnimationState.Idle:

                    if (SpawnParameters.attackAnimation != null && attackTimer <= 0 && !Hero.Sneaking)
                    {
                        changeState = true;
                        newState = EnemyAnimationState.Attack;
                    }

                    break;

                case EnemyAnimationState.Attack:

                    changeState = true;
                    newState = EnemyAnimationState.Idle;

                    break;

                case EnemyAnimationState.Despawn:

                    DestroyMe();

                    break;
            }

            if (changeState)
            {
                StateChange(newState);
            }
        }
    }

    /// <summary>
    /// Counts entries into Attack in this life and is compared with attackLimit.
    /// </summary>
    int attacks = 0;

    bool paused = false;
    bool destroyed = false;

    AnimatorOverrideController overrideController;

    float stateTimer = 0;
    /// <summary>
    /// stateTimer counts down from stateLength, and UpdateSplineMovement uses their ratio.
    /// </summary>
    float stateLength = 0;
    

    /// <summary>
    /// Stores the current spline rotation for blending, then picks the clip and spline for
    /// nextState, plays the clip, and sets stateTimer, Animator.speed and attackTimer.
    /// animationState is assigned last, so the checks below still see the state being left.
    /// </summary>
    public void StateChange(EnemyAnimationState nextState)
    {
        oldSplineRotation = splineRotation;
        splineChangeTime = Time.time;

        switch (nextState)
        {
            case EnemyAnimationState.Spawn:

                currentAnimation = SpawnParameters.spawnAnimation;
                currentSpline = SpawnParameters.spawnSpline;

                break;

            case EnemyAnimationState.Idle:

                currentAnimation = SpawnParameters.idleLoopAnimation;

                currentSpline = null;

                break;

            case EnemyAnimationState.Attack:

                currentAnimation = SpawnParameters.attackAnimation;

                currentSpline = null;

                attacks++;

                // A negative attackLimit means no limit. With limit 2, the third entry into Attack
                // becomes Despawn with the despawn clip instead.
                if (SpawnParameters.attackLimit >= 0 && attacks > SpawnParameters.attackLimit)
                {
                    currentAnimation = SpawnParameters.despawnAniation;
                    nextState = EnemyAnimationState.Despawn;
                }
                else if (attackSound != null)
                {
                    PlayVoiceSound(attackSound);
                }

                break;

            case EnemyAnimationState.Despawn:

                currentAnimation = SpawnParameters.despawnAniation;
                currentSpline = null;

                break;
        }

        if (currentAnimation != null)
        {
            if (nextState == EnemyAnimationState.Spawn)
            {
                ///Some animations seem to lose that first frame with cross fade, so just snap in.
                Animator.Play(EnemyAnimationHelper.Hash(nextState), EnemyAnimationHelper.Int(EnemyAnimationLayer.BaseLayer));
            }
            else
            {
                Animator.CrossFadeInFixedTime(EnemyAnimationHelper.Hash(nextState), crossfadeTime, EnemyAnimationHelper.Int(EnemyAnimationLayer.BaseLayer));
            }

            // For example, a 1.2 s clip with 0.2 s crossfade lasts 1.0 s before the next state
            // starts blending in.
            stateTimer = stateLength = currentAnimation.length - crossfadeTime;
        }
        else
        {
            stateTimer = crossfadeTime;
        }

        if (currentSpline != null)
        {
            // The clip plays once per segment, so the duration is segments × clip length; for
            // example, 3 × 0.8 s = 2.4 s.
            if (loopAnimationOnSplineSegements)
            {
                Animator.speed = AnimationSpeedScale;
                stateTimer = stateLength = currentSpline.SegmentCount * currentAnimation.length;
            }
            else if(!currentAnimation.isLooping)
            {
                // A one-shot clip is slowed so it spans the spline travel time, and it is never
                // sped above 1 × scale. For example, a 1.0 s state on a 30-unit spline at speed 15
                // needs 2 s, so the speed is 0.5 and the speed-scaled countdown also takes 2 s.
                Animator.speed = Mathf.Min(1, stateLength / (currentSpline.Length * inverseSplineSpeed)) * AnimationSpeedScale;
            }
            else
            {
                Animator.speed = 1 * AnimationSpeedScale;
                // A looping clip plays at normal speed, and the state lasts the spline travel time
                // instead.
                stateTimer = stateLength = currentSpline.Length * inverseSplineSpeed;
            }
        }
        else
        {
            Animator.speed = 1 * AnimationSpeedScale;
        }

        // This runs when leaving Attack. The next attack waits for the new state's duration plus a
        // random pause from attackInterval, minus the crossfade. For example, 1.8 + 1.0 − 0.2
        // gives 2.6 s.
        if (animationState == EnemyAnimationState.Attack)
        {
            float min = attackInterval.Min;
            float max = attackInterval.Max;

            attackTimer = stateTimer + UnityEngine.Random.Range(min, max) - crossfadeTime;
        }

        if (nextState == EnemyAnimationState.Spawn)
        {
            if (UnityEngine.Random.value <= (SpawnParameters.hasHat ? attackImmediateChanceHat : attackImmediateChance))
            {
                attackTimer = 0;
            }

            // firstAttackDelay is added whether or not the immediate roll succeeded.
            attackTimer += SpawnParameters.firstAttackDelay;
        }

        animationState = nextState;
    }


    /// <summary>
    /// Runs once before any Enemy is used, so the state hashes are ready for Spawn and StateChange.
    /// </summary>
    static Enemy()
    {
        EnemyAnimationHelper.PreHash();
    }

    private float AnimationSpeedScale
    {
        get
        {
            return animationSpeedScale * PhysicsManager.GravityScale;
        }
    }

    public int JuggleCount
    {
        get
        {
            return juggleCount;
        }
    }

    public bool Pinned
    {
        get
        {
            return pinned;
        }
    }

    public int DangerBulletChargingCount { get; set; }

    public int ShotCount { get; set; }

    /// <summary>
    /// False when no Health component is assigned.
    /// </summary>
    public bool IsAlive
    {
        get
        {
            if (health != null)
            {
                return health.IsAlive;
            }

            return false;
        }
    }

    public bool SpawnedWithHat { get; set; } = false;

    public Hero Hero
    {
        get
        {
            return HeroCache;
        }
    }

    private static Hero HeroCache
    {
        get
        {
            if (heroCache == null)
            {
                heroCache = Hero.GetHero();
            }

            return heroCache;
        }
    }

    /// <summary>
    /// Builds the world pose from the parent transform and offset, swaps in a random alternative,
    /// and takes an instance from the pool. It then merges parameters, rolls the hat, resets the
    /// rigidbody and fills the override controller. In play mode it also resets state, freezes the
    /// animator, sets invincibility, sets the initial facing and samples the spawn clip's first
    /// frame. Callers must call Begin afterwards.
    /// </summary>
    public static Enemy Spawn(EnemySpawnParameters parameters)
    {
        Matrix4x4 transform = parameters.parentTransform.localToWorldMatrix * Matrix4x4.TRS(parameters.parentOffsetPosition, parameters.parentOffsetRotation, Vector3.one);

        Vector3 position = Matrix4x4Utility.GetPosition(transform);
        Quaternion rotation = Matrix4x4Utility.GetRotation(transform);

        RandomEnemyCollection random = parameters.SpawnPrefab.randomAlternatives;

        if (random != null)
        {
            // Line of sight is tested to a point 1.65 units above the spawn position.
            bool seenByCamera = HeroCamera.TestLineOfSight(position + new Vector3(0, 1.65f, 0));
            parameters.SpawnPrefab = random.GetRandomEnemy(HeroCache, position, seenByCamera);
        }

        Enemy enemy = ObjectPoolManager.InstantiatePooled<Enemy>(parameters.SpawnPrefab, position, rotation);
        // Cleared on each spawn, since the instance may come back from the pool with it set.
        enemy.DespawnWhenOffScreen = false;

        if (Application.isPlaying)
        {
            ///keep same pitch when played all the way through.
            enemy.instanceVoicePitch = (enemy.death != null) ? enemy.death.RandomPitch : AudioController.DefaultAudioSourceSettings.RandomPitch;
        }

        enemy.destroyTimer = -1;

        enemy.splinePosition = Vector3.zero;
        enemy.splineRotation = Quaternion.identity;

        // In edit mode, Initialise is called here so rigidbodyParentNode, health and shootables
        // are filled.
        if(!Application.isPlaying)
        {
            enemy.Initialise();
        }

        // Order matters: defaults are applied first, then only the caller's non-null fields
        // override them.
        enemy.SpawnParameters.CopyFrom(enemy.defaultParameters);
        enemy.SpawnParameters.CopyNonNullFrom(parameters);

        if (enemy.SpawnParameters.enemyPrefab.randomiseHat)
        {
            float chanceMultipler = (Hero.GetHero().GamePlayState == HeroGamePlayState.BattleOfHatArms) ? 1.0f : 0.5f;
            enemy.SpawnParameters.hasHat = UnityEngine.Random.value <= enemy.SpawnParameters.SpawnPrefab.hatChance * chanceMultipler;
        }

        if(enemy.heroTrackingNode != null)
        {
            enemy.heroTrackingNode.localRotation = Quaternion.identity;
        }
        
        // The rigidbody is put back under its original parent with an identity local pose, undoing
        // any death physics from an earlier life.
        enemy.Rigidbody.transform.parent = enemy.rigidbodyParentNode;
        enemy.Rigidbody.transform.localPosition = Vector3.zero;
        enemy.Rigidbody.transform.localRotation = Quaternion.identity;
        enemy.Rigidbody.transform.localScale = Vector3.one;

        enemy.attackInterval = enemy.SpawnParameters.hasHat ? enemy.hatAttackInterval : enemy.noHatAttackInterval;

        // The base controller is restored first, each per-state clip is written by state name, and
        // then the override is installed on the animator.
        if(enemy.overrideController == null)
        {
            enemy.overrideController = new AnimatorOverrideController();
            enemy.overrideController.runtimeAnimatorController = enemy.Animator.runtimeAnimatorController;
        }

        enemy.Animator.runtimeAnimatorController = enemy.overrideController.runtimeAnimatorController;

        enemy.overrideController[EnemyAnimationHelper.Name(EnemyAnimationState.Default)] = enemy.SpawnParameters.defaultPosition;
        enemy.overrideController[EnemyAnimationHelper.Name(EnemyAnimationState.Spawn)] = enemy.SpawnParameters.spawnAnimation;
        enemy.overrideController[EnemyAnimationHelper.Name(EnemyAnimationState.Attack)] = enemy.SpawnParameters.attackAnimation;
        enemy.overrideController[EnemyAnimationHelper.Name(EnemyAnimationState.Idle)] = enemy.SpawnParameters.idleLoopAnimation;
        enemy.overrideController[EnemyAnimationHelper.Name(EnemyAnimationState.Death)] = enemy.SpawnParameters.deathAnimation;
        enemy.overrideController[EnemyAnimationHelper.Name(EnemyAnimationState.Shoot)] = enemy.SpawnParameters.shootAnimation;
        enemy.overrideController[EnemyAnimationHelper.Name(EnemyAnimationState.Despawn)] = enemy.SpawnParameters.despawnAniation;

        enemy.Animator.runtimeAnimatorController = enemy.overrideController;

        enemy.SpawnedWithHat = enemy.SpawnParameters.hasHat;

        if (Application.isPlaying)
        {
            enemy.ResetEnemy();

            enemy.updateState = EnemyUpdateState.Initialised;
            enemy.stateTimer = 0;

            enemy.animationState = EnemyAnimationState.Default;

            if (enemy.SpawnParameters.spawnAnimation != null)
            {
                enemy.Animator.Play(EnemyAnimationHelper.Hash(EnemyAnimationState.Spawn), EnemyAnimationHelper.Int(EnemyAnimationLayer.BaseLayer), 0);
            }
            if (enemy.SpawnParameters.shootIdleAnimation != null)
            {
                enemy.Animator.Play(EnemyAnimationHelper.Hash(EnemyAnimationState.Static), EnemyAnimationHelper.Int(EnemyAnimationLayer.ShootingLayer), 1);
            }

            // Speed 0 holds the spawn pose and freezes stateTimer until BeginInternal restores the
            // speed.
            enemy.Animator.speed = 0; 

            if (enemy.health != null)
            {
                ///invincibility must be on by default to stop difficult modifications causing death before spawn is actioned.
                enemy.health.Invincible = enemy.SpawnParameters.invincibleUntilBegin || enemy.SpawnParameters.invincibleUntilEndOfSpawn || enemy.SpawnParameters.invincible;
            }

            if (enemy.onSpawn != null)
            {
                enemy.onSpawn();
            }

            // Gives an initial facing without RotateTowards. LookRotation on the negated direction
            // points the node's -Z axis at the target. TrackFlatLocalSpace flattens in the node's
            // own space. FaceFlat and TrackFlat flatten in world space. FaceHalfFlat aims between
            // the hero and the camera.
            if(enemy.heroTrackingNode != null)
            {
                if(enemy.SpawnParameters.heroTracking == EnemyTrackHeroType.TrackFlatLocalSpace)
                {
                    Vector3 toHero = HeroCache.transform.position - enemy.heroTrackingNode.position;

                    toHero = enemy.heroTrackingNode.InverseTransformDirection(toHero);
                    toHero.y = 0;
                    toHero = enemy.heroTrackingNode.TransformDirection(toHero);

                    enemy.heroTrackingNode.rotation = Quaternion.LookRotation(-toHero.normalized, enemy.heroTrackingNode.up);
                }
                else if (enemy.SpawnParameters.heroTracking != EnemyTrackHeroType.FaceHalfFlat && enemy.SpawnParameters.heroTracking != EnemyTrackHeroType.None)
                {
                    Vector3 toHero = HeroCache.transform.position - enemy.heroTrackingNode.position;

                    if (enemy.SpawnParameters.heroTracking == EnemyTrackHeroType.FaceFlat || enemy.SpawnParameters.heroTracking == EnemyTrackHeroType.TrackFlat)
                    {
                        toHero.y = 0;
                    }

                    enemy.heroTrackingNode.rotation = Quaternion.LookRotation(-toHero.normalized, enemy.heroTrackingNode.up);
                }
                else if (enemy.SpawnParameters.heroTracking == EnemyTrackHeroType.FaceHalfFlat)
                {
                    Vector3 toHero = HeroCache.transform.position - enemy.heroTrackingNode.position;
                    Vector3 toCamera = Camera.main.transform.position - enemy.transform.position;

                    // Adding the two unit vectors gives a direction that bisects the angle between
                    // hero and camera.
                    toHero = toHero.normalized + toCamera.normalized;
                    toHero.y = 0;

                    enemy.heroTrackingNode.rotation = Quaternion.LookRotation(-toHero.normalized, enemy.transform.up);
                }
            }

            ///Make sure it's in the right position on spawn always.
            if (enemy.SpawnParameters.spawnAnimation != null)
            {
                // Samples frame 0 of the spawn clip onto the animator's object.
                enemy.SpawnParameters.spawnAnimation.SampleAnimation(enemy.Animator.gameObject, 0);
            }
        }

        // Cleared so a pooled instance does not keep the previous life's hat.
        enemy.hatInstance = null;

        if(enemy.hatPrefab != null && enemy.SpawnParameters.hasHat && enemy.hatNode != null)
        {
            enemy.hatInstance = ObjectPoolManager.InstantiatePooled<EnemyHat>(enemy.hatPrefab, enemy.hatNode.position, enemy.hatNode.rotation);
            enemy.hatInstance.Enemy = enemy;

            if (Application.isPlaying)
            {
                for (int i = 0; i < enemy.shootables.Length; ++i)
                {
                    // Stops the enemy's own colliders from hitting its hat.
                    Physics.IgnoreCollision(enemy.shootables[i].Collider, enemy.hatInstance.shootable.Collider, true);
                }
            }
            else
            {
                ///prevent the hat from being stuck when creating new enemies
                enemy.hatInstance.transform.parent = enemy.hatNode;
            }
        }

        // Resets the flail shader values to zero and sets the eye emission from the current
        // blinkTimer.
        if (enemy.flailRenderer != null && enemy.propertyBlock != null)
        {
            enemy.flailRenderer.GetPropertyBlock(enemy.propertyBlock);

            if (enemy.flail)
            {
                enemy.propertyBlock.SetFloat(Constants.ShaderProperties.ArmsFlailId, 0);
                enemy.propertyBlock.SetFloat(Constants.ShaderProperties.LegsFlailId, 0);
            }

            if (enemy.blinkyEyes)
            {
                enemy.propertyBlock.SetFloat(Constants.ShaderProperties.EmissionStrengthId, enemy.blinkTimer > 0.5f ? 1 : 0);
            }

            enemy.flailRenderer.SetPropertyBlock(enemy.propertyBlock);
        }
        

        // Synced so the first LateUpdate velocity is not measured from the previous life's
        // position.
        enemy.lastPosition = enemy.Rigidbody.position;

        return enemy;
    }

    /// <summary>
    /// Plays the spawn sound, sets Enabled, and ends invincibility unless it is meant to last to
    /// the end of Spawn or for good. It then restores animator speed and runs one step of the state
    /// machine, spline and placement. With stateTimer at 0, that step moves Default into Spawn or
    /// Idle, so the pose is right on the first frame.
    /// </summary>
    private void BeginInternal()
    {
        if (spawn != null)
        {
            PlayVoiceSound(spawn);
        }

        updateState = EnemyUpdateState.Enabled;

        if (!SpawnParameters.invincibleUntilEndOfSpawn && !SpawnParameters.invincible)
        {
            health.Invincible = false;
        }

        Animator.speed = 1 * AnimationSpeedScale;

        UpdateAnimationState();
        UpdateSplineMovement();
        UpdatePuppetPosition();

        if (isCountedAsHenchman)
        {
            StatHelper.IncrementStat(StatID.LevelHenchman);
        }

        if (hatInstance != null)
        {
            hatInstance.OnBegin();
        }

        if (onBegin != null)
        {
            onBegin();
        }
    }

    /// <summary>
    /// Only stops attackTimer from counting down; animation and placement keep running.
    /// </summary>
    public void Pause()
    {
        paused = true;
    }

    public void Resume()
    {
        paused = false;
    }

    /// <summary>
    /// Counts as on screen if either the root or the rigidbody's parent node passes the viewport
    /// test with a 0.1 margin fraction.
    /// </summary>
    private bool IsOnScreen()
    {
        Vector2 marginFraction = new Vector2(0.1f, 0.1f);

        return (Camera.main.WorldPointInViewport(transform.position, marginFraction) || Camera.main.WorldPointInViewport(rigidbodyParentNode.position, marginFraction));
    }

    /// <summary>
    /// With delayBeginUntilOnScreen set and the enemy off screen, starting waits for LateUpdate to
    /// see it on screen.
    /// </summary>
    public void Begin()
    {
        if (SpawnParameters.delayBeginUntilOnScreen && !IsOnScreen())
        {
            updateState = EnemyUpdateState.BeginWhenOnScreen;
            return;
        }

        BeginInternal();
    }



    public void PrepareShot(int index)
    {
        if (destroyed)
        {
            return;
        }

        if (onPrepareShot != null)
        {
            // A shot is harmless when the parameters say so, or when it is non-lethal and the hero
            // has no armour.
            bool isHarmless = SpawnParameters.isHarmless || (SpawnParameters.isNonLeathal && !Hero.GetHero().ArmourController.HasArmour);
            onPrepareShot(index, isHarmless);
        }
    }

    /// <summary>
    /// Voice lines play only on screen. They share one source, so each stops the last, and the
    /// per-instance pitch replaces the definition's pitch.
    /// </summary>
    public void PlayVoiceSound(SoundEffectDefinition definition)
    {
        if (definition != null && IsOnScreen() && SoundEffectDefinition.ShouldPlay(definition))
        {
            voiceAudioSource.Stop();

            SoundEffectDefinition.SetAudioSourceSettings(definition, voiceAudioSource, true);

            voiceAudioSource.pitch = instanceVoicePitch;
            voiceAudioSource.Play();
        }
    }

    /// <summary>
    /// Foley goes through SoundEffectManager on the rigidbody's object and does not cut off the
    /// voice.
    /// </summary>
    public void PlayFoleySound(SoundEffectDefinition definition)
    {
        if (definition != null && IsOnScreen())
        {
            SoundEffectManager.Play(definition, Rigidbody.gameObject, 0, 0);
        }
    }

    public void PlayShootAnimation()
    {
        if (SpawnParameters.shootAnimation != null)
        {
            // Plays on the shooting layer from time 0, so it runs alongside base-layer states.
            Animator.Play(EnemyAnimationHelper.Hash(EnemyAnimationState.Shoot), EnemyAnimationHelper.Int(EnemyAnimationLayer.ShootingLayer), 0);
        }
    }

    private void OnDisable()
    {
        // Clears impact history so a reused instance does not apply juggle, fire or pin handling
        // from an earlier life.
        impactCount = 0;
        lastImpact = new ImpactResult(new ImpactInfo());
    }

    /// <summary>
    /// Subscribed to health.onDeath in Awake. With a death clip, removal waits for the clip length
    /// divided by animator speed; for example, 1.5 s at speed 0.5 gives 3 s. Without one, the
    /// animator stops, the rigidbody can turn dynamic under the root, and the blinkout length
    /// replaces the 2 s default.
    /// </summary>
    private void OnKilled()
    {
        destroyTimer = -1;
    
        if (idleAliveSoundEffect != null)
        {
            idleAliveSoundEffect.Stop();
        }

        destroyTimer = defaultDestroyTimer;

        if (SpawnParameters.deathAnimation != null)
        {
            destroyTimer = SpawnParameters.deathAnimation.length;

            destroyTimer /= (Animator.speed > 0) ? Animator.speed : 1;

            Animator.CrossFadeInFixedTime(EnemyAnimationHelper.Hash(EnemyAnimationState.Death), crossfadeTime, EnemyAnimationHelper.Int(EnemyAnimationLayer.BaseLayer), 0);
        }
        else
        {
            Animator.enabled = false;

            if(physicsOnDeath)
            {
                Rigidbody.transform.parent = transform;
                Rigidbody.isKinematic = false;
                Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            }

            if(blinkout != null && rendererExtra != null)
            {
                destroyTimer = blinkout.Length();

                Blinker.Blink(blinkout, rendererExtra);
            }
        }

        // Clearing the parent stops UpdatePuppetPosition from moving the body with its old parent.
        if (SpawnParameters.detachOnDeath)
        {
            SpawnParameters.parentTransform = null;
        }

        if (isCountedAsHenchman)
        {
            StatHelper.IncrementStat(StatID.LevelHenchmanKills);
        }

        // Stored for the fire and juggle handling, which restore or rotate from it.
        killedRotation = Rigidbody.rotation;

        if (hatInstance != null)
        {
            hatInstance.BlinkMe();
        }

        if (onKilled != null)
        {
            onKilled();
        }
    }


    /// <summary>
    /// Restores per-life state: counters, flags, a kinematic rigidbody under its original parent,
    /// and drag matching FixedUpdate's idle 0.1. Health returns to the captured default. It runs
    /// from Awake and from each play-mode Spawn.
    /// </summary>
    private void ResetEnemy()
    {
        Animator.enabled = true;
        destroyed = false;

        attacks = 0;

        DangerBulletChargingCount = 0;
        ShotCount = 0;
        juggleCount = 0;

        pinned = false;
        touchedGround = false;

        attackTimer = 0;

        paused = false;

        Rigidbody.isKinematic = true;
        Rigidbody.interpolation = RigidbodyInterpolation.None;
        Rigidbody.transform.SetParent(rigidbodyParentNode, false);
        Rigidbody.transform.localPosition = Vector3.zero;
        Rigidbody.transform.localRotation = Quaternion.identity;

        Rigidbody.drag = 0.1f;
        Rigidbody.angularDrag = 0.1f;

        killedRotation = Quaternion.identity;

        if (health != null)
        {
            health.MaxHealth = defaultHealth;

            health.ResetHealth();
        }

        if (onReset != null)
        {
            onReset();
        }
    }

    public void OnEndOfLevelAutoPool()
    {
        DestroyMe();
    }


    /// <summary>
    /// The destroyed flag turns repeat calls into no-ops until ResetEnemy clears it. The hat goes
    /// first and onDestroyed fires before the object returns to the pool.
    /// </summary>
    public void DestroyMe()
    {
        if (destroyed)
        {
            return;
        }

        DespawnWhenOffScreen = false;

        destroyed = true;
        destroyTimer = -1;

        if (hatInstance != null)
        {
            hatInstance.DestroyMe();
        }

        if (onDestroyed != null)
        {
            onDestroyed();
        }

        // Jumps to the Default state and advances the animator by the default clip's length, then
        // freezes it, so the pooled object keeps that pose.
        Animator.Play(EnemyAnimationHelper.Hash(EnemyAnimationState.Default), 0, 0);
        Animator.Update(defaultParameters.defaultPosition.length);
        Animator.speed = 0;

        ObjectPoolManager.DestroyPooled(gameObject);
    }

    /// <summary>
    /// rigidbodyParentNode is read here, before anything reparents the rigidbody.
    /// </summary>
    private void Initialise()
    {
        rigidbodyParentNode = Rigidbody.transform.parent;

        SpawnParameters.CopyFrom(defaultParameters);

        paused = false;

        if (health == null)
        {
            Debug.LogWarning(name + " GetComponent<Health>()", gameObject);
            health = GetComponent<Health>();
        }

        if (shootables == null || shootables.Length == 0)
        {
            Debug.LogWarning(name + " GetComponentsInChildren<Shootable>()", gameObject);
            shootables = GetComponentsInChildren<Shootable>();
        }
    }

    /// <summary>
    /// Sets up components once per instance: a 5-object blinkout pool, the override controller,
    /// inverseSplineSpeed and the event subscriptions. Any missing RigidbodyEvents or RendererExtra
    /// is added with a warning. ResetEnemy runs last.
    /// </summary>
    private void Awake()
    {
        if (blinkout != null)
        {
            ObjectPoolManager.PreAllocatePool(blinkout.gameObject, 5, false);
        }

        if (Animator != null)
        {
            Animator.stabilizeFeet = false;
        }

        if (Animator != null)
        {
            overrideController = new AnimatorOverrideController();
            overrideController.runtimeAnimatorController = Animator.runtimeAnimatorController;

            Animator.Rebind();
        }

        propertyBlock = new MaterialPropertyBlock();

        inverseSplineSpeed = 1 / splineSpeed;

        Initialise();

        if(isPreview && Application.isPlaying)
        {
            // A preview in play mode is destroyed before the audio source and subscriptions are
            // added.
            DestroyImmediate(gameObject);
            return;
        }

        voiceAudioSource = Rigidbody.gameObject.AddAudioSource();

        health.onDeath += OnKilled;

        defaultHealth = health.maxHealth;

        for (int i = 0; i < shootables.Length; ++i)
        {
            shootables[i].enemy = this;
            shootables[i].onImpact += OnImpact;
        }

        if(Rigidbody != null && rigidbodyEvents == null)
        {
            Debug.LogWarning(name + " AddComponent RigidbodyEvents", gameObject);
            rigidbodyEvents = Rigidbody.gameObject.AddComponent<RigidbodyEvents>();
        }

        if (rigidbodyEvents != null)
        {
            rigidbodyEvents.onCollisionEnter += OnCollisionEnter;
        }

        if (rendererExtra == null)
        {
            Debug.LogWarning(name + " AddComponent RendererExtra", gameObject);
            rendererExtra = gameObject.AddComponent<RendererExtra>();
            rendererExtra.ControlVisibility(gameObject);
        }

        ResetEnemy();
    }

    /// <summary>
    /// Bullet, plasma, lightning and pin hits count as juggle hits. This one and the pin and fire
    /// tests below return false for non-juggleable enemies.
    /// </summary>
    private bool IsJuggleImpact(ImpactResult result)
    {
        if (!juggleable)
            return false;

        return result.impactInfo.type == ImpactType.Bullet
            || result.impactInfo.type == ImpactType.Plasma
            || result.impactInfo.type == ImpactType.Lightning
            || result.impactInfo.type == ImpactType.Pin;
    }

    private bool IsPinImpact(ImpactResult result)
    {
        if (!juggleable)
            return false;

        return result.impactInfo.type == ImpactType.Pin;
    }

    private bool IsFireImpact(ImpactResult result)
    {
        if (!juggleable)
            return false;

        return result.impactInfo.type == ImpactType.Flame;
    }

    /// <summary>
    /// Only acts while the rigidbody is dynamic, which means after a physics death. For 0.15 s
    /// after a juggle hit, drag of 10 damps motion. After that, drag returns to 0.1 and an
    /// acceleration pulls velocity toward GlobalMovement in proportion to AirResistance.
    /// </summary>
    private void FixedUpdate()
    {
        if (!Rigidbody.isKinematic)
        {
            if (IsJuggleImpact(lastImpact))
            {
                bool recentImpact = Time.time - lastImpact.impactInfo.impactTime < 0.15f;

                Rigidbody.drag = recentImpact ? 10 : 0.1f;
                Rigidbody.angularDrag = recentImpact ? 10f : 0.1f;

                if (!recentImpact)
                {
                    // apply movetoward drag to CorDrag
                    Rigidbody.AddForce((GlobalSettings.GlobalMovement-Rigidbody.velocity) * GlobalSettings.AirResistance, ForceMode.Acceleration);
                }
            }            
            
            // For 0.75 s after a flame hit, rotation is held at killedRotation, and after that
            // angular drag is removed. Physics.gravity and the air-resistance pull are added as
            // acceleration every step.
            if (IsFireImpact(lastImpact))
            {
                if(Time.time - lastImpact.impactInfo.impactTime < 0.75f)
                {
                    Rigidbody.rotation = killedRotation;
                }
                else
                {
                    Rigidbody.angularDrag = 0;
                }

                Rigidbody.AddForce(Physics.gravity + (GlobalSettings.GlobalMovement-Rigidbody.velocity) * GlobalSettings.AirResistance, ForceMode.Acceleration);
            }
        }
    }

    /// <summary>
    /// Places the root at the parent-relative offset plus the spline offset, with rotation composed
    /// as parent × offset × spline. Without a parent, the root is left where it is.
    /// </summary>
    void UpdatePuppetPosition()
    {
        if (SpawnParameters.parentTransform != null)
        {
            transform.localPosition = SpawnParameters.parentTransform.TransformPoint(SpawnParameters.parentOffsetPosition) + splinePosition;
            transform.rotation = SpawnParameters.parentTransform.rotation * SpawnParameters.parentOffsetRotation * splineRotation;
        }
    }

    public bool DespawnWhenOffScreen { get; set; } = false;

    /// <summary>
    /// Order per frame: off-screen despawn, destroy countdown (which returns once destroyed), blink
    /// timer, velocity. Then comes the wait for the enemy to appear, which returns before
    /// placement. Last are the attack timer, state machine, spline, hero tracking, placement and
    /// shader values.
    /// </summary>
    void LateUpdate()
    {
        if (DespawnWhenOffScreen)
        {
            if (cam == null)
            {
                cam = HeroCamera.Instance.cameraNode;
            }

            if (!cam.WorldPointInViewport(Rigidbody.position, Vector2.one * 0.1f))
            {
                DestroyMe();
            }
        }

        if (destroyTimer >= 0)
        {
            destroyTimer -= Time.deltaTime;

            if (destroyTimer < 0)
            {
                DestroyMe();
                return;
            }
        }

        blinkTimer += Time.deltaTime;

        if (blinkTimer > nextBlink)
        {
            blinkTimer = 0;
            nextBlink = UnityEngine.Random.Range(0.3f, 3.0f);
        }

        bool alive = health.IsAlive;

        // Position change times TimeController.inverseDeltaTime gives units per second.
        velocity = (Rigidbody.position - lastPosition) * TimeController.inverseDeltaTime;
        lastPosition = Rigidbody.position;


        if (updateState == EnemyUpdateState.BeginWhenOnScreen)
        {
            if (IsOnScreen())
            {
                BeginInternal();
            }
            else
            {
                return;
            }
        }

        Hero hero = HeroCache;

        if (alive)
        {
            if (updateState == EnemyUpdateState.Enabled && SpawnParameters.attackAnimation != null)
            {
                if (!hero.Sneaking && !paused)
                {
                    attackTimer -= Time.deltaTime;
                }

                UpdateAnimationState();
                UpdateSplineMovement();
            }

            if (heroTrackingNode != null && updateState != EnemyUpdateState.Disabled)
            {
                // The direction is flattened in the parent's space and applied to localRotation,
                // turning at most trackingSpeed × deltaTime degrees this frame.
                if (SpawnParameters.heroTracking == EnemyTrackHeroType.TrackFlatLocalSpace)
                {
                    Vector3 toHero = hero.transform.position - heroTrackingNode.position;

                    toHero = heroTrackingNode.parent.InverseTransformDirection(toHero);
                    toHero.y = 0;

                    var nextRotation = Quaternion.LookRotation(-toHero, Vector3.up);

                    heroTrackingNode.localRotation = Quaternion.RotateTowards(heroTrackingNode.localRotation, nextRotation, trackingSpeed * Time.deltaTime);
                }

                else if (SpawnParameters.heroTracking == EnemyTrackHeroType.Track || SpawnParameters.heroTracking == EnemyTrackHeroType.TrackFlat)
                {
                    // Aims at the hero's EnemyAimPosition rather than its transform position.
                    Vector3 toHeroAiming = hero.EnemyAimPosition - heroTrackingNode.position;
                    if (SpawnParameters.heroTracking == EnemyTrackHeroType.FaceFlat || SpawnParameters.heroTracking == EnemyTrackHeroType.TrackFlat)
                    {
                        toHeroAiming.y = 0;
                    }

                    ///Always point at head so babies don't point at the ground.
                    var nextRotation = Quaternion.LookRotation(-toHeroAiming, heroTrackingNode.parent.up);

                    heroTrackingNode.rotation = Quaternion.RotateTowards(heroTrackingNode.rotation, nextRotation, trackingSpeed * Time.deltaTime);
                }
            }
        }

        UpdatePuppetPosition();

        if (flailRenderer != null && propertyBlock != null)
        {
            flailRenderer.GetPropertyBlock(propertyBlock);

            if (flail)
            {
                if (alive)
                {
                    // Leg swing runs at 3π rad/s, or 1.5 cycles a second, once speed reaches 5
                    // units/s, and slows in proportion below that. Amplitude is 0.333.
                    float interpolation = Mathf.InverseLerp(0, 5, velocity.magnitude);

                    legsFlailTime += Time.deltaTime * Mathf.PI * 3 * interpolation;
                
                    propertyBlock.SetColor("", Color.white);
                    propertyBlock.SetFloat(Constants.ShaderProperties.LegsFlailId, Mathf.Sin(legsFlailTime) * 0.333f);
                }
                else
                {
                    // Dead bodies swing arms and legs together at 8π rad/s, or 4 cycles a second,
                    // at full speed. A pinned body always swings at full rate.
                    float interpolation = Mathf.InverseLerp(0, 5, velocity.magnitude);

                    if (pinned)
                    {
                        interpolation = 1f;
                    }

                    armsFlailTime += Time.deltaTime * Mathf.PI * 8 * interpolation;
                
                    float value = Mathf.Sin(armsFlailTime) * 0.333f;

                    propertyBlock.SetFloat(Constants.ShaderProperties.LegsFlailId, value);
                    propertyBlock.SetFloat(Constants.ShaderProperties.ArmsFlailId, value);
                }
            }

            if (blinkyEyes)
            {
                // Eyes light only while alive, and then either in screenshot mode or once
                // blinkTimer is past 0.1.
                propertyBlock.SetFloat(Constants.ShaderProperties.EmissionStrengthId, ((DebugMajorMayhem.ScreenshotMode || blinkTimer > 0.1f) && alive) ? 1 : 0);
            }

            flailRenderer.SetPropertyBlock(propertyBlock);
        }
    }

    /// <summary>
    /// Subscribed to every shootable in Awake. It records the impact, pushes the body if it is
    /// dynamic, picks a voice line and forwards the result to onImpact.
    /// </summary>
    void OnImpact(ImpactResult result)
    {
        blinkTimer = -0.1f;

        lastImpact = result;
        ++impactCount;

        if (!Rigidbody.isKinematic)
        {
            Vector3 worldForce = Vector3.zero;

            

            worldForce = result.impactInfo.direction * result.force;

            // A killing flame hit sends the body running: a random horizontal direction at
            // fireRunSpeed, facing that way. Its velocity is replaced by the run vector plus
            // fireBounceVelocity upward.
            if (IsFireImpact(lastImpact) && lastImpact.wasKilled)
            {
                Rigidbody.angularDrag = 10;
                
                fireRunDirection = UnityEngine.Random.onUnitSphere;

                fireRunDirection.y = 0;
                fireRunDirection = fireRunDirection.normalized * fireRunSpeed;

                killedRotation = Quaternion.LookRotation(-fireRunDirection.normalized, Vector3.up);

                Rigidbody.rotation = killedRotation;

                var fireImpactDirection = fireRunDirection;
                fireImpactDirection.y += fireBounceVelocity;

                Rigidbody.AddForce(-Rigidbody.velocity + fireImpactDirection, ForceMode.VelocityChange);
            }
            else if (IsJuggleImpact(lastImpact))
            {
                // A juggle hit tilts the push 7.5° toward up, doubles it, and adds the tracked
                // velocity × inverseDeltaTime × 3.
                worldForce = Vector3.RotateTowards(worldForce, Vector3.up, 7.5f * Mathf.Deg2Rad, 0);
                worldForce *= 2.0f;
                worldForce += velocity * TimeController.inverseDeltaTime * 0.05f * 60f;

                // Spin alternates sign with impact parity and uses the integer Random.Range, so it
                // is 10 to 19 degrees about Z from killedRotation.
                int spinMulitplier = 1 * (impactCount%2==0?-1:1);
                Rigidbody.MoveRotation(Quaternion.Euler(0, 0, spinMulitplier * UnityEngine.Random.Range(10, 20)) * killedRotation);

                // The push never points down, and any falling velocity is cancelled, so each
                // juggle hit lifts the body.
                if (worldForce.y < 0)
                {
                    worldForce.y = 0;
                }

                if (Rigidbody.velocity.y < 0)
                {
                    worldForce.y -= Rigidbody.velocity.y;
                }

                if (result.impactInfo.weaponProjectileInfo.roundIndex != lastRoundIndex)
                {
                    lastRoundIndex = result.impactInfo.weaponProjectileInfo.roundIndex;
                    juggleCount++;
                }

                Rigidbody.AddForceAtPosition(worldForce, result.impactInfo.point, ForceMode.Impulse);
            }
            else
            {
                Rigidbody.AddForceAtPosition(worldForce, result.impactInfo.point, ForceMode.Impulse);
            }
        }

        if (health.IsAlive)
        {
            if (result.damage > 0)
            {
                PlayVoiceSound(hurtAlive);
            }
        }
        else
        {
            if(health.DiedThisFrame)
            {
                // The explosion death line is chosen from the projectile's impact type, not the
                // impact's own type.
                if (deathExplosion != null && (result.impactInfo.weaponProjectileInfo.impactType == ImpactType.Explosion || result.impactInfo.weaponProjectileInfo.impactType == ImpactType.Flame))
                {
                    PlayVoiceSound(deathExplosion);
                }
                else
                {
                    PlayVoiceSound(death);
                }
            }
            else if (result.impactInfo.type != ImpactType.Flame)
            {
                PlayVoiceSound(hurtDead);
            }
        }

        if (onImpact != null)
        {
            onImpact(result);
        }
    }

    public bool touchedGround { get; set; } = false;

    bool pinned = false;

    /// <summary>
    /// Received through rigidbodyEvents. A dead body touching a surface whose normal is less than
    /// about 78° from up counts as grounded.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (!IsAlive && Vector3.Dot(collision.contacts[0].normal, Vector3.up) > 0.2f)
        {
            touchedGround = true;
        }

        // A pin takes effect when the collision comes within 0.5 s of a pin hit and the surface
        // faces against the hit direction. The body is frozen, and the collider becomes its
        // parent, with the offset taken from the current world pose so it stays in place.
        if (IsPinImpact(lastImpact) && Time.time - lastImpact.impactInfo.impactTime < 0.5f && Vector3.Dot(collision.contacts[0].normal, lastImpact.impactInfo.direction) < -0.1f)
        {
            Rigidbody.isKinematic = true;

            Transform parent = collision.collider.transform;

            SpawnParameters.parentTransform = parent;

            Matrix4x4 localToParent = parent.transform.worldToLocalMatrix * transform.localToWorldMatrix;

            SpawnParameters.parentOffsetPosition = Matrix4x4Utility.GetPosition(localToParent);
            SpawnParameters.parentOffsetRotation = Matrix4x4Utility.GetRotation(localToParent);

            pinned = true;

            if(shootables[0] != null)
            {
                EffectManager.SpawnEffect(shootables[0].impactEffects.genericImpact, collision.contacts[0].point, Quaternion.identity, null);
            }
        }

        // Within 0.75 s of a flame hit, landing on a surface facing mostly up turns the body
        // upright and relaunches it along fireRunDirection with the bounce.
        if (IsFireImpact(lastImpact) && Time.time - lastImpact.impactInfo.impactTime < 0.75f && Vector3.Dot(collision.contacts[0].normal, Vector3.up) > 0.3f)
        {
            Rigidbody.rotation = Quaternion.LookRotation(Rigidbody.transform.forward, Vector3.up);
            var fireImpactDirection = fireRunDirection; 
            fireImpactDirection.y += fireBounceVelocity;
            Rigidbody.AddForce(-Rigidbody.velocity + fireImpactDirection, ForceMode.VelocityChange);
        }
    }

    private int juggleCount = 0;
    private float armsFlailTime = 0;
    private float legsFlailTime = 0;

    /// <summary>
    /// Horizontal run speed and upward bounce velocity used for burning bodies.
    /// </summary>
    private float fireRunSpeed = 8;
    private float fireBounceVelocity = 8f;
    public bool faceSplineDirection = false;
    /// <summary>
    /// When set, the state's clip plays once per spline segment; see UpdateSplineMovement and
    /// StateChange.
    /// </summary>
    public bool loopAnimationOnSplineSegements = false;

    /// <summary>
    /// Rotation at death, used as the base for juggle spin and held during early fire motion.
    /// </summary>
    private Quaternion killedRotation = Quaternion.identity;
    private Vector3 fireRunDirection;

    /// <summary>
    /// In edit mode, fills missing health, shootables, RendererExtra and RigidbodyEvents, adding
    /// components where absent. It also gives RendererExtra a renderer and the child renderer list.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            if(health == null)
            {
                health = GetComponent<Health>();
            }

            if(shootables == null || shootables.Length == 0)
            {
                shootables = GetComponentsInChildren<Shootable>();
            }

            if (rendererExtra == null)
            {
                rendererExtra = GetComponent<RendererExtra>();

                if(rendererExtra == null)
                {
                    rendererExtra = gameObject.AddComponent<RendererExtra>();
                }
            }

            if(rigidbodyEvents == null && Rigidbody != null)
            {
                rigidbodyEvents = Rigidbody.GetComponent<RigidbodyEvents>();

                if(rigidbodyEvents == null)
                {
                    rigidbodyEvents = Rigidbody.gameObject.AddComponent<RigidbodyEvents>();
                }
            }

            if (rendererExtra != null && rendererExtra.Renderer == null)
            {
                if(flailRenderer != null)
                {
                    rendererExtra.Renderer = flailRenderer;
                }
                else
                {
                    rendererExtra.Renderer = GetComponentInChildren<Renderer>();
                }
            }

            if (rendererExtra != null)
            {
                Renderer[] childRenderers = gameObject.GetComponentsInChildren<Renderer>();

                rendererExtra.PreCacheRenderers(childRenderers);
            }
        }
    }

    /// <summary>
    /// When set, BeginInternal and OnKilled increment the henchman level stats.
    /// </summary>
    public bool isCountedAsHenchman;
}
