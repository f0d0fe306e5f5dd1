/*
 * An enemy projectile that follows a velocity set at launch, advancing its own position each fixed
 * update with MovePosition. OnProjectileLaunched resets per-launch state, sizes speed and scale
 * from distance curves, and starts three countdowns: the collision-layer switch, the render-depth
 * switch and the lifetime. OnProjectileFixedUpdate drives the proximity check for dangerous
 * bullets, the movement and those countdowns. A collision, a hero hit, a timeout or leaving the
 * view ends in DestroyMe. Deflect mirrors the flight in camera space and runs at most once per
 * launch, either through the Shootable impact callback or through invincible armour.
 */
using UnityEngine;

public class EnemyBullet : Projectile
{
	public bool Deflected { get; set; }

	/// <summary>
	/// Only dangerous bullets report an objective event when intercepted.
	/// </summary>
	public override void OnIntercepted()
	{
		if ( dangerous )
		{
			Objective.TriggerObjectiveEvent( "DeflectedDangerShot" );
		}
	}

	public override float GetInterceptionTime()
	{
		return projectileInfo.targetingInfo.GetInterceptionTime( transform.position, velocity );
	}

	/// <summary>
	/// Seconds before the lifetime countdown destroys the bullet; CheckOnScreen can destroy it
	/// sooner.
	/// </summary>
	const float maximumLifetime = 10f;

	public float speed = 50.0f;
	public float bulletLength = 1f;
	protected bool detonated = false;

	public bool deflectable = true;

	public Rigidbody Rigidbody;
	public Shootable shootable;

	[Header("Danger Bullet Options")]
	public SphereCollider sphereCollider;
	public bool ignoreCover = false;
	public bool dangerous = false;

	/// <summary>
	/// Set once the hero is found in the overlap sphere, so the proximity outcome is resolved at
	/// most once per launch.
	/// </summary>
	bool attemptedImpact;

	public ProxyCurve enemyBulletScaleAtDistance;
	public ProxyCurve enemyBulletSpeedScaleAtDistance;
	float instanceSpeed = 50.0f;
	MaterialPropertyBlock propertyBlock;
	public Renderer onTopRenderer;

	/// <summary>
	/// Layer captured in Awake; DetectCollisions restores it after the bullet has flown on the
	/// travel layer.
	/// </summary>
	int defaultLayer;
	/// <summary>
	/// Countdown timers: a negative value means inactive, and UpdateTimedEvents fires each one
	/// once, when it drops below zero.
	/// </summary>
	float renderDepthOnTopTimer = -1;
	float lifeTimeLeftTimer = -1;
	float detectCollisionTimer = -1f;

	/// <summary>
	/// Integrated position that each step advances from, instead of reading transform.position
	/// back.
	/// </summary>
	Vector3 lastPosition;
	Vector3 velocity;
	bool preCheckTrue;
	float lastOnScreenCheck;
	Camera cam;



	public void Awake ()
	{
		propertyBlock = new MaterialPropertyBlock();
		if ( onTopRenderer == null )
		{
			Debug.LogWarning("GetComponentInChildren Renderer", gameObject );
			onTopRenderer = GetComponentInChildren<Renderer>();
		}
		// Subscribed in Awake, which runs once per instance, so relaunching a pooled bullet does
		// not add the handler again.
		if ( shootable != null )
		{
			shootable.onImpact += OnImpact;
		}
		defaultLayer = gameObject.layer;

	}

	void SetRenderDepthOnTop()
	{
		SetRenderDepth( 0.2f );
	}

	/// <summary>
	/// Writes through a property block so the material is not duplicated; launch sets 1, and the
	/// timer later sets 0.2.
	/// </summary>
	void SetRenderDepth( float depthScale = 0.2f )
	{
		if ( onTopRenderer != null )
		{
			propertyBlock.SetFloat( Constants.ShaderProperties.DepthScaleId, depthScale );
			onTopRenderer.SetPropertyBlock( propertyBlock );
		}
	}

	void OnImpact( ImpactResult result )
	{
		Deflect();
	}

	void Deflect()
	{	
		if( deflectable && !Deflected )
		{
			Deflected = true;
			Intercepted( transform.position );
			// Example: camera-space velocity (2,-1,-10), about 10.25 long, becomes (-2,1,-5), then
			// is rescaled back to 10.25. Upward becomes positive, sideways is mirrored and depth
			// is halved before restoring the original speed.
			Vector3 inverseRelativeVelocity = Camera.main.transform.InverseTransformVector( velocity );
			inverseRelativeVelocity.y = Mathf.Abs( inverseRelativeVelocity.y );
			inverseRelativeVelocity.x *= -1f;
			inverseRelativeVelocity.z *= 0.5f;
			inverseRelativeVelocity = inverseRelativeVelocity.normalized * velocity.magnitude;
			velocity = Camera.main.transform.TransformVector( inverseRelativeVelocity );
			transform.forward = velocity.normalized;
			// Back on the travel layer; a still-running collision timer can later move it to the
			// default layer.
			Rigidbody.gameObject.layer = LayerManager.enemyBulletTravelLayer;
		}
	}

