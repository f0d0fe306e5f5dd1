/*
 * On detonation, spawns this warhead's target-attached effect on the targeted shootable, if there
 * is one, then the projectile's impact effect at the detonation point.
 */
using UnityEngine;

public class FXWarhead : Warhead
{
    public FXWarhead()
    {
        onDetonate += OnDetonate;
    }

    void OnDetonate(WeaponProjectileInfo projectileInfo, Vector3 position, Quaternion rotation)
    {
        if (projectileInfo.targetingInfo.targetedShootable != null)
        {
            SpawnTargetAttachedEffect(projectileInfo.targetingInfo.targetedShootable.TargetingTransform, position, rotation);
        }

        SpawnWarheadEffect(projectileInfo, position, rotation);
    }
}
