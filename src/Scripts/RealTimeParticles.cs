/*
 * Each frame adds extra simulation time so the particles advance by
 * TimeController.deltaRealtimeCapped overall, not just Time.deltaTime.
 */
using UnityEngine;

public class RealTimeParticles : MonoBehaviour
{
	ParticleSystem particles;
	
	void Awake()
	{
		particles = GetComponent<ParticleSystem>();
		if(particles == null)
		{
			// Disabling stops Update from running with a null particle system.
			enabled = false;
		}
	}
	
	void Update()
	{
		// The extra time is the gap, e.g. 0.02 - 0.005 = 0.015; it is clamped to 0 when deltaTime
		// is larger. Children are included and there is no restart.
		particles.Simulate(Mathf.Max(0, TimeController.deltaRealtimeCapped - Time.deltaTime), true, false);
	}
}
