/*
 * Resolves a hitscan shot: it picks the shot ray, collects the hits along it, then applies impacts
 * to the targets it found. OnDetonate first tries the autoAimAlwaysHitLayerMask cast, then a
 * direct ray, then a sphere cast to decide which way the ray points. It then walks the hits in
 * distance order, merging colliders that share a Rigidbody and counting penetration in hitCount
 * against shotPower. Finally it calls Impact on the recorded shootables, nearest first. Hits and
 * shootables go through static 32-entry buffers shared by every instance, so each detonation
 * overwrites the previous one's contents.
 */
using System;
using UnityEngine;

public class CameraRayWarhead : Warhead
{
    [Space(10)]
    public bool debugWarhead = false;

    /// <summary>
    /// The counts and buffers are static, so all instances share them and each detonation resets
    /// them. RaycastNonAlloc stores at most 32 hits in hitInfos, and hits beyond that along the ray
    /// are dropped.
    /// </summary>
    private static int hitInfoCount = 0;

    private static RaycastHit[] hitInfos = new RaycastHit[32];

    private static int shootablesHitCount = 0;

    /// <summary>
    /// Holds one entry per distinct Rigidbody hit in this detonation. Once all 32 are used, further
    /// new shootables are logged as an error and not recorded.
    /// </summary>
    private static ShootableHitInfo[] shootableHitInfo = new ShootableHitInfo[32];

    public float radius = 0.1f;

    public float maxDistance = 10;

    /// <summary>
    /// A negative value starts the ray behind the detonation point, and maxShotDistance subtracts
    /// it again so the far end stays in the same place.
    /// </summary>
    public float bias = -0.5f;

    public CameraRayWarhead() : base()
    {
        // Hooks OnDetonate onto the base class's onDetonate delegate.
        onDetonate += OnDetonate;
    }

