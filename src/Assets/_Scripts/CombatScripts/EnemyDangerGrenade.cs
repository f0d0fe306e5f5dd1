/*
 * Runs a lobbed grenade thrown by an enemy at the hero. Launch gives it a ballistic velocity that
 * reaches the target in `flightTime` and starts three one-shot countdowns. One restores normal
 * collisions near the end of the flight, one shows a proximity warning, and one detonates with a
 * damage check on the hero. Each fixed step scans around the grenade for the hero. When the hero
 * is on screen and can take it, the grenade is handed to the hero and removed. Shooting an
 * interceptible grenade sets off its chain reaction instead, and grenades that stay off screen are
 * removed.
 */
using UnityEngine;

public class EnemyDangerGrenade : Projectile
{
	public float flightTime = 1.2f;
	public float extraDetonationTime = 0.5f;
	public float fullCollisionTime = 0.3f;
	public float checkRange = 2f;
	public Rigidbody Rigidbody;
	public SphereCollider sphereCollider;
	public Shootable shootable;
	public bool interceptible = true;
	/// <summary>
	/// Layer the object had in Awake, restored by DetectCollisions after flying on the
	/// danger-bullet layer.
	/// </summary>
	int defaultLayer;

	[SoundDefinition]
	public Object bounceSound;

	public AudioClip warningBeep;
	public ChainReaction chainReaction;
	float warningBeepInterval = 0.5f;
	float warningBeepIntervalSpeedUpPercent = 0.9f;
	/// <summary>
	/// Time between beeps. Each beep multiplies it by `warningBeepIntervalSpeedUpPercent`, so with
	/// the defaults the gaps go 0.5, 0.45, 0.405 seconds.
	/// </summary>
	float currentWarningBeepInterval = 0.5f;
	float nextWarningBeepTime;
	/// <summary>
	/// The countdowns use negative values to mean inactive. Each fires once, because after it drops
	/// below zero it stops being decremented.
	/// </summary>
	float timeTillDetonationTimer = -1f;
	float grenadeWarningTimer = -1f;
	float detectCollisionTimer = -1f;
	bool proximityWarning = false;
	float lastOnScreenCheck;
	Camera cam;

	public override float GetInterceptionTime()
	{
		return flightTime;
	}

	void DetectCollisions()
	{
		gameObject.layer = defaultLayer;
	}

	void OnCollisionEnter( Collision collision )
	{
		SoundEffectManager.Play( bounceSound, gameObject );
		// Removes horizontal motion on every contact, keeping only the vertical part.
		Rigidbody.velocity = new Vector3( 0f, Rigidbody.velocity.y, 0f );
	}

	void Detonate()
	{
		if (projectileInfo.warhead != null)
		{
			projectileInfo.warhead.Detonate(projectileInfo, transform.position, Quaternion.LookRotation( Vector3.up ));
		}
		this.DestroyMe();
	}

	void ResetWarningBeep()
	{
		nextWarningBeepTime = Time.time + warningBeepInterval;
		currentWarningBeepInterval = warningBeepInterval;
	}

	void UpdateWarningBeep()
	{
		if ( destroyed )
			return;
		if( Time.time >= nextWarningBeepTime )
		{
			currentWarningBeepInterval *= warningBeepIntervalSpeedUpPercent;
			nextWarningBeepTime += currentWarningBeepInterval;
			SoundEffectManager.PlayUISound( warningBeep );
		}
	}

	void Awake()
	{
		if ( shootable != null )
		{
			shootable.onImpact += OnImpact;
		}
		defaultLayer = gameObject.layer;
	}
	void OnImpact( ImpactResult result )
	{
		if ( interceptible )
		{
			Objective.TriggerObjectiveEvent("DeflectGrenade");
			Intercepted(transform.position);
			if (projectileInfo.warhead != null)
			{
				// The chain reaction uses the projectile info of the shot that hit the grenade.
				chainReaction.projectileInfo = result.impactInfo.weaponProjectileInfo;
				chainReaction.DetonateNow();
			}
			this.DestroyMe();
		}
	}

	public override void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
	{
		cam = HeroCamera.Instance.aimCamera;
		lastOnScreenCheck = Time.time;
		this.projectileInfo = projectileInfo;
		proximityWarning = false;
		ResetWarningBeep();
		Rigidbody.angularVelocity = Random.insideUnitSphere * 10;
		// Velocity that lands on the target's current position after `flightTime`. The thrower's
		// initial velocity is added on top of it.
		Vector3 velocity = TrajectoryCalculator.GetLaunchVelocity( transform.position, projectileInfo.targetingInfo.GetCurrentTargetPosition(), flightTime );
		velocity += projectileInfo.targetingInfo.initialVelocity;
		Rigidbody.velocity = velocity;
		  
		gameObject.layer = LayerManager.enemyDangerBulletLayer;
		// With the defaults, collisions return to normal at 0.9 s, the warning shows at 0.5 s and
		// detonation comes at 1.7 s after launch.
		detectCollisionTimer = flightTime - fullCollisionTime;
		grenadeWarningTimer = 0.5f;
		timeTillDetonationTimer = flightTime + extraDetonationTime;
	}

