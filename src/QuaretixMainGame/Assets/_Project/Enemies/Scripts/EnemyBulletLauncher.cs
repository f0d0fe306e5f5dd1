/*
 * Fires enemy projectiles at the hero on a timed schedule. Awake subscribes OnPrepareShot to the
 * enemy's prepare-shot event. That handler decides whether the volley contains danger shots, picks
 * a muzzle for each burst shot and queues timed launch entries, spawning a pooled warning for each
 * danger entry. Update drains the queue as launch times pass, and each launch re-checks
 * CanLaunchProjectile before LaunchProjectile aims at the hero. ResetEnemyBulletLauncher runs on
 * Start, on disable and on death; it discards queued entries and rescales the warning time.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyBulletLauncher : MonoBehaviour
{
	/// <summary>
	/// Static count shared by every launcher, raised after each successful default or danger
	/// launch.
	/// </summary>
	public static int EnemyBulletsLaunched { get; set; }

	[Header("Shooting Parameters")]
	public float dangerWarningTime = 0.4f;
	[Range(0, 1)] public float shotChance = 1f;
	[Range(0, 1)] public float dangerShotChance = 0.2f;
	/// <summary>
	/// Subtracted from the running burst danger chance once that chance has passed 1.
	/// </summary>
	public float burstChanceReduction = 1f;
	[Range(0, 1)] public float dangerShotChanceWithHat = 0.4f;
	public bool useGlobalDangerTally = true;
	public bool ignoreScalingDifficulty = true;
	/// <summary>
	/// Added to the running burst chance for each queued shot. With 0.4 the total goes 0.4, 0.8,
	/// 1.2, so the third shot is dangerous; the next shot drops it to 0.2 and adds 0.4, giving 0.6.
	/// </summary>
	[Range(0, 1)] public float dangerShotBurstChance = 0;
	/// <summary>
	/// -1 answers every weapon index; any other value answers only the matching index from
	/// OnPrepareShot.
	/// </summary>
	public int weaponIndex = -1;
	public bool firstShotAlwaysDangerous = false;
	public bool playShootAnimation = true;
	public MinMaxValue burst = new MinMaxValue(1, 1);
	public float burstInterval = 0.2f;
	public bool alternateStartMuzzle = true;
	/// <summary>
	/// Radius of the random aim offset, applied only to default projectiles.
	/// </summary>
	private float bulletSpread = 1;

	[Header("Projectiles")]
	public Projectile defaultProjectile;
	public Projectile dangerProjectile;
	public DangerShotWarning dangerShotWarning;
	public Transform muzzle;
	public Transform muzzle2;
	public Transform[] muzzles;
	private int burstShotIndex;

	private bool firstShot = true;

	public GameObject muzzleFlashEffect;
	public bool attachMuzzleFlashEffect;
	private int volleyIndex;
	/// <summary>
	/// Danger tally shared by every launcher that has useGlobalDangerTally set; localDangerChance
	/// is the per-instance version.
	/// </summary>
	private static float dangerChance;
	private float localDangerChance;

	/// <summary>
	/// Adds volleyIndex when alternating, so each volley starts on a different muzzle; with three
	/// muzzles, volleyIndex 2 and burstShotIndex 0 the result is muzzles[2]. Without an array, even
	/// indices use muzzle and odd indices use muzzle2, and a null muzzle2 always gives muzzle.
	/// </summary>
	private Transform GetMuzzle()
	{
		int shotIndex = burstShotIndex;
		if (alternateStartMuzzle)
		{
			shotIndex += volleyIndex;
		}
		if ((muzzles != null) && muzzles.Length > 0)
		{
			return muzzles[shotIndex % muzzles.Length];
		}
		if ((muzzle2 == null) || (shotIndex % 2 == 0))
		{
			return muzzle;
		}
		else
		{
			return muzzle2;
		}
	}

	[Header("Audio")]
	[SoundDefinition]
	public Object shotSound;

	[Header("Warhead")]
	public GameObject warheadImpactEffect;
	public Warhead warhead;

	[Header("Enemy - Optional")]
	public Enemy enemy;
	public Health health;
	/// <summary>
	/// Keeps the inspector warning time captured in Awake, so that each reset scales from it rather
	/// than compounding.
	/// </summary>
	private float defaultdangerWarningTime = 0.6f;

	public bool IsAlive
	{
		get
		{
			// A launcher with neither an enemy nor a health component counts as alive.
			return ((enemy == null) && (health == null)) || ((enemy != null) && enemy.IsAlive) || ((health != null) && health.IsAlive);
		}
	}

	void Awake()
	{
		if (defaultProjectile != null)
		{
			// Pools are sized to the largest burst, so one volley can be served from the pool.
			ObjectPoolManager.PreAllocatePool(defaultProjectile.gameObject, burst.MaxInt);
		}
		if (dangerProjectile != null)
		{
			ObjectPoolManager.PreAllocatePool(dangerProjectile.gameObject, burst.MaxInt);
		}
		if (muzzleFlashEffect != null)
		{
			ObjectPoolManager.PreAllocatePool(muzzleFlashEffect.gameObject, 5);
		}
		if (dangerShotWarning != null)
		{
			ObjectPoolManager.PreAllocatePool(dangerShotWarning.gameObject, 10);
		}
		// Must run before any reset, because ResetEnemyBulletLauncher overwrites dangerWarningTime
		// from this value.
		defaultdangerWarningTime = dangerWarningTime;
		if (muzzle == null)
		{
			muzzle = transform;
		}
		if (enemy != null)
		{
			// Unsubscribed in OnDestroy.
			enemy.onKilled += OnKilled;
			enemy.onPrepareShot += OnPrepareShot;
		}
	}

	void OnDestroy()
	{
		if (enemy != null)
		{
			enemy.onKilled -= OnKilled;
			enemy.onPrepareShot -= OnPrepareShot;
		}
	}

	void Start()
	{
		ResetEnemyBulletLauncher();
	}

	void OnDisable()
	{
		ResetEnemyBulletLauncher();
	}

	private Hero hero;
	private Hero GetHero()
	{
		if (hero == null)
		{
			hero = Hero.GetHero();
		}
		return hero;
	}
	private bool IsDangerShot(bool canSpawnDangerBullet)
	{
		Hero hero = GetHero();
		if (canSpawnDangerBullet)
		{
			if (hero == null)
			{
				return false;
			}
			if (hero.GamePlayState == HeroGamePlayState.Podium)
			{
				return false;
			}

			// The tutorial gate is applied only when difficulty scaling is in use.
			if (ignoreScalingDifficulty == false && (TutorialManager.ShouldShootDangerBullet(hero) == false))
			{
				return false;
			}
			if (firstShotAlwaysDangerous)
			{
				if (firstShot)
				{
					return true;
				}
			}

			var chance = (enemy != null && enemy.SpawnedWithHat ? dangerShotChanceWithHat : dangerShotChance);
			if (!ignoreScalingDifficulty)
			{
				chance *= DifficultyManager.EnemyDangerShotChanceScalar;
			};
			// A chance of 1 or more fires a danger shot without touching either tally.
			if (chance >= 1)
			{
				return true;
			}
			// Tally example: with a chance of 0.25 the tally goes 0.25, 0.5, 0.75, 1.0, so the
			// fourth call returns true and the tally drops back to 0.
			if (useGlobalDangerTally)
			{
				dangerChance += chance;
				if (dangerChance >= 1)
				{
					dangerChance -= 1;
					return true;
				}
			}
			else
			{
				localDangerChance += chance;
				if (localDangerChance >= 1)
				{
					localDangerChance -= 1;
					return true;
				}
			}
		}
		return false;
	}

	public void OnPrepareShot(int index, bool isHarmless)
	{
		if (HeroCamera.Instance == null)
		{
			return;
		}
		if ((enemy != null) && enemy.IsAlive == false)
		{
			return;
		}
		if (DebugMajorMayhem.PGScreenshotMode)
		{
			return;
		}

		if (!(index == weaponIndex || weaponIndex == -1))
		{
			return;
		}

		// Random.value is never above 1, so a shotChance of 1 never skips a volley.
		if (!(Random.value <= shotChance))
		{
			return;
		}

		var hero = GetHero();
		if (hero == null)
		{
			return;
		}
		if (hero.GamePlayState == HeroGamePlayState.Podium)
		{
			return;
		}

		bool canSpawnDangerBullet = isHarmless == false;
		// Evaluated once per volley, before firstShot is cleared, so firstShotAlwaysDangerous
		// affects only the first volley after a reset.
		bool dangerShot = IsDangerShot(canSpawnDangerBullet);
		firstShot = false;

		burstShotIndex = 0;
		int burstCount = burst.RandomRangeInt();
		float dangerBurstChance = 0f;
		bool burstStart = true;
		volleyIndex++;
		bool visible = false;
		for (int i = 0; i < burstCount; i++)
		{
			Transform currentMuzzle = GetMuzzle();
			if (currentMuzzle == null)
			{
				// A skipped shot does not advance burstShotIndex, so the next iteration tries the
				// same muzzle again.
				continue;
			}
			if (CanLaunchProjectile(currentMuzzle) == false)
			{
				continue;
			}

			if (dangerBurstChance > 1)
			{
				dangerBurstChance -= burstChanceReduction;
			}
			dangerBurstChance += dangerShotBurstChance;
			// Once this volley has queued a visible warning, a hero who can jump or roll gets the
			// burst chance reset to 0.
			if (visible)
			{
				if (hero.CanJump || hero.CanRoll)
				{
					dangerBurstChance = 0;
				}
			}
			bool burstDangerShot = !isHarmless && dangerBurstChance > 1 && TutorialManager.ShouldShootDangerBullet(hero);
			float delay = dangerWarningTime;
			// Example: a warning time of 0.4 becomes 0.6 when the hero can dodge.
			if (hero.CanJump || hero.CanRoll)
			{
				delay *= 1.5f;
			}
			// With a delay of 0.4 and an interval of 0.2, the shot with i equal to 2 is scheduled
			// 0.8 s from now.
			var time = delay + ((float)i * burstInterval);
			// A shot due more than 0.05 s before the end of the previous schedule is dropped,
			// which stops overlapping volleys from stacking; accepted shots then push nextShotTime
			// one interval past themselves.
			if ((Time.time + time) < (nextShotTime - 0.05f))
			{
				continue;
			}

			nextShotTime = Time.time + time + burstInterval;
			// A danger entry is queued for a burst danger shot, for the first queued entry of a
			// danger volley, or for every entry when both prefab fields hold the same projectile.
			if (burstDangerShot || (dangerShot && burstStart) || (dangerProjectile == defaultProjectile))
			{
				visible = true;
				TutorialManager.DangerShotLaunched(Time.time + delay + ((float)i * burstInterval));
				var warningInstance = ObjectPoolManager.InstantiatePooled<DangerShotWarning>(dangerShotWarning, currentMuzzle.position, Quaternion.identity);
				warningInstance.StartDangerWarning(currentMuzzle, delay, (float)i * burstInterval);
				if (enemy != null)
				{
					// LaunchDangerProjectile decrements this whether the shot launches or is
					// abandoned.
					enemy.DangerBulletChargingCount++;
				}

				var projectileLaunchParameters = new ProjectileLaunchParameters()
				{
					dangerShot = true,
					launchTime = Time.time + time,
					muzzel = currentMuzzle,
					warning = warningInstance,
				};
				projectileQueue.Enqueue(projectileLaunchParameters);
				if (onChargingDangerShot != null)
				{
					onChargingDangerShot(this);
				}
			}
			else
			{
				if (onChargingShot != null)
				{
					onChargingShot(this);
				}
				var projectileLaunchParameters = new ProjectileLaunchParameters()
				{
					dangerShot = false,
					launchTime = Time.time + time,
					muzzel = currentMuzzle,
					warning = null,
				};
				projectileQueue.Enqueue(projectileLaunchParameters);
			}
			burstStart = false;
			burstShotIndex++;
		}
		burstShotIndex = 0;
		burstStart = false;
	}

	/// <summary>
	/// Casts a ray from the aim camera to the point with trigger hits turned off, and restores that
	/// setting on both paths. The point counts as in view when nothing blocks the ray, or when the
	/// first hit belongs to this enemy's rigidbody.
	/// </summary>
	private bool InView(Vector3 end)
	{
		if (HeroCamera.Instance == null)
		{
			return false;
		}
		var start = HeroCamera.Instance.aimCamera.transform.position;
		var direction = end - start;
		var old = Physics.queriesHitTriggers;
		Physics.queriesHitTriggers = false;
		if (Physics.Raycast(start, direction.normalized, out var raycastHit, direction.magnitude, LayerManager.enemyBulletObstructionLayerMask.layerMask))
		{
			Physics.queriesHitTriggers = old;
			if (enemy != null)
			{
				return raycastHit.collider.attachedRigidbody == enemy.Rigidbody;
			}
			return false;
		}
		Physics.queriesHitTriggers = old;
		return true;
	}

	/// <summary>
	/// Checked both when queuing and again at launch, because the hero, camera or enemy can change
	/// during the warning delay. A sneaking hero blocks every shot.
	/// </summary>
	private bool CanLaunchProjectile(Transform currentMuzzle)
	{
		if (!IsAlive)
		{
			return false;
		}
		var hero = GetHero();
		if (hero == null)
		{
			return false;
		}
		if (HeroCamera.Instance == null)
		{
			return false;
		}

		if (!HeroCamera.Instance.aimCamera.WorldPointInViewport(currentMuzzle.position, Vector3.one * 0.1f))
		{
			return false;
		}
		if (enemy != null && enemy.SpawnParameters.testLineOfSight && HeroCamera.TestLineOfSight(currentMuzzle.position) == false)
		{
			return false;
		}
		if (hero.Sneaking)
		{
			return false;
		}
		return true;
	}

	private void LaunchDefaultProjectile(Transform currentMuzzle)
	{
		if (CanLaunchProjectile(currentMuzzle))
		{
			if (enemy != null)
			{
				enemy.ShotCount++;
			}

			var projectileInstance = ObjectPoolManager.InstantiatePooled(defaultProjectile, currentMuzzle.position, currentMuzzle.rotation);
			LaunchProjectile(projectileInstance, Random.insideUnitSphere * bulletSpread, currentMuzzle);
			if (onLaunchedShot != null)
			{
				onLaunchedShot(this, projectileInstance);
			}
			Objective.TriggerObjectiveEvent("EnemyShotBullet", 1);
			EnemyBulletsLaunched++;
		}
	}

	/// <summary>
	/// If the launch is blocked, the warning is destroyed instead. bulletLaunched is set only on
	/// success, and OnKilled reads it.
	/// </summary>
	private void LaunchDangerProjectile(Transform currentMuzzle, DangerShotWarning dangerShotWarningInstance)
	{
		if (CanLaunchProjectile(currentMuzzle))
		{
			var projectileInstance = ObjectPoolManager.InstantiatePooled(dangerProjectile, currentMuzzle.position, currentMuzzle.rotation);
			LaunchProjectile(projectileInstance, Vector3.zero, currentMuzzle);
			if (enemy != null)
			{
				enemy.DangerBulletChargingCount--;
				enemy.ShotCount++;
			}
			dangerShotWarningInstance.SetProjectile(projectileInstance);
			if (onLaunchedDangerShot != null)
			{
				onLaunchedDangerShot(this, projectileInstance);
			}
			Objective.TriggerObjectiveEvent("EnemyShotDangerBullet", 1);
			EnemyBulletsLaunched++;
			bulletLaunched = true;
		}
		else
		{
			if (enemy != null)
			{
				enemy.DangerBulletChargingCount--;
			}
			dangerShotWarningInstance.DestroyMe();
		}
	}

	private WeaponProjectileInfo projectileInfo;
	/// <summary>
	/// Reuses the projectileInfo field, reinitialised for each launch. The sound is played on the
	/// muzzle's parent, so each muzzle needs a parent. The hero's velocity, with its vertical part
	/// zeroed while airborne, is passed as the target's initial velocity.
	/// </summary>
	private void LaunchProjectile(Projectile projectile, Vector3 spread, Transform currentMuzzle)
	{
		SoundEffectManager.Play(shotSound, currentMuzzle.parent.gameObject);
		var hero = GetHero();

		projectileInfo.Initialise();
		projectileInfo.muzzel = currentMuzzle;
		var velocity = hero.controller.velocity;
		if (hero.Grounded == false)
		{
			velocity.y = 0;
		}
		projectileInfo.warhead = warhead;
		projectileInfo.projectilePrefab = projectile;
		projectileInfo.warheadImpactEffect = warheadImpactEffect;
		var position = hero.EnemyAimPosition + spread;
		var target = new TargetingInfo(position, hero.Shootable, false);
		target.initialVelocity = velocity;
		projectileInfo.targetingInfo = target;
		projectile.Launched(projectileInfo);
		if (muzzleFlashEffect != null)
		{
			EffectManager.SpawnEffect(muzzleFlashEffect, currentMuzzle.position, Quaternion.LookRotation(projectile.transform.forward), currentMuzzle);
		}
		if (playShootAnimation)
		{
			if (enemy != null)
			{
				enemy.PlayShootAnimation();
			}
		}

		burstShotIndex++;
	}

	public System.Action<EnemyBulletLauncher> onChargingDangerShot;
	public System.Action<EnemyBulletLauncher, Projectile> onLaunchedDangerShot;
	public System.Action<EnemyBulletLauncher> onChargingShot;
	public System.Action<EnemyBulletLauncher, Projectile> onLaunchedShot;
	bool bulletLaunched = false;

	/// <summary>
	/// An enemy that dies without launching a danger bullet adds its chance to the shared tally,
	/// which makes another launcher's next danger shot more likely.
	/// </summary>
	private void OnKilled()
	{
		if (bulletLaunched == false && useGlobalDangerTally)
		{
			var chance = (enemy != null && enemy.SpawnedWithHat ? dangerShotChanceWithHat : dangerShotChance);
			if (!ignoreScalingDifficulty)
			{
				chance *= DifficultyManager.EnemyDangerShotChanceScalar;
			}
			dangerChance += chance;
		}
		ResetEnemyBulletLauncher();
	}

	/// <summary>
	/// One scheduled launch; warning is set only for danger entries.
	/// </summary>
	struct ProjectileLaunchParameters
	{
		public bool dangerShot;
		public DangerShotWarning warning;
		public Transform muzzel;
		public float launchTime;
	}

	Queue<ProjectileLaunchParameters> projectileQueue = new Queue<ProjectileLaunchParameters>(10);
	private float nextShotTime;

	/// <summary>
	/// Destroys pending warnings, empties the queue and sets the warning time to the captured
	/// default times the difficulty scalar, or times 1 when scaling is ignored.
	/// </summary>
	private void ResetEnemyBulletLauncher()
	{
		bulletLaunched = false;
		firstShot = true;
		while (projectileQueue.Count > 0)
		{
			var projectileLaunchParameters = projectileQueue.Dequeue();
			if (projectileLaunchParameters.warning != null)
			{
				projectileLaunchParameters.warning.DestroyMe();
			}
		}
		projectileQueue.Clear();
		var timeScalar = ignoreScalingDifficulty ? 1.0f : DifficultyManager.EnemyTargetingTimeScalar;
		dangerWarningTime = defaultdangerWarningTime * timeScalar;
	}

	/// <summary>
	/// Launches every entry whose time has passed in a single frame, in queue order, and stops at
	/// the first entry that is still in the future.
	/// </summary>
	void Update()
	{
		if (projectileQueue.Count == 0)
		{
			return;
		}

		var projectileLaunchParameters = projectileQueue.Peek();
		while (projectileLaunchParameters.launchTime <= Time.time)
		{
			if (projectileLaunchParameters.dangerShot)
			{
				LaunchDangerProjectile(projectileLaunchParameters.muzzel, projectileLaunchParameters.warning);
				projectileQueue.Dequeue();
			}
			else
			{
				LaunchDefaultProjectile(projectileLaunchParameters.muzzel);
				projectileQueue.Dequeue();
			}

			if (projectileQueue.Count == 0)
			{
				break;
			}
			projectileLaunchParameters = projectileQueue.Peek();
		}
	}
}