    void OnDetonate(WeaponProjectileInfo projectileInfo, Vector3 position, Quaternion rotation)
    {
        Ray shotRay = projectileInfo.shotRay;
        shotRay.origin = position + shotRay.direction.normalized * bias;

        // Example: maxDistance 10, shotPower 2 and bias -0.5 give 20.5, which reaches 20 units
        // past position from an origin 0.5 behind it.
        float maxShotDistance = maxDistance * projectileInfo.shotPower - bias;

        if (debugWarhead)
        {
            Debug.DrawRay(shotRay.origin, shotRay.direction * maxShotDistance, Color.blue, 10);
        }

        hitInfoCount = 0;

        bool aligned = false;

        //By doing a long raycast first, we can get rid of generalAim (desirable result because zoom screenshake is not ideal for the player)
        hitInfoCount = Physics.RaycastNonAlloc(shotRay, hitInfos, maxShotDistance, LayerManager.autoAimAlwaysHitLayerMask.layerMask);
        // If the autoAimAlwaysHitLayerMask cast hits anything, the ray is re-aimed at the closest
        // hit point. The hits from this cast stay in hitInfos, so the heroShootable cast below is
        // skipped.
        if(hitInfoCount > 0)
        {
            PhysicsNoAllocHelper.SortByDistance(ref hitInfos, hitInfoCount);
            Ray testAlignmentRay = new Ray(shotRay.origin, (hitInfos[0].point - shotRay.origin).normalized);
            aligned = true;
            shotRay = testAlignmentRay;
        }

        if (!aligned)
        {
            RaycastHit generalHit;
            // Direct ray: if the first heroShootable collider it meets is on an autoAim layer, the
            // ray is kept unchanged.
            if (Physics.Raycast(shotRay, out generalHit, maxShotDistance, LayerManager.heroShootableLayerMask.layerMask))
            {
                aligned = LayerMaskUtility.Contains(LayerManager.autoAimLayerMask.layerMask, generalHit.collider.gameObject.layer);
            }

            if (!aligned)
            {
                RaycastHit[] hits = PhysicsNoAllocHelper.raycastResults;
                // Sphere-cast fallback into PhysicsNoAllocHelper's shared buffer. Candidates are
                // sorted so they are tried nearest first.
                int hitCount = Physics.SphereCastNonAlloc(shotRay, radius, hits, maxShotDistance, LayerManager.heroShootableLayerMask.layerMask);
                if (hitCount > 0)
                {
                    PhysicsNoAllocHelper.SortByDistance(ref hits, hitCount);
                    for (int i = 0; i < hitCount; ++i)
                    {
                        if (LayerMaskUtility.Contains(LayerManager.autoAimLayerMask.layerMask, hits[i].collider.gameObject.layer))
                        {
                            Ray testAlignmentRay = new Ray(shotRay.origin, (hits[i].point - shotRay.origin).normalized);
                            // The re-aimed ray is accepted only if its first heroShootable hit is
                            // that same collider, meaning nothing lies in between; otherwise the
                            // next candidate is tried.
                            if (Physics.Raycast(testAlignmentRay, out generalHit, maxShotDistance, LayerManager.heroShootableLayerMask.layerMask))
                            {
                                if (generalHit.collider == hits[i].collider)
                                {
                                    aligned = true;
                                    shotRay = testAlignmentRay;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Collects every heroShootable hit along the final ray, sorted so penetration proceeds
            // nearest first. When no alignment succeeded, this is the unmodified ray.
            hitInfoCount = Physics.RaycastNonAlloc(shotRay, hitInfos, maxShotDistance, LayerManager.heroShootableLayerMask.layerMask);
            PhysicsNoAllocHelper.SortByDistance(ref hitInfos, hitInfoCount);
        }

        shootablesHitCount = 0;

        Vector3 endPoint = position;
        
        for (int i = 0; i < hitInfoCount; ++i)
        {
            Shootable shootable = hitInfos[i].collider.GetComponent<Shootable>();
            if(shootable != null)
            {
                bool found = false;
                for (int j = 0; j < shootablesHitCount; ++j)
                {
                    // Colliders that share a Rigidbody count as one target. The entry keeps
                    // whichever part has the higher damageMultiplier, and only the first part
                    // advances hitCount.
                    if (shootableHitInfo[j].shootable.Rigidbody == shootable.Rigidbody)
                    {
                        if (shootableHitInfo[j].shootable.damageMultiplier < shootable.damageMultiplier)
                        {
                            shootableHitInfo[j].shootable = shootable;
                            // The replacement part takes the current hitCount as its depth, not
                            // the depth of the part it replaces.
                            shootableHitInfo[j].hitDepth = projectileInfo.hitCount;
                            shootableHitInfo[j].hitPoint = hitInfos[i].point;
                            shootableHitInfo[j].hitNormal = hitInfos[i].normal;
                        }
                        else
                        {
                            // Points shootable at the recorded part, so the armour test below
                            // checks the part that will actually take the impact.
                            shootable = shootableHitInfo[j].shootable;
                        }
                        found = true;
                        break;
                    }
                }

                if (!found && shootablesHitCount < shootableHitInfo.Length)
                {
                    shootableHitInfo[shootablesHitCount].shootable = shootable;
                    shootableHitInfo[shootablesHitCount].hitDepth = projectileInfo.hitCount;
                    shootableHitInfo[shootablesHitCount].hitPoint = hitInfos[i].point;
                    shootableHitInfo[shootablesHitCount].hitNormal = hitInfos[i].normal;
                    // hitDepth is taken before the increment, so the first recorded target gets
                    // the incoming hitCount and the next counted hit gets that value plus one.
                    ++projectileInfo.hitCount;
                    ++shootablesHitCount;
                }
                else if(shootablesHitCount >= shootableHitInfo.Length)
                {
                    Debug.LogError("Shootables array too small");
                }
            }
            else
            {
                // A collider without a Shootable still uses up one unit of penetration but records
                // no impact.
                ++projectileInfo.hitCount;
            }
            SpawnWarheadEffect(projectileInfo, hitInfos[i].point, Quaternion.LookRotation(-projectileInfo.shotRay.direction) * Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)));
            endPoint = hitInfos[i].point;
            // Stops once hitCount reaches shotPower, except that armourPiercing shots continue
            // past a Shootable marked isArmour. Example: with shotPower 2 and hitCount starting at
            // 0, the loop stops after the second counted hit, whether a wall or a target.
            if (projectileInfo.shotPower <= projectileInfo.hitCount && (!projectileInfo.armourPiercing || shootable == null || !shootable.isArmour))
            {
                break;
            }
        }
        

        // With no hits, the effect plays at the detonation point. Otherwise CheckFXCollision gets
        // the segment from position to the last hit reached.
        if (hitInfoCount == 0)
        {
            SpawnWarheadEffect(projectileInfo, position, Quaternion.LookRotation(-projectileInfo.shotRay.direction) * Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)));
        }
        else
        {
            Projectile.CheckFXCollision(projectileInfo, position, endPoint - position);
        }

        int closestShootableIndex = -1;
        for (int i = 0; i < shootablesHitCount; ++i)
        {
            // The first recorded shootable is always impacted, while deeper ones are skipped if
            // immuneToPowerShots. closestShootableIndex ends on the last shootable impacted.
            if (i == 0 || !shootableHitInfo[i].shootable.immuneToPowerShots)
            {
                // impactDirection comes out as the unit direction of the final shot ray.
                Vector3 direction = shotRay.direction * 2;
                Vector3 impactDirection = direction.normalized;

                closestShootableIndex = i;
                // impactInfo is reused for each impact, so it is reset and refilled every time.
                impactInfo.Reset();
                impactInfo.point = shootableHitInfo[i].hitPoint;
                impactInfo.surfaceNormal = shootableHitInfo[i].hitNormal;
                impactInfo.direction = impactDirection;
                impactInfo.weaponProjectileInfo = projectileInfo;
                impactInfo.type = projectileInfo.impactType;
                impactInfo.force = projectileInfo.impactForce;
                impactInfo.impactTime = Time.time;
                impactInfo.hitDepth = shootableHitInfo[i].hitDepth;
                ImpactResult result = shootableHitInfo[i].shootable.Impact(impactInfo);

                // The per-impact effect faces from launchPosition toward the detonation point,
                // tilted 0.1 against the surface normal.
                if (!attachedEffectOnlyOnDeepestImpact)
                {
                    direction = position - projectileInfo.launchPosition;
                    direction = direction.normalized - impactInfo.surfaceNormal * 0.1f;
                    impactDirection = direction.normalized;
                    SpawnTargetAttachedEffect(shootableHitInfo[i].shootable.TargetingTransform, impactInfo.point, Quaternion.LookRotation(impactDirection));
                }

                // A target that was alive or just killed and blocksPowerShots stops the remaining
                // impacts, unless it isArmour and the shot is armourPiercing. A result with
                // neither flag set never blocks.
                if (result.isAlive || result.wasKilled)
                {
                    if (shootableHitInfo[i].shootable.blocksPowerShots && (!shootableHitInfo[i].shootable.isArmour || !projectileInfo.armourPiercing))
                    {
                        break;
                    }
                }
            }
        }

        // With attachedEffectOnlyOnDeepestImpact set, a single effect is spawned on the last
        // impacted shootable, using the same direction rule as above.
        if(attachedEffectOnlyOnDeepestImpact && closestShootableIndex >= 0)
        {
            Vector3 direction = position - projectileInfo.launchPosition;
            direction = direction.normalized - shootableHitInfo[closestShootableIndex].hitNormal * 0.1f;
            Vector3 impactDirection = direction.normalized;
            SpawnTargetAttachedEffect(shootableHitInfo[closestShootableIndex].shootable.TargetingTransform, shootableHitInfo[closestShootableIndex].hitPoint, Quaternion.LookRotation(impactDirection));
        }
    }

    /// <summary>
    /// Because this is a struct, shootableHitInfo entries are edited in place through the array
    /// index.
    /// </summary>
    public struct ShootableHitInfo
    {
        public Shootable shootable;
        public int hitDepth;
        public Vector3 hitNormal;
        public Vector3 hitPoint;
    }
}
