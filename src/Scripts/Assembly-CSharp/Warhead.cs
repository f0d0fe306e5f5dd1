/*
 * Base for warheads: Detonate raises onDetonate, which subclasses subscribe to in their
 * constructors. Helpers spawn the projectile's impact effect, or this warhead's own effect
 * parented to a target transform.
 */
using UnityEngine;

public class Warhead : MonoBehaviour
{
    public System.Action<WeaponProjectileInfo,Vector3,Quaternion> onDetonate;

    /// <summary>
    /// One impact record per warhead, reused for every detonation, so a user resets and refills it
    /// before passing it on.
    /// </summary>
    public ImpactInfo impactInfo = ImpactInfo.GetDefault();
    public bool attachedEffectOnlyOnDeepestImpact;

    public AttachedEffect targetAttachedEffect;

    public void SpawnTargetAttachedEffect(Transform attachTransform, Vector3 position, Quaternion rotation)
    {
        if (targetAttachedEffect != null)
        {
            EffectManager.SpawnEffect(targetAttachedEffect, position, rotation, attachTransform);
        }
    }

    public void SpawnWarheadEffect(WeaponProjectileInfo projectileInfo, Vector3 position, Quaternion rotation)
    {
        GameObject warheadImpactEffect = projectileInfo.warheadImpactEffect;
        if (warheadImpactEffect != null)
        {
            EffectManager.SpawnEffect(warheadImpactEffect, position, rotation, null);
        }
    }

    public void Detonate(WeaponProjectileInfo projectileInfo, Vector3 position, Quaternion rotation)
    {
        if (onDetonate != null)
        {
            this.onDetonate(projectileInfo, position, rotation);
        }
    }
}
