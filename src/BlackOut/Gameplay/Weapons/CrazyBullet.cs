/*
 * Flies a projectile along a straight path toward a lead-targeted point, accelerating toward
 * maxSpeed. It is drawn at a Perlin-noise offset from that path, so it wobbles. The hidden path in
 * `position` drives targeting and hit checks, while the transform carries the noisy drawn
 * position. Each update either finds a hit and detonates the warhead, or advances the bullet,
 * which is destroyed once maxLifeTime runs out.
 */
using UnityEngine;

public class CrazyBullet : Projectile
{
	public float speed = 50f;

	public float acceleration;

	public float maxSpeed = 200f;

	public float length = 1f;

	public float maxLifeTime = 10f;

	public Vector3 amplitude = Vector3.zero;

	public Vector3 frequency = Vector3.one;

	public bool isSeeker;

	private Vector3 target = Vector3.zero;

	private Vector3 direction = Vector3.forward;

	private Vector3 position = Vector3.zero;

	private Vector3 startPosition = Vector3.zero;

	private float lifeTimeLeft;

	private float oldDistancetoImpact = 1000f;

	public bool selfDetonate;

	public SphereCollider Collider;

	public override float GetInterceptionTime()
	{
		return projectileInfo.targetingInfo.GetInterceptionTime(base.transform.position, base.transform.forward * speed, 3);
	}

	public override void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
	{
		lifeTimeLeft = maxLifeTime;
		speed = projectileInfo.speed;
		direction = (projectileInfo.targetingInfo.GetCurrentTargetPosition() - base.transform.position).normalized;
		Vector3 velocity = direction * speed;
		target = projectileInfo.targetingInfo.GetTargetingPosition(base.transform.position, velocity);
		Vector3 toTarget = target - base.transform.position;
		base.transform.forward = (direction = toTarget.normalized);
		oldDistancetoImpact = toTarget.magnitude;
		// Starts the bullet up to length ahead along its aim, but never past the target. That
		// point is both the path start and one of the anchors that fade out the wobble.
		base.transform.position = (position = (startPosition = base.transform.position + base.transform.forward * Mathf.Min(toTarget.magnitude, length)));
	}

	public override void OnProjectileUpdate()
	{
		// Skips paused frames, where deltaTime is zero or less.
		if (destroyed || Time.deltaTime <= 0f)
		{
			return;
		}
		speed += Time.deltaTime * acceleration;
		speed = Mathf.Clamp(speed, 0f, maxSpeed);
		Vector3 targetingPosition = projectileInfo.targetingInfo.GetTargetingPosition(position, this.direction * speed);
		Vector3 direction = targetingPosition - position;
		float step = speed * Time.deltaTime;
		bool tracking = false;
		if (projectileInfo.targetingInfo.targetedShootable != null && (projectileInfo.isSeeker || projectileInfo.targetingInfo.targetedShootable.forceTrackPosition))
		{
			tracking = true;
			this.direction = direction.normalized;
		}
		bool hit = false;
		// Distance to the aim point projected onto the current heading. It turns zero or negative
		// once the bullet has passed that point.
		float distanceToTarget = direction.magnitude * Vector3.Dot(direction.normalized, this.direction);
		if (step >= distanceToTarget)
		{
			// Tracking and self-detonating bullets count reaching the point as a hit. Other
			// bullets need a raycast, from one unit behind and three steps long, that strikes
			// something on the hero-shootable mask.
			if (tracking || selfDetonate)
			{
				hit = true;
				step = distanceToTarget;
			}
			else
			{
				Ray ray = new Ray(base.transform.position - this.direction.normalized, this.direction.normalized);
				if (Physics.Raycast(ray, step * 3f, LayerManager.heroShootableLayerMask.layerMask))
				{
					hit = true;
				}
			}
		}
		// On the frame the projected distance crosses from positive to zero or below, a 15-unit
		// sphere cast along the shot ray, starting 5 units back, catches a near miss.
		bool passedTarget = oldDistancetoImpact > 0f && distanceToTarget <= 0f;
		if (!hit && passedTarget)
		{
			Ray shotRay = projectileInfo.shotRay;
			shotRay.origin = base.transform.position + shotRay.direction.normalized * -5f;
			if (Physics.SphereCast(shotRay, Collider.radius, 15f, LayerManager.heroShootableLayerMask.layerMask))
			{
				hit = true;
			}
		}
		oldDistancetoImpact = distanceToTarget;
		if (!hit)
		{
			position += this.direction * step;
			float value = Mathf.Min(Vector3.Distance(position, startPosition), Vector3.Distance(position, targetingPosition));
			// The wobble fades to nothing within 5 units of the start or the aim point; at 2.5
			// units away it is at half amplitude.
			float t = Mathf.InverseLerp(0f, 5f, value);
			Vector3 vector = position + Vector3.Scale(PerlinNoise.NoiseVector3D(frequency * Time.time) - Vector3.one * 0.5f, amplitude * t * 2f);
			base.transform.forward = (vector - base.transform.position).normalized;
			base.transform.position = vector;
		}
		lifeTimeLeft -= Time.deltaTime;
		if (hit)
		{
			Detonate();
		}
		else if (lifeTimeLeft <= 0f)
		{
			DestroyMe();
		}
		Projectile.CheckFXCollision(projectileInfo, base.transform.position, base.transform.forward);
	}

	private void Detonate()
	{
		if (projectileInfo.warhead != null)
		{
			projectileInfo.warhead.Detonate(projectileInfo, base.transform.position, base.transform.rotation);
		}
		DestroyMe();
	}
}
