/*
 * Drives a motorbike enemy whose rider is a separate sequenced enemy. The bike and the rider kill
 * each other: a rider death crashes the bike with the crash effect, and a bike death force-kills
 * the rider and throws the bike upward. On spawn it copies the spawn settings to the rider and
 * restarts a reserved throttle sound. Update fades that sound by camera visibility and fakes gear
 * shifts through its pitch. Collisions after death stop the sound and spawn the chosen effect.
 */
using UnityEngine;

public class EnemyBike : MonoBehaviour 
{
    public Enemy enemy;
    public SequencedEnemy rider;
    public Rigidbody Rigidbody;
    private GameObject collisionEffect;
    public GameObject crashEffect;
    public GameObject explosionEffect;
    public Health health;
    public SoundEffectDefinition throttleSound;
    public MinMaxValue enginePitch = new MinMaxValue(1f,1.5f);
    private SoundEffectInstance throttleSource;
    

    public bool inAir;
    public bool frontInAir;
    public SharedParticleEmitter backWheelDust;
    public SharedParticleEmitter frontWheelDust;

    void OnSpawn()
    {
        rider.enemyParameters.isHarmless = enemy.SpawnParameters.isHarmless;
        rider.enemyParameters.isNonLeathal = enemy.SpawnParameters.isNonLeathal;
        rider.enemyParameters.firstAttackDelay = enemy.SpawnParameters.firstAttackDelay;
        rider.enemyParameters.hasHat = enemy.SpawnParameters.hasHat;

        rider.StartSequence();
        // Resets the default death effect, since a rider death earlier in this object's life may
        // have switched it to crashEffect.
        collisionEffect = explosionEffect;
        if(throttleSource != null)
        {
            throttleSource.Stop();
            throttleSource.Release();
            throttleSource = null;
        }
        // Any earlier throttle instance is stopped and released first, so respawning does not
        // leave an extra reserved loop playing.
        throttleSource = SoundEffectManager.Play(throttleSound, gameObject, 0, 0);
        throttleSource.Reserve();
    }

    void Awake()
    {
        rider.onEnemyKilled += OnRiderDeath;
        enemy.onSpawn += OnSpawn;
        health.onDeath += OnDeath;
    }

    void OnDisable()
    {
        if (rider != null)
        {
            rider.ResetSequence();
        }

        if (throttleSource != null)
        {
            throttleSource.Stop();
            throttleSource.Release();
            throttleSource = null;
        }
    }

    void OnDestroy()
    {
        enemy.onSpawn -= OnSpawn;
        health.onDeath -= OnDeath;
    }

    void OnEnable()
    {
        pitch = enginePitch.RandomRange();
    }

    void OnDeath()
    {
        if (rider.enemyInstance != null && rider.enemyInstance.IsAlive)
        {
            rider.ForceKill();
        }
        // Velocity change upward, applied at a random point between one unit ahead and one unit
        // behind the bike, so the wreck tips a different way each time.
        Rigidbody.AddForceAtPosition(Vector3.up * 10f, transform.position + Vector3.Lerp(transform.forward, -transform.forward, Random.value), ForceMode.VelocityChange);
    }

    void OnRiderDeath(Enemy riderInstance)
    {
        if(health.IsAlive)
        {
            // Set before ForceKill, so the collision that follows the bike's death uses the crash
            // effect instead of the explosion.
            collisionEffect = crashEffect;
            health.ForceKill();

        }
    }

    float volume = 0;
    float changeUpPitchShift = 0.5f;
    float airTimeExtraPitch = 0.1f;
    int gear = 1;
    int gears = 6;
    float pitch = 1;
    void Update()
    {

        if (backWheelDust != null)
        {
            // Dust shows only while that wheel touches the ground and the bike is alive.
            backWheelDust.emitOnUpdate = !inAir && health.IsAlive;
        }
        
        if (frontWheelDust != null)
        {
            frontWheelDust.emitOnUpdate = !frontInAir && health.IsAlive;
        }

        if (HeroCamera.Instance != null && HeroCamera.Instance.cameraNode != null && health.IsAlive)
        {
            // Volume rises at 2 per second while the bike is inside the camera view with a 0.1
            // margin, and falls at 1 per second otherwise.
            if (CameraExtensions.WorldPointInViewport(HeroCamera.Instance.cameraNode, transform.position, Vector2.one * 0.1f))
            {
                volume = Mathf.MoveTowards(volume, 1, Time.deltaTime * 2);
            }
            else
            {
                volume = Mathf.MoveTowards(volume, 0, Time.deltaTime);
            }


            if (inAir)
            {
                // In the air the gear is capped at 3. Pitch heads for the top of the range plus
                // airTimeExtraPitch, with a 0.1 sine wobble that makes the engine rev.
                gear = Mathf.Min(gear, 3);

                float sin = 0.1f;

                pitch = Mathf.MoveTowards(pitch, enginePitch.Max + airTimeExtraPitch + Mathf.Sin(Time.time * 50) * sin, Time.deltaTime * 3);               
            }
            else
            {
                // Higher gears climb more slowly: gear 1 moves at 1 per second, gear 6 at about
                // 0.17.
                float gearSpeed = 1f / gear;
                pitch = Mathf.MoveTowards(pitch, enginePitch.Max, gearSpeed * Time.deltaTime);

                // Near the top of the range it shifts up and drops the pitch to the middle value.
                // After reaching the last gear, the next frame falls back to gear 1, so the cycle
                // repeats.
                if (gear < gears && enginePitch.GetT(pitch) > 0.9f)
                {
                    gear++;
                    pitch = enginePitch.Lerp(changeUpPitchShift);
                }
                else if(gear >= gears)
                {
                    gear = 1;
                } 
            }
        }
        else
        {            
            // Dead, or no camera: the engine winds down toward the minimum pitch and goes silent.
            pitch = Mathf.MoveTowards(pitch, enginePitch.Min, 2 * Time.deltaTime);
            volume = Mathf.MoveTowards(volume, 0, 2 * Time.deltaTime);
        }

        if (throttleSource != null)
        {
            throttleSource.AudioSource.volume = volume;
            throttleSource.AudioSource.pitch = pitch;
        }

    }

    void OnCollisionEnter(Collision collision)
    {
        if (!health.IsAlive)
        {
            if (throttleSource != null)
            {
                throttleSource.Stop();
                throttleSource.Release();
                throttleSource = null;
            }

            // Every collision while dead spawns the current effect at the first contact point,
            // pointing up.
            EffectManager.SpawnEffect(collisionEffect, collision.contacts[0].point, Quaternion.LookRotation(Vector3.up), null);
        }
    }
}
