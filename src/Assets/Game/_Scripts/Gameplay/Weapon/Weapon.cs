/*
 * Runs a single weapon's firing: trigger events, fire-rate gating, warm-up and cool-down, ammo,
 * recoil, bursts, delayed projectile launch, and moving its visual parts between mounts. The
 * OnTrigger* callbacks call AttemptFire, which passes fire-rate and warm-up checks before Fire.
 * Fire spends ammo, bends the aim ray by recoil and queues a WeaponProjectileInfo with a launch
 * time in two parallel lists. WeaponLateUpdate drains that queue into pooled projectiles and
 * recovers recoil, so it must be called every frame. Awake must run first: it derives the fire
 * interval and MaxRecoil, fills the clip and fills in the shared projectile template.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    [Header("Weapon Stats")]
	public WeaponId weaponId;
    public float baseDamage = 1;
    public float headshotDamageBonus;
    public int shotPower = 1;
    public bool armourPiercing;
    public float projectileSpeed = 50;
    public float warheadRadius;
    public float bulletsPerSecond = 10;
    public int ammoMax = 30;
    public float reloadSpeed = 1;
    public bool reloadWarning = true;
	
	[Space(10)]
	public TriggerType triggerType;
    public bool ignoreFireIntervalOnTriggerPressed;
    public bool infiniteAmmo;
    public ReloadType reloadType;
	public bool automatic;
    public bool homing;
    [Space(10)]
    public bool hurtsFriendly = true;
    public bool foreshortenAiming;
    public float autoAimScalar = 1;
    public float autoAimAddition;
    public bool instantDescope;
    public bool heroTime;

	[Space(10)]
	public bool requiresWarmUp = false;
	public float warmUpDuration = 0;
	public float coolDownDuration = 0;
	public bool completeCooldownOnReload = false;

    public AnimationClip reloadAnimation;

    [Space(10)]
    public float projectileLaunchDelay;
    /// <summary>
    /// Seconds between shots. Awake overwrites it with 1 / bulletsPerSecond, so the 0.2 initializer
    /// is only a placeholder until then.
    /// </summary>
    private float fireInterval = 0.2f;
    [Space(10)]
    public float ScopeZoom = 1;
    public float ScopeTime = 1;
    public bool ScopeCanMove = true;
    public float heroAnimationRecoilScalar = 1;
    public float recoilPercentPerBullet = 0.2f;
    public float recoilRecoveryRate = 3;
    public float recoilInertia = 0.2f;
    public float recoilScalar = 1;
    public AnimationCurve recoilX;
    public AnimationCurve recoilY;

    [Space(10)]
    public int burst = 1;
    public float burstShotInterval;
    public float impactForce = 10;
    public AnimationCurve burstRecoilX;
    public AnimationCurve burstRecoilY;
    public List<Vector3> burstPattern;

    public bool burstConsumesAmmo = true, spawnEffectsForEachPalletInBurst;

    public bool lookAtTarget = true;

    [Header("Warhead")]
    public Projectile projectile;
    public Warhead warhead;
    public GameObject warheadImpactEffect;
    public ImpactType impactType;

    [Header("Weapon Visual")]
	public HeroWeaponAnimationType heroWeaponAnimationType;
	public TriggerActivationType triggerActivationType;
    
    public Transform hideWhenEmpty, showWhenAiming, hideWhenAiming;
    public float adjustAimAngle;
    /// <summary>
    /// Every child transform, inactive ones included, captured once in Awake. Hide and Show change
    /// the layer of these objects.
    /// </summary>
    private List<Transform> weaponTransforms = new List<Transform>();

    /// <summary>
    /// Awake sets this to 1 / recoilInertia. It scales Time.time before the noise lookup, so a
    /// smaller inertia makes the noise change faster.
    /// </summary>
    private float inverseRecoilInertia = 1.0f;
    [Header("Weapon Visual Primary")]
	public Transform primaryAttachment, secondaryAttachment;
    [Header("Weapon Visual Dual")]
    public Transform dualPrimaryAttachment, dualSecondaryAttachment;
    public AttachTransform[] attachments;

    public bool enableMirror;
    public Renderer[] renderers;

    [Header("Muzzel")]
    public Transform muzzel;
    public Transform dualMuzzel;

    [Header("FX")]
    public GameObject fireEffect;
    public SharedParticleEmitter fireParticles, dualFireParticles;
    public Texture2D muzzleFlashHeroLight;

    [Header("Audio")]    
    [SoundDefinition] public UnityEngine.Object prefire;
    [SoundDefinition] public UnityEngine.Object fire, dryFire,  reload, warmUpSound;
    public AnimationCurve warmUpPitch, warmUpVolume;

    [Header("UI")]
    public Vector3 uiPositionOffset;
    public Vector3 uiRotationOffset;
    public Vector3 uiScale = Vector3.one;
    public Mesh uiMesh;

    /// <summary>
    /// The press-bypass of the fire interval is turned off while bursting, so burst weapons always
    /// respect the interval between trigger presses.
    /// </summary>
    private bool IgnoreFireIntervalOnTriggerPressed
    {
        get
        {
            return ignoreFireIntervalOnTriggerPressed && !Bursting;
        }
    }

    /// <summary>
    /// True when a shot fires more pellets than there are active muzzles. muzzles holds the list
    /// built by the last read of Muzzel, so the result depends on which triggers were active at
    /// that read.
    /// </summary>
    private bool Bursting
    {
        get
        {
            return burst > muzzles.Count;
        }
    }

    public TriggerAction TriggerAction { get; private set; }

    public bool PrimaryTriggerActive { get; set; }
    public bool SecondaryTriggerActive { get; set; }

    /// <summary>
    /// launchProjectileTimes and launchProjectiles are parallel queues: the entry at index i of one
    /// belongs to the entry at index i of the other. Fire appends to both together and
    /// WeaponLateUpdate removes from both together.
    /// </summary>
    List<Transform> muzzles = new List<Transform>();
    List<float> launchProjectileTimes = new List<float>();
    List<WeaponProjectileInfo> launchProjectiles = new List<WeaponProjectileInfo>();

    /// <summary>
    /// Rebuilds muzzles from the active triggers and, when both are active, alternates by
    /// shotIndex. With both active, an even shotIndex picks muzzel and an odd one picks dualMuzzel.
    /// With no active trigger it falls back to muzzel, which may itself be null.
    /// </summary>
    Transform Muzzel
    {
        get
        {
            muzzles.Clear();
            if (muzzel != null && PrimaryTriggerActive)
                muzzles.Add(muzzel);
            if (dualMuzzel != null && SecondaryTriggerActive)
                muzzles.Add(dualMuzzel);
            if (muzzles.Count == 0)
                return muzzel;
            return muzzles[shotIndex % muzzles.Count];
        }
    }

    /// <summary>
    /// Chooses the emitter that matches the muzzle that just fired. When both triggers are active
    /// it alternates on rounds spent: with ammoMax 30 and ammo 29, one round is spent, which is
    /// odd, so dualFireParticles is used.
    /// </summary>
    SharedParticleEmitter FireParticles
    {
        get
        {
            if (dualFireParticles == null)
                return fireParticles;
            if (SecondaryTriggerActive == false)
                return fireParticles;
            if (PrimaryTriggerActive == false)
                return dualFireParticles;
            if ((ammoMax - ammo) % 2 == 0)
                return fireParticles;
            return dualFireParticles;
        }
    }

    public int Ammo { get { return ammo; } }

    public bool CanReload()
    {
        return Ammo < ammoMax;
    }

    /// <summary>
    /// Fire timing uses the average of unscaled and scaled time, so slow motion only partly slows
    /// the fire rate. Unscaled 10 and scaled 8 give 9.
    /// </summary>
    float FireTime { get { return (Time.unscaledTime + Time.time) * 0.5f; } }

    /// <summary>
    /// Only the sign of the x scale changes. Its magnitude is kept through Mathf.Abs, so a
    /// mirrorScale of -1 flips the attachment and +1 restores it.
    /// </summary>
    public void SetMirror(float mirrorScale)
    {
        if(enableMirror)
        {
            if (primaryAttachment != null)
                primaryAttachment.localScale = new Vector3(mirrorScale * Mathf.Abs(primaryAttachment.localScale.x), primaryAttachment.localScale.y, primaryAttachment.localScale.z);
            if (secondaryAttachment != null)
                secondaryAttachment.localScale = new Vector3(mirrorScale * Mathf.Abs(secondaryAttachment.localScale.x), secondaryAttachment.localScale.y, secondaryAttachment.localScale.z);
            
        }
    }

    /// <summary>
    /// Reparents the visual parts under a single parent and resets them to the local origin. Each
    /// scale becomes ±1 and keeps only the current mirror sign. Non-dual weapons destroy their dual
    /// attachments at once, so the dual fields are null from then on.
    /// </summary>
    public void DetachTransformsTo(Transform newParent)
    {
        var identity = Quaternion.identity;
        if (primaryAttachment != null)
        {
            primaryAttachment.parent = newParent;
            primaryAttachment.localPosition = Vector3.zero;
            primaryAttachment.localRotation = identity;
            primaryAttachment.localScale = new Vector3(Mathf.Sign(primaryAttachment.localScale.x), 1, 1);
        }

        if (secondaryAttachment != null)
        {
            secondaryAttachment.parent = newParent;
            secondaryAttachment.localPosition = Vector3.zero;
            secondaryAttachment.localRotation = identity;
            secondaryAttachment.localScale = new Vector3(Mathf.Sign(secondaryAttachment.localScale.x), 1, 1);
        }

        if (triggerActivationType == TriggerActivationType.DualWield)
        {
            if (dualPrimaryAttachment != null)
            {
                dualPrimaryAttachment.parent = newParent;
                dualPrimaryAttachment.localPosition = Vector3.zero;
                dualPrimaryAttachment.localRotation = identity;
                dualPrimaryAttachment.localScale = new Vector3(Mathf.Sign(dualPrimaryAttachment.localScale.x), 1, 1);
            }

            if (dualSecondaryAttachment != null)
            {
                dualSecondaryAttachment.parent = newParent;
                dualSecondaryAttachment.localPosition = Vector3.zero;
                dualSecondaryAttachment.localRotation = identity;
                dualSecondaryAttachment.localScale = new Vector3(Mathf.Sign(dualSecondaryAttachment.localScale.x), 1, 1);
            }
        }
        else
        {
            if (dualPrimaryAttachment != null)
            {
                DestroyImmediate(dualPrimaryAttachment.gameObject);
            }

            if (dualSecondaryAttachment != null)
            {
                DestroyImmediate(dualSecondaryAttachment.gameObject);
            }
        }

        // attachments is iterated without a null check, so the array must be assigned, even if
        // empty, before this runs.
        for (int i = 0; i < attachments.Length; i++)
        {
            attachments[i].attach.SetParent(newParent, false);
            attachments[i].attach.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Mounts the visuals on a holder. For dual wield the dual parts cross over:
    /// dualPrimaryAttachment goes on secondaryMount and dualSecondaryAttachment on primaryMount, so
    /// each hand holds one primary-style and one secondary-style part. With no hero given, the
    /// extra attachments are deactivated instead of placed.
    /// </summary>
    public void AttachToTransforms(Transform primaryMount, Transform secondaryMount, Hero hero = null)
    {
        var identity = Quaternion.identity;
        if (primaryAttachment != null)
        {
            primaryAttachment.parent = primaryMount;
            primaryAttachment.localPosition = Vector3.zero;
            primaryAttachment.localRotation = identity;
            primaryAttachment.localScale = new Vector3(Mathf.Sign(primaryAttachment.localScale.x), 1, 1);
        }

        if (secondaryAttachment != null)
        {
            secondaryAttachment.parent = secondaryMount;
            secondaryAttachment.localPosition = Vector3.zero;
            secondaryAttachment.localRotation = identity;
            secondaryAttachment.localScale = new Vector3(Mathf.Sign(secondaryAttachment.localScale.x), 1, 1);
        }

        if(triggerActivationType == TriggerActivationType.DualWield)
        {
            if (dualPrimaryAttachment != null)
            {
                dualPrimaryAttachment.parent = secondaryMount;
                dualPrimaryAttachment.localPosition = Vector3.zero;
                dualPrimaryAttachment.localRotation = identity;
                dualPrimaryAttachment.localScale = new Vector3(Mathf.Sign(dualPrimaryAttachment.localScale.x), 1, 1);
            }

            if (dualSecondaryAttachment != null)
            {
                dualSecondaryAttachment.parent = primaryMount;
                dualSecondaryAttachment.localPosition = Vector3.zero;
                dualSecondaryAttachment.localRotation = identity;
                dualSecondaryAttachment.localScale = new Vector3(Mathf.Sign(dualSecondaryAttachment.localScale.x), 1, 1);
            }
        }
        else
        {
            if (dualPrimaryAttachment != null)
            {
                DestroyImmediate(dualPrimaryAttachment.gameObject);
            }

            if (dualSecondaryAttachment != null)
            {
                DestroyImmediate(dualSecondaryAttachment.gameObject);
            }
        }

        if (hero != null)
        {
            for (int i = 0; i < attachments.Length; i++)
            {
                // Each extra attachment follows the hero attach point named in its entry and takes
                // the hero's WeaponScale.
                attachments[i].attach.SetParent(hero.GetAttachPoint(attachments[i].attachPoint), false);
                attachments[i].attach.localScale = Vector3.one * hero.WeaponScale;
            }
        }
        else
        {
            for (int i = 0; i < attachments.Length; i++)
            {
                attachments[i].attach.gameObject.SetActive(false);
            }
        }
    }

    void PlaySound(UnityEngine.Object soundObject)
    {
        if (soundObject != null)
        {
            SoundEffectManager.Play(soundObject, gameObject);
        }
    }

    /// <summary>
    /// Initialization that the firing logic depends on. fireInterval, MaxRecoil, a full clip and
    /// the projectileInfo template are all set here.
    /// </summary>
    public void Awake()
    {
        if (projectile != null)
            ObjectPoolManager.PreAllocatePool(projectile.gameObject, Mathf.Min(20, ammoMax), true);
        ObjectPoolManager.PreAllocatePool(fireEffect, 5, true);
        // Guards the division below. A bulletsPerSecond of 0 is treated as one shot per second.
        if (bulletsPerSecond == 0)
            bulletsPerSecond = 1;
        fireInterval = 1 / ((float)bulletsPerSecond);
        Reloading = false;
        inverseRecoilInertia = 1.0f / recoilInertia;
        weaponTransforms.AddRange(GetComponentsInChildren<Transform>(true));
        Hidden = false;
        sustainedFireCount = 0;
        warmUp = 0;
        ammo = ammoMax;
        if (showWhenAiming != null)
            showWhenAiming.gameObject.SetActive(false);
        if (hideWhenAiming != null)
            hideWhenAiming.gameObject.SetActive(true);
        TriggerAction = global::TriggerAction.Released;
        PrimaryTriggerActive = true;
        SecondaryTriggerActive = true;

        // The recoil ceiling is the longer of the two recoil curves' Duration() values plus one
        // fire interval. With a duration of 1 and 10 shots per second, MaxRecoil is 1.1.
        MaxRecoil = Mathf.Max(recoilX.Duration(), recoilY.Duration()) + fireInterval;

        // Fields that stay the same for every shot are copied once here. Fire then calls
        // Initialise and adds only the per-shot fields.
        projectileInfo.warhead = warhead;
        projectileInfo.warheadImpactEffect = warheadImpactEffect;
        projectileInfo.radius = warheadRadius;
        projectileInfo.shotPower = shotPower;
        projectileInfo.armourPiercing = armourPiercing;
        projectileInfo.impactForce = impactForce;
        projectileInfo.impactType = impactType;
        projectileInfo.weaponId = weaponId;
        projectileInfo.isSeeker = homing;
        projectileInfo.hurtsFriendly = hurtsFriendly;
        projectileInfo.headshotDamageBonus = headshotDamageBonus;
        projectileInfo.projectilePrefab = projectile;
        projectileInfo.damage = baseDamage;
    }

    /// <summary>
    /// Destroys the weapon together with all parts that may have been moved to other parents. Any
    /// attachment that is this weapon's own transform is skipped, because the final
    /// Destroy(gameObject) already removes it.
    /// </summary>
    public void DestroyMe()
    {
        if (primaryAttachment != null && primaryAttachment != this.transform)
        {
            primaryAttachment.transform.parent = null;
            Destroy(primaryAttachment.gameObject);
        }
        if (secondaryAttachment != null && secondaryAttachment != this.transform)
        {
            secondaryAttachment.transform.parent = null;
            Destroy(secondaryAttachment.gameObject);
        }
        if (dualPrimaryAttachment != null && dualPrimaryAttachment != this.transform)
        {
            dualPrimaryAttachment.transform.parent = null;
            Destroy(dualPrimaryAttachment.gameObject);
        }
        if (dualSecondaryAttachment != null && dualSecondaryAttachment != this.transform)
        {
            dualSecondaryAttachment.transform.parent = null;
            Destroy(dualSecondaryAttachment.gameObject);
        }
        for (int i = 0; i < attachments.Length; i++)
        {
            attachments[i].attach.parent = null;
            Destroy(attachments[i].attach.gameObject);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Shared by every weapon. The final recoil offsets are multiplied by it after the pattern and
    /// burst spread are added.
    /// </summary>
    static float GlobalRecoilScalar = 0.7f;
    /// <summary>
    /// Counts trigger shots, not pellets; Fire increments it only on pellet 0. Muzzel uses it to
    /// alternate between muzzles.
    /// </summary>
    int shotIndex;
    int ammo;
    /// <summary>
    /// Shots fired since Awake or the last EndReload. While it is 0, FireIntervalElapsed returns
    /// true, so the first shot is never held back by the interval.
    /// </summary>
    int sustainedFireCount;
    float lastFiredTime;
	float warmUp;
    /// <summary>
    /// Current position on the recoil curves. Fire adds to it for each projectile, and
    /// WeaponLateUpdate lowers it and clamps it to 0..MaxRecoil while the trigger is released.
    /// </summary>
    float recoil;
    float MaxRecoil;
    /// <summary>
    /// Index of the next projectile within the current spray. StartSpray resets it.
    /// </summary>
    int sprayProjectileIndex;
    /// <summary>
    /// A counter shared by all weapons, so each spray gets an id that no other spray in the session
    /// uses, across every Weapon.
    /// </summary>
    static int staticSprayID = 0;
    int sprayId;
    float shotRecoilX;
    float shotRecoilY;
    /// <summary>
    /// Counts rounds that spent ammo or would have. Pellets after the first in a burst that does
    /// not consume ammo share the round index of the first pellet.
    /// </summary>
    int globalRoundIndex;
    WeaponProjectileInfo projectileInfo;

    public int BulletsInSpray { get { return sprayProjectileIndex; } }

    /// <summary>
    /// Starts a new spray: a fresh id and projectile numbering back at 0.
    /// </summary>
    void StartSpray()
    {
        staticSprayID++;
        sprayId = staticSprayID;
        sprayProjectileIndex = 0;
    }

    /// <summary>
    /// Handles the press edge of the trigger. It warns when the weapon is empty, may start a new
    /// spray, warms up, fires for press-type triggers and shows the aiming visuals.
    /// </summary>
    public void OnTriggerPressed(Ray aimRay, TargetingInfo targetingInfo)
    {
        if (!HasAmmo() && reloadWarning)
        {
            ActionCallout.DisplayText(ActionCalloutText.Reload);
        }

        // Held-fire weapons that may skip the interval on a press only start a new spray once the
        // interval has passed. A quick re-press therefore stays in the same spray, with its
        // numbering carried on.
        if (triggerType == TriggerType.TriggerPressedAndHeld && IgnoreFireIntervalOnTriggerPressed)
        {
            if (FireIntervalElapsed())
            {
                StartSpray();
            }
        }
        else
        {
            StartSpray();
        }

        TriggerAction = global::TriggerAction.Pressed;
		WarmUp();
        if (triggerType == TriggerType.TriggerPressed || triggerType == TriggerType.TriggerPressedAndHeld)
        {
            // Press-and-held weapons can also fire on the press itself. The held callback then
            // repeats the shot at the fire interval.
            if (FireIntervalElapsed() || IgnoreFireIntervalOnTriggerPressed)
            {
                AttemptFire(aimRay, targetingInfo);
            }
        }

        if (prefire != null)
        {
            PlaySound(prefire);
        }

        if (showWhenAiming != null)
            showWhenAiming.gameObject.SetActive(true);
        if (hideWhenAiming != null)
            hideWhenAiming.gameObject.SetActive(false);

        if(onTriggerPressed != null)
            onTriggerPressed(aimRay, targetingInfo);
    }
	
	/// <summary>
	/// Called each frame while the trigger stays down. It advances warm-up by one frame's worth and
	/// fires automatic weapons whenever the interval allows.
	/// </summary>
	public void OnTriggerHeld(Ray aimRay, TargetingInfo targetingInfo)
    {
        TriggerAction = global::TriggerAction.Held;
        WarmUp();
        if (FireIntervalElapsed() && (triggerType == TriggerType.TriggerPressedAndHeld))
        {
            AttemptFire(aimRay, targetingInfo);
        }
        if (onTriggerHeld != null)
            onTriggerHeld(aimRay, targetingInfo);
    }

    /// <summary>
    /// Release-type weapons fire here. The release also hides aim-only visuals and calls
    /// OnTriggerIdle, which steps the cool-down once.
    /// </summary>
    public void OnTriggerReleased(Ray aimRay, TargetingInfo targetingInfo)
    {
        WarmUp();
        TriggerAction = global::TriggerAction.Released;
        if (triggerType == TriggerType.TriggerReleased)
        {
            if (FireIntervalElapsed() || IgnoreFireIntervalOnTriggerPressed)
            {
                AttemptFire(aimRay, targetingInfo);
            }
        }

        if (showWhenAiming != null)
            showWhenAiming.gameObject.SetActive(false);
        if (hideWhenAiming != null)
            hideWhenAiming.gameObject.SetActive(true);

        // Press-type weapons hide hideWhenEmpty on the shot while the trigger is down, which
        // LaunchProjectile does. Releasing shows it again.
        if (triggerType == TriggerType.TriggerPressed && hideWhenEmpty != null)
        {
            hideWhenEmpty.gameObject.SetActive(true);
        }
        OnTriggerIdle();
        if (onTriggerReleased != null)
            onTriggerReleased(aimRay, targetingInfo);
    }

    /// <summary>
    /// Clears the trigger state and aiming visuals without firing and without touching warm-up.
    /// </summary>
    public void OnCancelTrigger()
    {
        TriggerAction = global::TriggerAction.Released;
        if (showWhenAiming != null)
            showWhenAiming.gameObject.SetActive(false);
        if (hideWhenAiming != null)
            hideWhenAiming.gameObject.SetActive(true);

        if (onTriggerCanceled != null)
            onTriggerCanceled();
    }

    public void OnTriggerIdle()
    {
        Cooldown();
    }
    
    /// <summary>
    /// Releases the looped warm-up sound if it is still playing, so the reserved audio source is
    /// not kept after this weapon is gone.
    /// </summary>
    void OnDestroy()
    {
        if(warmUpSource != null)
        {
            warmUpSource.Stop();
            warmUpSource.Release();
            warmUpSource = null;
        }
    }
    
  
    /// <summary>
    /// Starts a looping, reserved warm-up sound when warm-up rises above 0 and releases it when
    /// warm-up reaches 0. Pitch and volume follow their curves, sampled at percent times the
    /// curve's Duration(), so the full curve is covered as warm-up goes from 0 to 1.
    /// </summary>
    private void OnWarmUpChanged(float percent)
    {
        if(warmUpSound != null)
        {
            if(percent > 0)
            {
                if (warmUpSource == null)
                {
                    warmUpSource = SoundEffectManager.Play(warmUpSound, gameObject);
                    warmUpSource.Reserve();
                    warmUpSource.AudioSource.loop = true;
                }
            }
            else if(percent <= 0)
            {
                if (warmUpSource != null)
                {
                    warmUpSource.Stop();
                    warmUpSource.Release();
                    warmUpSource = null;
                }
            }

            if (warmUpSource != null)
            {
                warmUpSource.AudioSource.pitch = warmUpPitch.Evaluate(percent * warmUpPitch.Duration());
                warmUpSource.AudioSource.volume = warmUpVolume.Evaluate(percent * warmUpVolume.Duration());
            }
        }
        if (onWarmUpChanged != null)
            onWarmUpChanged(percent);
    }

	
	/// <summary>
	/// Lowers warm-up by one frame's share of coolDownDuration. With a duration of 2 s and a
	/// deltaTime of 0.5, warm-up drops by 0.25 per call. A duration of 0 resets warm-up to 0 at
	/// once.
	/// </summary>
	private void Cooldown()
	{
		if (coolDownDuration == 0)
		{
			warmUp = 0;
		}
		else
		{
			warmUp -= Time.deltaTime / coolDownDuration;
			warmUp = Mathf.Clamp(warmUp, 0, 1);
		}
        OnWarmUpChanged(GetWarmupPercent());
	}	
	
	/// <summary>
	/// Raises warm-up by one frame's share of warmUpDuration and clamps it to 0..1. It is called
	/// from each trigger callback, so a held trigger reaches 1 after warmUpDuration seconds. A
	/// duration of 0 sets it to full at once.
	/// </summary>
	private void WarmUp()
	{
		if (warmUpDuration == 0)
		{
			warmUp = 1;
		}
		else
		{
			warmUp += Time.deltaTime / warmUpDuration;
			warmUp = Mathf.Clamp(warmUp, 0, 1);
		}
        OnWarmUpChanged(GetWarmupPercent());
	}

    /// <summary>
    /// A dual-wield weapon that has only one trigger active waits twice as long. At 10 bullets per
    /// second that is 0.2 s instead of 0.1 s. The cadence per muzzle is then the same as with both
    /// triggers active.
    /// </summary>
    bool FireIntervalElapsed()
    {
        float elapsed = FireTime - lastFiredTime;
        float duration = fireInterval;

        if(triggerActivationType == TriggerActivationType.DualWield)
        {
            if(!PrimaryTriggerActive || !SecondaryTriggerActive)
            {
                duration *= 2;
            }
        }

        return elapsed >= duration || sustainedFireCount == 0;
    }
    
    public bool HasAmmo()
    {
        return (ammo > 0 || infiniteAmmo);
    }

	/// <summary>
	/// A weapon with requiresWarmUp off is always counted as warmed up, whatever its warm-up value.
	/// </summary>
	public bool HasWarmedUp()
	{
		return GetWarmupPercent() >= 1 || !requiresWarmUp;
	}

	/// <summary>
	/// Returns 1 when warmUpDuration is 0, whatever warmUp holds.
	/// </summary>
	public float GetWarmupPercent()
	{
		if (warmUpDuration == 0)
		{
			return 1;
		}
		return warmUp;
	}

    /// <summary>
    /// Only release-type weapons can be kept from aiming, and only while they have ammo and the
    /// fire interval has not passed.
    /// </summary>
    public bool CanAim()
    {
        return (triggerType == TriggerType.TriggerPressedAndHeld) || (triggerType == TriggerType.TriggerPressed) || FireIntervalElapsed() || (!HasAmmo());
    }

    /// <summary>
    /// Predicts whether the given trigger action would fire under the same rules that
    /// OnTriggerPressed, OnTriggerHeld and OnTriggerReleased apply. It does not check ammo;
    /// AttemptFire handles that by dry-firing.
    /// </summary>
    public bool WillFire(TriggerAction action)
    {
        if (triggerType == TriggerType.TriggerPressedAndHeld)
        {
            bool fireIntervalElapsed = FireIntervalElapsed();

            if (IgnoreFireIntervalOnTriggerPressed && action == TriggerAction.Pressed)
            {
                fireIntervalElapsed = true;
            }

            return fireIntervalElapsed && HasWarmedUp();
        }

        if(triggerType == TriggerType.TriggerPressed)
        {
            return (action == TriggerAction.Pressed && HasWarmedUp());
        }

        if(triggerType == TriggerType.TriggerReleased)
        {
            return (action == TriggerAction.Released && HasWarmedUp());
        }

        return false;
    }

    /// <summary>
    /// Entry point for a single trigger shot. It does nothing before warm-up is complete, fires a
    /// full burst when there is ammo, and dry-fires otherwise.
    /// </summary>
    void AttemptFire(Ray aimRay, TargetingInfo targetingInfo)
    {
        if (!HasWarmedUp())
            return;

        if ( HasAmmo())
        {
            dryFireCount = 0;
            lastFiredTime = FireTime;
            sustainedFireCount++;
            Fire(aimRay, targetingInfo, 0, burst);
        }
        else
        {
            DryFire();
        }
    }

    /// <summary>
    /// Bends the aim ray for one pellet. Pellet 0 samples the recoil curves at the current recoil
    /// value, and later pellets reuse that sample. Each noise component is centred on 0.5 and
    /// scaled by twice the amplitude: a component of 0.75 with an amplitude of 2 gives -1. After
    /// that come the burst pattern entry and, for later pellets, random burst spread. Everything is
    /// then scaled by 0.7.
    /// </summary>
    Ray ApplyRecoil(Ray aimRay, int burstCount)
    {
        if (burstCount == 0)
        {
            shotRecoilX = recoilX.Evaluate(recoil);
            shotRecoilY = recoilY.Evaluate(recoil);
        }
        float x = shotRecoilX;
        float y = shotRecoilY;
        
        x *= recoilScalar;
        y *= recoilScalar;
        Vector2 coord = (Vector2)PerlinNoise.NoiseVector2D(Time.time * inverseRecoilInertia);
        float recoilXD = -(coord.x - 0.5f) * 2 * x;
        float recoilYD = -(coord.y - 0.5f) * 2 * y;

        // The burst pattern wraps: with 3 entries, pellet 4 uses entry 1.
        var pattern = burstPattern.Count > 0 ? burstPattern[burstCount % burstPattern.Count] : Vector3.zero;
        recoilXD += pattern.x;
        recoilYD += pattern.y;

        if (burstCount > 0)
        {
            var recoilBurstX = burstRecoilX.Evaluate(burstCount) * recoilScalar;
            recoilXD += UnityEngine.Random.Range(-recoilBurstX, recoilBurstX);
            var recoilBurstY = burstRecoilY.Evaluate(burstCount) * recoilScalar;
            recoilYD += UnityEngine.Random.Range(-recoilBurstY, recoilBurstY);
        }

        recoilXD *= GlobalRecoilScalar;
        recoilYD *= GlobalRecoilScalar;
        // A recoilYD that is positive pitches the ray upward. The offsets are applied in the aim
        // ray's own frame, so they are relative to where the shooter is looking.
        Quaternion rot = Quaternion.LookRotation(aimRay.direction) * Quaternion.Euler(-recoilYD, recoilXD, 0);
        aimRay.direction = rot * Vector3.forward;
        return aimRay;
    }

    /// <summary>
    /// Fires the remaining pellets of a burst, waiting delay seconds of scaled time before each
    /// one. Each Fire call here has burstCount of 2 or more after it increments the count, so it
    /// never starts another coroutine.
    /// </summary>
    IEnumerator DelayedFire(float delay, Ray aimRay, TargetingInfo targetingInfo, int burstCount, int totalBurst)
    {
        for (int i = burstCount; i < totalBurst; i++)
        {
            float loopDelay = delay;
            while (loopDelay > 0)
            {
                loopDelay -= Time.deltaTime;
                yield return null;
            }
            Fire(aimRay, targetingInfo, i, totalBurst);
        }
    }

    /// <summary>
    /// Fires one pellet and then the rest of the burst. It either recurses at once or hands them to
    /// DelayedFire when burstShotInterval is above 0. Ammo is spent on pellet 0, or on every pellet
    /// when burstConsumesAmmo is set. An empty weapon still fires the free later pellets of a burst
    /// that has already started.
    /// </summary>
    void Fire(Ray aimRay, TargetingInfo targetingInfo, int burstCount = 0, int totalBurst = 1)
    {
        if ((!infiniteAmmo && ammo <= 0))
        {
            if (burstCount == 0 || burstConsumesAmmo)
            {
                return;
            }
        }

        if (drawDebugRay)
            Debug.DrawLine(Muzzel.position, targetingInfo.GetTargetingPosition(0), Color.red, 0.02f);

        if (projectile != null)
        {

            if ((burstCount == 0 || burstConsumesAmmo))
            {
                globalRoundIndex++;
                if (!infiniteAmmo)
                {
                    ammo--;
                }
                // A dual-wield weapon firing from one hand spends two rounds per shot. Along with
                // the doubled interval in FireIntervalElapsed, this keeps the ammo use per second
                // the same as with both hands firing.
                if (triggerActivationType == TriggerActivationType.DualWield)
                {
                    if(!PrimaryTriggerActive || !SecondaryTriggerActive)
                    {
                        if (!infiniteAmmo)
                        {
                            ammo--;
                        }
                    }
                }
            }

            Ray recoilRay = ApplyRecoil(aimRay, burstCount);

            // Moves the target point to the spot on the recoiled ray at the same distance as the
            // original target, so targeting follows the recoil.
            Vector3 recoilPosition = recoilRay.GetPoint(Vector3.Distance(aimRay.origin, targetingInfo.GetTargetingPosition(0)));
            targetingInfo = targetingInfo.MoveTargetingPoint(recoilPosition);

            // Each projectile adds a fixed fraction of MaxRecoil. With MaxRecoil 1.1 and 0.2 per
            // bullet, each pellet adds 0.22. The value is not clamped here; WeaponLateUpdate
            // clamps it.
            recoil += recoilPercentPerBullet * MaxRecoil;
            
            if(burstCount == 0)
            {
                shotIndex++;
            }
            
            projectileInfo.Initialise();
            projectileInfo.targetingInfo = targetingInfo;
            projectileInfo.muzzel = Muzzel;
            projectileInfo.launchPosition = Muzzel.position;
            projectileInfo.sprayId = sprayId;
            projectileInfo.roundIndex = globalRoundIndex;
            projectileInfo.palletIndex = burstCount;
            // Far targets get faster projectiles. Speed is 1x at 20 units or less and 2x at 70 or
            // more: at 45 units, a projectileSpeed of 50 becomes 75.
            projectileInfo.speed = projectileSpeed * Mathf.Lerp(1, 2, Mathf.InverseLerp(20, 70, Vector3.Distance(targetingInfo.GetTargetingPosition(0), projectileInfo.muzzel.position)));
            projectileInfo.shotRay = recoilRay;
            projectileInfo.sprayProjectileIndex = sprayProjectileIndex;
            sprayProjectileIndex++;
            // The projectile is only queued here. WeaponLateUpdate launches it once Time.time
            // passes this time, even with a delay of 0.
            launchProjectileTimes.Add(Time.time + projectileLaunchDelay);
            
            launchProjectiles.Add(projectileInfo);
            if(onFire != null)
                onFire();
            burstCount++;
            if (burstCount < totalBurst)
            {
                float burstInterval = burstShotInterval;
                if (burstInterval > 0)
                {
                    if (burstCount == 1)
                        StartCoroutine(DelayedFire(burstInterval, aimRay, targetingInfo, burstCount, totalBurst));
                }
                else
                {
                    Fire(aimRay, targetingInfo, burstCount, totalBurst);
                }
            }

            if (Ammo <= 0)
                Objective.TriggerObjectiveEvent("WeaponClipEmpty");
        }

    }

    /// <summary>
    /// Must be called once per frame. It recovers recoil while the trigger is released and launches
    /// every queued projectile whose time has passed.
    /// </summary>
    public void WeaponLateUpdate()
    {
        if (TriggerAction == global::TriggerAction.Released)
        {
            recoil -= Time.deltaTime * recoilRecoveryRate;
            recoil = Mathf.Clamp(recoil, 0, MaxRecoil);
        }

        for (int i = 0; i < launchProjectiles.Count; i++)
        {
            if(launchProjectileTimes[i] < Time.time)
            {
                LaunchProjectile(launchProjectiles[i]);
                // The entry is removed from both parallel lists and i is stepped back, so the
                // element that moves into slot i is still checked.
                launchProjectiles.RemoveAt(i);
                launchProjectileTimes.RemoveAt(i);
                i--;
            }
        }

        if(onLateUpdate != null)
        {
            onLateUpdate();
        }
    }

    /// <summary>
    /// Spawns the pooled projectile and its effects. Muzzle flash, particles, fire sound and the
    /// shot event run once per shot, on pellet 0, unless spawnEffectsForEachPalletInBurst is set.
    /// </summary>
    void LaunchProjectile(WeaponProjectileInfo projectileInfo)
    {
        if (onPreLaunchedProjectile != null)
            onPreLaunchedProjectile(projectileInfo);
        if (projectileInfo.palletIndex == 0 || spawnEffectsForEachPalletInBurst)
        {
            if(!HasAmmo())
            {
                if (hideWhenEmpty != null)
                    hideWhenEmpty.gameObject.SetActive(false);
            }
            if(TriggerAction != TriggerAction.Released)
            {
                if (triggerType == TriggerType.TriggerPressed)
                {
                    if (hideWhenEmpty != null)
                        hideWhenEmpty.gameObject.SetActive(false);
                }
            }

            SpawnMuzzleEffect(fireEffect, Quaternion.LookRotation(projectileInfo.targetingInfo.GetTargetingPosition(0) - projectileInfo.muzzel.position));
            EmitFireParticles();

            PlaySound(fire);

            Objective.TriggerObjectiveEvent("ShotFired");
        }

        Projectile newProjectile = ObjectPoolManager.InstantiatePooled(projectile, projectileInfo.muzzel.position, projectileInfo.muzzel.rotation) as Projectile;
        newProjectile.Launched(projectileInfo);
        if (onProjectileLaunched != null)
            onProjectileLaunched(newProjectile);
    }

    /// <summary>
    /// Dry fires since the last real shot. AttemptFire resets it to 0 when it fires.
    /// </summary>
    int dryFireCount;

    /// <summary>
    /// Updating lastFiredTime makes an empty weapon click at the fire rate, not on every frame the
    /// trigger is held.
    /// </summary>
    void DryFire()
    {
        dryFireCount++;

        if (dryFireCount >= 1 && reloadWarning)
        {
            ActionCallout.DisplayText(ActionCalloutText.Reload);
        }

        lastFiredTime = FireTime;
        PlaySound(dryFire);
        if (onDryFire != null)
            onDryFire();
    }

    void EmitFireParticles()
    {
        SharedParticleEmitter particles = FireParticles;
        if(particles != null)
        {
            particles.Emit();
        }
    }

    /// <summary>
    /// Only the most recent muzzle effect is tracked, so HideMuzzleEffect removes only that one.
    /// </summary>
    GameObject effectInstance;
    void SpawnMuzzleEffect(GameObject effectPrefab, Quaternion rotation)
    {
        if (effectPrefab != null)
        {
            effectInstance = ObjectPoolManager.InstantiatePooled(effectPrefab, Muzzel.position, rotation);
        }
    }

    /// <summary>
    /// Returns the effect to its pool. A RecycleObject component handles this itself if the effect
    /// has one.
    /// </summary>
    public void HideMuzzleEffect()
    {
        if (effectInstance != null)
        {
            RecycleObject recycleObject = effectInstance.GetComponent<RecycleObject>();
            if (recycleObject != null)
            {
                recycleObject.Recycle();
            }
            else
            {
                ObjectPoolManager.DestroyPooled(effectInstance);
            }
            effectInstance = null;
        }
    }

    bool reloading;
    /// <summary>
    /// onReloadingChanged fires only when the value really changes.
    /// </summary>
    public bool Reloading
    {
        get
        {
            return reloading;
        }
        set
        {
            if (reloading == value)
                return;
            reloading = value;
            if (onReloadingChanged != null)
                onReloadingChanged();
        }
    }

    public void StartReload()
    {
        Reloading = true;
    }

    public void CancelReload()
    {
        Reloading = false;
    }

    /// <summary>
    /// Finishes a reload: Clip refills to ammoMax, while SingleShell adds one round up to ammoMax,
    /// so a shell reload is repeated once per round. It also resets sustainedFireCount, so the next
    /// shot ignores the interval, and resets recoil.
    /// </summary>
    public void EndReload()
    {
        SoundEffectManager.Play(reload, Muzzel.gameObject);
        Reloading = false;
        sustainedFireCount = 0;
        if(completeCooldownOnReload)
        {
            warmUp = 0;
        }
        switch (reloadType)
        {
            case global::ReloadType.Clip:
                ammo = ammoMax;
                break;
            case global::ReloadType.SingleShell:
                ammo++;
                ammo = Mathf.Clamp(ammo, 0, ammoMax);
                break;
        }
        recoil = 0;
        if (hideWhenEmpty != null)
            hideWhenEmpty.gameObject.SetActive(true);
        if (onReloadComplete != null)
            onReloadComplete();
    }

    #region Debug
    [Header("Debug")]
    public bool drawDebugRay;

    /// <summary>
    /// Fills the renderers array from the children in the editor if it is empty.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (renderers == null || renderers.Length == 0)
        {
            renderers = GetComponentsInChildren<Renderer>();
        }

    }
    #endregion


    public System.Action<Ray, TargetingInfo> onTriggerPressed;
    public System.Action<Ray, TargetingInfo> onTriggerHeld;
    public System.Action<Ray, TargetingInfo> onTriggerReleased;
    public System.Action onTriggerCanceled;
    public System.Action onLateUpdate;
    public System.Action onDestroy;
    public System.Action onReloadingChanged;
    public System.Action onReloadComplete;
    public System.Action onFire;
    public System.Action onDryFire;
    public System.Action<WeaponProjectileInfo> onPreLaunchedProjectile;
    public System.Action<Projectile> onProjectileLaunched;
    public System.Action<float> onWarmUpChanged;

    private SoundEffectInstance warmUpSource;
    bool hidden;

    /// <summary>
    /// Pairs an extra visual part with the hero attach point that AttachToTransforms parents it to.
    /// </summary>
    [Serializable]
    public class AttachTransform
    {
        public Transform attach;
        public HeroAttachPointId attachPoint;
    }
    
    /// <summary>
    /// Acts only on transitions, so setting the same value again does not walk the transforms.
    /// Hiding moves every captured child to the disabled layer, and showing moves them to the hero
    /// layer.
    /// </summary>
    public bool Hidden
    {
        get
        {
            return hidden;
        }
        set
        {
            if (hidden && value == false)
            {
                Show();
            }
            if (hidden == false && value)
            {
                Hide();
            }
            hidden = value;
        }
    }

    void Hide()
    {
        for (int i = 0; i < weaponTransforms.Count; i++)
        {
            if(weaponTransforms[i] != null)
                weaponTransforms[i].gameObject.layer = LayerManager.disabledLayer;
        }
    }

    void Show()
    {
        for (int i = 0; i < weaponTransforms.Count; i++)
        {
            if(weaponTransforms[i] != null)
                weaponTransforms[i].gameObject.layer = LayerManager.heroLayer;
        }
    }
}
