/*
 * Applies an area explosion when the warhead detonates: colliders inside a sphere around a point
 * just behind the hit are filtered by a direction-weighted radius and a line-of-sight raycast,
 * then damaged or pushed with force that falls off with distance. The constructor hooks the
 * handler onto the base class's detonation event. Candidates are gathered into a list first, where
 * shootables sharing a rigidbody are merged, and a second pass applies the effects. A kill can set
 * off a further death warhead.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplosionWarhead : Warhead
{
    static bool debugExplosions = false;

    public bool unblockable;

    [Header("Optional Death Warhead - Detonates on enemy death")]
    public Warhead deathWarhead;
    public GameObject deathWarheadEffect;
    public float radius = 10;
    public float widthScalar = 1.0f;
    public float deathWarheadDamage = 1;
    public int deathWarheadImpactForce = 1;

    public ExplosionWarhead()
    {
        // Registers the handler, so OnDetonate runs whenever the base class raises onDetonate.
        onDetonate += OnDetonate;
    }

    void OnDetonate(WeaponProjectileInfo projectileInfo, Vector3 position, Quaternion rotation)
    {
        List<ExplosionImpactInfo> impacts = new List<ExplosionImpactInfo>(10);

        // Steps 0.1 back along the shot so the overlap sphere and the rays start in front of the
        // struck surface rather than inside it.
        Vector3 origin = position - (projectileInfo.shotRay.direction * 0.1f);

        // A positive projectile radius overrides the field; because the field itself is assigned,
        // later detonations without a radius reuse this value.
        if (projectileInfo.radius > 0)
        {
            radius = projectileInfo.radius;
        }

        Collider[] colliders = Physics.OverlapSphere(origin, radius, LayerManager.explodableLayerMask.layerMask);
        for (int i = 0; i < colliders.Length; i++)
        {
            Collider collider = colliders[i];

            Vector3 impactDirection = collider.bounds.center - origin;

            // The ray start sits 0.1 on the far side of origin from the target, so the ray also
            // crosses whatever origin is touching.
            Vector3 impactPoint = origin - (impactDirection.normalized * 0.1f);

            // Gives 1 for targets lying along the shot axis, in front or behind, and 0 for targets
            // straight to the side.
            float facingMultiplier = Mathf.Abs(Vector3.Dot(impactDirection.normalized, projectileInfo.shotRay.direction));

            // With radius 10 and widthScalar 0.5, a side target gets 5, an in-line target 10, and
            // a dot of 0.5 gives 7.5.
            float scaledRadius = Mathf.Lerp(radius * widthScalar, radius, facingMultiplier);

            Vector3 closestPointDirection = collider.ClosestPointOnBounds(origin) - origin;

            // A target is skipped only if both its bounds center and its nearest bounds point are
            // out of reach, so large objects whose bounds reach inward still count.
            if (impactDirection.magnitude > scaledRadius && closestPointDirection.magnitude > scaledRadius)
                continue;

            Shootable shootable = collider.GetComponent<Shootable>();

            if (shootable != null)
            {
                // The shootable's own scalar narrows or widens the reach further; 7.5 with a
                // scalar of 0.5 gives 3.75.
                float explosionRadusScalar = scaledRadius * shootable.explosionRadusScalar;

                if (impactDirection.magnitude > explosionRadusScalar && closestPointDirection.magnitude > explosionRadusScalar)
                {
                    continue;
                }
            }

            if (debugExplosions)
                Debug.DrawLine(origin, impactPoint, Color.blue, 10);

            // The list is static and shared, so it must be emptied for every collider.
            blockHitInfo.Clear();

            RaycastHit[] raycastHits = PhysicsNoAllocHelper.raycastResults;
            // Hits past the shared buffer's length are not returned.
            int nonAllocCount = Physics.RaycastNonAlloc(impactPoint, impactDirection.normalized, raycastHits, impactDirection.magnitude, LayerManager.explosionBlockingLayerMask.layerMask);

            for (int b = 0; b < nonAllocCount; ++b)
                blockHitInfo.Add(raycastHits[b]);

            bool isBlocked = false;
            // Sorting nearest first lets the walk stop at the first blocker or at the target
            // itself.
            blockHitInfo.Sort((RaycastHit one, RaycastHit two) =>
            {
                return one.distance.CompareTo(two.distance);
            });

            // Unblockable warheads and targets on the always-hit layer skip the line-of-sight test
            // entirely.
            if (!unblockable &&
                !LayerMaskUtility.Contains(LayerManager.autoAimAlwaysHitLayerMask.layerMask, colliders[i].gameObject.layer))
            {
                for (int b = 0; b < blockHitInfo.Count; b++)
                {
                    if (debugExplosions)
                    {
                        Debug.Log(blockHitInfo[b].distance);
                        Debug.DrawLine(origin, blockHitInfo[b].point, Color.red, 10);
                    }
                    // Reaching the target before any blocker means the target is in line of sight.
                    if (blockHitInfo[b].collider == collider)
                    {
                        break;
                    }

                    // A collider outside TransparentFX with no rigidbody blocks at once;
                    // TransparentFX hits go on to the shootable checks instead.
                    if (blockHitInfo[b].collider.gameObject.layer != LayerManager.transparentFXLayer)
                    {
                        if (blockHitInfo[b].collider.attachedRigidbody == null)
                        {
                            isBlocked = true;
                            break;
                        }
                    }

                    // A shootable blocks only if it is flagged to; a non-shootable blocks only if
                    // it has a kinematic rigidbody, so loose physics objects let the blast
                    // through.
                    Shootable shootableBlock = blockHitInfo[b].collider.GetComponent<Shootable>();

                    if (shootableBlock != null)
                    {
                        if (shootableBlock.blocksExplosions)
                        {
                            isBlocked = true;
                            break;
                        }
                    }
                    else
                    {
                        if (blockHitInfo[b].collider.attachedRigidbody != null && blockHitInfo[b].collider.attachedRigidbody.isKinematic)
                        {
                            isBlocked = true;
                            break;
                        }
                    }
                }
            }

            if (isBlocked)
                continue;

            ExplosionImpactInfo impact = new ExplosionImpactInfo();

            impact.collider = collider;
            impact.shootable = shootable;
            impact.direction = impactDirection;
            impact.impactPoint = impactPoint;
            impact.scaledRadius = scaledRadius;

            // Non-shootables get one entry per collider, whose rigidbody may be null.
            if (impact.shootable == null)
            {
                impact.rigidbody = collider.attachedRigidbody;
                impacts.Add(impact);
            }
            else
            {
                impact.rigidbody = impact.shootable.Rigidbody;

                if (impact.rigidbody != null)
                {
                    bool added = false;

                    // A shootable whose rigidbody is already listed is merged into that entry
                    // rather than added.
                    for (int b = 0; b < impacts.Count; b++)
                    {
                        ExplosionImpactInfo otherImpact = impacts[b];
                        if (otherImpact.rigidbody == impact.rigidbody)
                        {
                            added = true;

                            // The entry is taken over when it has no shootable or a lower damage
                            // multiplier, e.g. 2.0 replaces 1.0; impactPoint is left as it was.
                            if (otherImpact.shootable == null || otherImpact.shootable.damageMultiplier < impact.shootable.damageMultiplier)
                            {
                                otherImpact.collider = impact.collider;
                                otherImpact.shootable = impact.shootable;
                                otherImpact.scaledRadius = scaledRadius;
                                otherImpact.direction = impactDirection;
                                impacts[b] = otherImpact;
                                added = true;
                                break;
                            }
                        }
                    }

                    if (!added)
                    {
                        impacts.Add(impact);
                    }
                }
                else
                {
                    // Shootables without a rigidbody are never merged.
                    impacts.Add(impact);
                }
            }
        }

        Vector3 processedOrigin = origin;

        for (int i = 0; i < impacts.Count; i++)
        {
            ExplosionImpactInfo impact = impacts[i];

            Vector3 worldImpactDirection = (impact.collider.bounds.center - processedOrigin).normalized;

            float maxDistance = impact.scaledRadius;
            float minDistance = 0f;

            float appliedImpactForce;
            float impactScalar;
            Vector3 force;
            Transform targetingTransform = null;

            // Gives 1 at distance 0 and 0 at scaledRadius; with radius 10, a distance of 4 gives
            // 0.6, while 9.5 gives 0.05, which the clamp raises to 0.2. Targets admitted only
            // through their bounds can lie past the radius and also get 0.2.
            impactScalar = Mathf.InverseLerp(maxDistance, minDistance, impact.direction.magnitude);
            impactScalar = Mathf.Clamp(impactScalar, 0.2f, 1.0f);

            appliedImpactForce = projectileInfo.impactForce * impactScalar;
            force = worldImpactDirection * appliedImpactForce;

            if (impact.shootable != null)
            {
                // impactInfo is a single member object reused for every target, so it is reset
                // before each fill.
                this.impactInfo.Reset();
                this.impactInfo.weaponProjectileInfo = projectileInfo;
                this.impactInfo.surfaceNormal = worldImpactDirection;
                this.impactInfo.force = appliedImpactForce;
                this.impactInfo.direction = worldImpactDirection;
                this.impactInfo.point = impact.collider.ClosestPointOnBounds(processedOrigin);
                // Writes the projectile's impact type into both impactInfo and its copy of the
                // projectile info.
                this.impactInfo.type = impactInfo.weaponProjectileInfo.impactType = projectileInfo.impactType; //may differ from warhead
                this.impactInfo.impactTime = Time.time;
                
                ImpactResult impactResult = impact.shootable.Impact(impactInfo);

                targetingTransform = impact.shootable.TargetingTransform;

                if (deathWarhead != null && impactResult.wasKilled)
                {
                    // The death detonation takes this projectile info with the death warhead's own
                    // effect, damage and force, no projectile prefab, and chainReaction raised by
                    // one.
                    WeaponProjectileInfo newProjectileInfo = this.impactInfo.weaponProjectileInfo;
                    newProjectileInfo.chainReaction++;
                    newProjectileInfo.projectilePrefab = null;
                    newProjectileInfo.warhead = deathWarhead;
                    newProjectileInfo.warheadImpactEffect = deathWarheadEffect;
                    newProjectileInfo.damage = deathWarheadDamage;
                    newProjectileInfo.impactForce = deathWarheadImpactForce;

                    // Falls back to this warhead's own position when the killed shootable has no
                    // rigidbody.
                    Vector3 spawnPosition = this.transform.position;
                    if (impact.shootable.Rigidbody != null)
                    {
                        spawnPosition = impact.shootable.Rigidbody.worldCenterOfMass;
                    }

                    deathWarhead.Detonate(newProjectileInfo, spawnPosition, this.transform.rotation);
                }
            }
            else if (impact.rigidbody != null)
            {
                targetingTransform = impact.rigidbody.transform;
                // VelocityChange ignores mass, and pushing at the explosion origin rather than the
                // body's center also adds spin.
                impact.rigidbody.AddForceAtPosition(force, processedOrigin, ForceMode.VelocityChange);
            }

            if (targetingTransform != null)
            {
                Vector3 spawnPosition = targetingTransform.position;

                if (impact.rigidbody != null)
                {
                    // The attached effect needs a rigidbody, and then either a shootable with
                    // Health or a non-kinematic body.
                    if (((impact.shootable != null && impact.shootable.Health != null) || !impact.rigidbody.isKinematic))
                    {
                        spawnPosition = impact.rigidbody.worldCenterOfMass;
                        base.SpawnTargetAttachedEffect(targetingTransform, spawnPosition, Quaternion.LookRotation(worldImpactDirection));
                    }
                }
            }
        }

        // The warhead effect uses the original position, not the pulled-back origin, and always
        // points up.
        SpawnWarheadEffect(projectileInfo, position, Quaternion.LookRotation(Vector3.up));
    }

    /// <summary>
    /// One candidate target gathered in the first pass and applied in the second.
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

    /// <summary>
    /// Shared by all instances; OnDetonate clears it before each use.
    /// </summary>
    static List<RaycastHit> blockHitInfo = new List<RaycastHit>();
}