	public int GetTravelLayer()
	{
		return LayerManager.enemyBulletTravelLayer;
	}


	public override void OnProjectileLaunched( WeaponProjectileInfo projectileInfo )
    {
		// Instances are reused after OnPooled, so every per-launch flag and timer is reset here.
		Deflected = false;
		Rigidbody.detectCollisions = true;

		cam = HeroCamera.Instance.aimCamera;

		lastOnScreenCheck = Time.time;

		Rigidbody.isKinematic = false;
		detonated = false;
		attemptedImpact = false;
		Vector3 relativePosition = projectileInfo.targetingInfo.GetCurrentTargetPosition() - transform.position;

		instanceSpeed = speed;
		if ( enemyBulletSpeedScaleAtDistance != null )
		{
			instanceSpeed = speed * enemyBulletSpeedScaleAtDistance.curve.Evaluate( relativePosition.magnitude );
		}

		if( enemyBulletScaleAtDistance != null )
		{
			transform.localScale = Vector3.one * enemyBulletScaleAtDistance.curve.Evaluate( relativePosition.magnitude );
		}

		// Speed points the bullet at the target, with the targeting info's initial velocity added
		// on top.
		velocity = relativePosition.normalized * instanceSpeed + projectileInfo.targetingInfo.initialVelocity;
		transform.forward = velocity.normalized;

		// The spawn point is pushed bulletLength toward the target, and lastPosition starts from
		// there.
		lastPosition = transform.position = transform.position + relativePosition.normalized * bulletLength;

		Rigidbody.angularVelocity = Vector3.zero;
		Rigidbody.velocity = velocity;

		lifeTimeLeftTimer = maximumLifetime;

		Rigidbody.gameObject.layer = GetTravelLayer();

		// Determine initial FX timer
		float timeUntilPointBlank = relativePosition.magnitude / instanceSpeed;
		float pointBlankPeriod = timeUntilPointBlank * 0.75f;
		float nonPointBlankPeriod = Mathf.Min( 0.2f, timeUntilPointBlank * 0.1f );
		detectCollisionTimer = dangerous ? nonPointBlankPeriod : pointBlankPeriod;

		renderDepthOnTopTimer = Mathf.Min(0.1f, nonPointBlankPeriod);

		SetRenderDepth( 1 );

		// Evaluated once at launch; when false, BulletUpdate skips the per-step FX collision
		// check.
		preCheckTrue = Projectile.PreCheckFXCollision( lastPosition, velocity );
	}

	void UpdateTimedEvents()
	{
		CheckOnScreen();

		if( detectCollisionTimer >= 0f )
		{
			detectCollisionTimer -= Time.deltaTime;
			if( detectCollisionTimer < 0f )
			{
				DetectCollisions();
			}
		}

		if( renderDepthOnTopTimer >= 0f )
		{
			renderDepthOnTopTimer -= Time.deltaTime;
			if( renderDepthOnTopTimer < 0f )
			{
				SetRenderDepthOnTop();
			}
		}

		if( lifeTimeLeftTimer >= 0f )
		{
			lifeTimeLeftTimer -= Time.deltaTime;
			if( lifeTimeLeftTimer < 0f )
			{
				this.DestroyMe();
			}
		}
	}

	/// <summary>
	/// Called with delta 0 from OnCollisionEnter, it only reasserts direction and velocity without
	/// moving.
	/// </summary>
	void BulletUpdate( float delta )
	{
		if ( destroyed )
			return;

		if ( !detonated )
		{
			Vector3 newPosition = lastPosition + velocity * delta;
			lastPosition = newPosition;
			Rigidbody.MovePosition(newPosition);
			if( preCheckTrue )
			{
				Projectile.CheckFXCollision(
					projectileInfo,		// FX Info
					newPosition,		// Origin
					velocity.normalized				// Direction
				);
			}
		}
		// Reapplied every step so physics contacts cannot change the bullet's course or make it
		// spin.
		transform.forward = velocity.normalized;
		Rigidbody.angularVelocity = Vector3.zero;
		Rigidbody.velocity = velocity;
	}
	public override void OnProjectileFixedUpdate()
	{
		if ( destroyed )
			return;

		// The proximity check runs before the move, so it uses this step's starting position.
		if ( !detonated )	
		{
			DangerBulletUpdate();
			BulletUpdate( Time.deltaTime );
		}

		UpdateTimedEvents();
	}

