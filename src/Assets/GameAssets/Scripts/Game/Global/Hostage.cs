/*
 * Drives a pooled hostage from spawn to rescue, death or return to the pool. Spawn places a pooled
 * instance at an offset from a parent transform, merges default and given spawn parameters, swaps
 * in its own clips through a fresh override controller, and resets it. While it is alive, Update
 * keeps it on that parent. Health's death event turns the rigidbody into a free, interpolated body
 * that juggle hits knock about, then schedules DestroyMe; Rescue swaps renderers, launches the
 * rocket and also schedules DestroyMe. DestroyMe runs once per spawn, guarded by a flag that Spawn
 * clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Hostage : MonoBehaviour
{
	[Header("Scoring")]
	public Callout calloutKilled;

	public Callout calloutRescued;

	public HostagePickups hostagePickups;

	/// <summary>
	/// Per-instance merge of the defaults and one spawn's parameters, refilled by each Spawn;
	/// Update reads its parent and offsets from here.
	/// </summary>
	private HostageSpawnParameters spawnParameters = new HostageSpawnParameters();

	public System.Action onDestroyed;

	public System.Action onKilled;

	public System.Action onRescued;

	public System.Action onSpawn;

	public bool isPreview;

	private ImpactResult lastImpact;

	/// <summary>
	/// Counts impacts since the last disable; its parity alternates the tilt direction of juggle
	/// hits.
	/// </summary>
	private int impactCount;

	/// <summary>
	/// Shared by all hostages; it is looked up once, and again only after the hero object is
	/// destroyed.
	/// </summary>
	private static Hero heroCache;

	[Header("Audio")]
	private bool voiceSet;

	/// <summary>
	/// Pitch captured from the first voice sound of a spawn and reused for later ones, so each
	/// spawn keeps one voice.
	/// </summary>
	private float instanceVoicePitch = 1f;

	[SoundDefinition]
	public SoundEffectDefinition hurtAlive;

	[SoundDefinition]
	public SoundEffectDefinition hurtDead;

	[SoundDefinition]
	public SoundEffectDefinition death;

	[SoundDefinition]
	public SoundEffectDefinition rescuedVO;

	[SoundDefinition]
	public SoundEffectDefinition flyAwayVO;

	[SoundDefinition]
	public SoundEffectDefinition spawnVO;

	[SoundDefinition]
	public SoundEffectDefinition rocketLaunch;

	private GameObject foleyAudioObject;

	private AudioSource voiceAudioSource;

	[Header("Transforms")]
	public Transform heroTrackingNode;

	/// <summary>
	/// The rigidbody's parent as found at the first Initialise; death moves the rigidbody off it
	/// and a reset puts it back.
	/// </summary>
	private Transform rigidbodyParent;

	[Header("Components")]
	public Animator Animator;

	public Rigidbody Rigidbody;

	public Renderer hostageRenderer;

	public Renderer rescuedRenderer;

	public SharedParticleEmitter launchSmoke;

	public SharedParticleEmitter rocketTrail;

	public Health health;

	public Shootable[] shootables;

	[Header("Defaults")]
	public HostageSpawnParameters defaultParameters;

	/// <summary>
	/// Keeps DestroyMe from running twice in one spawn; Spawn clears it.
	/// </summary>
	private bool destroyed;

	/// <summary>
	/// Rigidbody rotation at death; juggle tilts are applied on top of it instead of adding up.
	/// </summary>
	private Quaternion killedRotation = Quaternion.identity;

	/// <summary>
	/// Property block carrying the shader's floor height: the spawn height while alive, and -1000
	/// at Awake and at death.
	/// </summary>
	private MaterialPropertyBlock groundValue;

	private Renderer[] renderers;

	public HostageSpawnParameters SpawnParameters => spawnParameters;

	public bool IsAlive => health.IsAlive;

	public Hero Hero { get; set; }

	public bool IsRescued { get; set; }

	private static Hero HeroCache
	{
		get
		{
			if (heroCache == null)
			{
				heroCache = global::Hero.GetHero();
			}
			return heroCache;
		}
	}

	public static Hostage Spawn(HostageSpawnParameters parameters)
	{
		if (parameters == null || parameters.hostagePrefab == null)
		{
			return null;
		}
		// World pose of the offset is the parent's local-to-world times the offset TRS, e.g. an
		// offset of (0,1,0) under an unrotated parent at (5,0,0) places the hostage at (5,1,0).
		Matrix4x4 matrix4x = parameters.parentTransform.localToWorldMatrix * Matrix4x4.TRS(parameters.parentOffsetPosition, parameters.parentOffsetRotation, Vector3.one);
		Vector3 position = matrix4x.GetPosition();
		Quaternion rotation = matrix4x.GetRotation();
		Hostage hostage = parameters.hostagePrefab.InstantiatePooled(position, rotation);
		// Pooled instances keep their old state, so the per-spawn flags are cleared here.
		hostage.voiceSet = false;
		hostage.destroyed = false;
		// Outside play mode, Initialise is called here directly to fill the references Spawn uses.
		if (!Application.isPlaying)
		{
			hostage.Initialise();
		}
		// The block is created in Awake, so it is null until Awake has run.
		if (hostage.groundValue != null)
		{
			hostage.groundValue.SetFloat(Constants.ShaderProperties.FloorYId, position.y);
			for (int i = 0; i < hostage.renderers.Length; i++)
			{
				hostage.renderers[i].SetPropertyBlock(hostage.groundValue);
			}
		}
		hostage.IsRescued = false;
		// Defaults go in first, then only the non-null fields of the given parameters override
		// them.
		hostage.spawnParameters.CopyFrom(hostage.defaultParameters);
		hostage.spawnParameters.CopyNonNullFrom(parameters);
		if (parameters.faceHero)
		{
			if (hostage.heroTrackingNode != null)
			{
				// Flattened to the ground plane, so the node turns only about the hostage's up
				// axis; it then looks along the hero-to-hostage direction.
				Vector3 vector = HeroCache.transform.position - hostage.transform.position;
				vector.y = 0f;
				hostage.heroTrackingNode.localRotation = (Quaternion.LookRotation(-vector.normalized, hostage.transform.up));
			}
			else
			{
				Debug.LogError("heroTrackingNode == null ", hostage);
			}
		}
		else
		{
			hostage.heroTrackingNode.localRotation = (Quaternion.identity);
		}
		// Returns the rigidbody to its captured parent in case an earlier death detached it.
		hostage.Rigidbody.transform.parent = hostage.rigidbodyParent;
		hostage.Rigidbody.transform.localPosition = Vector3.zero;
		hostage.Rigidbody.transform.localRotation = Quaternion.identity;
		hostage.Rigidbody.transform.localScale = Vector3.one;
		// A new override controller per spawn lets each hostage play its own spawn, idle and
		// rescued clips over the prefab's shared controller.
		AnimatorOverrideController animatorOverrideController = new AnimatorOverrideController();
		animatorOverrideController.runtimeAnimatorController = parameters.hostagePrefab.Animator.runtimeAnimatorController;
		animatorOverrideController[HostageAnimationState.Spawn.ToString()] = hostage.SpawnParameters.spawnAnimation;
		animatorOverrideController[HostageAnimationState.Idle.ToString()] = hostage.SpawnParameters.idleLoopAnimation;
		animatorOverrideController[HostageAnimationState.Rescued.ToString()] = hostage.SpawnParameters.rescuedAniamtion;
		hostage.Animator.runtimeAnimatorController = animatorOverrideController;
		// Starts the spawn state from its beginning on the base layer.
		hostage.Animator.Play(HostageAnimationState.Spawn.Hash(), HostageAnimationLayer.BaseLayer.Int(), 0f);
		hostage.Hero = HeroCache;
		hostage.ResetHostage();
		hostage.PlayVoiceSound(hostage.spawnVO);
		global::StatHelper.IncrementStat(StatID.LevelHostages);
		if (hostage.onSpawn != null)
		{
			hostage.onSpawn();
		}
		return hostage;
	}

	private void PlayFoleySound(SoundEffectDefinition definition)
	{
		SoundEffectManager.Play(definition, foleyAudioObject);
	}

	private void PlayVoiceSound(SoundEffectDefinition definition)
	{
		if (definition != null && voiceAudioSource != null)
		{
			SoundEffectDefinition.SetAudioSourceSettings(definition, voiceAudioSource, setClip: true);
			// The first sound of a spawn records the pitch the source ends up with, and later
			// sounds restore that pitch whatever their settings applied.
			if (!voiceSet)
			{
				voiceSet = true;
				instanceVoicePitch = voiceAudioSource.pitch;
			}
			else
			{
				voiceAudioSource.pitch = instanceVoicePitch;
			}
			voiceAudioSource.Play();
		}
	}

	private void OnDisable()
	{
		// Clears the juggle state when the object is disabled, so a reused instance starts with no
		// impacts.
		impactCount = 0;
		lastImpact = new ImpactResult(default(ImpactInfo));
	}

	private void OnKilled()
	{
		// Cancels a pending FlyVoice or DestroyMe from a rescue before the death schedules its own
		// DestroyMe.
		CancelInvoke();
		// Detached from the followed parent and made dynamic, the rigidbody falls and takes
		// impacts as a free body; Update stops following because health is no longer alive.
		Rigidbody.transform.parent = base.transform;
		Rigidbody.isKinematic = false;
		Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		Animator.Play(HostageAnimationState.DefaultState.Hash(), HostageAnimationLayer.BaseLayer.Int(), 0f);
		if (groundValue != null)
		{
			// -1000 replaces the spawn height, the same value Awake starts with.
			groundValue.SetFloat(Constants.ShaderProperties.FloorYId, -1000f);
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].SetPropertyBlock(groundValue);
			}
		}
		Invoke("DestroyMe", 2f);
		killedRotation = Rigidbody.rotation;
		// The killed callout spawns only while a combo is active.
		if (ComboCounter.IsComboActive())
		{
			calloutKilled.InstantiatePooled(Rigidbody.position, Quaternion.identity);
		}
		global::StatHelper.IncrementStat(StatID.LevelHostageKills);
		Objective.TriggerObjectiveEvent("HostageDeath", 1f);
		if (onKilled != null)
		{
			onKilled();
		}
	}

	private void ResetHostage()
	{
		if (health != null)
		{
			health.ResetHealth();
		}
		hostageRenderer.enabled = true;
		rescuedRenderer.enabled = false;
		Rigidbody.isKinematic = true;
		Rigidbody.interpolation = RigidbodyInterpolation.None;
		Rigidbody.transform.parent = rigidbodyParent;
		Rigidbody.transform.localPosition = Vector3.zero;
		Rigidbody.transform.localRotation = Quaternion.identity;
		Rigidbody.transform.localScale = Vector3.one;
		killedRotation = Quaternion.identity;
		// Stops the rocket trail that a rescue turned on.
		rocketTrail.emitOnUpdate = false;
	}

	public void OnEndOfLevelAutoPool()
	{
		this.DestroyMe();
	}

	/// <summary>
	/// Cancels pending invokes, tells listeners, then poses the animator in its default state by
	/// advancing it by the defaultPosition clip's length before the object goes back to the pool.
	/// </summary>
	public void DestroyMe()
	{
		if (destroyed)
		{
			return;
		}
		destroyed = true;
		CancelInvoke();
		if (onDestroyed != null)
		{
			onDestroyed();
		}
		Animator.Play(HostageAnimationState.DefaultState.Hash(), 0, 0f);
		Animator.Update(defaultParameters.defaultPosition.length);
		base.gameObject.DestroyPooled();
	}

	private void Initialise()
	{
		destroyed = false;
		// Captured here so that reset and Spawn can return the rigidbody after death moves it.
		rigidbodyParent = Rigidbody.transform.parent;
		if (health == null)
		{
			Debug.LogWarning(base.gameObject.name + "GetComponent<Health>()", base.gameObject);
			health = GetComponent<Health>();
		}
		if (shootables == null || shootables.Length <= 0)
		{
			Debug.LogWarning(base.gameObject.name + "GetComponentsInChildren<Shootable>()", base.gameObject);
			shootables = GetComponentsInChildren<Shootable>();
		}
	}

	private void Awake()
	{
		Initialise();
		// Preview hostages are removed at play start, before any handler is subscribed.
		if (isPreview && Application.isPlaying)
		{
			UnityEngine.Object.DestroyImmediate(base.gameObject);
			return;
		}
		// Handlers are subscribed here and never in Spawn, so reusing a pooled instance adds no
		// duplicate handlers.
		health.onDeath += OnKilled;
		for (int i = 0; i < shootables.Length; i++)
		{
			shootables[i].onImpact += OnImpact;
		}
		if (Hero == null)
		{
			Hero = UnityEngine.Object.FindObjectOfType<Hero>();
		}
		ResetHostage();
		groundValue = new MaterialPropertyBlock();
		groundValue.SetFloat(Constants.ShaderProperties.FloorYId, -1000f);
		renderers = GetComponentsInChildren<Renderer>();
		for (int j = 0; j < renderers.Length; j++)
		{
			renderers[j].SetPropertyBlock(groundValue);
		}
		// Voice and foley sit on the rigidbody, so they follow the body after death detaches it.
		voiceAudioSource = Rigidbody.gameObject.AddAudioSource(death);
		foleyAudioObject = Rigidbody.gameObject;
	}

	private bool IsJuggleImpact(ImpactResult result)
	{
		// Juggle impacts are those of the default (zero) type and Plasma; other types only push.
		if (result.impactInfo.type != 0)
		{
			return result.impactInfo.type == ImpactType.Plasma;
		}
		return true;
	}

	private void Update()
	{
		if (health.IsAlive && spawnParameters.parentTransform != null)
		{
			base.transform.position = spawnParameters.parentTransform.localToWorldMatrix.MultiplyPoint(spawnParameters.parentOffsetPosition);
			base.transform.rotation = spawnParameters.parentTransform.localToWorldMatrix.GetRotation() * spawnParameters.parentOffsetRotation;
		}
	}

	private void FixedUpdate()
	{
		if (!Rigidbody.isKinematic && IsJuggleImpact(lastImpact))
		{
			// Applies only to a free body whose last hit juggled. Within 0.15 s of that hit, drag
			// 10 holds the body; after that, drag drops to 0.1 and the global movement times air
			// resistance is added each step. Example: a hit at 3.00 s means heavy drag at 3.10 s
			// and light drag plus the drift at 3.20 s.
			bool num = Time.time - lastImpact.impactInfo.impactTime < 0.15f;
			Rigidbody.drag = (num ? 10f : 0.1f);
			Rigidbody.angularDrag = (num ? 10f : 0.1f);
			if (!num)
			{
				Rigidbody.AddForce(GlobalSettings.GlobalMovement * GlobalSettings.AirResistance, ForceMode.Acceleration);
			}
		}
	}

	private void OnImpact(ImpactResult result)
	{
		lastImpact = result;
		impactCount++;
		if (!Rigidbody.isKinematic)
		{
			Vector3 vector = Vector3.zero;
			vector = result.impactInfo.direction * result.force;
			if (IsJuggleImpact(result))
			{
				// π/24 is 7.5°, so the push is tilted that far toward straight up, keeping its
				// length, and is then doubled.
				vector = Vector3.RotateTowards(vector, Vector3.up, (float)Math.PI / 24f, 0f);
				vector *= 2f;
				int num = 1;
				// Odd hits tilt one way and even hits the other, by a random 10 to 19 degrees
				// about z from the rotation at death.
				if (impactCount % 2 == 0)
				{
					num = -1;
				}
				Rigidbody.MoveRotation(Quaternion.Euler(0f, 0f, num * UnityEngine.Random.Range(10, 20)) * killedRotation);
				if (Rigidbody.velocity.y < 0f)
				{
					// A falling body has its fall speed added to the upward push, e.g. a
					// velocity.y of -3 raises the impulse's y by 3, so a hit can lift it again.
					vector.y -= Rigidbody.velocity.y;
				}
			}
			Rigidbody.AddForceAtPosition(vector, result.impactInfo.point, ForceMode.Impulse);
		}
		// An alive hostage plays hurt, the frame in which health died plays death, and later hits
		// on the body play hurtDead.
		if (health.IsAlive)
		{
			PlayVoiceSound(hurtAlive);
		}
		else if (health.DiedThisFrame)
		{
			PlayVoiceSound(death);
		}
		else
		{
			PlayVoiceSound(hurtDead);
		}
	}

	public void Rescue()
	{
		IsRescued = true;
		calloutRescued.InstantiatePooled(Rigidbody.position, Quaternion.identity);
		// Invincible so that shots during the fly-away cannot kill it.
		health.Invincible = true;
		// Destroyed after the longer of the rescued clip and the rocket sound, e.g. a 2.0 s clip
		// and a 3.5 s sound give 3.5 s.
		Invoke("DestroyMe", Mathf.Max(spawnParameters.rescuedAniamtion.length, rocketLaunch.GetMaxLength()));
		hostageRenderer.enabled = false;
		rescuedRenderer.enabled = true;
		Animator.SetTrigger(HostageAnimationState.Rescued.Hash());
		if (onRescued != null)
		{
			onRescued();
		}
		global::StatHelper.IncrementStat(StatID.LevelRescuedHostages);
		PlayVoiceSound(rescuedVO);
		PlayFoleySound(rocketLaunch);
		rocketTrail.emitOnUpdate = true;
		launchSmoke.Emit();
		// If DestroyMe runs first, its CancelInvoke drops this call.
		Invoke("FlyVoice", 1.5f);
	}

	private void FlyVoice()
	{
		PlayVoiceSound(flyAwayVO);
	}

	private void OnDrawGizmos()
	{
		// In the editor, drawing gizmos fills health and shootables with the same lookups
		// Initialise makes, without its warnings.
		if (!Application.isPlaying)
		{
			if (health == null)
			{
				health = GetComponent<Health>();
			}
			if (shootables == null || shootables.Length <= 0)
			{
				shootables = GetComponentsInChildren<Shootable>();
			}
		}
	}
}

