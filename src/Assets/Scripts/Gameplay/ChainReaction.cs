/*
 * When the assigned Health, or the Shootable if no Health is set, reports a killing impact, builds
 * projectile info from that impact and detonates the warhead after a delay. Explosion and flame
 * kills wait at least chainDelay, and other kills wait only minDelay. With detonateOnImpact the
 * object arms itself instead and blows on its next collision. Detonation stamps this object's
 * damage, force, impact type and weapon id into the info and bumps its chain counter, so objects
 * set off next can tell they were chained.
 */
using System;
using System.Collections;
using UnityEngine;

public class ChainReaction : MonoBehaviour
{
    public Warhead warhead;
    public float damage = 10f;
    public GameObject warheadEffect;
    public int impactForce = 1000;
    public ImpactType impactType = ImpactType.Explosion;
    /// <summary>
    /// When false, only a detonation whose chain counter is still zero goes off, so chained blasts
    /// cannot set this object off.
    /// </summary>
    public bool canBeTriggeredFromChainReacted = true;
    public WeaponId weaponId = WeaponId.BarrelExplosion;
    public bool disableAfterReaction = true;
    public Shootable Shootable;
    public Callout chainReactionCallout;
    public WeaponProjectileInfo projectileInfo;
    public Health health;

    public bool detonateOnImpact;
    public float chainDelay = 0.5f;
    public float minDelay;

    public Transform detonationLocator;
    /// <summary>
    /// Invoked after each detonation, after the object may already have been deactivated.
    /// </summary>
    public Action onChainReaction;

    void OnEnable()
    {
        // Health takes priority; without it Shootable must be assigned.
        if (health != null)
        {
            health.onImpact += OnImpact;
        }
        else
        {
            Shootable.onImpact += OnImpact;
        }
        // Clears the armed flag so a re-enabled object does not blow up on its first collision.
        readyToDetonate = false;
    }

    void OnDisable()
    {
        // Cancels any pending countdown so a disabled object never detonates later.
        StopAllCoroutines();
        if (health != null)
        {
            health.onImpact -= OnImpact;
        }
        else
        {
            Shootable.onImpact -= OnImpact;
        }
        readyToDetonate = false;
    }

    void OnImpact(ImpactResult result)
    {
        if (result.wasKilled)
        {
            float chainRate = 0f;

            // This new info is the one DetonateNow later modifies and passes to the warhead.
            projectileInfo = new WeaponProjectileInfo(result.impactInfo.weaponProjectileInfo);
            if (result.impactInfo.type == ImpactType.Explosion ||
                result.impactInfo.type == ImpactType.Flame)
            {
                chainRate = chainDelay;
            }
            StopAllCoroutines();
            // Example: with chainDelay 0.5 and minDelay 0, an explosion kill waits 0.5 s and a
            // bullet kill waits 0, which runs DetonateNow in this call. A second kill restarts the
            // countdown.
            StartCoroutine(Detonate(Mathf.Max(minDelay, chainRate)));
        }
    }

    IEnumerator Detonate(float delay)
    {
        // Counts down in scaled frame time, so the delay follows the game's time scale.
        while (delay > 0)
        {
            delay -= Time.deltaTime;
            yield return null;
        }

        if (detonateOnImpact)
        {
            readyToDetonate = true;
        }
        else
        {
            DetonateNow();
        }
    }

    /// <summary>
    /// Set only when the delay ends with detonateOnImpact on; any collision after that detonates.
    /// </summary>
    bool readyToDetonate;
    void OnCollisionEnter(Collision collision)
    {
        if (readyToDetonate)
        {
            DetonateNow();
        }
    }

    Health Health
    {
        get
        {
            if (health != null)
            {
                return health;
            }
            else
            {
               return Shootable.Health;
            }
        }
    }

    public void DetonateNow()
    {
        // Example: with canBeTriggeredFromChainReacted false, info whose counter is 1 from another
        // blast passes nothing through.
        if (canBeTriggeredFromChainReacted || projectileInfo.chainReaction == 0)
        {
            // The callout appears only for blasts that were themselves chained.
            if (projectileInfo.chainReaction > 0 && chainReactionCallout != null)
            {
                ObjectPoolManager.InstantiatePooled<Callout>(chainReactionCallout, transform.position, Quaternion.identity);
            }
            projectileInfo.headshotDamageBonus = 0f;
            // Incremented so anything this blast kills sees a counter above zero.
            projectileInfo.chainReaction++;
            projectileInfo.projectilePrefab = null;

            projectileInfo.warhead = warhead;
            projectileInfo.warheadImpactEffect = warheadEffect;
            projectileInfo.damage = damage;
            projectileInfo.impactForce = impactForce;
            projectileInfo.impactType = impactType;
            projectileInfo.weaponId = weaponId;

            Vector3 position = transform.position;

            // Position priority: detonationLocator, then the rigidbody's centre of mass, then the
            // transform.
            if (detonationLocator != null)
            {
                position = detonationLocator.position;
            }
            else if (Shootable != null && Shootable.Rigidbody != null)
            {
                position = Shootable.Rigidbody.worldCenterOfMass;
            }

            warhead.Detonate(projectileInfo, position, transform.rotation);
            // Runs before onChainReaction, so listeners see the object already deactivated.
            if (disableAfterReaction)
            {
                gameObject.SetActive(false);
            }

            if (onChainReaction != null)
            {
                onChainReaction();
            }
        }
    }
}
