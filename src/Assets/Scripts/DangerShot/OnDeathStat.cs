/*
 * Each time the Health component raises onDeath, adds one to the counter for statId, fetching the
 * Health from this object when none is assigned.
 */
using UnityEngine;

public class OnDeathStat : MonoBehaviour {
	public StatID statId;

	private StatCounter counter;

	public Health health;
	// Use this for initialization
	void Awake() {
		if (health == null) {
			Debug.LogWarning("GetComponent.", gameObject);
			health = GetComponent<Health>();
		}

		health.onDeath += OnDeath;
		// cache our stat counter.
		counter = StatCounter.GetStatCounter(statId);
	}

	void OnDeath() {
		counter.Increment();
	}
}
