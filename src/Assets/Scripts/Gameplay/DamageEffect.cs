/*
 * Flashes a renderer after hits. Damage or death callbacks from a Health record the hit time and
 * enable the component. Update then writes a curve-driven strength to the damage colour shader
 * property until the curve's duration passes, after which it disables itself and zeroes the
 * strength. Between hits the component stays disabled, so Update doesn't run.
 */
using UnityEngine;

/// <summary> Flashes the renderer when a health component takes damage. </summary>
public class DamageEffect : MonoBehaviour
{

    public bool playWhenDead = true;

    public Health health;

    public ProxyCurve damageAnimation;
    MaterialPropertyBlock block;

    public Renderer Renderer;

    float damageTime;
    float duration;
    float lastDamageStrength;

    private void Awake()
    {
        block = new MaterialPropertyBlock();

        if (Renderer == null)
        {
            Debug.LogWarning(gameObject.name + " GetComponent<Renderer>()", gameObject);
            Renderer = GetComponent<Renderer>();
        }

        if (health != null)
        {
            health.onDamaged += OnDamaged;
            health.onDeath += OnDeath;
        }

        duration = damageAnimation.curve.Duration();
        // Starts idle; PlayEffect is what turns Update on.
        enabled = false;
    }

    private void OnDeath()
    {
        if (playWhenDead)
        {
            return;
        }
        PlayEffect();
    }

    private void OnDamaged()
    {
        // Plays unless the target is already dead and playWhenDead is off. Health calls onDamaged
        // before onDeath, so a killing blow is flashed here when playWhenDead is set and by
        // OnDeath otherwise.
        if (!(health == null || health.IsAlive || playWhenDead))
        {
            return;
        }
        PlayEffect();
    }

    public void PlayEffect()
    {
        if (DebugMajorMayhem.CinematicMode)
        {
            return;
        }

        damageTime = Time.time;
        enabled = true;
    }

    private void OnDisable()
    {
        EndEffect();
    }

    private void EndEffect()
    {
        enabled = false;

        if (block != null)
        {
            // Reading the current block first keeps any other properties already set on the
            // renderer.
            Renderer.GetPropertyBlock(block);
            block.SetFloat(Constants.ShaderProperties.DamageColourStrengthId, 0);
            lastDamageStrength = 0;
            Renderer.SetPropertyBlock(block);
        }
    }

    private void Update()
    {
        float time = Time.time - damageTime;

        if (time > duration || block == null)
        {
            EndEffect();
            return;
        }

        float damageStrength = damageAnimation.curve.Evaluate(time);
        // Writes only when the strength moved by more than 0.01, which skips redundant property
        // block updates.
        if (block != null && Mathf.Abs(lastDamageStrength - damageStrength) > 0.01f)
        {
            lastDamageStrength = damageStrength;
            Renderer.GetPropertyBlock(block);
            block.SetFloat(Constants.ShaderProperties.DamageColourStrengthId, damageStrength);
            Renderer.SetPropertyBlock(block);
        }
    }

    void OnDrawGizmos()
    {
        if (Renderer == null)
        {
            Renderer = GetComponent<Renderer>();
        }
    }
}