	void DangerBulletUpdate()
	{
		if ( destroyed )
			return;

		if ( !dangerous )
			return;

		Vector3 target = projectileInfo.targetingInfo.GetCurrentTargetPosition();
		float remaining = Vector3.Distance( transform.position, target );
		Hero hero = Hero.GetHero();

		// Adds one step of travel to the radius so the hero is not skipped between steps. Example:
		// radius 0.5 at speed 50 with a 0.02 s step gives 1.5.
		float interceptRadius = sphereCollider.radius + velocity.magnitude * Time.deltaTime;
		if ( remaining < interceptRadius && !attemptedImpact )
		{
			Collider[] overlapResults = PhysicsNoAllocHelper.overlapResults;
			// Uses a shared buffer with the hero layer mask; only the hero's own GameObject is
			// handled.
			int overlapCount = Physics.OverlapSphereNonAlloc(transform.position, interceptRadius, overlapResults, LayerManager.heroLayerMask.layerMask);
			for ( int i = 0; i < overlapCount; i++ )
			{
				if (overlapResults[i].gameObject != hero.gameObject)
				{
					continue;
				}

				attemptedImpact = true;
				bool impact = 
					!Deflected && 
					hero.IsOnScreen && 
					!hero.IsInvulnerable && 
					!hero.IsDodging && 
					(!hero.InCover || ignoreCover) &&
					(hero.Shootable.TargetingIndex == projectileInfo.targetingInfo.targetingIndex);

				hero.OnDangerBulletInProximity( this, impact );
				// Invincible armour turns a would-be hit into a deflection.
				if( impact && hero.ArmourController.Invincible )
				{
					Deflect();
					hero.ArmourController.ImpactEffect(transform.position, transform.rotation);
				}
				else
				{
					if( impact )
					{
						SetProTipId("ID_TIP_DEATH_COVER_BULLET");				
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

						if (projectileInfo.warhead != null)
						{
							projectileInfo.warhead.Detonate(projectileInfo, transform.position, Quaternion.LookRotation(Vector3.up));
						}
						// OnDetonate destroys the bullet, and return stops the overlap loop.
						OnDetonate();
						return;
					}
					else
					{
						if( !Deflected && hero.IsOnScreen && !hero.IsInvulnerable )
						{
							// duck dodge
							hero.CheckCloseShave( transform.position );
						}
					}
				}

				// Reached on every non-hit, including armour deflections, so each one counts as a
				// dodge.
				if ( !impact )
				{
					Objective.TriggerObjectiveEvent("DodgeDanger");
				}
			}
		}		
	}

	void DetectCollisions()
	{
		Rigidbody.gameObject.layer = defaultLayer;
	}

	void CheckOnScreen()
	{
		if (Time.time - lastOnScreenCheck > 1f)
		{
			lastOnScreenCheck = Time.time;
			if (cam != null && !cam.WorldPointInViewport(transform.position))
			{
				this.DestroyMe();
			}
		}
	}

	

	/// <summary>
	/// Any Shootable contact receives impact info. Contact on the transparent FX layer keeps the
	/// bullet flying by restoring its velocity; other contacts detonate at the first contact point.
	/// </summary>
	void OnCollisionEnter( Collision collision )
	{
		Shootable shootable = collision.collider.GetComponent<Shootable>();
		if ( shootable != null )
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
		if( collision.gameObject.layer == LayerManager.transparentFXLayer )
		{
			BulletUpdate( 0f );
		}
		else
		{
			if (projectileInfo.warhead != null)
			{
				projectileInfo.warhead.Detonate(projectileInfo, collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));
			}
			OnDetonate();
		}
	}

	/// <summary>
	/// Sets detonated before destruction, so the fixed update stops moving the bullet.
	/// </summary>
	public virtual void Detonate()
	{
		if (projectileInfo.warhead != null)
		{
			projectileInfo.warhead.Detonate(projectileInfo, transform.position, transform.rotation);
		}

		detonated = true;
		OnDetonate();
	}

	public virtual void OnDetonate()
	{
		this.DestroyMe();
	}

	/// <summary>
	/// Parked bullets are kinematic; OnProjectileLaunched clears this.
	/// </summary>
	public override void OnPooled()
	{
		Rigidbody.isKinematic = true;
	}
}
