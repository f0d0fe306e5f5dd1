/*
 * Adds one to the counter for statId when an Enemy or Hostage raises onSpawn. References set in
 * the inspector are used as they are, and components are fetched only when both are empty.
 */
using UnityEngine;

public class OnSpawnStat : MonoBehaviour {
	public StatID statId;

	private StatCounter counter;

	public Enemy enemy;

	public Hostage hostage;
	// Use this for initialization
	void Awake() {
		if (hostage == null && enemy == null) {
			Debug.LogWarning("GetComponent Enemy.", gameObject);
			enemy = GetComponent<Enemy>();
		}
		if (enemy != null) {
			enemy.onSpawn += OnSpawn;
		}

		// Because this runs only when no Enemy was found, a fetched Enemy and a fetched Hostage
		// never both subscribe.
		if (hostage == null && enemy == null) {
			Debug.LogWarning("GetComponent Hostage.", gameObject);
			hostage = GetComponent<Hostage>();
		}
		if (hostage != null) {
			hostage.onSpawn += OnSpawn;
		}
		// cache our stat counter.
		counter = StatCounter.GetStatCounter(statId);
	}

	void OnSpawn() {
		counter.Increment();
	}
}
