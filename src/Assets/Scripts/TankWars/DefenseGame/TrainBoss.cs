/*
 * Drives a train boss through animator states, where each public coroutine plays a state and then
 * waits out a clip's length frame by frame. The reactor's health is held very high until
 * FinalReactor lowers it. If the reactor dies while it is open, coins spawn and explosions repeat
 * at random positions until a level reset clears the exploding flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrainBoss : MonoBehaviour
{
	public Animator trainBossAnimator;

	public AnimationClip reactorOpenClip;

	public AnimationClip missileShootClip;

	public Health reactorHealth;

	public List<Transform> explosionPositions;

	public GameObject explosionEffect;

	public EnemyBulletLauncher launcher1;

	public EnemyBulletLauncher launcher2;

	public Transform coinSpawn;

	public int coinQuantity;

	public Coin coinPrefab;

	public Rotate coreSpin;

	private float reactorFinalHealth = 15f;

	private bool exploding;

	private void Awake()
	{
		// Saves the configured health as the final-phase amount before the maximum is raised for
		// the earlier phases.
		reactorFinalHealth = reactorHealth.CurrentHealth;
		reactorHealth.MaxHealth = 1000000f;
		reactorHealth.ResetHealth();
		LevelController.onLevelReset += new System.Action(StopExploding);
	}

	private void StopExploding()
	{
		exploding = false;
	}

	private void OnDeath()
	{
		StartCoroutine(Explode());
	}

	public void OnPrepareShot(int index)
	{
		launcher1.OnPrepareShot(index, false);
		launcher2.OnPrepareShot(index, false);
	}

	private IEnumerator Explode()
	{
		exploding = true;
		while (exploding)
		{
			EffectManager.SpawnEffect(explosionEffect, explosionPositions.GetRandomElement().position, Quaternion.LookRotation(Vector3.up));
			// Waits between 0.1 and 0.3 seconds between explosions; for example, Random.value 0.5
			// gives 0.2 seconds.
			float num = Random.value * 0.2f + 0.1f;
			float waitForDelay = num;
			while (waitForDelay > 0f)
			{
				waitForDelay -= Time.deltaTime;
				yield return null;
			}
		}
	}

	public IEnumerator OpenReactor()
	{
		trainBossAnimator.Play("OpenReactor", 0, 0f);
		float delay = reactorOpenClip.length;
		while (delay > 0f)
		{
			delay -= Time.deltaTime;
			yield return null;
		}
	}

	public IEnumerator FinalReactor()
	{
		// After the first call the maximum already equals the final amount, so later calls skip
		// the reset and keep any damage already dealt.
		if (reactorHealth.MaxHealth > reactorFinalHealth)
		{
			reactorHealth.MaxHealth = reactorFinalHealth;
			reactorHealth.ResetHealth();
		}
		trainBossAnimator.Play("OpenReactor", 0, 0f);
		float delay = reactorOpenClip.length;
		while (delay > 0f)
		{
			delay -= Time.deltaTime;
			// If the clip ends before the reactor dies, the coroutine finishes with no coins or
			// explosions.
			if (!reactorHealth.IsAlive)
			{
				coinPrefab.SpawnCoins(CoinTweenTarget.HudCoinTweenTarget, coinSpawn.position, coinQuantity, 0.05f);
				StartCoroutine(Explode());
				break;
			}
			yield return null;
		}
	}

	private void Update()
	{
		if (!reactorHealth.IsAlive)
		{
			// The spin slows by 2 per second, so a speed of 90 reaches 0 after 45 seconds.
			coreSpin.anglePerSecond = Mathf.MoveTowards(coreSpin.anglePerSecond, 0f, 2f * Time.deltaTime);
		}
	}

	public IEnumerator ShootMissiles(string animationState)
	{
		trainBossAnimator.Play(animationState, 0, 0f);
		float waitForDelay = missileShootClip.length;
		while (waitForDelay > 0f)
		{
			waitForDelay -= Time.deltaTime;
			yield return null;
		}
	}
}
