/*
 * Resolves a detonation into one hit. It casts along the shot direction from just behind the
 * detonation point, prefers targets on auto-aim layers and re-aims the ray at them. Hits from the
 * chosen casts are gathered, sorted by distance, and the nearest gets the impact effect; if it
 * carries a Shootable, an impact built from the projectile data is applied.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightningChainWarhead : Warhead
{
    [Header("Chain Lightning")]
    public Projectile chainProjectile;
    public Warhead chainWarhead;
    public ProxyLayerMask chainLayers;

    [Space(10)]
    public bool debugWarhead = false;

    [Header("Ray")]
    public float radius = 0.1f;
    public float maxDistance = 10;
    public float bias = -0.5f;
    public float maxChainRadius = 5;
    public int hitsPerChain = 3;

    public bool chainCanBeBlocked = true;

    /// <summary>
    /// Reused across detonations and cleared at the start of each. It holds copies of hits because
    /// every cast writes into the same shared results buffer.
    /// </summary>
    List<RaycastHit> hitInfos = new List<RaycastHit>();

    public LightningChainWarhead()
    {
        onDetonate += OnDetonate;
    }

    void OnDetonate(WeaponProjectileInfo projectileInfo, Vector3 position, Quaternion rotation)
    {
        Ray ray = projectileInfo.shotRay;
        Vector3 origin = position;

        // With the default bias of -0.5 the origin moves half a unit back along the shot. The
        // range then adds that offset back, so 10 * shotPower 2 - (-0.5) gives 20.5.
        ray.origin = origin + (ray.direction.normalized * bias);
        float maxDistance = this.maxDistance * projectileInfo.shotPower - bias;

        if(debugWarhead)
        {
            Debug.DrawRay(ray.origin, ray.direction * maxDistance, Color.blue, 10f);
        }

        hitInfos.Clear();
        bool closeShot = false;

        RaycastHit[] raycastHits = PhysicsNoAllocHelper.raycastResults;
        // First pass: any hit on the always-hit layers is accepted outright. The ray is re-aimed
        // at the first result's point, so the impact direction below uses it.
        int nonAllocCount = Physics.SphereCastNonAlloc(ray, this.radius, raycastHits, maxDistance, LayerManager.autoAimAlwaysHitLayerMask.layerMask);
        if (nonAllocCount > 0)
        {
            Vector3 newRayOrigin = ray.origin;
            Vector3 newRayDir = raycastHits[0].point - ray.origin;

            Ray newRay = new Ray(newRayOrigin, newRayDir.normalized);
            closeShot = true;
            ray = newRay;

            for (int i = 0; i < nonAllocCount; ++i)
                hitInfos.Add(raycastHits[i]);
        }

        if (!closeShot)
        {
            RaycastHit hit;
            // Otherwise a plain ray counts as a close shot only if the first shootable it meets is
            // on an auto-aim layer.
            if (Physics.Raycast(ray, out hit, maxDistance, LayerManager.heroShootableLayerMask.layerMask))
            {
                closeShot = LayerMaskUtility.Contains(LayerManager.autoAimLayerMask.layerMask, hit.collider.gameObject.layer);
            }

            if (!closeShot)
            {
                RaycastHit[] hitResults = PhysicsNoAllocHelper.raycastResults;
                // Fallback: sweep a sphere and take the first auto-aim target that a straight ray
                // toward its hit point reaches before any other shootable, re-aiming at it.
                int sphereCastCount = Physics.SphereCastNonAlloc(ray, this.radius, hitResults, maxDistance, LayerManager.heroShootableLayerMask.layerMask);
                for (int i = 0; i < sphereCastCount; ++i)
                {
                    if (LayerMaskUtility.Contains(LayerManager.autoAimLayerMask.layerMask, hitResults[i].collider.gameObject.layer))
                    {
                        Vector3 newRayOrigin = ray.origin;
                        Vector3 newRayDir = hitResults[i].point - ray.origin;

                        Ray newRay = new Ray(newRayOrigin, newRayDir.normalized);
                        if (Physics.Raycast(newRay, out hit, maxDistance, LayerManager.heroShootableLayerMask.layerMask))
                        {
                            if (hit.collider == hitResults[i].collider)
                            {
                                closeShot = true;
                                ray = newRay;
                                break;
                            }
                        }
                    }
                }
            }


            // Runs whether or not the checks above found a target, collecting every shootable
            // along the final ray; hits are copied out at once because the buffer is shared.
            RaycastHit[] raycastHits2 = PhysicsNoAllocHelper.raycastResults;
            int nonAllocCount2 = Physics.RaycastNonAlloc(ray, raycastHits2, maxDistance, LayerManager.heroShootableLayerMask.layerMask);
            for (int i = 0; i < nonAllocCount2; ++i)
                hitInfos.Add(raycastHits2[i]);
        }

        Shootable shootable = null;

        if (hitInfos.Count > 0)
        {
            hitInfos.Sort((RaycastHit one, RaycastHit two) =>
            {
                return one.distance.CompareTo(two.distance);
            });

            shootable = hitInfos[0].collider.GetComponent<Shootable>();
            // projectileInfo is a struct passed by value, so this count rises only in the local
            // copy. The impact record receives that copy.
            projectileInfo.hitCount++;
            
            this.SpawnWarheadEffect(projectileInfo, hitInfos[0].point, Quaternion.LookRotation(hitInfos[0].normal));
        }
        else
        {
            this.SpawnWarheadEffect(projectileInfo, position, rotation);
        }

        #region apply force
        if (shootable != null)
        {
            // Force is applied on a projectile's first hit, or on any hit when the target is not
            // immune to power shots.
            if (projectileInfo.hitCount == 1 || !shootable.immuneToPowerShots)
            {
                this.impactInfo.Reset();
                this.impactInfo.point = hitInfos[0].point;
                this.impactInfo.surfaceNormal = hitInfos[0].normal;
                // Blends the launch-to-detonation direction with the final ray direction. Two
                // equal unit vectors keep that direction; perpendicular ones average to 45
                // degrees.
                this.impactInfo.direction = (position - projectileInfo.launchPosition).normalized + ray.direction;
                this.impactInfo.direction.Normalize();
                this.impactInfo.weaponProjectileInfo = projectileInfo;
                this.impactInfo.type = projectileInfo.impactType;
                this.impactInfo.force = projectileInfo.impactForce;
                this.impactInfo.impactTime = Time.time;

                shootable.Impact(impactInfo);
                if (shootable.Health != null)
                {
                    SpawnTargetAttachedEffect(shootable.TargetingTransform, impactInfo.point, Quaternion.LookRotation(impactInfo.direction));
                }

                Debug.LogWarning("Chain lighting needs re-implementing");
            }
        }
        #endregion
    }
}
