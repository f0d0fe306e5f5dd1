/*
 * Grenade fired on an arc that reaches the target position in flightTime. It flies on the bullet
 * travel layer until fullCollisionTime before landing and then returns to its default layer. It
 * detonates on contact with an auto-aim or combo-prop layer object, or once flightTime +
 * extraDetonationTime has passed. Timers count down in LateUpdate.
 */
using UnityEngine;

public class GrenadeProjectile : Projectile
{
	public float flightTime = 1.5f;
	public Rigidbody Rigidbody;
	public float extraDetonationTime = 0.5f;
	public float fullCollisionTime = 0.3f;
	public TrailRenderer trailRenderer;
	/// <summary>
	/// Timers fire once as they drop below zero, and a value of -1 marks them idle.
	/// </summary>
	private float detonateTimer = -1;
	private float detectCollisionTimer = -1;
	private int defaultLayer;
	
	private void Awake()
	{
		defaultLayer = gameObject.layer;
	}

	public override void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
	{
		// Clearing the trail makes it start at the launch point and not link to earlier positions.
		trailRenderer.Clear();
		trailRenderer.AddPosition(transform.position);
		Rigidbody.velocity = TrajectoryCalculator.GetLaunchVelocity(transform.position, projectileInfo.targetingInfo.GetCurrentTargetPosition(), flightTime);
		gameObject.layer = LayerManager.bulletTravelLayer;
		// Example: with the defaults, the layer switches 1.2 s after launch and detonation comes
		// at 2.0 s.
		detectCollisionTimer = flightTime - fullCollisionTime;
		detonateTimer = flightTime + extraDetonationTime;
	}
	public override void OnProjectileLateUpdate()
	{
		UpdateTimedEvents();
	}

	private void UpdateTimedEvents()
	{
		if(detectCollisionTimer >= 0)
		{
			detectCollisionTimer -= Time.deltaTime;
			if(detectCollisionTimer < 0)
			{
				DetectCollisions();
			}
		}
		
		if(detonateTimer >= 0)
		{
			detonateTimer -= Time.deltaTime;
			if(detonateTimer < 0)
			{
				Detonate();
			}
		}
	}

	private void DetectCollisions()
	{
		gameObject.layer = defaultLayer;
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Contacts with other layers do not detonate the grenade, so it keeps moving until the
		// timer runs out.
		if(LayerMaskUtility.Contains(LayerManager.autoAimLayerMask.layerMask, collision.collider.gameObject.layer) ||
		   LayerMaskUtility.Contains(LayerManager.comboPropLayerMask.layerMask, collision.collider.gameObject.layer))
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
