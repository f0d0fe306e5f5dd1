/*
 * Moves an enemy projectile along an arc that TrajectoryCalculator computes from startPosition to
 * a lead target. The rigidbody is held still, and only the transform moves. An impact on the
 * bullet's own Shootable deflects it, and a dangerous bullet checks in fixed update whether it has
 * reached the hero and applies the hit itself. A travel layer keeps collisions off for the first
 * 80 percent of the expected travel time. The bullet is destroyed after 10 seconds, or when a
 * once-per-second check finds it off screen. Contact with anything else impacts any Shootable and
 * detonates the warhead.
 */
using UnityEngine;

public class EnemyArcingBullet : Projectile
{
	/// <summary>
	/// Contact detonates at the contact point, facing along the surface normal. Transform detonates
	/// at the bullet's arc position, using its rotation.
	/// </summary>
	public enum WarheadOrientation
	{
		Contact,
		Transform
	}

	private const float maxmimumLifetime = 10f;

	public float speed = 50f;

	public float bulletLength = 1f;

	public float gravityScalar = 1f;

	public float maxArcHeight = 15f;

	protected bool detonated;

	public bool deflectable = true;

	private Vector3 target = Vector3.zero;

	private Vector3 position = Vector3.zero;

	private Vector3 startPosition = Vector3.zero;

	public Rigidbody Rigidbody;

	public Shootable shootable;

	[Header("Danger Bullet Options")]
	public SphereCollider sphereCollider;

	public bool ignoreCover;

	public bool dangerous;

	public WarheadOrientation warheadCollisionTransform;

	public float checkRange = 2f;

	private bool attemptedImpact;

	private int defaultLayer;

	/// <summary>
	/// -1 means the timer is not running. UpdateTimedEvents acts once when a running timer drops
	/// below zero.
	/// </summary>
	private float lifeTimeLeftTimer = -1f;

	private float startDistance;

	private float maxHeight;

	private float detectCollisionTimer = -1f;

	private Vector3 velocity;

	private float flightTime;

	private float currentFlightTime;

	/// <summary>
	/// How fast the arc clock advances per real second. It is 1 for an uncapped arc and below 1
	/// when the arc height was capped.
	/// </summary>
	private float arcTimeScalar = 1f;

	private float lastOnScreenCheck;

	private Camera cam;

	public bool Deflected { get; set; }

	public override void OnIntercepted()
	{
		if (dangerous)
		{
			Objective.TriggerObjectiveEvent("DeflectedDangerShot", 1f);
		}
	}

	public override float GetInterceptionTime()
	{
		return projectileInfo.targetingInfo.GetInterceptionTime(base.transform.position, base.transform.forward * speed, 3);
	}

	/// <summary>
	/// Any impact on the bullet's own Shootable deflects it. The starting layer is saved so that
	/// collisions can be restored after the travel layer.
	/// </summary>
	public void Awake()
	{
		if (shootable != null)
		{
			shootable.onImpact += OnImpact;
		}
		defaultLayer = base.gameObject.layer;
	}

	private void OnImpact(ImpactResult result)
	{
		Deflect();
	}

	/// <summary>
	/// Bounces the bullet back in camera space: the upward part is forced positive, the sideways
	/// part is mirrored, depth is halved, and the result is rescaled to the old speed. The new
	/// target lies straight ahead at speed times the original flight time, and the arc clock
	/// restarts while arcTimeScalar is kept. Only the first deflection of a flight takes effect.
	/// </summary>
	private void Deflect()
	{
		if (deflectable && !Deflected)
		{
			Deflected = true;
			Intercepted(base.transform.position);
			Vector3 localVelocity = Camera.main.transform.InverseTransformVector(velocity);
			localVelocity.y = Mathf.Abs(localVelocity.y);
			localVelocity.x *= -1f;
			localVelocity.z *= 0.5f;
			localVelocity = localVelocity.normalized * velocity.magnitude;
			velocity = Camera.main.transform.TransformVector(localVelocity);
			base.transform.forward = velocity.normalized;
			// Leaves the travel layer at once, so the deflected bullet can hit things straight
			// away.
			Rigidbody.gameObject.layer = defaultLayer;
			target = base.transform.position + base.transform.forward * speed * flightTime;
			Vector3 toTarget = target - base.transform.position;
			startPosition = (position = (base.transform.position = base.transform.position + base.transform.forward * Mathf.Min(toTarget.magnitude, bulletLength)));
			currentFlightTime = 0f;
		}
	}

	public int GetTravelLayer()
	{
		if (dangerous)
		{
			return LayerManager.enemyDangerBulletLayer;
		}
		return LayerManager.enemyBulletTravelLayer;
	}

