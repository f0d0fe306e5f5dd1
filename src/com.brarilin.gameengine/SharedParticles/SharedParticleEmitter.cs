/*
 * Emits bursts of particles from a ParticleSystem instance obtained from SharedParticleManager for
 * this emitter's prefab. Setup runs once, either on the post-load callback registered in Awake or
 * lazily on the first Emit. Emission is triggered from OnEnable, from Start, or on an interval
 * from Update or an external caller. Each Emit moves, rotates and scales that system's transform
 * to match this object, emits, then restores the cached local transform and main-module speed and
 * size. Particles are placed either evenly on a circle via EmitParams, or emitted in bulk and then
 * shifted by batch emit point offsets.
 */
using UnityEngine;

public class SharedParticleEmitter : MonoBehaviour {
    /// <summary>
    /// Position from the previous velocity-based interval update, used to derive this object's
    /// speed.
    /// </summary>
    private Vector3 lastPosition = Vector3.zero;
    [Header("Shared Particle System")]
    public ParticleSystem particleSystemPrefab;
    /// <summary>
    /// Stays null when no prefab is set or the manager returns null, and Emit then does nothing.
    /// </summary>
    public ParticleSystem ParticleSystemInstance { get; set; }
    public bool emitOnUpdate = false;
    public float emissionStartOffset = 0;

    [Header("Emission")]
    public bool emitOnStart = true;
    public bool emitOnEnable = true;
    public float emissionInterval = 1;
    public MinMaxValue burst = new MinMaxValue( 1, 1 );
    public Vector3 spawnVelocity = Vector3.zero;

    [Header("Batch Emission")]
    public Transform[] batchEmitPoints;

    public bool velocityEmittion = false;
    public AnimationCurve speedFactor;

    [Header( "Rotation" )]
    public Orientation orientation = Orientation.InheritRotation;

    [Header("GlobalMovement")]
    public float inheritGlobalMovementVelocity = 0;

    [Header("Scale")]
    public float particleSystemScale = 1;

    [Header("Custom Effects")]
    public bool uniformCircularDistribution;
    public bool uniformScreenSize;
    public float uniformScreenSizeBaseDistance = 10;
    
    /// <summary>
    /// Offset-shifted time of the last interval emission; starts at 0.
    /// </summary>
    private float lastEmission;
    private bool intialised;
    private bool registered;

    private Transform systemTransform;

    public enum Orientation {
        Standard,
        InheritRotation,
        FaceGlobalMovement,
        InheritCameraRotation
    }

    /// <summary>
    /// If post-loading has not happened yet, Initialise is deferred to the post-load callback;
    /// otherwise it runs lazily from Emit.
    /// </summary>
    void Awake () {
        if( !InitialisationController.PostLoadingCalled ) {
            registered = true;
            InitialisationController.RegisterPostLoadMessageObject( Initialise );
        }
    }

    /// <summary>
    /// The flag is set before the prefab check, so a missing prefab is logged only once and never
    /// retried.
    /// </summary>
    void Initialise () {
        if( registered ) {
            InitialisationController.UnregisterPostLoadMessageObject( Initialise );
        }

        if( intialised ) {
            return;
        }

        intialised = true;

        if( particleSystemPrefab == null ) {
            Debug.LogError( "No particle system prefab set" );
            return;
        }

        ParticleSystemInstance = SharedParticleManager.GetSharedParticleEffect( particleSystemPrefab.gameObject );

        if( ParticleSystemInstance != null ) {
            // Sized to the system's maximum so GetParticles can read every live particle during
            // batch emission.
            batchParticles = new ParticleSystem.Particle[ ParticleSystemInstance.main.maxParticles ];
            systemTransform = ParticleSystemInstance.transform;
        } else {
            systemTransform = transform;
        }
    }

    void Start () {
        lastPosition = transform.position;

        // OnEnable runs before Start, so when emitOnEnable is set the burst already happened and
        // Start skips it.
        if( emitOnStart && !emitOnEnable ) {
            Emit();
        }
    }

    void Update () {
        if( emitOnUpdate ) {
            UpdateEmissionInterval( Time.time );
        }
    }

    /// <summary>
    /// Example: interval 1, offset 0.5, lastEmission 0, time 0.6 gives 1.1, which exceeds 1, so
    /// Emit runs and lastEmission becomes 1.1.
    /// </summary>
    public void UpdateEmissionInterval ( float time ) {
        float emissionIntervalValue = emissionInterval;

        if( velocityEmittion ) {
            // Velocity per second is the displacement since the last update times the inverse
            // real-time delta.
            Vector3 velocity = ( transform.position - lastPosition ) * TimeController.inverseDeltaRealtime;
            velocity -= GlobalSettings.GlobalMovement * inheritGlobalMovementVelocity;
            // The curve maps speed to an interval multiplier, so a value of 0.5 halves the wait
            // between bursts.
            emissionIntervalValue *= speedFactor.Evaluate( velocity.magnitude );
            lastPosition = transform.position;
        }
        
        time += emissionStartOffset;

        if( lastEmission + emissionIntervalValue < time ) {
            Emit();
            lastEmission = time;
        }
    }

    void OnEnable () {
        if( emitOnEnable ) {
            Emit();
        }
    }

