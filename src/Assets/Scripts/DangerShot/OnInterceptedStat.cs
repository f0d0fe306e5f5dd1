/*
 * Adds one to the counter for statId whenever the linked Projectile raises onIntercepted, falling
 * back to a Projectile on this object when none is assigned.
 */
using UnityEngine;

public class OnInterceptedStat : MonoBehaviour {
	public StatID statId;

	private StatCounter counter;

	public Projectile projectile;

	void Awake() {
		if (projectile == null) {
			Debug.LogWarning("GetComponent Projectile", gameObject);
			projectile = GetComponent<Projectile>();
		}

		projectile.onIntercepted += OnIntercepted;
		// cache our stat counter.
		counter = StatCounter.GetStatCounter(statId);
	}

	void OnIntercepted(Projectile projectile) {
		counter.Increment();
	}
}
