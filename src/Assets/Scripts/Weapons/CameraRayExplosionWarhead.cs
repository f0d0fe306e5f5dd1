/*
 * Resolves an explosive shot that aims along the camera ray, applies damage or force to everything
 * caught in the blast, and can chain a secondary warhead off kills. OnDetonate first settles the
 * ray, using always-hit targets, then a direct hit, then a sphere-cast aim assist. It moves the
 * blast point to the nearest hit on that ray and gathers explodable colliders in an overlap
 * sphere. Each candidate is filtered by a direction-dependent radius and by a line-of-sight
 * blocking test. Shootables on one rigidbody are merged into a single entry before impacts,
 * impulses and effects are applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraRayExplosionWarhead : Warhead
{
    [Space(10)]
    public bool debugWarhead = false;

    public bool unblockable = false;

    private static bool debugExplosions = false;

    [Header("Optional Death Warhead - Detonates on enemy death")]
    public Warhead deathWarhead;

    public GameObject deathWarheadEffect;

    public float rayRadius = 0.1f;

    public float maxDistance = 10.0f;

    public float bias = -0.5f;

    public float deathWarheadDamage = 1;

    public int deathWarheadImpactForce = 1;
    /// <summary>
    /// Holds hits along the settled shot ray for one detonation. It is cleared at the start of each
    /// call and then sorted by distance.
    /// </summary>
    private List<RaycastHit> hitInfos = new List<RaycastHit>();
    /// <summary>
    /// Static, so every instance shares this scratch list for the per-collider blocking raycasts.
    /// It is cleared before each use.
    /// </summary>
    private static List<RaycastHit> blockHitInfo = new List<RaycastHit>();
    /// <summary>
    /// Blast radius used when the projectile carries none. A positive projectileInfo.radius is
    /// written into this field, so it persists into later detonations that supply no radius.
    /// </summary>
    public float radius = 10;

    /// <summary>
    /// Radius multiplier for targets at right angles to the shot. Targets along the shot axis get
    /// the full radius.
    /// </summary>
    public float widthScalar = 1;

    public CameraRayExplosionWarhead() : base()
    {
        // Registers OnDetonate with the base class's onDetonate delegate. Without this line the
        // warhead has no explosion behaviour of its own.
        onDetonate += OnDetonate;
    }

    void OnDetonate(WeaponProjectileInfo projectileInfo, Vector3 position, Quaternion rotation)
    {
        Ray shootRay = projectileInfo.shotRay;
        // A negative bias pulls the ray origin back behind the detonation point. Subtracting bias
        // on the next line lengthens the ray by the same amount. With maxDistance 10, shotPower 1
        // and bias -0.5, the origin sits 0.5 behind and the ray reaches 10.5.
        shootRay.origin = position + shootRay.direction.normalized * bias;

        float maxShotDistance = maxDistance * projectileInfo.shotPower - bias;

        if(debugWarhead)
        {
            Debug.DrawRay(shootRay.origin, shootRay.direction * maxShotDistance, Color.blue, 10);
        }

        hitInfos.Clear();

        RaycastHit generalHit;
        bool aligned = false;

        //By doing a long raycast first, we can get rid of generalAim (desirable result because zoom screenshake is not ideal for the player)
        RaycastHit[] hits = PhysicsNoAllocHelper.raycastResults;
        // The raycast buffer from PhysicsNoAllocHelper is reused by every cast below, so each
        // result set is copied into a list before the next cast overwrites it. RaycastHit is a
        // struct, so Add stores a copy.
        int alwaysHitCount = Physics.RaycastNonAlloc(shootRay, hits, maxShotDistance, LayerManager.autoAimAlwaysHitLayerMask.layerMask);
        if(alwaysHitCount > 0)
        {
            // Re-aims the ray at the first returned always-hit point and keeps all always-hit
            // results. This skips the aim-assist steps entirely.
            Ray testAlignmentRay = new Ray(shootRay.origin, (hits[0].point - shootRay.origin).normalized);
            aligned = true;
            shootRay = testAlignmentRay;
            for (int i = 0; i < alwaysHitCount; ++i)
            {
                hitInfos.Add(hits[i]);
            }
        }
        
        if (!aligned)
        {
            if (Physics.Raycast(shootRay, out generalHit, maxShotDistance, LayerManager.heroShootableLayerMask.layerMask))
            {
                // A direct hit counts as aligned only when the object's layer is in the auto-aim
                // mask. Hitting a wall leaves the ray unchanged for the sphere-cast step.
                aligned = LayerMaskUtility.Contains(LayerManager.autoAimLayerMask.layerMask, generalHit.collider.gameObject.layer);
            }

            if (!aligned)
            {
                hits = PhysicsNoAllocHelper.raycastResults;
                // Aim assist. A thin sphere cast of rayRadius finds auto-aim colliders near the
                // ray. One is accepted only if a straight ray toward its hit point reaches that
                // same collider first, so a target behind cover does not bend the shot.
                int hitCount = Physics.SphereCastNonAlloc(shootRay, rayRadius, hits, maxShotDistance, LayerManager.heroShootableLayerMask.layerMask);
                for (int i = 0; i < hitCount; ++i)
                {
                    if (LayerMaskUtility.Contains(LayerManager.autoAimLayerMask.layerMask, hits[i].collider.gameObject.layer))
                    {
                        Ray testAlignmentRay = new Ray(shootRay.origin, (hits[i].point - shootRay.origin).normalized);
                        if (Physics.Raycast(testAlignmentRay, out generalHit, maxShotDistance, LayerManager.heroShootableLayerMask.layerMask))
                        {
                            if (generalHit.collider == hits[i].collider)
                            {
                                aligned = true;
                                shootRay = testAlignmentRay;
                                break;
                            }
                        }
                    }
                }
            }

            hits = PhysicsNoAllocHelper.raycastResults;
            // Final collection along the settled ray, whether aim assist changed it or not. It
            // only runs when the always-hit cast found nothing.
            int count = Physics.RaycastNonAlloc(shootRay, hits, maxShotDistance, LayerManager.heroShootableLayerMask.layerMask);
            for (int i = 0; i < count; ++i)
            {
                hitInfos.Add(hits[i]);
            }
        }

        hitInfos.Sort(delegate (RaycastHit one, RaycastHit two) {
            return one.distance.CompareTo(two.distance);
        });

        //Move the warhead effect to the nearest hit along the shot raycast path
        if(hitInfos.Count > 0)
        {
            // With no hits, the original detonation position is kept.
            position = hitInfos[0].point;
        }

        List<ExplosionImpactInfo> impactInfos = new List<ExplosionImpactInfo>(10);
        // Blast centre is nudged back along the original shot direction, not the re-aimed one.
        // This keeps the centre off the surface it struck.
        Vector3 centerPoint = position - projectileInfo.shotRay.direction * 0.1f;
        if (projectileInfo.radius > 0)
            radius = projectileInfo.radius;

        Collider[] hitColliders = PhysicsNoAllocHelper.overlapResults;
        int collisionCount = Physics.OverlapSphereNonAlloc(centerPoint, radius, hitColliders, LayerManager.explodableLayerMask.layerMask);
        for (int i = 0; i < collisionCount; ++i)
        {
            Collider collider = hitColliders[i];
            Vector3 referenceDirection = collider.bounds.center - centerPoint;

            Vector3 impactPoint = centerPoint - referenceDirection.normalized * 0.1f;

            // directionFactor is 1 for a target straight along the shot and 0 for one at right
            // angles. With radius 10 and widthScalar 0.5, a perpendicular target gets scaledRadius
            // 5.
            float directionFactor = Mathf.Abs(Vector3.Dot(referenceDirection.normalized, projectileInfo.shotRay.direction));
            float scaledRadius = Mathf.Lerp(radius * widthScalar, radius, directionFactor);
            Vector3 boundsReferenceDirection = collider.ClosestPointOnBounds(centerPoint) - centerPoint;

            // A collider is kept if either its bounds centre or its closest bounds point lies
            // within scaledRadius. Large objects can therefore be hit even when their centre is
            // out of range.
            if (referenceDirection.magnitude > scaledRadius && boundsReferenceDirection.magnitude > scaledRadius)
            {
                continue;
            }

            Shootable shootable = collider.GetComponent<Shootable>();
            if (shootable != null)
            {
                // Per-target scalar enlarges or shrinks the test for shootables only. The stored
                // scaledRadius stays unscaled and is later used for force falloff.
                float effectiveRadius = scaledRadius * shootable.explosionRadusScalar;
                if (referenceDirection.magnitude > effectiveRadius && boundsReferenceDirection.magnitude > effectiveRadius)
                {
                    continue;
                }
            }

            if (debugExplosions)
            {
                Debug.DrawLine(centerPoint, impactPoint, Color.blue, 10);
            }

            blockHitInfo.Clear();

            RaycastHit[] blockHits = PhysicsNoAllocHelper.raycastResults;
            // Casts from just behind the centre toward the collider's bounds centre, over the
            // centre-to-centre distance. Anything hit on the way may block the blast.
            int count = Physics.RaycastNonAlloc(impactPoint, referenceDirection.normalized, blockHits, referenceDirection.magnitude, LayerManager.explosionBlockingLayerMask.layerMask);
            for (int j = 0; j < count; ++j)
            {
                blockHitInfo.Add(blockHits[j]);
            }

            bool blocked = false;

            blockHitInfo.Sort(delegate (RaycastHit one, RaycastHit two) {
                return one.distance.CompareTo(two.distance);
            });

            // Unblockable warheads and always-hit-layer targets skip the occlusion check entirely.
            if (!unblockable && !LayerMaskUtility.Contains(LayerManager.autoAimAlwaysHitLayerMask.layerMask, hitColliders[i].gameObject.layer))
            {
                for (int j = 0; j < blockHitInfo.Count; ++j)
                {
                    if (debugExplosions)
                    {
                        Debug.Log(blockHitInfo[j].distance);
                        Debug.DrawLine(centerPoint, blockHitInfo[j].point, Color.red, 10);
                    }

                    // Hits are sorted nearest first, so reaching the target itself ends the search
                    // unblocked.
                    if (blockHitInfo[j].collider == collider)
                    {
                        break;
                    }
                    else
                    {
                        // Any static collider, meaning one with no rigidbody, blocks unless it is
                        // on the TransparentFX layer. Colliders that do not block here fall
                        // through to the shootable and kinematic tests.
                        if (blockHitInfo[j].collider.gameObject.layer != LayerManager.transparentFXLayer)
                        {
                            if (blockHitInfo[j].collider.attachedRigidbody == null)
                            {
                                blocked = true;
                                break;
                            }
                        }

                        Shootable shootableBlocker = blockHitInfo[j].collider.GetComponent<Shootable>();
                        if (shootableBlocker != null)
                        {
                            // Shootables block only when flagged to. Non-shootable blockers block
                            // when their rigidbody is kinematic, so loose dynamic props let the
                            // blast pass.
                            if (shootableBlocker.blocksExplosions)
                            {
                                blocked = true;
                                break;
                            }
                        }
                        else
                        {
                            if (blockHitInfo[j].collider.attachedRigidbody != null && blockHitInfo[j].collider.attachedRigidbody.isKinematic)
                            {
                                blocked = true;
                                break;
                            }
                        }
                    }
                }
            }
            
            if (!blocked)
            {
                ExplosionImpactInfo impactInfo = new ExplosionImpactInfo();
                impactInfo.collider = collider;
                impactInfo.shootable = shootable;
                impactInfo.direction = referenceDirection;
                impactInfo.impactPoint = impactPoint;
                impactInfo.scaledRadius = scaledRadius;

                // Non-shootables are added per collider without merging. Shootables with no
                // rigidbody are also added without merging.
                if (impactInfo.shootable == null)
                {
                    impactInfo.rigidbody = collider.attachedRigidbody;
                    impactInfos.Add(impactInfo);
                }
                else
                {
                    impactInfo.rigidbody = impactInfo.shootable.Rigidbody;
                    if (impactInfo.rigidbody != null)
                    {
                        // Shootables sharing a rigidbody collapse to one entry, so a body with
                        // several colliders is damaged once. The entry switches to the part with
                        // the higher damageMultiplier, and impactPoint keeps the first part's
                        // value.
                        bool foundExisting = false;
                        for (int j = 0; j < impactInfos.Count; ++j)
                        {
                            ExplosionImpactInfo existingInfo = impactInfos[j];
                            if (existingInfo.rigidbody == impactInfo.rigidbody)
                            {
                                foundExisting = true;
                                if (existingInfo.shootable.damageMultiplier < impactInfo.shootable.damageMultiplier)
                                {
                                    existingInfo.collider = impactInfo.collider;
                                    existingInfo.shootable = impactInfo.shootable;
                                    existingInfo.scaledRadius = scaledRadius;
                                    existingInfo.direction = referenceDirection;
                                    impactInfos[j] = existingInfo;
                                    foundExisting = true;
                                    break;
                                }
                            }
                        }

                        if (!foundExisting)
                        {
                            impactInfos.Add(impactInfo);
                        }
                    }
                    else
                    {
                        impactInfos.Add(impactInfo);
                    }
                }
            }
        }

        for (int i = 0; i < impactInfos.Count; ++i)
        {
            Vector3 impactDirection = (impactInfos[i].collider.bounds.center - centerPoint).normalized;

            float ScaleFactor(float distance)
            {
                float min = impactInfos[i].scaledRadius;
                float max = 0;
                // InverseLerp from scaledRadius down to 0 gives 1 at the centre and 0 at the edge.
                // Distances beyond scaledRadius also give 0.
                return Mathf.InverseLerp(min, max, distance);
            }

            ExplosionImpactInfo info = impactInfos[i];

            float forceScale = ScaleFactor(info.direction.magnitude);
            // Falloff is floored at 20 percent. With scaledRadius 10, distance 5 gives 0.5, while
            // distance 9 gives 0.1 and is raised to 0.2.
            forceScale = Mathf.Clamp(forceScale, 0.2f, 1);
            float force = projectileInfo.impactForce * forceScale;
            Vector3 impactForce = impactDirection * force;
            Transform target = null;

            if (impactInfos[i].shootable != null)
            {
                // Reset is called and then each field Impact reads is refilled per target. The
                // chained assignment also writes impactType into weaponProjectileInfo.
                impactInfo.Reset();
                impactInfo.weaponProjectileInfo = projectileInfo;
                impactInfo.surfaceNormal = impactDirection;
                impactInfo.force = force;
                impactInfo.direction = impactDirection;
                impactInfo.point = impactInfos[i].collider.ClosestPointOnBounds(centerPoint);
                impactInfo.type = impactInfo.weaponProjectileInfo.impactType = projectileInfo.impactType;
                impactInfo.impactTime = Time.time;
                ImpactResult result = impactInfos[i].shootable.Impact(impactInfo);

                target = impactInfos[i].shootable.TargetingTransform;

                if (deathWarhead != null && result.wasKilled)
                {
                    // Retargets the projectile info at the death warhead and increments
                    // chainReaction. It sets the effect, damage and force from this warhead's
                    // death settings and clears the projectile prefab.
                    WeaponProjectileInfo weaponProjectileInfo = impactInfo.weaponProjectileInfo;
                    weaponProjectileInfo.chainReaction++;
                    weaponProjectileInfo.projectilePrefab = null;
                    weaponProjectileInfo.warhead = deathWarhead;
                    weaponProjectileInfo.warheadImpactEffect = deathWarheadEffect;
                    weaponProjectileInfo.damage = deathWarheadDamage;
                    weaponProjectileInfo.impactForce = deathWarheadImpactForce;
                    // Chained blast starts at the killed body's centre of mass. Without a
                    // rigidbody it falls back to this warhead's own transform position.
                    Vector3 pos = transform.position;
                    if (impactInfos[i].shootable.Rigidbody != null)
                    {
                        pos = impactInfos[i].shootable.Rigidbody.worldCenterOfMass;
                    }
                    deathWarhead.Detonate(weaponProjectileInfo, pos, transform.rotation);
                }
            }
            else if (impactInfos[i].rigidbody != null)
            {
                target = impactInfos[i].rigidbody.transform;
                // Plain physics objects get an impulse applied at the blast centre rather than
                // their centre of mass. This can add spin as well as push.
                impactInfos[i].rigidbody.AddForceAtPosition(impactForce, centerPoint, ForceMode.Impulse);
            }

            if (target != null)
            {
                Vector3 position2 = target.position;
                // Attached effects spawn only on bodies that have Health or are non-kinematic,
                // placed at the centre of mass and facing away from the blast.
                if (impactInfos[i].rigidbody != null && ((impactInfos[i].shootable != null && impactInfos[i].shootable.Health != null) || !impactInfos[i].rigidbody.isKinematic))
                {
                    position2 = impactInfos[i].rigidbody.worldCenterOfMass;
                    SpawnTargetAttachedEffect(target, position2, Quaternion.LookRotation(impactDirection));
                }
            }
        }

        // Spawns the main effect at the nearest-hit position found above, oriented upward
        // regardless of shot direction.
        SpawnWarheadEffect(projectileInfo, position, Quaternion.LookRotation(Vector3.up));
    }

    /// <summary>
    /// Per-collider record of a blast candidate. direction holds the unnormalised
    /// centre-to-bounds-centre vector, whose length drives force falloff.
    /// </summary>
    struct ExplosionImpactInfo
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public Shootable shootable;
        public Vector3 direction;
        public Vector3 impactPoint;
        public float scaledRadius;
    }

    public struct ShootableHitInfo
    {
        public Shootable shootable;
        public int hitDepth;
        public Vector3 hitNormal;
        public Vector3 hitPoint;
    }
}
