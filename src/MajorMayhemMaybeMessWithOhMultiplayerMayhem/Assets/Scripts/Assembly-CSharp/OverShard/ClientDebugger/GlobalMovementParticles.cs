/*
 * Drives a ParticleSystem from GlobalSettings.GlobalMovement by setting velocity over lifetime to
 * that movement. Optionally it also adds a world-space force over lifetime, scaled by the global
 * air resistance and a local multiplier. Awake applies this once, and when updateSelf is on, a
 * coroutine reapplies it every frame until updateSelf is cleared.
 */
using System.Collections;
using UnityEngine;

public class GlobalMovementParticles : MonoBehaviour
{
	private void Awake()
	{
		if (this.emitter == null)
		{
			Debug.LogWarning(base.gameObject.name + " GetComponent<ParticleSystem>()", base.gameObject);
			this.emitter = base.GetComponent<ParticleSystem>();
		}
		this.UpdateSystem();
		if (this.updateSelf)
		{
			base.StartCoroutine(this.UpdateSelf());
		}
	}

	private void OnDrawGizmos()
	{
		if (this.emitter == null)
		{
			this.emitter = base.GetComponent<ParticleSystem>();
		}
	}

	private IEnumerator UpdateSelf()
	{
		// Only Awake starts this loop, so clearing updateSelf ends it and setting the flag again
		// later does not restart it.
		while (this.updateSelf)
		{
			this.UpdateSystem();
			yield return null;
		}
		yield break;
	}

	public void UpdateSystem()
	{
		Vector3 globalMovement = GlobalSettings.GlobalMovement;
		if (this.globalMovement)
		{
			ParticleSystem.VelocityOverLifetimeModule velocityOverLifetime = this.emitter.velocityOverLifetime;
			velocityOverLifetime.enabled = true;
			velocityOverLifetime.x = globalMovement.x;
			velocityOverLifetime.y = globalMovement.y;
			velocityOverLifetime.z = globalMovement.z;
		}
		if (this.airResistance)
		{
			// Example: movement (2, 0, 4) with AirResistance 0.5 and a multiplier of 1 gives a
			// force of (1, 0, 2), and only x and z are written.
			Vector3 vector = globalMovement * GlobalSettings.AirResistance * this.globalMovementAirResistance;
			ParticleSystem.ForceOverLifetimeModule forceOverLifetime = this.emitter.forceOverLifetime;
			forceOverLifetime.enabled = true;
			forceOverLifetime.space = ParticleSystemSimulationSpace.World;
			forceOverLifetime.x = new ParticleSystem.MinMaxCurve(vector.x);
			forceOverLifetime.z = new ParticleSystem.MinMaxCurve(vector.z);
		}
	}

	public ParticleSystem emitter;

	public bool globalMovement = true;

	public bool airResistance;

	public float globalMovementAirResistance = 1f;

	public bool updateSelf = true;
}