    public void Emit () {
        if( !intialised ) {
            Initialise();
        }

        if( ParticleSystemInstance == null ) {
            return;
        }

        if( this.gameObject.layer == LayerManager.disabledLayer ) {
            return;
        }

        // Cached so the scaling below can be undone at the end.
        float startSpeed = ParticleSystemInstance.main.startSpeed.constant;

        // Cache initial values for later restoring
        Vector3 localPosition = systemTransform.localPosition;
        Quaternion localRotation = systemTransform.localRotation;
        Vector3 localScale = systemTransform.localScale;
        systemTransform.position = this.transform.position;
        // Resetting rotation means the Standard orientation emits with identity world rotation.
        systemTransform.rotation = Quaternion.identity;

        ParticleSystem.MainModule main = ParticleSystemInstance.main;
        switch ( orientation ) {
            case Orientation.FaceGlobalMovement:
                main.startSpeed = GlobalSettings.GlobalMovement.magnitude;
                // A squared threshold of 0.1 means a global movement speed of about 0.32.
                if( GlobalSettings.GlobalMovement.sqrMagnitude > 0.1f ) {
                    systemTransform.forward = GlobalSettings.GlobalMovement.normalized;
                } else if( Camera.main != null ) {
                    systemTransform.forward = Camera.main.transform.forward;
                }
                break;
            case Orientation.InheritRotation:
                systemTransform.rotation = this.transform.rotation;
                break;
            case Orientation.InheritCameraRotation:
                if( Camera.main != null ) {
                    systemTransform.rotation = Camera.main.transform.rotation;
                }
                break;
        }

        int particleCount = burst.RandomRangeInt();

        // Nothing is scaled yet at this point, so only speed, position and rotation need
        // restoring.
        if( particleCount == 0 ) {
            main.startSpeed = startSpeed;
            systemTransform.localPosition = localPosition;
            systemTransform.localRotation = localRotation;
            return;
        }

        float startSize = main.startSize.constant;
        float sizeFactor = 1;
        if( uniformScreenSize && Camera.main != null ) {
            // Example: base distance 10 and camera distance 25 give factor 2.5, which scales the
            // transform, start speed and start size.
            sizeFactor = 1.0f / uniformScreenSizeBaseDistance * Vector3.Distance( this.transform.position, Camera.main.transform.position );
            systemTransform.localScale = Vector3.one * sizeFactor;
            main.startSpeed = main.startSpeed.constant * sizeFactor;
            main.startSize = startSize * sizeFactor;
        } else {
            sizeFactor = particleSystemScale;
            systemTransform.localScale = Vector3.one * sizeFactor;
            main.startSpeed = main.startSpeed.constant * sizeFactor;
            main.startSize = startSize * sizeFactor;
        }

        if( uniformCircularDistribution ) {
            float radius = ParticleSystemInstance.shape.radius * sizeFactor;
            Vector3 direction = Vector3.up;
            // Rotates about z by an equal share, so 4 particles step 90 degrees from up.
            Quaternion rotationStep = Quaternion.Euler( 0, 0, 360.0f / particleCount );

            for ( int i = 0; i < particleCount; ++i ) {
                // The direction converts to a Vector4 with w of 0, so only rotation and scale
                // apply; normalizing removes the scale before the radius is applied.
                Vector3 position = ( systemTransform.localToWorldMatrix * direction ).normalized * radius;
                Vector3 worldPosition = systemTransform.position + position;

                parameters.position = worldPosition;
                // Particles move radially outward at the scaled start speed.
                parameters.velocity = position.normalized * main.startSpeed.constant;

                if( inheritGlobalMovementVelocity > 0 ) {
                    parameters.velocity += GlobalSettings.GlobalMovement * inheritGlobalMovementVelocity;
                }

                parameters.startSize = main.startSize.constant;
                parameters.startLifetime = main.startLifetime.constant;
                parameters.startColor = main.startColor.color;

                ParticleSystemInstance.Emit( parameters, 1 );

                direction = rotationStep * direction;
            }
        } else {
            int emitCount = particleCount;
            if( batchEmitPoints.Length > 0 ) {
                // Each batch point gets a full burst, so 3 points with a burst of 2 emit 6.
                emitCount = particleCount * batchEmitPoints.Length;
            }
            ParticleSystemInstance.Emit( emitCount );
            if( batchEmitPoints.Length > 0 ) {
                // Particles are walked backwards from the end of the array, treating the last
                // entries as the ones just emitted.
                int particlesExisting = ParticleSystemInstance.GetParticles( batchParticles );
                int j = particlesExisting - 1;
                for ( int i = batchEmitPoints.Length - 1; i >= 0 && j >= 0; --i ) {
                    // A particle that has already aged is not from this burst; this batch point is
                    // skipped and j stays in place.
                    if( batchParticles[ j ].remainingLifetime < batchParticles[ j ].startLifetime ) {
                        continue;
                    }
                    for ( int l = 0; l < particleCount; l++ ) {
                        // The burst is shifted by the point's local position, added directly to
                        // the particle position.
                        batchParticles[ j ].position = batchParticles[ j ].position + batchEmitPoints[ i ].localPosition;
                        j--;
                        if( j < 0 ) {
                            break;
                        }
                    }
                }

                // Writes the shifted particles back to the shared system.
                ParticleSystemInstance.SetParticles( batchParticles, particlesExisting );
            }
        }
        
        // Restore initial values
        systemTransform.localScale = Vector3.one;
        main.startSize = startSize;
        main.startSpeed = startSpeed;
        systemTransform.localPosition = localPosition;
        systemTransform.localRotation = localRotation;
        systemTransform.localScale = localScale;
    }

    /// <summary>
    /// Allocated in Initialise and reused across emits.
    /// </summary>
    private ParticleSystem.Particle[] batchParticles;
    /// <summary>
    /// Reused between calls; only position, velocity, size, lifetime and colour are set per
    /// particle.
    /// </summary>
    private ParticleSystem.EmitParams parameters;
}
