/*
 * Tracks hit points for an object and raises callbacks on impact, damage, death and reset.
 * GlobalHealthScalar multiplies maximum health, the per-impact cap and every incoming damage
 * amount alike. Damage(ImpactResult) reduces repeated hits from one projectile to their increase
 * and passes the amount to Damage(float). That method applies invincibility and the cap, calls
 * onDamaged, and then runs Death on the alive-to-dead transition, where effects, onDeath and
 * objective events fire.
 */
using System;
using UnityEngine;

public class Health : MonoBehaviour
{
    public static float GlobalHealthScalar = 1.0f;

    public int lastProcessedImpactId;
    public float MaxHealth { get { return maxHealth * GlobalHealthScalar; } set { maxHealth = value; } }
    public float MaxDamagePerImpact { get { return maxDamagePerImpact * GlobalHealthScalar; } }
    public float CurrentHealthPercentage { get { return currentHealth / MaxHealth; } }
    public float CurrentHealth { get { return currentHealth; } }
    public int CurrentHealthInt { get { return Mathf.CeilToInt(currentHealth); } }
    public bool DiedThisFrame { get { return deathFrame == Time.frameCount; } }
    public bool IsAlive { get { return currentHealth > 0; } }

    public Transform deathEffectTransform;
    public GameObject deathEffect;

    public bool Invincible;

    public bool enableMaxDamage;

    public bool onEnableReset;

    public float maxHealth = 1;
    public float maxDamagePerImpact = 1;

    [Space(1f)]
    public string[] objectiveDeathEvents;

    public Action<ImpactResult> onImpact;
    public Action onDamaged;
    public Action onDeath;
    public Action onReset;

    private bool defaultInvincible;


    float currentHealth = 1;


    int deathFrame = -1;

    ImpactResult lastImpact;

    void Awake()
    {
        defaultInvincible = Invincible;

        if (deathEffectTransform == null)
        {
            deathEffectTransform = transform;
        }

        ResetHealth();
    }

    public void ResetHealth()
    {
        lastImpact = new ImpactResult(new ImpactInfo());
        Invincible = defaultInvincible;
        // Uses MaxHealth, so the global scalar in force at reset sets the starting health.
        currentHealth = MaxHealth;
        deathFrame = -1;
        if (onReset != null)
        {
            onReset();
        }
    }

    public void Heal(float aid)
    {
        currentHealth += aid;

        if (currentHealth > MaxHealth)
        {
            currentHealth = MaxHealth;
        }
    }

    public void ForceKill()
    {
        // Keeps any existing negative overkill and runs Death even when the object was already
        // dead.
        currentHealth = Mathf.Min(currentHealth, 0);
        Death();
    }

    public float Damage(ImpactResult result)
    {
        float damageDelt = 0;
        bool wasAlive = IsAlive;

        if (lastImpact.IsValid && result.impactInfo.weaponProjectileInfo.projectileId == lastImpact.impactInfo.weaponProjectileInfo.projectileId)
        {
            // if impacts occurring from the same projectile then we apply only the additional damage, this is because the weapon has tracking and was tracking the enemy for extra +damage
            // as long as the total damage never exceeds the weapons damage, we will be good.
            float damage = Mathf.Max(0, result.damage - lastImpact.damage);
            // Example: a first hit of 10 then 15 from the same projectile applies 5; a later 8
            // from it applies nothing.
            damageDelt = Damage(damage);
        }
        else
        {
            damageDelt = Damage(result.damage);
        }

        lastImpact = result;

        // wasKilled is true only for the hit that took health from above zero to zero or below.
        result.wasKilled = !IsAlive && wasAlive;
        if (onImpact != null)
        {
            onImpact.Invoke(result);
        }

        return damageDelt;
    }

    void OnEnable()
    {
        if (onEnableReset)
        {
            ResetHealth();
        }
    }

    public float Damage(float damage)
    {
        if (Invincible)
        {
            return 0;
        }
        // Zero or negative damage returns early, so onDamaged isn't raised for it.
        if (damage <= 0)
        {
            return 0;
        }
        damage *= GlobalHealthScalar;

        // The cap is already scaled: with scalar 2, damage 3 and maxDamagePerImpact 1, damage
        // becomes 6 and is capped to 2.
        if (enableMaxDamage && MaxDamagePerImpact >= 0)
        {
            damage = Mathf.Min(damage, MaxDamagePerImpact);
        }

        bool wasAlive = IsAlive;
        currentHealth -= damage;

        // Raised before Death, so on a killing blow listeners already see IsAlive false. Hits on
        // an already dead object still raise it.
        if (onDamaged != null)
        {
            onDamaged.Invoke();
        }

        if (wasAlive && !IsAlive)
        {
            Death();
        }

        return damage;
    }

    private void Death()
    {
        // Recorded so DiedThisFrame is true for the rest of this frame; -1 after reset matches no
        // frame.
        deathFrame = Time.frameCount;

        if (deathEffect != null)
        {
            EffectManager.SpawnEffect(deathEffect, deathEffectTransform.position, Quaternion.identity, null);
        }

        if (onDeath != null)
        {
            onDeath.Invoke();
        }

        for (int i = 0; i < objectiveDeathEvents.Length; i++)
        {
            Objective.TriggerObjectiveEvent(objectiveDeathEvents[i], 1);
        }
    }
}
