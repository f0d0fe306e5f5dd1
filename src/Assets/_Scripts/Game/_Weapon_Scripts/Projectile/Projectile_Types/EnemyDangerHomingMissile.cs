/*
 * Enemy homing missile that the hero can shoot down, which warns with a beep that speeds up over
 * time. On launch it only lifts the muzzle direction toward a higher target, sets its speed from
 * the distance, and sets a turn rate sized to the initial angle. It also starts on a travel layer
 * for a short time. Each fixed step steers toward the hero's aim point plus a horizontal lead, and
 * when close it checks the hero layer to apply damage and detonate. Each frame drives the beep,
 * the timed layer switch and a once-a-second on-screen check that removes the missile once it
 * leaves the aim camera's view.
 */
using UnityEngine;

public class EnemyDangerHomingMissile : Projectile
{
	public Rigidbody Rigidbody;
	public SphereCollider sphereCollider;
	public Shootable shootable;
	public AudioClip warningBeep;
	public ChainReaction chainReaction;

	public float speed = 10.0f;
	public float checkRange = 2f;
	
	public bool interceptible = true;
	/// <summary>
	/// Turn rate in degrees per second, replaced at launch by the value computed in
	/// OnProjectileLaunched.
	/// </summary>
	private float homingRotationSpeed = 180;
	float warningBeepInterval = 0.5f;
	/// <summary>
	/// Each beep multiplies the gap by 0.9, with a floor of 0.2 s. Example: 0.45, 0.405, 0.3645 s
	/// and so on.
	/// </summary>
	float warningBeepIntervalSpeedUpPercent = 0.9f;
	float currentWarningBeepInterval = 0.5f;
	private float actualSpeed = 10;
	float nextWarningBeepTime;
	/// <summary>
	/// Distance at which the missile's scale reaches 1.2.
	/// </summary>
	private const float baseScaleDistance = 20f;
	private Vector3 toTarget = Vector3.zero;

	private MaterialPropertyBlock propertyBlock;
	public Renderer onTopRenderer;
	private int defaultLayer;
	/// <summary>
	/// A negative value means no layer switch is pending.
	/// </summary>
	private float detectCollisionTimer = -1;
	private float lastOnScreenCheck;
	private Camera cam;
	
	public override float GetInterceptionTime()
	{
		// Assumes straight flight at actualSpeed toward the target's current position, then lets
		// the targeting info work out when that velocity meets the target.
		Vector3 v = (projectileInfo.targetingInfo.GetCurrentTargetPosition() - transform.position).normalized * actualSpeed;
		return projectileInfo.targetingInfo.GetInterceptionTime(transform.position, v, 3);
	}

	private void ResetWarningBeep()
	{
		nextWarningBeepTime = Time.time + warningBeepInterval;
		currentWarningBeepInterval = warningBeepInterval;
	}

	private void UpdateWarningBeep()
	{
		if(destroyed)
			return;
		
		if(Time.time >= nextWarningBeepTime)
		{
			// The schedule advances from the previous due time rather than from now, so a late
			// frame does not shift later beeps.
			currentWarningBeepInterval = Mathf.Max(currentWarningBeepInterval * warningBeepIntervalSpeedUpPercent, 0.2f);
			nextWarningBeepTime += currentWarningBeepInterval;
			SoundEffectManager.PlayUISound(warningBeep);
		}
	}

	private void Awake()
	{
		
		propertyBlock = new MaterialPropertyBlock();
		onTopRenderer = GetComponentInChildren<Renderer>();
		defaultLayer = gameObject.layer;
		// Hits on the missile's Shootable are routed to OnImpact.
		if(shootable != null)
			shootable.onImpact += OnImpact;
	}

	private void OnImpact(ImpactResult result)
	{
		// Hits are ignored when interceptible is false. The chain reaction takes the hitting
		// weapon's projectile info rather than the missile's own.
		if(interceptible)
		{
			Intercepted(transform.position);
			if(projectileInfo.warhead != null)
			{
				chainReaction.projectileInfo = result.impactInfo.weaponProjectileInfo;
				chainReaction.DetonateNow();
			}
			DestroyMe();
		}
	}

	

