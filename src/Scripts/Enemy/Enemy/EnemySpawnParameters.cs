/*
 * Inspector-serialized spawn settings: prefab, animation clips, behaviour flags and placement.
 * CopyFrom replaces every field, including null references, while CopyNonNullFrom keeps the
 * existing references wherever the source's are null. Both share the clip and value copy helpers.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemySpawnParameters
{
    [Header("Prefab")]
    public Enemy enemyPrefab;
    /// <summary>
    /// Not serialized, so it only holds what runtime code assigns; both copy methods carry it over
    /// like enemyPrefab.
    /// </summary>
    [NonSerialized]
    public Enemy SpawnPrefab;

    [Header("Animation")]
    public AnimationClip spawnAnimation;
    public AnimationClip idleLoopAnimation;
    public AnimationClip attackAnimation;
    public AnimationClip despawnAniation;
    public AnimationClip deathAnimation;
    public AnimationClip shootAnimation;
    public AnimationClip shootIdleAnimation;
    public AnimationClip defaultPosition;

    [Header("Behaviour")]
    public bool disableAfterSpawn;
    public bool invincible;
    public bool invincibleUntilBegin;
    public bool invincibleUntilEndOfSpawn;
    public bool hasHat;
    public bool delayBeginUntilOnScreen;
    public bool isHarmless;
    public bool isNonLeathal;
    public bool detachOnDeath;
    public bool testLineOfSight;
    public bool ignoreRapidKill;
    public int attackLimit = -1;
    public float firstAttackDelay;
    public EnemyTrackHeroType heroTracking;
    public Spline spawnSpline;

    [Header("Placement")]
    public Transform parentTransform;
    public Vector3 parentOffsetPosition;
    /// <summary>
    /// Defaults to identity rather than the all-zero quaternion a plain field would get.
    /// </summary>
    public Quaternion parentOffsetRotation = Quaternion.identity;

    /// <summary>
    /// A full overwrite: null clips, a null spline or a null parent in other replace the existing
    /// ones.
    /// </summary>
    public void CopyFrom(EnemySpawnParameters other)
    {
        enemyPrefab = other.enemyPrefab;
        SpawnPrefab = other.SpawnPrefab;
        CopyAnimationsFrom(other, false);
        CopyValuesFrom(other);
        spawnSpline = other.spawnSpline;
        parentTransform = other.parentTransform;
    }

    // Overlays per-spawn parameters onto the prefab defaults: object references (clips, prefabs, spline,
    // parent) only when set, value fields always (a value cannot be "unset").
    public void CopyNonNullFrom(EnemySpawnParameters other)
    {
        // For UnityEngine.Object the null test uses Unity's overloaded equality, so a destroyed
        // reference counts as unset.
        if (other.enemyPrefab != null) enemyPrefab = other.enemyPrefab;
        if (other.SpawnPrefab != null) SpawnPrefab = other.SpawnPrefab;
        CopyAnimationsFrom(other, true);
        CopyValuesFrom(other);
        if (other.spawnSpline != null) spawnSpline = other.spawnSpline;
        if (other.parentTransform != null) parentTransform = other.parentTransform;
    }

    void CopyAnimationsFrom(EnemySpawnParameters other, bool nonNullOnly)
    {
        spawnAnimation = Pick(spawnAnimation, other.spawnAnimation, nonNullOnly);
        idleLoopAnimation = Pick(idleLoopAnimation, other.idleLoopAnimation, nonNullOnly);
        attackAnimation = Pick(attackAnimation, other.attackAnimation, nonNullOnly);
        despawnAniation = Pick(despawnAniation, other.despawnAniation, nonNullOnly);
        deathAnimation = Pick(deathAnimation, other.deathAnimation, nonNullOnly);
        shootAnimation = Pick(shootAnimation, other.shootAnimation, nonNullOnly);
        shootIdleAnimation = Pick(shootIdleAnimation, other.shootIdleAnimation, nonNullOnly);
        defaultPosition = Pick(defaultPosition, other.defaultPosition, nonNullOnly);
    }

    /// <summary>
    /// With nonNullOnly false it always takes other. With it true, a null other keeps current.
    /// </summary>
    static AnimationClip Pick(AnimationClip current, AnimationClip other, bool nonNullOnly)
    {
        return (!nonNullOnly || other != null) ? other : current;
    }

    /// <summary>
    /// Copied in both modes, including the placement offsets, so other's defaults overwrite set
    /// values: an attackLimit left at −1 in other replaces a configured limit.
    /// </summary>
    void CopyValuesFrom(EnemySpawnParameters other)
    {
        disableAfterSpawn = other.disableAfterSpawn;
        invincible = other.invincible;
        invincibleUntilBegin = other.invincibleUntilBegin;
        invincibleUntilEndOfSpawn = other.invincibleUntilEndOfSpawn;
        hasHat = other.hasHat;
        delayBeginUntilOnScreen = other.delayBeginUntilOnScreen;
        isHarmless = other.isHarmless;
        isNonLeathal = other.isNonLeathal;
        detachOnDeath = other.detachOnDeath;
        testLineOfSight = other.testLineOfSight;
        ignoreRapidKill = other.ignoreRapidKill;
        attackLimit = other.attackLimit;
        firstAttackDelay = other.firstAttackDelay;
        heroTracking = other.heroTracking;
        parentOffsetPosition = other.parentOffsetPosition;
        parentOffsetRotation = other.parentOffsetRotation;
    }
}
