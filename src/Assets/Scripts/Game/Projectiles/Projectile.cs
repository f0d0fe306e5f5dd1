/*
 * Base behaviour for pooled projectiles. Launched resets the per-flight state. The Unity update
 * callbacks forward to virtual hooks until DestroyMe marks the projectile destroyed and returns it
 * to the pool. Between fixed steps, LateUpdate moves the optional lerpPosition transform between
 * the last two physics positions. Static helpers choose death tips and send FX impacts to
 * colliders hit by a ray.
 */
using System;
using UnityEngine;

public class Projectile : MonoBehaviour
{
	public Callout interceptedCallout;
	public SoundEffectDefinition interceptedSound;
	public WeaponProjectileInfo projectileInfo;
	public Action<Projectile> onIntercepted;
	public Action<Projectile> onDestroy;
	/// <summary>
	/// One shared impact record, reused for every FX hit so no new record is built per hit.
	/// </summary>
	private static ImpactInfo fxImpactInfo = ImpactInfo.GetDefault();

	protected ImpactInfo impactInfo = ImpactInfo.GetDefault();

	public Vector3 launchPosition = Vector3.zero;

	private Vector3 lastFixedPosition;

	private Vector3 fixedPosition;

	public Transform lerpPosition;

	private float positionLerpTime;

	private bool registered;

	public bool destroyed;

	/// <summary>
	/// Run-and-gun and vehicle states always replace the given tip with their own. Any other state,
	/// or no hero, keeps the id passed in.
	/// </summary>
	public static void SetProTipId(string id)
	{
		Hero hero = Hero.GetHero();
		if (hero == null)
		{
			ContinueMenu.ProTipId = id;
			return;
		}
		switch (hero.GamePlayState)
		{
		default:
			ContinueMenu.ProTipId = id;
			break;
		case HeroGamePlayState.RunNGun:
			ContinueMenu.ProTipId = "ID_TIP_DEATH_RUN_N_GUN";
			break;
		case HeroGamePlayState.Vehicle:
			ContinueMenu.ProTipId = "ID_TIP_DEATH_VEHICLE";
			break;
		}
	}

	public static bool PreCheckFXCollision(Vector3 point, Vector3 direction)
	{
		// The length of direction sets how far the ray reaches, so a zero vector reaches nothing.
		return Physics.Raycast(point, direction.normalized, direction.magnitude, LayerManager.collisionFXLayerMask.layerMask);
	}

	public static bool CheckFXCollision(WeaponProjectileInfo ProjectileInfo, Vector3 point, Vector3 direction)
	{
		bool hitSomething = false;
		// Shared hit buffer, so the number of hits found is capped by its length.
		RaycastHit[] results = PhysicsNoAllocHelper.raycastResults;
		int amount = Physics.RaycastNonAlloc(point, direction.normalized, results, direction.magnitude, LayerManager.collisionFXLayerMask.layerMask);
		for (int i = 0; i < amount; i++)
		{
			hitSomething = true;
			// Reset before filling so that no field from the previous hit carries over.
			fxImpactInfo.Reset();
			fxImpactInfo.type = ImpactType.Bullet;
			fxImpactInfo.surfaceNormal = results[i].normal;
			fxImpactInfo.point = results[i].point;
			fxImpactInfo.direction = direction;
			fxImpactInfo.force = 0f;
			fxImpactInfo.weaponProjectileInfo = ProjectileInfo;
			fxImpactInfo.impactTime = Time.time;
			results[i].collider.gameObject.SendMessage("TriggerFXCollision", fxImpactInfo, SendMessageOptions.DontRequireReceiver);
		}
		return hitSomething;
	}

	public virtual float GetInterceptionTime()
	{
		return 0f;
	}

	/// <summary>
	/// Spawns the callout and plays the sound, then runs the subclass hook before outside
	/// listeners.
	/// </summary>
	public void Intercepted(Vector3 position)
	{
		if (interceptedCallout != null)
		{
			ObjectPoolManager.InstantiatePooled(interceptedCallout, position, Quaternion.identity);
		}
		if (interceptedSound != null)
		{
			SoundEffectManager.Play(interceptedSound, base.gameObject);
		}
		OnIntercepted();
		if (onIntercepted != null)
		{
			onIntercepted(this);
		}
	}