	public override void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
	{
		Rigidbody.detectCollisions = true;
		cam = HeroCamera.Instance.aimCamera;
		lastOnScreenCheck = Time.time;
		ResetWarningBeep();
		toTarget = this.projectileInfo.targetingInfo.GetTargetingPosition(0f) - transform.position;
		Vector3 dir = projectileInfo.muzzel.forward;
		// The launch direction is only raised, never lowered. If the target direction climbs more
		// steeply than the muzzle, its y component replaces the muzzle's and the vector is
		// renormalized.
		if(toTarget.normalized.y > projectileInfo.muzzel.forward.y)
		{
			dir.y = toTarget.normalized.y;
			dir = dir.normalized;
		}
		// Adds up to +50% speed between 10 and 50 units of distance. Example: speed 10 at distance
		// 30 gives dif 0.5, so actualSpeed is 12.5.
		float dif = Mathf.InverseLerp(10f, 50f, toTarget.magnitude);
		actualSpeed = speed + Mathf.Lerp(0f, speed * (1f / 2f), dif);
		Rigidbody.velocity = dir * actualSpeed;
		transform.forward = Rigidbody.velocity.normalized;
		Rigidbody.angularVelocity = Vector3.zero;
		float dist = toTarget.magnitude;
		// Time is half of the time needed to cover 80% of the distance. The turn rate closes the
		// initial angle within that time. Example: distance 30 at speed 12.5 gives 0.96 s, so a
		// 45° angle needs about 46.9°/s.
		float time = (dist * (4f / 5f)) / actualSpeed * (1f / 2f);
		homingRotationSpeed = Vector3.Angle(transform.forward.normalized, toTarget.normalized) / (time);
		gameObject.layer = LayerManager.enemyBulletTravelLayer;
		// Collisions return after 10% of the straight-line flight time, capped at 0.1 s. Example:
		// distance 5 at speed 10 gives 0.05 s.
		detectCollisionTimer = Mathf.Min(0.1f, dist / actualSpeed * 0.1f);
		SetRenderDepth();
	}

	private void UpdateTimedEvents()
	{
		CheckOnScreen();
		
		
		if(detectCollisionTimer >= 0)
		{
			detectCollisionTimer -= Time.deltaTime;
			if(detectCollisionTimer < 0)
			{
				DetectCollisions();
			}
		}
	}

	private void SetRenderDepth()
	{
		if(onTopRenderer != null)
		{
			// Depth is 1 while on the travel layer and 0.1 once back on the default layer. A
			// property block changes only this renderer, not the shared material.
			float depth = 1;
			if(gameObject.layer == defaultLayer)
			{
				depth = 0.1f;
			}
			propertyBlock.SetFloat(Constants.ShaderProperties.DepthScaleId, depth);
			onTopRenderer.SetPropertyBlock(propertyBlock);
		}
	}

	private void DetectCollisions()
	{
		Rigidbody.gameObject.layer = defaultLayer;
		SetRenderDepth();
	}
	
	public override void OnProjectileUpdate()
	{
		if(destroyed)
			return;
		
		UpdateTimedEvents();
		UpdateWarningBeep();
	}

