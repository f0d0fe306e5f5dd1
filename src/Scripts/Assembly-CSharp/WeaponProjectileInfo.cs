/*
 * Carries everything about one fired projectile, from targeting and launch ray to damage and hit
 * counters, and is handed to warheads on detonation. Because it is a struct, each receiver works
 * on its own copy, and counter changes made there do not flow back to the caller. Initialise
 * issues an id from a static counter, and the copy constructor copies every field, including that
 * id.
 */
using UnityEngine;

public struct WeaponProjectileInfo
{
    public TargetingInfo targetingInfo;
    public Projectile projectilePrefab;
    public Warhead warhead;
    public GameObject warheadImpactEffect;
    public Ray shotRay;
    public Vector3 launchPosition;
    public Transform muzzel;

    public float damage;
    public float speed;
    public float radius;
    public float impactForce;
    public ImpactType impactType;
    public WeaponId weaponId;
    public int projectileId;
    public bool isSeeker;
    public bool hurtsFriendly;
    public float headshotDamageBonus;
    public int sprayId;
    public int sprayProjectileIndex;
    public int roundIndex;
    public int palletIndex;
    public int shotPower;
    public bool armourPiercing;
    public int chainReaction;
    public int ricochetCount;
    public int hitCount;
    
    /// <summary>
    /// Shared by all instances. Post-increment makes the first id 0; calling Initialise on a
    /// temporary copy loses the new id.
    /// </summary>
    static int GlobalProjectileId = 0;

    public void Initialise()
    {
        projectileId = GlobalProjectileId++;
    }

    /// <summary>
    /// Duplicates keep the same projectileId, so copies of one shot share an id unless Initialise
    /// is called again.
    /// </summary>
    public WeaponProjectileInfo(WeaponProjectileInfo other)
    {
        targetingInfo = other.targetingInfo;
        projectilePrefab = other.projectilePrefab;
        warhead = other.warhead;
        warheadImpactEffect = other.warheadImpactEffect;
        shotRay = other.shotRay;
        launchPosition = other.launchPosition;
        muzzel = other.muzzel;
        damage = other.damage;
        speed = other.speed;
        radius = other.radius;
        impactForce = other.impactForce;
        impactType = other.impactType;
        weaponId = other.weaponId;
        sprayId = other.sprayId;
        sprayProjectileIndex = other.sprayProjectileIndex;
        projectileId = other.projectileId;
        roundIndex = other.roundIndex;
        shotPower = other.shotPower;
        armourPiercing = other.armourPiercing;
        palletIndex = other.palletIndex;
        hitCount = other.hitCount;
        chainReaction = other.chainReaction;
        ricochetCount = other.ricochetCount;
        headshotDamageBonus = other.headshotDamageBonus;
        hurtsFriendly = other.hurtsFriendly;
        isSeeker = other.isSeeker;
    }
}