	public override void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
	{
		Deflected = false;
		Rigidbody.detectCollisions = true;
		cam = HeroCamera.Instance.aimCamera;
		lastOnScreenCheck = Time.time;
		detonated = false;
		attemptedImpact = false;
		target = projectileInfo.targetingInfo.GetCurrentTargetPosition();
		Vector3 vector = target - base.transform.position;
		// The initial velocity is added to the bullet's velocity and also shifts the target over
		// the straight-line travel time. For example, 50 units at speed 25 with initial velocity
		// (2,0,0) moves the target 4 units along x.
		velocity = vector.normalized * speed + projectileInfo.targetingInfo.initialVelocity;
		target += projectileInfo.targetingInfo.initialVelocity * (Vector3.Distance(target, base.transform.position) / speed);
		Vector3 toLeadTarget = target - base.transform.position;
		base.transform.forward = velocity.normalized;
		base.transform.position = base.transform.position + toLeadTarget.normalized * bulletLength;
		Rigidbody.angularVelocity = Vector3.zero;
		Rigidbody.velocity = Vector3.zero;
		lifeTimeLeftTimer = 10f;
		Rigidbody.gameObject.layer = GetTravelLayer();
		// Collisions stay off through the travel layer until 80 percent of the estimated time to
		// the lead target has passed.
		detectCollisionTimer = toLeadTarget.magnitude / speed * 0.8f;
		vector = target - base.transform.position;
		Vector3 launchPosition = (base.transform.position = (startPosition = base.transform.position + base.transform.forward * Mathf.Min(vector.magnitude, bulletLength)));
		vector = launchPosition;
		position = vector;
		startPosition = vector;
		startDistance = Vector3.Distance(position, target);
		// Arc height is how far scaled gravity would drop the bullet over the straight-line travel
		// time, capped at maxArcHeight. Example with distance 60, speed 20, gravity 9.81 and
		// scalar 1: the 44.1 height is capped to 15. Fall time becomes about 1.75 s against 3 s,
		// so the arc clock runs at about 0.58 and the flight lasts about 5.1 s.
		maxHeight = Mathf.Pow(startDistance / speed, 2f) * 0.5f * (0f - Physics.gravity.y) * gravityScalar;
		maxHeight = Mathf.Min(maxArcHeight, maxHeight);
		float num = startDistance / Mathf.Sqrt(maxHeight * 2f / (0f - Physics.gravity.y) / gravityScalar);
		arcTimeScalar = speed / num;
		flightTime = startDistance / speed;
		currentFlightTime = 0f;
	}

	private void UpdateTimedEvents()
	{
		CheckOnScreen();
		if (detectCollisionTimer >= 0f)
		{
			detectCollisionTimer -= Time.deltaTime;
			if (detectCollisionTimer < 0f)
			{
				DetectCollisions();
			}
		}
		if (lifeTimeLeftTimer >= 0f)
		{
			lifeTimeLeftTimer -= Time.deltaTime;
			if (lifeTimeLeftTimer < 0f)
			{
				DestroyMe();
			}
		}
	}

	public override void OnProjectileUpdate()
	{
		if (destroyed)
		{
			return;
		}
		if (!detonated)
		{
			position += velocity * Time.deltaTime;
		}
		// The drawn position comes from the scaled arc clock, not from the position field.
		currentFlightTime += Time.deltaTime * arcTimeScalar;
		Vector3 currentPosition = TrajectoryCalculator.GetCurrentPosition(startPosition, target, flightTime, currentFlightTime);
		Vector3 vector = currentPosition - base.transform.position;
		// Skips re-aiming when the bullet has not moved, which avoids normalising a zero-length
		// vector.
		if (vector.magnitude > Mathf.Epsilon)
		{
			base.transform.forward = vector.normalized;
		}
		base.transform.position = currentPosition;
		// Zeroed every frame so the physics engine never moves the bullet itself.
		Rigidbody.angularVelocity = Vector3.zero;
		Rigidbody.velocity = Vector3.zero;
	}

	public override void OnProjectileFixedUpdate()
	{
		if (!destroyed)
		{
			if (!detonated)
			{
				DangerBulletUpdate();
			}
			UpdateTimedEvents();
		}
	}

