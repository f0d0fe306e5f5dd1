using UnityEngine;

[ExecuteInEditMode]
public class SequencedEnemy : LevelSequence {

	public bool			killIfAliveAtDespawn;

	[Space]
	public Transform		parentObject;

	public System.Action< Enemy >	onEnemySpawned;
	public System.Action< Enemy >	onEnemyKilled;
	public System.Action< Enemy >	onEnemyForceKilled;
	public Enemy					enemyInstance = null;

	public enum ProgressionEvent {
		OnEnemyDisabled,
		OnEnemyKilled,
		OnEnemySpawned
	}
	bool begun		= false;
	bool progressed	= false;
	public ProgressionEvent				sequenceProgressionEvent = ProgressionEvent.OnEnemyKilled;

	public enum SpawnEnemyEvent {
		OnSequenceInitialise,
		OnSequenceStart
	}
	public SpawnEnemyEvent				spawnEnemyEvent	 = SpawnEnemyEvent.OnSequenceStart;

	public enum DespawnEnemyEvent {
		OnSequenceEnd,
		OnSequenceEndAndOffScreen,
		OnOffScreen
	}
	public DespawnEnemyEvent			despawnEnemyEvent		= DespawnEnemyEvent.OnSequenceEndAndOffScreen;
	DespawnEnemyEvent					currentDespawnEnemyEvent = DespawnEnemyEvent.OnSequenceEndAndOffScreen;

	public EnemySpawnParameters		enemyParameters				= new EnemySpawnParameters();
	[HideInInspector][SerializeField]public Enemy		previewPrefab				= null;
	[HideInInspector][SerializeField]public Enemy		preview						= null;

	[HideInInspector][SerializeField]public Vector3		parentOffsetPosition		= Vector3.zero;
	[HideInInspector][SerializeField]public Quaternion	parentOffsetRotation		= Quaternion.identity;

	SequencedEnemy() {
		onSequenceInitialised		+= SequencedEnemyInitialise;
		startDelay					= new MinMaxValue( 0.1f, 0.8f );
	}

	void SequencedEnemyInitialise( LevelSequence levelSequence ) {

		if ( enemyParameters == null || enemyParameters.enemyPrefab == null ) {
			if ( Application.isEditor ) {
				Debug.LogError( "Sequenced enemy has no prefab to spawn!", this );
			}
			return;
		}

		if ( enemyParameters.spawnSpline != null ) {
			enemyParameters.spawnSpline.enabled = false;
		}

		currentDespawnEnemyEvent	= despawnEnemyEvent;

		if ( spawnEnemyEvent == SpawnEnemyEvent.OnSequenceInitialise ) {
			// Enemy spawned when level sequence manager hits this sequence
			Spawn();
			onSequenceStart		+= OnEnableEnemy;
		} else {
			// Enemny spawned when the enemy sequence start is hit
			onSequenceStart		+= OnSequenceStart;
		}
		onSequencePaused			+= OnSequencePause;
		onSequenceResumed			+= OnSequenceResume;
		onSequenceReset				+= OnSequenceReset;
		onSequenceEnd				+= OnSequenceEnd;

		// Preallocate 
		if ( enemyParameters.enemyPrefab.randomAlternatives != null ) {
			for ( int randomEnemyIndex = 0; randomEnemyIndex < enemyParameters.enemyPrefab.randomAlternatives.enemies.Count; ++randomEnemyIndex ) {
				if ( enemyParameters.enemyPrefab.randomAlternatives.enemies[ randomEnemyIndex ] == null ) {
					Debug.LogError( "Random enemies has null entry", enemyParameters.enemyPrefab.randomAlternatives );
					continue;
				}
				if ( enemyParameters.enemyPrefab.randomAlternatives.enemies[ randomEnemyIndex ].chance <= 0.0f ) {
					continue;
				}
				PreAllocate( enemyParameters.enemyPrefab.randomAlternatives.enemies[ randomEnemyIndex ].enemyPrefab );
			}
		} else {
			PreAllocate( enemyParameters.enemyPrefab );
		}
	}

	void PreAllocate( Enemy enemy ) {
		if ( enemyParameters.enemyPrefab.preAllocationCount <= 0 ) {
			return;
		}
		ObjectPoolManager.PreAllocatePool( enemy.gameObject, enemy.preAllocationCount, true );

		if ( enemy.hatPrefab != null ) {
			ObjectPoolManager.PreAllocatePool( enemy.hatPrefab.gameObject, enemy.preAllocationCount, true );
		}
	}

	Enemy SpawnEnemy() {
		begun = false;

		Transform objectParent = ( parentObject != null ) ? parentObject : transform;
		if ( parentObject == null ) {
			parentOffsetPosition = Vector3.zero;
			parentOffsetRotation = Quaternion.identity;
		}

		enemyParameters.parentTransform		= objectParent;
		enemyParameters.parentOffsetPosition= parentOffsetPosition;
		enemyParameters.parentOffsetRotation= parentOffsetRotation;

		enemyParameters.SpawnPrefab			= enemyParameters.enemyPrefab;

		return Enemy.Spawn( enemyParameters );
	}

