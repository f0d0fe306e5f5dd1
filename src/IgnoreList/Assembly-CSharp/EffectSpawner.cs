/*
 * Spawns an effect prefab through EffectManager at this object's position and rotation when the
 * trigger passed to AttemptSpawn matches spawnWhen. A positive delay queues spawn times for Update
 * to fire, and repeat respawns at random intervals after the first spawn. Stop, also called on
 * disable, pauses both but keeps queued times.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectSpawner : MonoBehaviour {

	public enum SpawnWhen {
		OnStart,
		OnVisible,
		Custom,
		OnEnable,
	}

	public SpawnWhen spawnWhen = SpawnWhen.OnStart;
	public GameObject effectPrefab;
	public MinMaxValue repeatInterval = new MinMaxValue( 1, 1 );
	public float delay = 0f;
	public bool repeat = false;
	public bool pooled = true;
	
	public bool attachedEffect = false;
	
	public bool spawnInEditMode = false;
	
	private bool activated;
	private int lastVisible = -1;
	private float repeatTimer;
	private bool hasSpawned = false;

	private List<float> delayedSpawns = new List<float>( 8 );
	private void OnWillRenderObject() {

		if ( Camera.current != Camera.main ) {
			return;
		}

		// OnVisible fires only if the main camera skipped the previous frame. Seen on frame 100
		// and rendered again on 101, nothing spawns.
		if ( lastVisible + 1 < Time.frameCount ) {
			AttemptSpawn( SpawnWhen.OnVisible );
		}
		lastVisible = Time.frameCount;
	}

	private void Start() {
		AttemptSpawn( SpawnWhen.OnStart );
		repeatTimer = repeatInterval.RandomRange();
	}

	private void OnEnable() {
		AttemptSpawn(SpawnWhen.OnEnable);
		repeatTimer = repeatInterval.RandomRange();
	}
	
	public void Stop() {
		activated = false;
	}

	private void OnDisable() {
		Stop();
	}
	
	public void AttemptSpawn( SpawnWhen current ) {
		if ( spawnWhen != current ) {
			return;
		}
		if (delay > 0) {
			activated = true;
			delayedSpawns.Add( Time.time + delay );
		} else {
			activated = true;
			Spawn();
		}
	}

	private void Update() {
		if ( !activated ) {
			return;
		}
		// Iterates backwards so RemoveAt doesn't skip entries.
		for( int i = delayedSpawns.Count - 1; i >= 0; i-- ) {
			if ( delayedSpawns[i] < Time.time ) {
				Spawn();
				delayedSpawns.RemoveAt( i );
			}
		}
		// Repeating ends if a drawn interval is zero or less.
		if ( hasSpawned && repeat && repeatTimer > 0 ) {
			repeatTimer -= Time.deltaTime;
			if ( repeatTimer <= 0 ) {
				repeatTimer = repeatInterval.RandomRange();
				Spawn();
			}
		}
	}

	private void Spawn() {
		hasSpawned = true;
		EffectManager.SpawnEffect( effectPrefab, transform.position, transform.rotation, transform );
	}

}
