/*
 * Makes a game object hittable. Impact turns an ImpactInfo into an ImpactResult by scaling damage
 * and force, passing the result to Health, spawning impact effects, raising onImpact and pushing
 * the Rigidbody. Enabled instances also register in two static lists: targets, which Targets
 * exposes, and movingTargets, whose positions UpdateMovingTargets samples so Velocity can estimate
 * the motion of kinematic objects. Awake runs before OnEnable and sets TargetingTransform, which
 * OnEnable and UpdateVelocity read. ClearAllTargets empties both lists and resets the per-instance
 * flags that stop duplicate registration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Shootable : MonoBehaviour
{
    /// <summary>
    /// These flags are recomputed in OnEnable, and Impact clears target and priorityTarget once a
    /// hit kills the object.
    /// </summary>
    public struct TargetType
    {
        public bool shootable;

        public bool target;

        public bool priorityTarget;
    }

    public TargetType targetType;

    public bool immuneToPowerShots;

    public bool blocksPowerShots;

    public bool blocksExplosions;

    public bool isFriendly;

    public bool immuneToScreenExplosions;

    [Header("Projectile Modifiers ")]
    public float damageMultiplier = 1f;

    public float explosionRadusScalar = 1f;

    public float impactForceMultiplier = 1f;

    public bool chainWhenDead = true;

    public bool isTarget = true;

    [Header("Targeting")]
    public Transform transformOverride;

    public bool forceTrackPosition;

    public bool forcePredictPosition;

    public bool forceAddInterceptVelocity;

    public VictomType victomType;

    public Enemy enemy;

    [Header("Effects")]
    public ShootableImpactEffects impactEffects;

    public ShootableImpactEffects deathImpactOverrideEffects;

    public bool standardPhysics;

    public bool detachOnDeath;

    public bool setNotIsKinematicOnDeath;

    public bool setNotIsKinematicOnImpact;

    public Rigidbody Rigidbody;

    public bool movingTarget;

    public Health Health;

    public Collider Collider;

    /// <summary>
    /// Stops this instance from being added to movingTargets twice across disable and enable
    /// cycles; ClearAllTargets resets it.
    /// </summary>
    private bool movingTargetAdded;

    private bool targetAdded;

    public bool soakTarget;

    public Action<ImpactResult> onImpact;

    /// <summary>
    /// The previous and current TargetingTransform positions sampled by UpdateVelocity, plus the
    /// inverse frame time used to turn their difference into a velocity.
    /// </summary>
    private Vector3 lastPosition = Vector3.zero;

    private Vector3 position = Vector3.zero;

    private float lastInverseTimeDelta;

    /// <summary>
    /// Shared by all instances. Entries may refer to destroyed objects, so loops over these lists
    /// check for null.
    /// </summary>
    private static List<Shootable> targets = new List<Shootable>(100);

    private static int newTargetingIndex = 0;

    private static List<Shootable> movingTargets = new List<Shootable>(40);

    public static void ClearAllTargets()
    {
        // Resetting the flags lets a surviving instance register again on its next OnEnable.
        for (int i = 0; i < targets.Count; i++) {
            if (targets[i] != null)
            {
                targets[i].targetAdded = false;
            }
        }
        targets.Clear();
        for (int i = 0; i < movingTargets.Count; i++) {
            if (movingTargets[i] != null)
            {
                movingTargets[i].movingTargetAdded = false;
            }
        }
        movingTargets.Clear();
    }

    public static List<Shootable> Targets => targets;

    /// <summary>
    /// Pre-increments a shared counter, so the first index is 1 and each call returns a new value.
    /// </summary>
    public static int NewTargetingIndex()
    {
        newTargetingIndex++;
        return newTargetingIndex;
    }

    public bool isArmour => victomType == VictomType.Hat;

    public int TargetingIndex { get; set; }

    /// <summary>
    /// Uses the physics velocity of a non-kinematic body. Otherwise it estimates from the last two
    /// sampled positions: moving 0.5 units at inverse delta 60 gives 30 units per second. It
    /// returns zero if the last frame time was zero or the object is not a moving target.
    /// </summary>
    public Vector3 Velocity
    {
        get {
            if (Rigidbody != null && !Rigidbody.isKinematic)
            {
                return Rigidbody.velocity;
            }
            if (IsMovingTarget() && lastInverseTimeDelta > 0f)
            {
                return (position - lastPosition) * lastInverseTimeDelta;
            }
            return Vector3.zero;
        }
    }

    public Transform TargetingTransform { get; set; }

    /// <summary>
    /// Fills missing Collider, Rigidbody and Health references from parents and logs each one it
    /// finds. The Rigidbody is looked up only when a death or physics option needs it. Both
    /// positions are seeded equal, so the first Velocity estimate is zero.
    /// </summary>
    private void Awake()
    {
        if (Collider == null)
        {
            Collider = GetComponentInParent<Collider>();
            if (Collider != null)
            {
                Debug.LogError("GetComponentInParent Collider", gameObject);
            }
        }
        if ((setNotIsKinematicOnDeath || detachOnDeath || standardPhysics) && Rigidbody == null) {
            Rigidbody = GetComponentInParent<Rigidbody>();
            if (Rigidbody != null)
            {
                Debug.LogError("GetComponentInParent Rigidbody", gameObject);
            }
        }
        if (Health == null)
        {
            Health = GetComponentInParent<Health>();
            if (Health != null)
            {
                Debug.LogError("GetComponentInParent Health", gameObject);
            }
        }
        GenerateTargetingIndex();
        TargetingTransform = transform;
        if (transformOverride != null)
        {
            TargetingTransform = transformOverride;
        }
        lastPosition = (position = TargetingTransform.position);
        lastInverseTimeDelta = TimeController.inverseDeltaTime;
    }

    /// <summary>
    /// Requires a damageable or physical object (an enemy, Health or standard physics) that can
    /// move (the flag or a Rigidbody).
    /// </summary>
    public bool IsMovingTarget()
    {
        return ((enemy != null || Health != null || standardPhysics) && (movingTarget || Rigidbody != null));
    }

    /// <summary>
    /// Performs the same lookups as Awake without logging, and runs whenever Unity draws gizmos,
    /// including in the editor.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (Collider == null)
        {
            Collider = GetComponentInParent<Collider>();
        }
        if ((setNotIsKinematicOnDeath || detachOnDeath || standardPhysics) && Rigidbody == null) {
            Rigidbody = GetComponentInParent<Rigidbody>();
        }
        if (Health == null)
        {
            Health = GetComponentInParent<Health>();
        }
    }

    private void OnEnable()
    {
        // Reseeding here stops movement made while disabled from showing up as one large velocity.
        lastPosition = (position = TargetingTransform.position);
        lastInverseTimeDelta = TimeController.inverseDeltaTime;
        // Only non-friendly objects with Health count as targets; soak targets are priority
        // targets even without Health.
        targetType.target = !isFriendly && Health != null;
        targetType.priorityTarget = soakTarget || targetType.target;
        targetType.shootable = true;
        // During the soak test, objects on the always-hit auto-aim layer are forced to be full
        // targets.
        if (DebugSoakTest.IsEnabled && LayerMaskUtility.Contains(LayerManager.autoAimAlwaysHitLayerMask.layerMask, base.gameObject.layer)) {
            targetType.target = true;
            targetType.priorityTarget = true;
            targetType.shootable = true;
        }
        // IsMovingTarget is checked only here, so an object that later meets its conditions joins
        // movingTargets on its next enable.
        if (!movingTargetAdded && IsMovingTarget()) {
            movingTargetAdded = true;
            movingTargets.Add(this);
        }
        if (!targetAdded && isTarget) {
            targetAdded = true;
            targets.Add(this);
        }
    }

    public void GenerateTargetingIndex()
    {
        TargetingIndex = NewTargetingIndex();
    }

    public bool Chainable => LayerMaskUtility.Contains(LayerManager.comboPropLayerMask.layerMask, base.gameObject.layer);

    public ImpactResult Impact(ImpactInfo impactInfo)
    {
        ImpactResult result = new ImpactResult(impactInfo);
        // Friendly objects ignore projectiles that do not hurt friendlies; the result keeps
        // VictomType.None, so IsValid is false.
        if (isFriendly && !impactInfo.weaponProjectileInfo.hurtsFriendly)
        {
            return result;
        }
        // Evaluated before damage is applied, so a living object killed by this hit still counts
        // as chainable.
        bool chainable = Chainable && (Health != null && Health.IsAlive || chainWhenDead);
        // damageMultiplier can only reduce damage, because values above 1 are capped at 1.
        result.damage = impactInfo.weaponProjectileInfo.damage * Mathf.Min(1f, damageMultiplier);
        // A headshot on a living target adds a flat 1 plus the weapon's bonus, so 10 damage with a
        // bonus of 0.5 becomes 11.5.
        if (victomType == VictomType.EnemyHead) {
            float headshotDamage = 0f;
            if (Health != null && Health.IsAlive)
            {
                headshotDamage = 1f + impactInfo.weaponProjectileInfo.headshotDamageBonus;
            }
            result.damage += headshotDamage;
        }
        result.force = impactInfo.force * impactForceMultiplier;
        // Velocity and kinematic state are captured before damage and onImpact can alter the body,
        // so the pre-hit motion can be reapplied below.
        Vector3 pvelocity = Velocity;
        bool preKinematic = true;
        if (Rigidbody != null)
        {
            preKinematic = Rigidbody.isKinematic;
        }
        result.victomType = victomType;
        bool wasKilled = false;
        float processedDamage = 0f;
        if (Health != null)
        {
            Health.lastProcessedImpactId = impactInfo.weaponProjectileInfo.projectileId;
            bool oldIsAlive = Health.IsAlive;
            // The value Health.Damage returns, not result.damage, feeds the combo counter below.
            processedDamage = Health.Damage(result);
            // A kill is reported only on the hit that takes Health from alive to dead; hitting a
            // corpse leaves wasKilled false.
            if (oldIsAlive && !Health.IsAlive)
            {
                wasKilled = true;
                targetType.priorityTarget = false;
                targetType.target = false;
            }
            result.isAlive = Health.IsAlive;
            result.wasKilled = wasKilled;
        }
        if (impactEffects != null)
        {
            // The death override is used only when regular impactEffects is also assigned.
            if (deathImpactOverrideEffects != null && result.wasKilled)
            {
                deathImpactOverrideEffects.SpawnImpactEffect(impactInfo);
            }
            else
            {
                impactEffects.SpawnImpactEffect(impactInfo);
            }
        }
        if (onImpact != null)
        {
            onImpact(result);
        }
        // This runs after onImpact, so listeners still see the body in its pre-impact kinematic
        // state.
        if (setNotIsKinematicOnImpact || (wasKilled && setNotIsKinematicOnDeath))
        {
            if (Rigidbody != null) {
                Rigidbody.isKinematic = false;
            }
        }
        if (detachOnDeath && wasKilled && Rigidbody != null)
        {
            Rigidbody.transform.parent = null;
        }
        // Applying the impulse at the hit point lets off-centre hits add spin.
        if (standardPhysics && Rigidbody != null && !Rigidbody.isKinematic)
        {
            Vector3 impulse = Vector3.zero;
            impulse = impactInfo.direction * result.force;
            Rigidbody.AddForceAtPosition(impulse, impactInfo.point, ForceMode.Impulse);
            // A body that has just become non-kinematic would start at rest, so it is given the
            // velocity it was moving with before the hit.
            if (preKinematic && !Rigidbody.isKinematic)
            {
                Rigidbody.AddForce(pvelocity, ForceMode.VelocityChange);
            }
        }
        // A combo hit needs a chainable, non-invincible object and positive processed damage.
        if (Health != null && chainable && !Health.Invincible && processedDamage > 0f)
        {
            ComboCounter.AddHit(processedDamage);
        }
        return result;
    }

    public static void UpdateMovingTargets()
    {
        // A zero frame time leaves the inverse at 0, which makes Velocity return zero for
        // kinematic targets.
        float inverseTimeDelta = 0f;
        if (TimeController.deltaTime > 0f)
        {
            inverseTimeDelta = TimeController.inverseDeltaTime;
        }
        for (int i = 0; i < movingTargets.Count; i++) {
            // Inactive or disabled entries keep their old samples.
            if (movingTargets[i] != null && movingTargets[i].isActiveAndEnabled) {
                movingTargets[i].UpdateVelocity(inverseTimeDelta);
            }
        }
    }

    /// <summary>
    /// Shifts the current sample to last and takes a new one, so the pair stays one update apart.
    /// </summary>
    private void UpdateVelocity(float inverseTimeDelta)
    {
        lastInverseTimeDelta = inverseTimeDelta;
        lastPosition = position;
        position = TargetingTransform.position;
    }

    /// <summary>
    /// Spawns only the regular impact effects, with no damage, callbacks or physics.
    /// </summary>
    public void TriggerFXCollision(ImpactInfo impactInfo)
    {
        if (impactEffects != null)
        {
            impactEffects.SpawnImpactEffect(impactInfo);
        }
    }
}
