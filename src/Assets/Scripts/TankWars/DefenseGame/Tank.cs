/*
 * Drives an enemy tank's engine and track audio and its death sequence. Each physics step while
 * the enemy lives, it measures how fast the engine sound object moves and turns relative to the
 * enemy, maps that through curves to pitch and volume, and fades the sound as the body leaves the
 * camera view. The Health death event frees both rigidbodies, flings them with random spin,
 * silences the audio and runs staggered explosions under slowed time. The enemy's spawn event
 * stops those coroutines and makes the turret kinematic again so it follows its locator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tank : MonoBehaviour
{
	private CameraFocusMomentParameters focusMoment = CameraFocusMomentParameters.Default();

	public Enemy enemy;

	public Rigidbody bodyRigidbody;

	public Rigidbody turretRigidbody;

	public Transform turretLocator;

	public GameObject explosionEffect;

	public AnimationCurve tankEnginePitch;

	public AnimationCurve tankEngineVolume;

	public AnimationCurve tankTracksVolume;

	public AudioSource tankEngineSound;

	public AudioSource tankTracksSound;

	private Vector3 lastPosition;

	private Quaternion lastRotation;

	private float intertia = 2f;

	private void Awake()
	{
		// The camera focus moment frames the enemy, body and turret together when the tank
		// explodes.
		focusMoment.realTime = false;
		focusMoment.subjects = new Transform[3]
		{
			enemy.transform,
			bodyRigidbody.transform,
			turretRigidbody.transform
		};
		Health component = GetComponent<Health>();
		component.onDeath += new System.Action(OnDeath);
		enemy.onSpawn += new System.Action(OnReset);
		lastPosition = tankEngineSound.transform.position - enemy.transform.position;
		lastRotation = Quaternion.Inverse(enemy.transform.rotation) * tankEngineSound.transform.rotation;
		tankTracksSound.pitch = 1f;
		tankTracksSound.volume = 0f;
		tankEngineSound.pitch = 1f;
	}

	private void OnReset()
	{
		StopAllCoroutines();
		turretRigidbody.isKinematic = true;
		lastPosition = bodyRigidbody.position;
		tankTracksSound.pitch = 1f;
		tankTracksSound.volume = 0f;
		tankEngineSound.pitch = 1f;
	}

	private IEnumerator Explode()
	{
		CameraFocusMoment.StartFocusMomentStatic(focusMoment);
		TimeController.BlendToTimeScale(0.3f, 0.3f);
		EffectManager.SpawnEffect(explosionEffect, bodyRigidbody.position, Quaternion.identity);
		// Each wait counts down with scaled Time.deltaTime, so a lowered time scale stretches the
		// pause in real time.
		float waitForDelay = 0.2f;
		while (waitForDelay > 0f)
		{
			waitForDelay -= Time.deltaTime;
			yield return null;
		}
		EffectManager.SpawnEffect(explosionEffect, turretRigidbody.position, Quaternion.identity);
		waitForDelay = 0.2f;
		while (waitForDelay > 0f)
		{
			waitForDelay -= Time.deltaTime;
			yield return null;
		}
		EffectManager.SpawnEffect(explosionEffect, turretRigidbody.position, Quaternion.identity);
		waitForDelay = 0.2f;
		while (waitForDelay > 0f)
		{
			waitForDelay -= Time.deltaTime;
			yield return null;
		}
		EffectManager.SpawnEffect(explosionEffect, turretRigidbody.position, Quaternion.identity);
		TimeController.BlendToTimeScale(1f, 0.3f);
	}

	private void OnDeath()
	{
		turretRigidbody.isKinematic = false;
		bodyRigidbody.isKinematic = false;
		bodyRigidbody.AddForce(Vector3.up * 10f, ForceMode.VelocityChange);
		// Random.onUnitSphere gives a random unit axis, so each wreck piece spins differently on
		// every death.
		bodyRigidbody.AddTorque(Random.onUnitSphere * 10f, ForceMode.VelocityChange);
		turretRigidbody.AddForce(Vector3.up * 10f, ForceMode.VelocityChange);
		turretRigidbody.AddTorque(Random.onUnitSphere * 10f, ForceMode.VelocityChange);
		tankEngineSound.volume = 0f;
		tankTracksSound.volume = 0f;
		StartCoroutine(Explode());
	}

	/// <summary>
	/// Outside play mode this calls Update from the editor, so the turret stays aligned to the body
	/// and locator while the scene is edited.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (Application.isPlaying)
		{
			return;
		}
		Update();
	}

	private void Update()
	{
		if (enemy.updateState != Enemy.EnemyUpdateState.Enabled || !Application.isPlaying)
		{
			if ((bool)turretRigidbody && (bool)bodyRigidbody)
			{
				turretRigidbody.transform.rotation = bodyRigidbody.transform.rotation;
			}
		}
		// While kinematic the turret is pinned to turretLocator; after death it is non-kinematic
		// and physics moves it freely.
		if (turretRigidbody.isKinematic)
		{
			turretRigidbody.transform.position = turretLocator.position;
		}
	}

	private void FixedUpdate()
	{
		if (enemy.IsAlive)
		{
			// Gives 1 when the viewport factor is 0 and falls linearly to 0 at 0.3, clamped; a
			// factor of 0.15 gives 0.5.
			float onScreenFactor = Mathf.InverseLerp(0.3f, 0f, CameraExtensions.OutsideViewportFactor(Camera.main, bodyRigidbody.transform.position));
			Vector3 engineLocalPosition = enemy.transform.InverseTransformPoint(tankEngineSound.transform.position);
			// Converts per-step distance to speed: 0.02 units moved in a 0.02 s step gives 1 unit
			// per second.
			float motion = (engineLocalPosition - lastPosition).magnitude * TimeController.inverseFixedDeltaTime;
			// Pitch approaches the curve value by at most 2 per second, smoothing sudden speed
			// changes.
			tankEngineSound.pitch = Mathf.MoveTowards(tankEngineSound.pitch, tankEnginePitch.Evaluate(motion), intertia * Time.deltaTime);
			// Volume jumps up to the target at once but fades down by at most 2 per second.
			tankEngineSound.volume = Mathf.Max(tankEngineVolume.Evaluate(motion) * onScreenFactor, tankEngineSound.volume - intertia * Time.deltaTime);
			Quaternion engineLocalRotation = Quaternion.Inverse(enemy.transform.rotation) * tankEngineSound.transform.rotation;
			// Adds turning speed in degrees per second, so turning in place also makes the tracks
			// audible.
			motion += Quaternion.Angle(lastRotation, engineLocalRotation) * TimeController.inverseFixedDeltaTime;
			tankTracksSound.volume = tankTracksVolume.Evaluate(motion) * onScreenFactor;
			lastPosition = engineLocalPosition;
			lastRotation = engineLocalRotation;
		}
	}
}
