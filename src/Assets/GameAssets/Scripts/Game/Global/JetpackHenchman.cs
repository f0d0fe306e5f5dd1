/*
 * Drives a jetpack enemy's loop sound and its death flight. On Health death it plays a launch
 * sound and stops the loop; each Update then pushes the body up and spins it until a timer runs
 * out, spawns an explosion and destroys the enemy. The detonated flag limits the explosion to one,
 * whether the timer or the enemy's onDestroyed event comes first. Chain reactions destroy the
 * enemy directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JetpackHenchman : MonoBehaviour
{
	public SoundEffectDefinition jetpackLoop;

	public SoundEffectDefinition deathLaunch;

	public Health health;

	public Enemy enemy;

	public Rigidbody Rigidbody;

	public GameObject explosionEffect;

	public ChainReaction chainReaction1;

	public ChainReaction chainReaction2;

	private float timer;

	private SoundEffectInstance jetpackSource;

	private bool detonated;

	private Vector3 accelerationOffset = Vector3.zero;

	private void Awake()
	{
		if (enemy != null)
		{
			enemy.onDestroyed += OnDestroyed;
		}
		health.onDeath += OnDeath;
		if (chainReaction2 != null)
		{
			chainReaction2.onChainReaction += OnChainReaction;
		}
		if (chainReaction1 != null)
		{
			chainReaction1.onChainReaction += OnChainReaction;
		}
	}

	/// <summary>
	/// A leftover loop is stopped and released before a new one is reserved, so a re-enabled object
	/// holds only one; detonated resets so it can explode again.
	/// </summary>
	private void OnEnable()
	{
		if (jetpackSource != null)
		{
			jetpackSource.Stop();
			jetpackSource.Release();
			jetpackSource = null;
		}
		jetpackSource = SoundEffectManager.Play(jetpackLoop, base.gameObject);
		jetpackSource.Reserve();
		detonated = false;
	}

	private void OnDisable()
	{
		if (jetpackSource != null)
		{
			jetpackSource.Stop();
			jetpackSource.Release();
			jetpackSource = null;
		}
	}

	private void OnDeath()
	{
		SoundEffectManager.Play(deathLaunch, base.gameObject);
		if (jetpackSource != null)
		{
			jetpackSource.Stop();
			jetpackSource.Release();
			jetpackSource = null;
		}
		if (enemy != null)
		{
			// Flight time matches the death clip at the current animator speed: a 3 s clip at
			// speed 2 gives 1.5 s. Without a clip, the flight lasts 1.5 s.
			timer = ((enemy.SpawnParameters.deathAnimation != null) ? (enemy.SpawnParameters.deathAnimation.length / enemy.Animator.speed) : 1.5f);
		}
		accelerationOffset = UnityEngine.Random.onUnitSphere * 5f;
	}

	private void Update()
	{
		if (health.IsAlive || detonated)
		{
			return;
		}
		if (Rigidbody != null)
		{
			Rigidbody.AddForce(Rigidbody.transform.up * 0.5f, ForceMode.VelocityChange);
			Rigidbody.AddTorque(accelerationOffset);
		}
		timer -= Time.deltaTime;
		if (timer <= 0f)
		{
			detonated = true;
			if (Rigidbody != null && explosionEffect != null)
			{
				EffectManager.SpawnEffect(explosionEffect, Rigidbody.position + Rigidbody.centerOfMass, Quaternion.LookRotation(Vector3.up));
			}
			if (enemy != null)
			{
				enemy.onDestroyed -= OnDestroyed;
				enemy.DestroyMe();
			}
		}
	}

	private void OnDestroyed()
	{
		if (enemy != null)
		{
			enemy.onDestroyed -= OnDestroyed;
		}
		if (!detonated)
		{
			detonated = true;
			if (Rigidbody != null && explosionEffect != null)
			{
				EffectManager.SpawnEffect(explosionEffect, Rigidbody.position + Rigidbody.centerOfMass, Quaternion.LookRotation(Vector3.up));
			}
		}
	}

	private void OnChainReaction()
	{
		if (enemy != null)
		{
			enemy.DestroyMe();
		}
	}
}
