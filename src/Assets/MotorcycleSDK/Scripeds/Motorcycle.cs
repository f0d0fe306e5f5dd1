/*
 * Drives a rideable motorcycle through mount, ride, dismount, death and respawn, along with ground
 * emitters and crash effects. Mount subscribes the bike to the hero's jump, death and respawn
 * events and starts the Mounted coroutine, which starts the engine halfway through the hero's
 * mount clip, switches the bike animator to its riding state at the clip's end, then feeds engine
 * audio each frame. Dismount plays the dismount animations and schedules ThrowHero, which releases
 * the hero and can launch the bike as a free physics body. OnDeath and OnRespawn cancel that
 * schedule, and a respawn during a dismount restarts it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public enum MotorbikeAnimationState
{
    Wheelie,
    SmallWheelie,
    Crash,
    RampDismount,
    Jump,
}

/// <summary>
/// Extension giving each MotorbikeAnimationState the Animator hash of its name, built once in the
/// static constructor so triggers don't rehash strings on each call.
/// </summary>
public static class MotobikeAnimationHelper
{
    static Dictionary<MotorbikeAnimationState, int> hash;
    static MotobikeAnimationHelper()
    {
        hash = new Dictionary<MotorbikeAnimationState, int>();
        // Casts 0 to 4 to the enum, which covers the five declared states in order; each state's
        // name is hashed as the Animator parameter it triggers.
        for (int i = 0; i < 5; i++)
        {
            var property = (MotorbikeAnimationState)i;
            hash.Add(property, Animator.StringToHash(property.ToString()));
        }
    }
    public static int Hash(this MotorbikeAnimationState state)
    {
        return hash[state];
    }
}

public class Motorcycle : MonoBehaviour
{
    /// <summary>
    /// Trigger set on the bike's Animator once the mount finishes and again on each respawn.
    /// </summary>
    public MotorbikeAnimationState mountedAnimation = MotorbikeAnimationState.Wheelie;

    [Header("Motorcycle")]
    public Rigidbody Rigidbody;
    public Collider Collider;
    public Animator Animator;

    public HeroMovementStateTrigger heroMovementTrigger;

    public AnimationClip heroMountAnimation;

    public AnimationClip dismountAnimation;

    public HeroAnimationStates respawnHeroAnimation;

    [Header("Weapon")]
    public Weapon mountedWeapon;

    [Header("Emitters")]
    public SharedParticleEmitter frontEmitter;

    public SharedParticleEmitter backEmitter;

    public SharedParticleEmitter idleEmitter;

    /// <summary>
    /// When true, ThrowHero spawns the crash effect and launches the riderless bike as a physics
    /// body.
    /// </summary>
    public bool crashOnDismount = true;

    /// <summary>
    /// World Y height the emitters must be at or below to emit, and the height they are moved to
    /// during emission when lockEmittersToGroundHeight is set.
    /// </summary>
    public float emitterGroundHeight;

    [Header("Effects")]
    public GameObject crashEffect;

    public GameObject explosionEffect;

    public float frontEmitterEnabled;

    public float backEmitterEnabled;

    public bool lockEmittersToGroundHeight = true;

    /// <summary>
    /// Invoked with the hero at the start of the Mounted coroutine, before either delay.
    /// </summary>
    public Action<Hero> onMountStarted;

    public AudioClip jumpSound;
    public AudioClip landingSound;

    /// <summary>
    /// The two objective names are fired on mount and on crash, in addition to the generic
    /// RideVehicle and CrashVehicle events.
    /// </summary>
    [Header("Objectives")]
    public string rideSpecificObjective = "NotSet";
    public string crashSpecificObjective = "NotSet";

    public bool explodeOnCollision = true;

    /// <summary>
    /// True from Mount until ThrowHero; OnDestroy unsubscribes from the hero only while this is
    /// set.
    /// </summary>
    bool mounted;

    Hero hero;

    public EngineAudio engineAudio;

    public VehicalSpringPhysics vehicalSpringPhysics;

    void Awake()
    {
        // The movement trigger revives the hero into respawnHeroAnimation; Mount also restores
        // triggerState to that value after each mount.
        heroMovementTrigger.overrideReviveState = respawnHeroAnimation;
    }

    void OnDestroy()
    {
        if (hero != null && mounted)
        {
            hero.onJump -= OnJump;
            hero.onDeath -= OnDeath;
            hero.onRespawn -= OnRespawn;
        }
        mounted = false;
    }

    public void Mount(Hero hero, HeroAnimationStates mountState)
    {
        Objective.TriggerObjectiveEvent("RideVehicle");

        Objective.TriggerObjectiveEvent(rideSpecificObjective);

        // Keeps the hero's collider from colliding with the bike while riding.
        Physics.IgnoreCollision(hero.Collider, Collider, true);
        // Stops any Mounted coroutine from an earlier mount, so only one coroutine drives the
        // animator and engine audio.
        StopAllCoroutines();
        this.hero = hero;
        hero.onJump += OnJump;
        hero.onDeath += OnDeath;
        hero.onRespawn += OnRespawn;

        // The bike's weapon replaces the hero's until ThrowHero calls RemoveOverrideWeapon.
        if (mountedWeapon != null)
        {
            hero.OverrideWeapon(mountedWeapon.gameObject, false);
        }
        mounted = true;
        // triggerState holds the requested mount state only for this OnTrigger call, then goes
        // back to respawnHeroAnimation so later triggers on the same component use the respawn
        // state.
        heroMovementTrigger.triggerState = mountState;
        heroMovementTrigger.OnTrigger(hero);
        heroMovementTrigger.triggerState = respawnHeroAnimation;
        StartCoroutine(Mounted());
    }

    bool dismounting;

    int crashCount;

    /// <summary>
    /// Example: a 1.2 s heroMountAnimation starts the engine at 0.6 s and fires the mounted bike
    /// trigger at 1.2 s; both delays count down Time.deltaTime, so they scale with time scale.
    /// </summary>
    System.Collections.IEnumerator Mounted()
    {
        dismounting = false;
        onMountStarted?.Invoke(hero);

        Animator.enabled = true;
        // Collisions stay off while the bike is ridden; ThrowHero's crash branch, OnDeath or
        // OnRespawn turn them back on.
        Rigidbody.detectCollisions = false;

        var delay = heroMountAnimation.length * 0.5f;
        while (delay > 0)
        {
            delay -= Time.deltaTime;
            yield return null;
        }

        if (engineAudio != null)
            engineAudio.StartEngine();

        delay = heroMountAnimation.length * 0.5f;
        while (delay > 0)
        {
            delay -= Time.deltaTime;
            yield return null;
        }

        Animator.SetTrigger(mountedAnimation.Hash());

        // Runs every frame until the coroutine is stopped, and with no engineAudio the coroutine
        // ends here. The engine counts as airborne only while the hero's JumpState is set.
        while (engineAudio != null)
        {
            if (hero != null)
            {
                engineAudio.Throttle();

                if (hero.JumpState)
                {
                    engineAudio.Grounded = false;
                }
                else
                {
                    engineAudio.Grounded = true;
                }
            }
            else
            {
                engineAudio.Grounded = true;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Fires the bike's jump trigger, the optional spring physics jump and the jump sound;
    /// subscribed only while a hero is mounted.
    /// </summary>
    void OnJump()
    {
        Animator.SetTrigger(MotorbikeAnimationState.Jump.Hash());
        if (vehicalSpringPhysics != null)
        {
            vehicalSpringPhysics.Jump();
        }
        if (jumpSound != null)
        {
            SoundEffectManager.Play(jumpSound, gameObject);
        }
    }

    /// <summary>
    /// Needs a mounted hero, because hero is dereferenced. Both animators are updated by zero time
    /// before their triggers are set, and ThrowHero is scheduled 0.1 s before the dismount clip
    /// ends, for example at 1.4 s for a 1.5 s clip; OnDeath and OnRespawn cancel it with
    /// CancelInvoke.
    /// </summary>
    public void Dismount()
    {
        // Stays true through a death, so OnRespawn can restart the dismount.
        dismounting = true;
        if (engineAudio != null)
            engineAudio.SetGear(2);
        Animator.Update(0);
        Animator.SetTrigger(MotorbikeAnimationState.RampDismount.Hash());
        hero.Animator.Update(0);
        hero.Animator.SetTrigger(HeroAnimationProperty.MotorcycleDismount.Hash());
        Invoke("ThrowHero", dismountAnimation.length - 0.1f);
    }

    /// <summary>
    /// Hands control back to the hero: restores its weapon, detaches it, puts it on the movement
    /// trigger's spline, sets it running and falling, and unsubscribes before the reference is
    /// cleared.
    /// </summary>
    void ThrowHero()
    {
        dismounting = false;
        mounted = false;

        hero.RemoveOverrideWeapon();

        hero.HeroAudio.OnJump();
        hero.SetAttachPoint(null);

        hero.SetFollowSpline(heroMovementTrigger.followSpline);

        hero.HeroSpeedState = HeroSpeedState.Run;
        hero.TriggerAnimationState(HeroAnimationStates.Fall, 0, 0.2f);

        hero.onRespawn -= OnRespawn;
        hero.onJump -= OnJump;
        hero.onDeath -= OnDeath;

        // With hero null, OnCollisionEnter can spawn explosions and the Mounted loop treats the
        // engine as grounded.
        hero = null;

        if (crashOnDismount)
        {
            EffectManager.SpawnEffect(crashEffect, transform.position, Quaternion.identity);
            Rigidbody.detectCollisions = true;
            Rigidbody.isKinematic = false;
            Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            // Makes the bike non-kinematic and launches it with an instant velocity change of (2,
            // 0, 10); the Animator is disabled so animation no longer moves the bike.
            Rigidbody.AddForce(new Vector3(2f, 0, 10f), ForceMode.VelocityChange);
            Animator.enabled = false;

            Objective.TriggerObjectiveEvent("CrashVehicle");

            Objective.TriggerObjectiveEvent(crashSpecificObjective);
        }
    }

    /// <summary>
    /// Returns the bike to a kinematic rest pose at its local origin, plays Idle, sets gear 1 and
    /// re-runs the movement trigger for the current hero.
    /// </summary>
    void ResetBike()
    {
        StopAllCoroutines();
        Rigidbody.detectCollisions = true;
        Rigidbody.isKinematic = true;
        Rigidbody.interpolation = RigidbodyInterpolation.None;
        Rigidbody.transform.localPosition = Vector3.zero;
        Rigidbody.transform.localRotation = Quaternion.identity;
        Animator.enabled = true;
        Animator.Play("Idle", 0, 0);
        if (engineAudio != null)
            engineAudio.SetGear(1);
        heroMovementTrigger.OnTrigger(hero);
    }

    /// <summary>
    /// Cancels any scheduled ThrowHero, restores the kinematic pose at the local origin and
    /// retriggers the riding animation; if death came during a dismount, Dismount starts again from
    /// the beginning.
    /// </summary>
    void OnRespawn()
    {
        CancelInvoke();
        Rigidbody.detectCollisions = true;
        Rigidbody.isKinematic = true;
        Rigidbody.interpolation = RigidbodyInterpolation.None;
        Rigidbody.transform.localPosition = Vector3.zero;
        Rigidbody.transform.localRotation = Quaternion.identity;
        Animator.enabled = true;
        Animator.SetTrigger(mountedAnimation.Hash());
        if (engineAudio != null)
        {
            engineAudio.SetGear(1);
            engineAudio.SetEngineRunning();
        }

        if (dismounting)
        {
            Dismount();
        }
    }

    /// <summary>
    /// The hero stays referenced and subscribed here, so its later respawn reaches OnRespawn; the
    /// bike is launched the same way as in ThrowHero's crash branch.
    /// </summary>
    void OnDeath()
    {
        CancelInvoke();
        if (engineAudio != null)
            engineAudio.StopEngine();
        EffectManager.SpawnEffect(explosionEffect, transform.position, Quaternion.identity);
        EffectManager.SpawnEffect(crashEffect, transform.position, Quaternion.identity);

        hero.SetAttachPoint(null);
        hero.InheritGlobalMovement = true;
        hero.DeathTrigger = true;

        Rigidbody.detectCollisions = true;
        Rigidbody.isKinematic = false;
        Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        Rigidbody.AddForce(new Vector3(2f, 0, 10f), ForceMode.VelocityChange);
        Animator.enabled = false;

        Objective.TriggerObjectiveEvent("CrashVehicle");

        Objective.TriggerObjectiveEvent(crashSpecificObjective);
    }

    void Update()
    {
        // The bike counts as moving when the global movement vector is longer than 0.1. The idle
        // emitter emits only when the bike is still, the front and back emitters only when it
        // moves, and each only while at or below emitterGroundHeight.
        bool moving = GlobalSettings.GlobalMovement.magnitude > 0.1f;

        if (idleEmitter != null)
        {
            idleEmitter.enabled = !moving && idleEmitter.transform.position.y <= emitterGroundHeight;
            var position = idleEmitter.transform.position;
            var previousPosition = position;
            // With locking on, the emitter drops to ground height only for the emission update and
            // is then restored, so its transform keeps following the bike.
            if (lockEmittersToGroundHeight)
            {
                position.y = emitterGroundHeight;
                idleEmitter.transform.position = position;
            }
            if (idleEmitter.enabled)
            {
                idleEmitter.UpdateEmissionInterval(Time.time);
            }
            idleEmitter.transform.position = previousPosition;
        }
        if (frontEmitter != null)
        {
            frontEmitter.enabled = moving && frontEmitter.transform.position.y <= emitterGroundHeight;
            var position = frontEmitter.transform.position;
            var previousPosition = position;
            if (lockEmittersToGroundHeight)
            {
                position.y = emitterGroundHeight;
                frontEmitter.transform.position = position;
            }
            if (frontEmitter.enabled)
            {
                frontEmitter.UpdateEmissionInterval(Time.time);
            }
            frontEmitter.transform.position = previousPosition;
        }
        if (backEmitter != null)
        {
            backEmitter.enabled = moving && backEmitter.transform.position.y <= emitterGroundHeight;
            var position = backEmitter.transform.position;
            var previousPosition = position;
            if (lockEmittersToGroundHeight)
            {
                position.y = emitterGroundHeight;
                backEmitter.transform.position = position;
            }
            if (backEmitter.enabled)
            {
                backEmitter.UpdateEmissionInterval(Time.time);
            }
            backEmitter.transform.position = previousPosition;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Reacts only when the bike is riderless and physics-driven, and only for its first three
        // such collisions; of those, an explosion spawns only when the relative speed exceeds 5.
        if (Rigidbody.isKinematic == false && hero == null && crashCount < 3 && explodeOnCollision)
        {
            crashCount++;
            if (collision.relativeVelocity.magnitude > 5)
                EffectManager.SpawnEffect(explosionEffect, transform.position, Quaternion.identity);
        }
    }
}