	private void DangerBulletUpdate()
	{
		if (destroyed || !dangerous)
		{
			return;
		}
		Vector3 currentTargetPosition = projectileInfo.targetingInfo.GetCurrentTargetPosition();
		// The check repeats until the hero's collider shows up in the overlap; attemptedImpact
		// then stops further checks for this flight.
		if (Vector3.Distance(base.transform.position, currentTargetPosition) < sphereCollider.radius + checkRange && !attemptedImpact)
		{
			Hero hero = Hero.GetHero();
			Collider[] overlapResults = PhysicsNoAllocHelper.overlapResults;
			int num = Physics.OverlapSphereNonAlloc(base.transform.position, sphereCollider.radius, overlapResults, LayerManager.heroLayerMask.layerMask);
			for (int i = 0; i < num; i++)
			{
				if (overlapResults[i].gameObject != hero.gameObject)
				{
					continue;
				}
				attemptedImpact = true;
				// The hit counts only when all of these hold: the bullet is not deflected; the
				// hero is on screen, not invulnerable and not dodging; the hero is out of cover
				// unless ignoreCover is set; and the hero's targeting index matches this shot.
				bool flag = !Deflected && hero.IsOnScreen && !hero.IsInvulnerable && !hero.IsDodging && (!hero.InCover || ignoreCover) && hero.Shootable.TargetingIndex == projectileInfo.targetingInfo.targetingIndex;
				hero.OnDangerBulletInProximity(this, flag);
				// An invincible hero plays the armour effect and bounces the bullet back instead
				// of taking the hit.
				if (flag && hero.ArmourController.Invincible)
				{
					hero.ArmourController.ImpactEffect(base.transform.position, base.transform.rotation);
					Deflect();
					continue;
				}
				if (flag)
				{
					Projectile.SetProTipId("ID_TIP_DEATH_COVER_BULLET");
					Shootable shootable = hero.Shootable;
					impactInfo.Reset();
					impactInfo.direction = base.transform.forward;
					impactInfo.force = Rigidbody.velocity.magnitude;
					impactInfo.surfaceNormal = (base.transform.position - overlapResults[i].transform.position).normalized;
					impactInfo.point = base.transform.position;
					impactInfo.weaponProjectileInfo = projectileInfo;
					impactInfo.type = ImpactType.Bullet;
					impactInfo.impactTime = Time.time;
					shootable.Impact(impactInfo);
					if (projectileInfo.warhead != null)
					{
						projectileInfo.warhead.Detonate(projectileInfo, base.transform.position, Quaternion.LookRotation(Vector3.up));
					}
					OnDetonate();
					break;
				}
				if (!Deflected && hero.IsOnScreen && !hero.IsInvulnerable)
				{
					hero.CheckCloseShave(base.transform.position);
				}
			}
		}
		if (!detonated)
		{
			Projectile.CheckFXCollision(projectileInfo, base.transform.position, base.transform.forward);
		}
	}

	private void DetectCollisions()
	{
		Rigidbody.gameObject.layer = defaultLayer;
	}

	private void CheckOnScreen()
	{
		// The viewport check runs at most once per second.
		if (Time.time - lastOnScreenCheck > 1f)
		{
			lastOnScreenCheck = Time.time;
			if (cam != null && !cam.WorldPointInViewport(base.transform.position))
			{
				DestroyMe();
			}
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		Shootable shootable = collision.collider.GetComponent<Shootable>();
		if (shootable != null)
		{
			impactInfo.Reset();
			impactInfo.type = ImpactType.Bullet;
			impactInfo.surfaceNormal = collision.contacts[0].normal;
			impactInfo.point = collision.contacts[0].point;
			impactInfo.direction = Rigidbody.velocity.normalized;
			impactInfo.force = collision.relativeVelocity.magnitude;
			impactInfo.weaponProjectileInfo = projectileInfo;
			impactInfo.impactTime = Time.time;
			shootable.Impact(impactInfo);
		}
		// Collisions with the TransparentFX layer stop here after any impact is applied, so they
		// neither detonate nor destroy the bullet.
		if (collision.gameObject.layer == LayerManager.transparentFXLayer)
		{
			return;
		}
		if (projectileInfo.warhead != null)
		{
			// Contact faces the warhead along the surface normal; Transform uses the bullet's
			// rotation.
			Quaternion rotation = ((warheadCollisionTransform != WarheadOrientation.Contact) ? base.transform.rotation : Quaternion.LookRotation(collision.contacts[0].normal));
			Vector3 position = collision.contacts[0].point;
			if (warheadCollisionTransform == WarheadOrientation.Transform)
			{
				position = TrajectoryCalculator.GetCurrentPosition(startPosition, target, flightTime, currentFlightTime);
			}
			projectileInfo.warhead.Detonate(projectileInfo, position, rotation);
		}
		OnDetonate();
	}

	/// <summary>
	/// Detonates at the transform and then hands off to OnDetonate, which destroys the bullet
	/// unless a subclass overrides it.
	/// </summary>
	public virtual void Detonate()
	{
		if (projectileInfo.warhead != null)
		{
			projectileInfo.warhead.Detonate(projectileInfo, base.transform.position, base.transform.rotation);
		}
		detonated = true;
		OnDetonate();
	}

	public virtual void OnDetonate()
	{
		DestroyMe();
	}
}