	public void OnPrepareShot( int shotIndex ) {
		if ( enemyInstance == null || enemyInstance.IsAlive == false ) {
			return;
		}
		enemyInstance.PrepareShot( shotIndex );
	}

	// Changes the parent but maintains the current world transform
	public void SwapInstanceParent( Transform newParent ) {
		if ( enemyInstance == null ) {
			return;
		}
		if ( newParent == null ) {
			enemyInstance.SpawnParameters.parentTransform = null;
			return;
		}
		enemyInstance.SpawnParameters.parentTransform = newParent;

		Matrix4x4 newParentToThisWorldMatrix	= ( newParent.transform.worldToLocalMatrix * transform.localToWorldMatrix );
		enemyInstance.SpawnParameters.parentOffsetPosition = Matrix4x4Utility.GetPosition( newParentToThisWorldMatrix );
		enemyInstance.SpawnParameters.parentOffsetRotation = Matrix4x4Utility.GetRotation( newParentToThisWorldMatrix );
	}

	public void ForceKill() {
		if ( enemyInstance == null || enemyInstance.IsAlive == false ) {
			return;
		}

		//  Send this callback before the enemy is actually killed
		if ( enemyInstance != null && onEnemyForceKilled != null ) {
			onEnemyForceKilled( enemyInstance );
		}

		Despawn( currentDespawnEnemyEvent );
	}

	void Despawn( DespawnEnemyEvent despawnEvent ) {
		if ( despawnEvent != currentDespawnEnemyEvent ) {
			return;
		}

		currentDespawnEnemyEvent = despawnEnemyEvent;

		if ( enemyInstance != null ) {
			enemyInstance.onKilled	-= OnEnemyKilled;
			enemyInstance.onDestroyed	-= OnEnemyDestroyed;

			if ( enemyInstance.IsAlive ) {
				if ( killIfAliveAtDespawn ) {
					enemyInstance.health.ForceKill();
				} else {
					enemyInstance.DestroyMe();
				}
			}
			enemyInstance	= null;

		}
	}

	void Spawn() {
		if ( enemyInstance == null || enemyInstance.IsAlive == false ) {
			
			if ( begun == false ) {
				if ( enemyInstance != null ) {
					enemyInstance.onKilled -= OnEnemyKilled;
					enemyInstance.onDestroyed -= OnEnemyDestroyed;
				}

				enemyInstance = SpawnEnemy();

				enemyInstance.onKilled		+= OnEnemyKilled;
				enemyInstance.onDestroyed	+= OnEnemyDestroyed;

				if ( onEnemySpawned != null ) {
					onEnemySpawned( enemyInstance );
				}
			}
		}
	}

	void OnSequenceStart( LevelSequence sequence ) {
		Spawn();
		Begin();
		Progress( ProgressionEvent.OnEnemySpawned );
	}

	void OnSequencePause( LevelSequence sequence ) {
		if ( enemyInstance != null && enemyInstance.IsAlive ) {
			enemyInstance.Pause();
		}
	}
	void OnSequenceResume( LevelSequence sequence ) {
		if ( enemyInstance != null && enemyInstance.IsAlive ) {
			enemyInstance.Resume();
		}
	}

	void OnSequenceReset( LevelSequence sequence ) {
		begun		= false;
		if ( enemyInstance != null ) {
			enemyInstance.onDestroyed	-= OnEnemyDestroyed;
			enemyInstance.onKilled		-= OnEnemyKilled;
			if ( enemyInstance.IsAlive ) {
				enemyInstance.DestroyMe();
				enemyInstance = null;
			}
		}
	}

	void OnSequenceEnd( LevelSequence sequence ) {
		if ( enemyInstance != null ) {
			if ( enemyInstance.IsAlive ) {
				if ( currentDespawnEnemyEvent == DespawnEnemyEvent.OnSequenceEndAndOffScreen ) {
					enemyInstance.DespawnWhenOffScreen = true;
				} else {
					Despawn( DespawnEnemyEvent.OnSequenceEnd );
				}
			}
			if ( enemyInstance != null ) {
				enemyInstance.onKilled -= OnEnemyKilled;
				enemyInstance.onDestroyed -= OnEnemyDestroyed;
			}
			enemyInstance = null;
		}
	}

	void OnEnableEnemy( LevelSequence sequence ) {
		Begin();
	}

	void Begin() {
		progressed = false;
		if ( enemyInstance != null && enemyInstance.IsAlive ) {
			begun = true;
			enemyInstance.Begin();
		} else if ( ( begun == false && sequenceProgressionEvent == ProgressionEvent.OnEnemyKilled ) || sequenceProgressionEvent == ProgressionEvent.OnEnemyDisabled ) {
			EndSequence();
		}
	}

