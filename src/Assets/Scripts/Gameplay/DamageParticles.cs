/*
 * Switches a shared particle emitter from Health events. After damage or a reset it emits only
 * while the health fraction, clamped to 0 to 1, lies within emitInHealthRange. On death it turns
 * the emitter off and enables this component. Update then lerps the emission interval from its
 * starting value to endInterval over durationAfterDeath seconds while emitOnUpdate is set.
 */
using UnityEngine;

public class DamageParticles : MonoBehaviour
{
    public Health health;
    public SharedParticleEmitter particles;
    public MinMaxValue emitInHealthRange;
    public float durationAfterDeath = 10f;

    private float startInterval;
    private float endInterval = 1f;
    private bool registered;
    private float deathTime;

    void Start()
    {
        // The guard keeps the event handlers from being added more than once.
        if (!registered)
        {
            registered = true;
            health.onDamaged += OnDamaged;
            health.onDeath += OnDeath;
            health.onReset += OnDamaged;
        }

        // Recorded before this component disables itself, as the lerp's starting interval.
        startInterval = particles.emissionInterval;
        // Update stays off until OnDeath re-enables it.
        this.enabled = false;
        particles.enabled = false;
    }

    void OnEnable()
    {
        particles.enabled = false;
    }

    void OnDamaged()
    {
        float percentage = Mathf.Clamp(health.CurrentHealthPercentage, 0f, 1f);
        bool emitParticles = (emitInHealthRange.Min <= percentage) && (percentage <= emitInHealthRange.Max);
        particles.enabled = emitParticles;
    }

    void OnDisable()
    {
        particles.enabled = false;
        this.enabled = false;
    }

    void OnDeath()
    {
        deathTime = Time.time;
        particles.enabled = false;
        this.enabled = true;
    }

    void Update()
    {
        if (particles.emitOnUpdate)
        {
            if (!health.IsAlive && durationAfterDeath >= 0)
            {
                // Example: with durationAfterDeath 10, five seconds after death t is 0.5 and the
                // interval sits halfway to endInterval.
                float t = Mathf.InverseLerp(0f, durationAfterDeath, Time.time - deathTime);
                // Zero duration forces t to 1, since InverseLerp over an empty range would not
                // reach 1.
                if (durationAfterDeath == 0)
                {
                    t = 1;
                }

                particles.emissionInterval = Mathf.Lerp(startInterval, endInterval, t);

                if (t >= 0.999f)
                {
                    particles.enabled = false;
                }
            }
        }
    }
}