	void UpdateTimedEvents()
	{
		CheckOnScreen();

		if( detectCollisionTimer >= 0f )
		{
			detectCollisionTimer -= Time.deltaTime;
			if( detectCollisionTimer < 0 )
			{
				DetectCollisions();
			}
		}
		if( timeTillDetonationTimer >= 0f )
		{
			timeTillDetonationTimer -= Time.deltaTime;
			if( timeTillDetonationTimer < 0 )
			{
				DetonateHero();
			}
		}
		if( grenadeWarningTimer >= 0f )
		{
			grenadeWarningTimer -= Time.deltaTime;
			if( grenadeWarningTimer < 0f )
			{
				TriggerGrenadeWarning();
			}
		}
	}

	void TriggerGrenadeWarning()
	{
		var hero = Hero.GetHero();
		if ( hero && !proximityWarning )
		{
			proximityWarning = true;
			hero.GrenadeProximityWarning();
		}
	}

	public override void OnProjectileUpdate()
	{
		if ( destroyed )
			return;

		UpdateTimedEvents();
		UpdateWarningBeep();
	}

	void DetonateHero()
	{
		Hero hero = Hero.GetHero();
		// Uses a shared results buffer, so its contents are only valid until the next non-alloc
		// query.
		Collider[] overlapResults = PhysicsNoAllocHelper.overlapResults;
		int overlapCount = Physics.OverlapSphereNonAlloc(transform.position, checkRange, overlapResults, LayerManager.heroLayerMask.layerMask);
		for ( int i = 0; i < overlapCount; i++ )
		{
			if (overlapResults[i].gameObject != hero.gameObject)
			{
				continue;
			}

			// Damage applies only if the hero is on screen, not invulnerable, not dodging, and has
			// the targeting index this grenade was aimed at.
			bool impact = 
				hero.IsOnScreen && 
				!hero.IsInvulnerable && 
				!hero.IsDodging && 
				(hero.Shootable.TargetingIndex == projectileInfo.targetingInfo.targetingIndex);

			hero.OnDangerBulletInProximity(this, impact);
			if( impact )
			{
				SetProTipId("ID_TIP_DEATH_COVER_GRENADES");
				var shootable = hero.Shootable;

				impactInfo.Reset();
				impactInfo.direction = transform.forward;
				impactInfo.force = Rigidbody.velocity.magnitude;
				impactInfo.surfaceNormal = (transform.position - overlapResults[i].transform.position).normalized;
				impactInfo.point = transform.position;
				impactInfo.weaponProjectileInfo = projectileInfo;
				impactInfo.type = ImpactType.Bullet;
				impactInfo.impactTime = Time.time;

				shootable.Impact(impactInfo);

				Detonate();
				return;
			}
		}

		// Reached when no damaging overlap with the hero was found; the grenade still explodes.
		Detonate();
	}

	public override void OnProjectileFixedUpdate()
	{
		if ( destroyed )
			return;
		Hero hero = Hero.GetHero();

		Collider[] overlapResults = PhysicsNoAllocHelper.overlapResults;
		// The search radius is widened by the distance moved this step, so a fast grenade cannot
		// pass the hero between two physics steps.
		int overlapCount = Physics.OverlapSphereNonAlloc(
						transform.position, 
						checkRange + Rigidbody.velocity.magnitude * Time.deltaTime, 
						overlapResults, 
						LayerManager.heroLayerMask.layerMask);
		for ( int i = 0; i < overlapCount; i++ )
		{
			if (overlapResults[i].gameObject != hero.gameObject)
			{
				continue;
			}
			if ( hero.IsOnScreen && !proximityWarning )
			{
				proximityWarning = true;
				hero.GrenadeProximityWarning();
			}

			// Hands the grenade to the hero through ActivateGrenade and removes this projectile,
			// when the hero is on screen, has no grenade active and can throw one.
			if ( hero.IsOnScreen && !hero.IsGrenadeActive && hero.CanThrowGrenade )
			{
				hero.ActivateGrenade();
				this.DestroyMe();
			}
		}

		CheckFXCollision(
			projectileInfo,		// FX Info
			Rigidbody.position,	// Origin
			Rigidbody.velocity.normalized			// Direction
		);

	}

	

	void CheckOnScreen()
	{
		// Checks at most once a second. The grenade is removed when its position falls outside the
		// aim camera's viewport widened by a 0.2 margin.
		if (Time.time - lastOnScreenCheck > 1f)
		{
			lastOnScreenCheck = Time.time;
			if (cam != null && !cam.WorldPointInViewport(transform.position, Vector3.one * 0.2f))
			{
				this.DestroyMe();
			}
		}
	}
}