	public virtual void OnIntercepted()
	{
	}

	/// <summary>
	/// Returns 1 at launch and 0 on reaching the target, using the travel projected onto the line
	/// to the target. Example: target 10 units away, 4 travelled along that line, InverseLerp(10,
	/// 0, 4) = 0.6. The result is clamped to 0..1.
	/// </summary>
	public float GetTravelToTargetT()
	{
		Vector3 travelled = base.transform.position - launchPosition;
		Vector3 toTarget = projectileInfo.targetingInfo.GetTargetingPosition() - launchPosition;
		return Mathf.InverseLerp(toTarget.magnitude, 0f, Vector3.Dot(toTarget.normalized, travelled.normalized) * travelled.magnitude);
	}

	public void FixedUpdate()
	{
		if (destroyed)
		{
			return;
		}
		OnProjectileFixedUpdate();
		// Restarts the interpolation window that LateUpdate counts down.
		positionLerpTime = Time.fixedDeltaTime;
		lastFixedPosition = fixedPosition;
		fixedPosition = base.transform.position;
	}

	public virtual void OnProjectileFixedUpdate()
	{
	}

	private void Update()
	{
		if (!destroyed)
		{
			OnProjectileUpdate();
		}
	}

	public virtual void OnProjectileUpdate()
	{
	}

	private void LateUpdate()
	{
		if (!destroyed)
		{
			OnProjectileLateUpdate();
			if (lerpPosition != null)
			{
				// Just after a fixed step t is near 1, so the transform shows the previous fixed
				// position and then moves toward the current one. Example: fixedDeltaTime 0.02 and
				// a frame of 0.01 give t = 0.5, halfway.
				positionLerpTime -= Time.deltaTime;
				positionLerpTime = Mathf.Clamp(positionLerpTime, 0f, Time.fixedDeltaTime);
				float t = Mathf.InverseLerp(0f, Time.fixedDeltaTime, positionLerpTime);
				lerpPosition.position = Vector3.Lerp(fixedPosition, lastFixedPosition, t);
			}
		}
	}

	public virtual void OnProjectileLateUpdate()
	{
	}

	public void Launched(WeaponProjectileInfo projectileInfo)
	{
		this.projectileInfo = projectileInfo;
		base.enabled = true;
		destroyed = false;
		OnProjectileLaunched(projectileInfo);
		launchPosition = base.transform.position;
		positionLerpTime = 0f;
		// Both positions start at the launch point so the first frames do not lerp from where the
		// pooled object was before.
		fixedPosition = (lastFixedPosition = launchPosition);
		if (lerpPosition != null)
		{
			lerpPosition.position = fixedPosition;
		}
	}

	public virtual void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
	{
	}

	private void Awake()
	{
		// The flag keeps the static level-reset event from being subscribed twice or unsubscribed
		// without a subscription.
		if (!registered)
		{
			registered = true;
            LevelController.onLevelReset += OnLevelReset;
        }
	}

	private void OnDestroy()
	{
		if (registered)
		{
			registered = false;
            LevelController.onLevelReset -= OnLevelReset;
        }
	}

	public void OnEndOfLevelAutoPool()
	{
		DestroyMe();
	}

	public void DestroyMe()
	{
		// The destroyed flag makes this run once per launch. Listeners are cleared after pooling
		// so that the next launch starts with none.
		if (!destroyed)
		{
			destroyed = true;
			if (onDestroy != null)
			{
				onDestroy(this);
			}
			ObjectPoolManager.SpeedPool(base.gameObject);
			OnPooled();
			base.enabled = false;
			onIntercepted = null;
			onDestroy = null;
		}
	}

	public virtual void OnLevelReset()
	{
		// Inactive objects are skipped. Active ones are destroyed if still live, then deactivated.
		if (base.gameObject.activeSelf)
		{
			if (!destroyed)
			{
				DestroyMe();
			}
			base.gameObject.SetActive(value: false);
		}
	}

	public virtual void OnPooled()
	{
	}
}