	void OnDestroy() {
		if ( Application.isPlaying == false ) {
			return;
		}

		if ( enemyInstance != null ) {
			enemyInstance.onKilled	-= OnEnemyKilled;
			enemyInstance.onDestroyed	-= OnEnemyDestroyed;
			enemyInstance.DestroyMe();
			enemyInstance = null;
		}
	}

	void Progress( ProgressionEvent progressionEvent ) {
		if ( progressed ) {
			return;
		}
		
		if ( sequenceProgressionEvent == progressionEvent || ( enemyParameters.disableAfterSpawn == true && progressionEvent == ProgressionEvent.OnEnemyDisabled ) ) {
			progressed = true;
			EndSequence();
		}
	}

	void OnEnemyKilled() {
		if ( enemyInstance != null ) {
			enemyInstance.onKilled -= OnEnemyKilled;
			if ( onEnemyKilled != null ) {
				onEnemyKilled( enemyInstance );
			}
		}

		if ( begun ) {
			Progress( ProgressionEvent.OnEnemyKilled );
		}
	}

	void OnEnemyDestroyed() {
		if ( enemyInstance != null ) {
			enemyInstance.onKilled -= OnEnemyKilled;
			enemyInstance.onDestroyed -= OnEnemyDestroyed;
			enemyInstance = null;
		}

		if ( begun ) {
			Progress( ProgressionEvent.OnEnemyDisabled );
		}
	}

	#if UNITY_EDITOR
	void OnDrawGizmosSelected() {
		if ( Application.isPlaying ) {
			return;
		}

		string enemyName = enemyParameters.enemyPrefab != null ? enemyParameters.enemyPrefab.name : "NoEnemyPrefab!";
		if ( enemyParameters.spawnAnimation != null ) {
			enemyName += " -> " + enemyParameters.spawnAnimation.name;
		} else if ( enemyParameters.enemyPrefab != null ) {
			AnimationClip spawnClip = enemyParameters.enemyPrefab.defaultParameters.spawnAnimation;
			string spawnname = spawnClip != null ? spawnClip.name : "null";
			enemyName += " -> " + spawnname;
		}
		if ( enemyParameters.attackAnimation != null ) {
			enemyName += " -> " + enemyParameters.attackAnimation.name;
		} else if ( enemyParameters.enemyPrefab != null ) {
			AnimationClip attackClip = enemyParameters.enemyPrefab.defaultParameters.attackAnimation;
			string attackname = attackClip != null ? attackClip.name : "null";
			enemyName += " -> " + attackname;
		}

		if ( parentObject != null && parentObject != transform ) {
			enemyName += " - (" + parentObject.name + ")";
		}

		if ( enemyName != gameObject.name ) {
			gameObject.name = enemyName;
		}
	}

	void OnDrawGizmos() {
		if ( Application.isPlaying ) {
			return;
		}
		if ( enemyParameters.enemyPrefab == null ) {
			return;
		}
		if ( preview != null ) {
			return;
		}


		Matrix4x4 parentTransform = ( parentObject != null ? parentObject : transform ).localToWorldMatrix * Matrix4x4.TRS( parentOffsetPosition, parentOffsetRotation, Vector3.one );

		Gizmos.color	= enemyParameters.enemyPrefab.editorColour;

		Matrix4x4 TransformFromPrefabSpaceToGameSpace = ( parentTransform * enemyParameters.enemyPrefab.transform.worldToLocalMatrix );
		MeshFilter[] meshFilters	= enemyParameters.enemyPrefab.GetComponentsInChildren<MeshFilter>( true );
		if ( meshFilters != null && meshFilters.Length > 0 ) {
			for ( int index = 0; index < meshFilters.Length; ++index ) {
				Gizmos.matrix	= TransformFromPrefabSpaceToGameSpace * meshFilters[ index ].transform.localToWorldMatrix;
				Gizmos.DrawMesh( meshFilters[ index ].sharedMesh );
			}

			if ( enemyParameters.hasHat && enemyParameters.enemyPrefab.hatNode != null && enemyParameters.enemyPrefab.hatPrefab != null ) {
				enemyParameters.enemyPrefab.hatPrefab.transform.position = Vector3.zero;
				enemyParameters.enemyPrefab.hatPrefab.transform.rotation = Quaternion.identity;
				MeshFilter[] hatMeshFilters = enemyParameters.enemyPrefab.hatPrefab.GetComponentsInChildren<MeshFilter>( true );
				for ( int index = 0; index < hatMeshFilters.Length; ++index ) {
					Gizmos.matrix	= TransformFromPrefabSpaceToGameSpace * enemyParameters.enemyPrefab.hatNode.localToWorldMatrix * hatMeshFilters[ index ].transform.localToWorldMatrix;
					Gizmos.DrawMesh( hatMeshFilters[ index ].sharedMesh );
				}
			}
		} else {
			Vector3 gizmoPos	= Vector3.zero;

			gizmoPos.y	= 0.7f;
			Gizmos.DrawSphere ( gizmoPos, 0.7f );

			gizmoPos.y	= 1.5f;
			Gizmos.DrawSphere ( gizmoPos, 0.5f );
		}
	}
	#endif
}