	public override void OnProjectileFixedUpdate()
	{
		if(destroyed)
			return;
		
		
		Hero hero = Hero.GetHero();
		// Aims at the hero's EnemyAimPosition and leads by the target's horizontal velocity times
		// the interception time, capped at 1.5 s. Example: 4 units/s over 1.5 s leads by 6 units.
		toTarget = (hero.EnemyAimPosition - transform.position);
		var targetVelocity = projectileInfo.targetingInfo.GetCurrentTargetVelocity();
		targetVelocity.y = 0f;
		toTarget += (targetVelocity * Mathf.Min(GetInterceptionTime(), 1.5f));
		
		// Once the hero can no longer be hit, the warhead detonates facing up and the missile is
		// removed.
		if(hero.NonInteractable || hero.GamePlayState == HeroGamePlayState.Podium)
		{
			//like we died
			//boom and destroy
			if(projectileInfo.warhead != null)
			{
				projectileInfo.warhead.Detonate(projectileInfo, transform.position, Quaternion.LookRotation(Vector3.up));
			}
			DestroyMe();
			return;
		}
		
		float distance = toTarget.magnitude;

		// Scale grows by 0.01 per unit of distance. Example: distance 20 gives 1.2 and distance 40
		// gives 1.4.
		float scale = Mathf.Max(1, Mathf.LerpUnclamped(1, 1.2f, distance / baseScaleDistance));
		transform.localScale = Vector3.one * scale;

		
		float speedModifier = homingRotationSpeed;
		if(hero.Speed > 0)
		{
			// The missile turns twice as fast while the hero is moving.
			speedModifier *= 2;
		}
		// A zero magnitude delta changes only the direction. Renormalizing keeps the speed at
		// actualSpeed.
		Rigidbody.velocity = (Vector3.RotateTowards(Rigidbody.velocity, toTarget, Mathf.Deg2Rad * speedModifier * Time.fixedDeltaTime, 0f)).normalized * actualSpeed;
		
		if(Rigidbody.velocity.magnitude > Mathf.Epsilon)
		{
			transform.forward = Rigidbody.velocity.normalized;
		}
		
		// The overlap query runs only when the aim point lies within the collider radius plus one
		// step of travel.
		if(distance < sphereCollider.radius + Rigidbody.velocity.magnitude * Time.deltaTime)
		{
			var colls = PhysicsNoAllocHelper.overlapResults;
			int count = Physics.OverlapSphereNonAlloc(transform.position, sphereCollider.radius + Rigidbody.velocity.magnitude * Time.deltaTime, colls, LayerManager.heroLayerMask.layerMask);
			for(int i = 0; i < count; i++)
			{
				var c = colls[i];
				// Only the hero's own collider counts, and a dodging hero lets the missile fly on.
				// An invulnerable hero is notified but takes no impact, and the warhead detonates
				// either way.
				if(hero.gameObject == c.gameObject && hero != null && !hero.IsDodging)
				{
					hero.OnDangerBulletInProximity(this, !hero.IsInvulnerable);
					if(!hero.IsInvulnerable)
					{
						Projectile.SetProTipId("ID_TIP_DEATH_COVER_MISSILE");
					
						var shootable = hero.Shootable;
						impactInfo.Reset();

						impactInfo.direction = transform.forward;
						impactInfo.force = Rigidbody.velocity.magnitude;
						// The normal points from the hero toward the missile.
						impactInfo.surfaceNormal = (transform.position - c.transform.position).normalized;
						impactInfo.point = transform.position;
						impactInfo.weaponProjectileInfo = projectileInfo;
						impactInfo.type = ImpactType.Bullet;
						impactInfo.impactTime = Time.time;
						shootable.Impact(impactInfo);
					}
					if(projectileInfo.warhead != null)
					{
						projectileInfo.warhead.Detonate(projectileInfo, transform.position, Quaternion.LookRotation(Vector3.up));
					}
					DestroyMe();
					break;
				}
			}
		}
		
		
		
		CheckFXCollision(projectileInfo, Rigidbody.position, Rigidbody.velocity.normalized);
		
		
	}
	
	
	private void CheckOnScreen()
	{
		if(Time.time - lastOnScreenCheck > 1f)
		{
			lastOnScreenCheck = Time.time;
			// A missing camera also removes the missile.
			if(cam != null)
			{
				if(!cam.WorldPointInViewport(transform.position, Vector3.one * 0.1f))
				{
					DestroyMe();
				}
			}
			else
			{
				DestroyMe();
			}
		}
	}
}
