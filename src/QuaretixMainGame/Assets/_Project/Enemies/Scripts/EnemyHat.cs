/*
 * Runs a pooled hat that rides an enemy's hat node until its own Health dies. It then drops off as
 * a physics body, pays out coins, stats and objective events, blinks out and returns to the pool.
 * Health.onDeath drives Remove and Shootable.onImpact pushes the loose hat. deathTimer, set from
 * the blink length, lets LateUpdate call DestroyMe when it runs out. The destroyed flag makes
 * Remove and DestroyMe act once per use, and OnEnable resets the per-use state for reuse.
 */
using UnityEngine;

public class EnemyHat : MonoBehaviour
{
    public Health health;
    [HideInInspector]
    public string deathObjectiveEvent = "";
    public Shootable shootable;
    public Rigidbody Rigidbody;
    public Callout hatHitCallout;
    public Coin coinPrefab;
    public bool isHat = true;
    private int defaultLayer;
    Enemy enemy;

    public Enemy Enemy
    {
        get
        {
            return enemy;
        }
        set
        {
            enemy = value;
        }
    }

    /// <summary>
    /// A negative value means no countdown is running; BlinkMe sets it to the blink length.
    /// </summary>
    float deathTimer = -1;
    bool blinking = false;
    public RendererExtra rendererExtra;
    public Blinker blinkout;
    public void BlinkMe()
    {
        // This guard keeps a second call from restarting the blink or the countdown.
        if (!blinking)
        {
            blinking = true;
            Blinker.Blink(blinkout, rendererExtra);
            deathTimer = blinkout.Length();
        }
    }

    #region cleanup
    bool destroyed;
    void OnDestroy()
    {
        if (destroyed)
        {
            return;
        }
        Enemy = null;
    }

    public void OnEndOfLevelAutoPool()
    {
        DestroyMe();
    }

    public void DestroyMe()
    {
        if (destroyed)
        {
            return;
        }
        destroyed = true;
        deathTimer = -1;

        Enemy = null;
        ObjectPoolManager.DestroyPooled(gameObject);
    }
    #endregion

    void Awake()
    {
        health.onDeath += Remove;
        shootable.onImpact += OnImpact;
        defaultLayer = gameObject.layer;
    }

    void OnEnable()
    {
        destroyed = false;
        blinking = false;
        deathTimer = -1;
        Rigidbody.isKinematic = true;
        // Quality levels 0 and 1 skip interpolation.
        Rigidbody.interpolation = QualitySettings.GetQualityLevel() <= 1 ? RigidbodyInterpolation.None : RigidbodyInterpolation.Interpolate;
        gameObject.layer = defaultLayer;
        health.ResetHealth();
        StatHelper.IncrementStat(StatID.LevelHats);
    }

    public void LateUpdate()
    {
        // When the countdown drops below zero the hat goes back to the pool, so a Length of 0.5
        // ends it after about 0.5 s of frames.
        if (deathTimer >= 0)
        {
            deathTimer -= Time.deltaTime;
            if (deathTimer < 0)
            {
                DestroyMe();
                return;
            }
        }

        // While attached, the hat copies the node's pose each frame. Once loose, it gets an
        // acceleration of global movement times air resistance.
        if (Rigidbody.isKinematic && Enemy != null && Enemy.hatNode != null)
        {
            transform.position = Enemy.hatNode.transform.position;
            transform.rotation = Enemy.hatNode.transform.rotation;
        }
        else if (Rigidbody.isKinematic == false)
        {
            Rigidbody.AddForce(GlobalSettings.GlobalMovement * GlobalSettings.AirResistance, ForceMode.Acceleration);
        }
    }

    public void OnBegin()
    {
        if (Rigidbody.isKinematic && Enemy != null && Enemy.hatNode != null)
        {
            transform.position = Enemy.hatNode.transform.position;
            transform.rotation = Enemy.hatNode.transform.rotation;
        }
    }

    private void Remove()
    {
        if (destroyed)
        {
            return;
        }
        coinPrefab.SpawnCoins(CoinTweenTarget.HudCoinTweenTarget, transform.position);
        StatHelper.IncrementStat(StatID.LevelHatsHit);

        Objective.TriggerObjectiveEvent(deathObjectiveEvent);
        // Enemy is read here before it is cleared below, so the dead-enemy event depends on this
        // order.
        if (Enemy != null && !Enemy.IsAlive && isHat)
        {
            Objective.TriggerObjectiveEvent("HatHitDead");
        }

        Enemy = null;
        // Turning off kinematic takes the hat out of the node-following branch in LateUpdate and
        // lets OnImpact push it.
        Rigidbody.isKinematic = false;
        gameObject.layer = LayerManager.defaultLayer;
        ObjectPoolManager.InstantiatePooled(hatHitCallout, transform.position + Vector3.up, Quaternion.identity);

        BlinkMe();
    }


    void OnImpact(ImpactResult result)
    {
        if (Rigidbody.isKinematic == false)
        {
            var force = Vector3.zero;
            force = result.impactInfo.direction * result.force;
            // This tilts the push up to 25 degrees toward up, so a level shot also lifts the hat.
            force = Vector3.RotateTowards(force, Vector3.up, 25 * Mathf.Deg2Rad, 0);
            Rigidbody.AddForceAtPosition(force, result.impactInfo.point, ForceMode.Impulse);
            EnemyAwards.HatHit(result);
        }
    }
}
