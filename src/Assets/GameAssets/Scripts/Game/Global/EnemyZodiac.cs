/*
 * An enemy vehicle carrying rider enemies. On each spawn it passes its spawn settings to the
 * riders and restarts their sequences. It forwards its own prepare-shot calls to them, and it
 * kills itself once every rider is dead. On death it kicks its rigidbody upward and kills any
 * riders left. Each frame it drives an engine sound through a gear cycle. The effect spawned when
 * it hits something after death depends on how it died: explosionEffect is set on spawn and
 * crashEffect when the riders all died.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyZodiac : MonoBehaviour
{
	public MinMaxValue enginePitch = new MinMaxValue(1f, 1.5f);

	public int gears = 6;

	public float deathUpVelocity = 10f;

	public bool deathWhenAllRidersDead = true;

	public Enemy enemy;

	public Rigidbody Rigidbody;

	/// <summary>
	/// Spawned at the first contact point of every collision that happens after death.
	/// </summary>
	private GameObject collisionEffect;

	public GameObject crashEffect;

	public GameObject explosionEffect;

	public Health health;

	public AudioSource throttleSource;

	public SequencedEnemy[] riders;

	private float pitch = 1f;

	private float changeUpPitchShift = 0.5f;

	private float airTimeExtraPitch = 0.1f;

	private int gear = 1;

	[Header("Animated")]
	public bool inAir;

	public bool frontInAir;

	[Header("Optional")]
	public SharedParticleEmitter backParticles;

	public SharedParticleEmitter frontParticles;

	private int activeRiders;

	public bool ridersShoot = true;

	private float volume;

	public string riderDeathObjectiveEvent;

	private void Awake()
	{
		// Rider events are hooked once here, while spawn and death events are paired in OnEnable
		// and OnDisable.
		enemy.onPrepareShot += OnPrepareShot;
		for (int i = 0; i < riders.Length; i++)
		{
			riders[i].killIfAliveAtDespawn = true;
			riders[i].onEnemyKilled += OnRiderDeath;
		}
	}

	private void OnSpawn()
	{
		activeRiders = 0;
		// Every rider counts as active again, and OnRiderDeath counts down from here.
		activeRiders = riders.Length;
		for (int i = 0; i < riders.Length; i++)
		{
			riders[i].enemyParameters.isHarmless = enemy.SpawnParameters.isHarmless;
			riders[i].enemyParameters.isNonLeathal = enemy.SpawnParameters.isNonLeathal;
			riders[i].enemyParameters.hasHat = enemy.SpawnParameters.hasHat;
			riders[i].enemyParameters.firstAttackDelay = enemy.SpawnParameters.firstAttackDelay;
			riders[i].ResetSequence();
			riders[i].StartSequence();
		}
		collisionEffect = explosionEffect;
	}

	private void OnEnable()
	{
		pitch = enginePitch.RandomRange();
		enemy.onSpawn += OnSpawn;
		health.onDeath += OnDeath;
	}

	private void OnDisable()
	{
		activeRiders = 0;
		enemy.onSpawn -= OnSpawn;
		health.onDeath -= OnDeath;
		for (int i = 0; i < riders.Length; i++)
		{
			riders[i].ResetSequence();
		}
	}

	private void OnDeath()
	{
		// The velocity change is applied at a point up to one unit ahead of or behind the centre,
		// picked at random. Because it is off-centre it also tips the hull.
		Rigidbody.AddForceAtPosition(Vector3.up * deathUpVelocity, base.transform.position + Vector3.Lerp(base.transform.forward, -base.transform.forward, UnityEngine.Random.value), ForceMode.VelocityChange);
		for (int i = 0; i < riders.Length; i++)
		{
			if (riders[i] != null)
			{
				riders[i].ForceKill();
			}
		}
	}

	private void OnRiderDeath(Enemy deadRider)
	{
		// Only deaths while the vehicle still lives are counted and reported, so riders that die
		// after the vehicle are not.
		if (health.IsAlive)
		{
			activeRiders--;
			Objective.TriggerObjectiveEvent(riderDeathObjectiveEvent, 1f);
			// With two riders, the first death leaves 1 and the second reaches 0. That switches to
			// crashEffect and kills the vehicle through its Health.
			if (deathWhenAllRidersDead && activeRiders == 0)
			{
				collisionEffect = crashEffect;
				health.ForceKill();
			}
		}
	}

	private void Update()
	{
		if (backParticles != null)
		{
			backParticles.emitOnUpdate = !inAir && health.IsAlive;
		}
		if (frontParticles != null)
		{
			frontParticles.emitOnUpdate = !frontInAir && health.IsAlive;
		}
		if (health.IsAlive)
		{
			// The volume fades in at 2 per second while the vehicle is inside the viewport widened
			// by 0.1 on each side, so from silence it reaches 1 in 0.5 s. It fades out at 1 per
			// second otherwise.
			if (UnityEngine.Camera.main.WorldPointInViewport(base.transform.position, Vector2.one * 0.1f))
			{
				volume = Mathf.MoveTowards(volume, 1f, Time.deltaTime * 2f);
			}
			else
			{
				volume = Mathf.MoveTowards(volume, 0f, Time.deltaTime);
			}
			if (inAir)
			{
				// While airborne the gear is capped at 3. The pitch heads for Max plus 0.1,
				// wobbling by up to 0.1 either way at 50 radians per second of game time.
				gear = Mathf.Min(gear, 3);
				float wobbleAmplitude = 0.1f;
				pitch = Mathf.MoveTowards(pitch, enginePitch.Max + airTimeExtraPitch + Mathf.Sin(Time.time * 50f) * wobbleAmplitude, Time.deltaTime * 3f);
			}
			else
			{
				// On the ground the pitch climbs at 1/gear per second, so higher gears climb
				// slower. A shift drops the pitch back to enginePitch.Lerp(0.5). Reaching gear 6
				// (with gears at 6) lasts one frame, because the next frame resets it to 1.
				float pitchRate = 1f / (float)gear;
				pitch = Mathf.MoveTowards(pitch, enginePitch.Max, pitchRate * Time.deltaTime);
				if (gear < gears && enginePitch.GetT(pitch) > 0.9f)
				{
					gear++;
					pitch = enginePitch.Lerp(changeUpPitchShift);
				}
				else if (gear >= gears)
				{
					gear = 1;
				}
			}
		}
		else
		{
			// Once the vehicle is dead, the pitch sinks toward Min and the volume toward silence,
			// both at 2 per second.
			pitch = Mathf.MoveTowards(pitch, enginePitch.Min, 2f * Time.deltaTime);
			volume = Mathf.MoveTowards(volume, 0f, 2f * Time.deltaTime);
		}
		if (throttleSource != null)
		{
			throttleSource.volume = volume;
			throttleSource.pitch = pitch;
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (!health.IsAlive)
		{
			throttleSource.Stop();
			EffectManager.SpawnEffect(collisionEffect, collision.contacts[0].point, Quaternion.LookRotation(Vector3.up));
		}
	}

	/// <summary>
	/// The isHarmless argument is not passed on, because riders already took that setting from the
	/// spawn parameters.
	/// </summary>
	public void OnPrepareShot(int index, bool isHarmless)
	{
		if (ridersShoot)
		{
			for (int i = 0; i < riders.Length; i++)
			{
				if (riders[i] != null)
				{
					riders[i].OnPrepareShot(index);
				}
			}
		}
	}
}
