/*
 * Flies a flame projectile in a straight line toward the target position captured at launch, over
 * a lifetime picked from the distance to it. Launch maps that distance through
 * lifeTimeScaleDistance to lerp lifeTime, derives speed, moves the start point forward and emits
 * the jet particles. Each update steps along the path, grows plume particles late in flight and
 * checks for FX collision. It detonates the warhead on a hit or when the lifetime ends.
 */
using UnityEngine;

public class FlameParticles : Projectile
{
	public SharedParticleEmitter jetEmitter;
	public SharedParticleEmitter jetPlumeEmitter;

	public MinMaxValue lifeTime = new MinMaxValue(0.3f, 2f);
	
	public MinMaxValue lifeTimeScaleDistance = new MinMaxValue(5f, 100f);

	private Vector3 target = Vector3.zero;
	private Vector3 startPosition = Vector3.zero;

	private float speed = 1f;
	
	private float lifeTimeLeft;
	private float startLifeTime;

	/// <summary>
	/// Uses the same distance-to-lifetime mapping as launch, so it returns the flight time a launch
	/// from here would get.
	/// </summary>
	public override float GetInterceptionTime()
	{
		float realDistanceInMeters = Vector3.Distance(transform.position, projectileInfo.targetingInfo.GetCurrentTargetPosition());
		float t = lifeTimeScaleDistance.GetT(realDistanceInMeters);
		return lifeTime.Lerp(t);
	}


	public override void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
	{
		target = projectileInfo.targetingInfo.GetCurrentTargetPosition();
		Vector3 dir = target - transform.position;
		transform.forward = dir.normalized;

		float realDistanceInMeters = Vector3.Distance(transform.position, target);
		float t = lifeTimeScaleDistance.GetT(realDistanceInMeters);
		startLifeTime = lifeTimeLeft = lifeTime.Lerp(t);

		// Constant speed that covers the whole distance in the lifetime, e.g. 50 m with 1 s gives
		// 50 m/s.
		speed = realDistanceInMeters / lifeTimeLeft;

		// Distance covered in 0.1 s (50 m/s gives 5 m), capped at the target distance.
		float maxOffset = speed * (10f * .01f);
		startPosition = transform.position = transform.position + transform.forward * Mathf.Min(dir.magnitude, maxOffset);
		
		if(jetEmitter != null && jetEmitter.ParticleSystemInstance != null)
		{
			var main = jetEmitter.ParticleSystemInstance.main;
			main.startSpeed = UnityEngine.Random.Range(speed * .8f, speed * 1.2f);
			main.startLifetime = lifeTimeLeft;
			jetEmitter.Emit();
		}
	}

	public override void OnProjectileUpdate()
	{
		if(destroyed)
			return;
		
		lifeTimeLeft -= Time.deltaTime;
		
		// Goes from 0 at launch to 1 at zero lifetime; InverseLerp clamps, so overshoot stays on
		// the target.
		float t = Mathf.InverseLerp(startLifeTime, 0, lifeTimeLeft);
		
		Vector3 p = Vector3.Lerp(startPosition, target, t);
		Vector3 delta = p - transform.position;
		
		float plumeShowDurationPercent = 0.2f;
		if(t > plumeShowDurationPercent)
		{
			float plumeT = Mathf.InverseLerp(plumeShowDurationPercent, startLifeTime, startLifeTime - lifeTimeLeft);
			var main = jetPlumeEmitter.ParticleSystemInstance.main;
			main.startLifetime = Mathf.Lerp(0.3f, 1f, plumeT);
			main.startSize = Mathf.Lerp(0.75f, 2f, plumeT);
			main.startSpeed = speed * 0.25f;
			jetPlumeEmitter.UpdateEmissionInterval(Time.time);
		}
		
		// Tests the step before moving, so detonation happens at the last position before the hit.
		if(CheckFXCollision(projectileInfo, transform.position, delta))
		{
			Detonate();
			return;
		}

		transform.position = p;
		
		if(lifeTimeLeft <= 0)
		{
			Detonate();
		}
	}

	private void Detonate()
	{
		if(projectileInfo.warhead != null)
		{
			projectileInfo.warhead.Detonate(projectileInfo, transform.position, transform.rotation);
		}
		DestroyMe();
	}
}
