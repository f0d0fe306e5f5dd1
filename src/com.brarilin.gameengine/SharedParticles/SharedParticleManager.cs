/*
 * Singleton component that, on Awake, instantiates one copy of every GameObject prefab in a
 * Resources folder as a child placed at x = -1000. It hands out the ParticleSystem of that copy to
 * callers asking by prefab, so many emitters share one system. Copies carrying
 * GlobalMovementParticles have self-updating switched off and are updated here instead, only on
 * frames where GlobalSettings.GlobalMovement has changed. ClearParticles stops and empties every
 * shared system.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharedParticleManager : MonoBehaviour {
    /// <summary>
    /// Set by whichever instance wakes last; a later Awake replaces the earlier one.
    /// </summary>
    private static SharedParticleManager instance;

    private Dictionary<GameObject, ParticleSystem> particleMap = new Dictionary<GameObject, ParticleSystem>();
    private List<ParticleSystem> particleSystems = new List<ParticleSystem>();
    private Vector3 lastGlobalMovement = Vector3.zero;
    private List<GlobalMovementParticles> updateParticles = new List<GlobalMovementParticles>( 40 );
    private List<ParticleSystem> emitList = new List<ParticleSystem>( 40 );
    private bool instantiated;

    public static SharedParticleManager GetInstance () {
        return instance;
    }

    public static void ClearParticles () {
        if( instance == null ) {
            return;
        }

        for ( int i = 0; i < instance.particleSystems.Count; ++i ) {
            ParticleSystem system = instance.particleSystems[ i ];

            if( system != null ) {
                // Including children and using StopEmittingAndClear removes live particles as well
                // as stopping emission.
                system.Stop( true, ParticleSystemStopBehavior.StopEmittingAndClear );
            }
        }
    }

    public static bool InstanceExists () {
        return instance != null;
    }

    void Awake () {
        instance = this;
        this.transform.position = new Vector3( -1000, 0, 0 );
        InstantiateParticleSystems( "SharedParticles" );
    }

    void Update () {
        Vector3 globalMovement = GlobalSettings.GlobalMovement;
        // Unity's Vector3 equality is approximate, so movements that differ only slightly do not
        // trigger an update.
        if( globalMovement == lastGlobalMovement ) {
            return;
        }
        
        for ( int i = 0; i < updateParticles.Count; ++i ) {
            updateParticles[ i ].UpdateSystem();
        }
        lastGlobalMovement = globalMovement;
    }

    public void DidEmit ( ParticleSystem system ) {
        if( system == null ) {
            return;
        }
        emitList.Add( system );
    }

    public void InstantiateParticleSystems ( string resourcesFolder ) {
        // After the first call, later calls do nothing even when given another folder, so the
        // first folder wins.
        if( instantiated ) {
            return;
        }
        instantiated = true;

        Object[] prefabs = Resources.LoadAll( resourcesFolder );
        List<GameObject> prefabList = new List<GameObject>();

        for ( int i = 0; i < prefabs.Length; ++i ) {
            GameObject prefab = prefabs[ i ] as GameObject;
            // LoadAll can return assets that are not GameObjects; those are dropped, and duplicate
            // prefabs are kept only once.
            if( prefab != null && !prefabList.Contains( prefab ) ) {
                prefabList.Add( prefab );
            }
        }

        for ( int i = 0; i < prefabList.Count; ++i ) {
            GameObject instance = Instantiate( prefabList[ i ], this.transform.position, this.transform.rotation ) as GameObject;

            if( instance != null ) {
                // Parenting and then zeroing the local position keeps every copy at the manager's
                // position.
                instance.transform.parent = this.transform;
                instance.transform.localPosition = Vector3.zero;
                ParticleSystem system = instance.GetComponent<ParticleSystem>();

                if( system != null ) {
                    // The map is keyed by the prefab asset, not by the copy, which is what
                    // GetSharedParticleEffect looks up.
                    if( !particleMap.ContainsKey( prefabList[ i ] ) ) {
                        particleSystems.Add( system );
                        particleMap.Add( prefabList[ i ], system );
                    }

                    GlobalMovementParticles globalMovementParticles = system.GetComponent<GlobalMovementParticles>();
                    if( globalMovementParticles != null ) {
                        // Turning off self-updating stops the system from being updated both by
                        // itself and by this manager's Update.
                        globalMovementParticles.updateSelf = false;
                        updateParticles.Add( globalMovementParticles );
                    }
                }
            }
        }
    }

    void OnEnable () {}
    
    /// <summary>
    /// Returns the shared system itself, so stopping or changing it affects every user.
    /// Instantiation runs lazily if it has not happened yet. The method returns null with an error
    /// when there is no manager, the prefab is null, or the prefab was not loaded with a
    /// ParticleSystem.
    /// </summary>
    public static ParticleSystem GetSharedParticleEffect ( GameObject prefab ) {
        if( instance == null ) {
            Debug.LogError( "SharedParticleManager.GetSharedEffect() sharedParticlesInstance does not exist" );
            return null;
        }
        if( prefab == null ) {
            Debug.LogError( "SharedParticles.GetSharedEffect() Prefab is null" );
            return null;
        }
        if( !instance.instantiated ) {
            instance.InstantiateParticleSystems( "SharedParticles" );
        }

        if( instance.particleMap.ContainsKey( prefab ) ) {
            return instance.particleMap[ prefab ];
        }

        Debug.LogError( "SharedParticles.GetSharedEffect() shared particle effect does not exist: " + prefab.name );
        return null;
    }
}
