/*
 * Applies a screen-wide explosion to active Shootable targets visible in the hero's aim camera,
 * chosen from the Shootable.Targets list rather than by a physics query. OnDetonate first filters
 * the targets, dropping the hero, off-screen targets, and immuneToScreenExplosions targets outside
 * a direction-scaled radius. Entries that share a Rigidbody are merged. It then impacts each entry
 * with force that falls off with distance, optionally detonates deathWarhead at each kill, and
 * finally spawns one effect at the detonation point.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplosionScreenWarhead : Warhead
{
    /// <summary>
    /// deathWarhead is detonated at each killed target, with the fields below replacing its damage,
    /// force and impact effect.
    /// </summary>
    [Header("Optional Death Warhead - Detonates on enemy death")]
    public Warhead deathWarhead;

    public GameObject deathWarheadEffect;

    public float deathWarheadDamage = 1;

    public int deathWarheadImpactForce = 1;

    /// <summary>
    /// The distance at which the force scale reaches its floor; see ScaleFactor.
    /// </summary>
    public float minForceDistance = 30;

    public float radius = 10;

    /// <summary>
    /// Scales radius for immune targets lying at right angles to the shot; along the shot line the
    /// full radius applies.
    /// </summary>
    public float widthScalar = 1;

    public ExplosionScreenWarhead() : base()
    {
        onDetonate += OnDetonate;
    }

    void OnDetonate(WeaponProjectileInfo projectileInfo, Vector3 position, Quaternion rotation)
    {
        List<ExplosionImpactInfo> impactInfos = new List<ExplosionImpactInfo>(10);
        // Pulled back 0.1 against the shot direction. All distances and directions below are
        // measured from this point.
        Vector3 centerPoint = position - projectileInfo.shotRay.direction * 0.1f;

        List<Shootable> allTargets = Shootable.Targets;
        for (int i = 0; i < allTargets.Count; ++i)
        {
            Shootable target = allTargets[i];
            if(target == null || !target.isActiveAndEnabled || target.gameObject.layer == LayerManager.disabledLayer)
            {
                continue;
            }

            Vector3 direction = target.TargetingTransform.position - centerPoint;

            // Sits 0.1 from centerPoint on the side away from the target.
            Vector3 impactPoint = centerPoint - direction.normalized * 0.1f;

            // Targets are skipped when there is no HeroCamera, when OutsideViewportFactor exceeds
            // 0.1, or when they are the hero. Otherwise they are hit at any distance, unless
            // immuneToScreenExplosions.
            if(HeroCamera.Instance == null || HeroCamera.Instance.aimCamera.OutsideViewportFactor(target.TargetingTransform.position) > 0.1f || target.gameObject == Hero.GetHero().gameObject)
            {
                continue;
            }

            if (target.immuneToScreenExplosions)
            {
                // Example: radius 10, widthScalar 0.5 and explosionRadusScalar 1 give a radius of
                // 10 for a target straight along the shot line and 5 for one at right angles. The
                // target is skipped only if both its targeting point and its closest bounds point
                // lie beyond that radius.
                float directionFactor = Mathf.Abs(Vector3.Dot(direction.normalized, projectileInfo.shotRay.direction));
                float scaledRadius = Mathf.Lerp(radius * widthScalar, radius, directionFactor);
                Vector3 boundsReferenceDirection = target.Collider.ClosestPointOnBounds(centerPoint) - centerPoint;
                float effectiveRadius = scaledRadius * target.explosionRadusScalar;
                if (direction.magnitude > effectiveRadius && boundsReferenceDirection.magnitude > effectiveRadius)
                {
                    continue;
                }
            }

            ExplosionImpactInfo impactInfo = new ExplosionImpactInfo();
            impactInfo.collider = target.Collider;
            impactInfo.shootable = target;
            impactInfo.direction = direction;
            impactInfo.impactPoint = impactPoint;
            
            if (impactInfo.shootable == null)
            {
                impactInfos.Add(impactInfo);
            }
            else
            {
                impactInfo.rigidbody = impactInfo.shootable.Rigidbody;
                // Entries sharing a Rigidbody are merged, keeping the Shootable with the higher
                // damageMultiplier. impactPoint stays from the first entry.
                if (impactInfo.rigidbody != null)
                {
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
                                existingInfo.direction = direction;
                                // ExplosionImpactInfo is a struct, so the edited copy must be
                                // written back into the list.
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

        bool detonatedDeathWarhead = false;
        for (int i = 0; i < impactInfos.Count; ++i)
        {
            Vector3 impactDirection = (impactInfos[i].collider.bounds.center - centerPoint).normalized;

            // InverseLerp runs from minForceDistance down to 0. With the default 30, distance 0
            // gives 1, 15 gives 0.5, and 30 or more gives 0; the result is then clamped to at
            // least 0.2.
            float ScaleFactor(float distance)
            {
                float min = minForceDistance;
                float max = 0;
                return Mathf.InverseLerp(min, max, distance);
            }

            ExplosionImpactInfo info = impactInfos[i];

            float forceScale = ScaleFactor(info.direction.magnitude);
            forceScale = Mathf.Clamp(forceScale, 0.2f, 1);
            // Example: impactForce 100 at distance 24 gives a scale of 0.2, so a force of 20, and
            // every target at that distance or farther gets the same floor force.
            float force = projectileInfo.impactForce * forceScale;
            Vector3 impactForce = impactDirection * force;
            Transform target = null;

            if (impactInfos[i].shootable != null)
            {
                impactInfo.Reset();
                impactInfo.weaponProjectileInfo = projectileInfo;
                if (impactInfos[i].shootable.Health != null)
                {
                    // Damage is raised to at least the target's CurrentHealth, whatever the shot's
                    // own damage.
                    impactInfo.weaponProjectileInfo.damage = Mathf.Max(impactInfo.weaponProjectileInfo.damage, impactInfos[i].shootable.Health.CurrentHealth);
                }
                impactInfo.surfaceNormal = impactDirection;
                impactInfo.force = force;
                impactInfo.direction = impactDirection;
                impactInfo.point = impactInfos[i].collider.ClosestPointOnBounds(centerPoint);
                // Sets both impactInfo.type and its weaponProjectileInfo.impactType to the shot's
                // impactType.
                impactInfo.type = impactInfo.weaponProjectileInfo.impactType = projectileInfo.impactType;
                impactInfo.impactTime = Time.time;


                ImpactResult result = impactInfos[i].shootable.Impact(impactInfo);

                // Any kill of a Chainable target flags the detonation, so the hero excitement runs
                // once after the loop.
                detonatedDeathWarhead = detonatedDeathWarhead || (result.wasKilled && impactInfos[i].shootable.Chainable);

                target = impactInfos[i].shootable.TargetingTransform;

                // deathWarhead fires on every kill, whether the target is Chainable or not, with
                // chainReaction incremented and the prefab, warhead, effect, damage and force
                // replaced.
                if (deathWarhead != null && result.wasKilled)
                {
                    WeaponProjectileInfo weaponProjectileInfo = impactInfo.weaponProjectileInfo;
                    weaponProjectileInfo.chainReaction++;
                    weaponProjectileInfo.projectilePrefab = null;
                    weaponProjectileInfo.warhead = deathWarhead;
                    weaponProjectileInfo.warheadImpactEffect = deathWarheadEffect;
                    weaponProjectileInfo.damage = deathWarheadDamage;
                    weaponProjectileInfo.impactForce = deathWarheadImpactForce;
                    // Falls back to this warhead's own transform position when the target has no
                    // Rigidbody.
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
                impactInfos[i].rigidbody.AddForceAtPosition(impactForce, centerPoint, ForceMode.Impulse);
            }

            if (target != null)
            {
                Vector3 position2 = target.position;
                // The attached effect spawns only for targets with a Rigidbody that has Health or
                // is non-kinematic, placed at the Rigidbody's center of mass.
                if (impactInfos[i].rigidbody != null && (impactInfos[i].shootable.Health != null || !impactInfos[i].rigidbody.isKinematic))
                {
                    position2 = impactInfos[i].rigidbody.worldCenterOfMass;
                    SpawnTargetAttachedEffect(target, position2, Quaternion.LookRotation(impactDirection));
                }
            }
        }

        if(detonatedDeathWarhead)
        {
            Hero.GetHero().DelayedExcitement(0.3f);
        }

        // The effect at the detonation point always faces up, whatever the shot direction.
        SpawnWarheadEffect(projectileInfo, position, Quaternion.LookRotation(Vector3.up));
    }

    /// <summary>
    /// One candidate target. direction runs from centerPoint to its TargetingTransform, and its
    /// length drives the force falloff.
    /// </summary>
    struct ExplosionImpactInfo
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public Shootable shootable;
        public Vector3 direction;
        public Vector3 impactPoint;
    }
}
