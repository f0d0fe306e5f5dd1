/*
 * A single rig follows a target point derived from the hero and the active camera settings. It
 * blends pivot rotation, pan and field of view from a start snapshot toward the target settings
 * over their crossfade duration. Cut snaps everything at once, and the settings-based CrossFade
 * snapshots the current motion and then either cuts or starts a blend. In edit mode,
 * PreviewSettings applies settings directly. Static helpers route shakes, screen effects and
 * podium layer masks through the one instance set in Awake, and they do nothing while no instance
 * exists.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HeroCamera : MonoBehaviour
{
    /// <summary>
    /// Animator state played when settings carry no animation clip, so the controller needs a state
    /// of this name.
    /// </summary>
    private const string HeroCameraDefaultState = "DefaultState";

    private Vector3 currentVelocity = Vector3.zero;
    public float falloffDistance = 100f;
    /// <summary>
    /// Reciprocal of falloffDistance, set in Awake. It maps a distance into the falloff curve's
    /// input: 50 units with a falloff of 100 evaluates the curve at 0.5.
    /// </summary>
    float inverseFalloffDistance = 1f;
    HeroCameraSettingsData startBlendCameraSettings = new HeroCameraSettingsData();
    HeroCameraSettingsData targetCameraSettings = new HeroCameraSettingsData();

    [Header("Camera Components")]
    public Hero hero;
    public Camera aimCamera;
    public Camera cameraNode;
    public LayerMask cameraCullingMask;
    public Animator animator;

    [Header("Camera Shake")]
    public CameraShake cameraShake;
    public AnimationCurve shakeDistanceFalloff;

    [Header("Damage Vignette")]
    public DamageVignette damageVignette;
    public ScreenFlashVignette screenFlashVignette;

    [Header("Dynamic Transforms")]
    public Transform dynamicPivot;
    public Transform dynamicPan;

    [Header("End Of Level Stuff")]
    public Camera heroOnTopCamera;

    LayerMask podiumBackgroundMask;
    LayerMask podiumBackgroundAndHeroMask;
    LayerMask heroMask;
    LayerMask noHeroMask;

    static float fov = 1.7777777f;

    /// <summary>
    /// At 16:9 or wider, inverseAspect is 9/16 and the factor is 1. At 4:3 it is 16/9 × 0.75 ≈
    /// 1.33, which widens the field of view. With podium blend at its 0.5 cap, 4:3 gives about
    /// 1.17.
    /// </summary>
    float AspectRatioFovFactor
    {
        get
        {
            return Mathf.Lerp(16f / 9f * inverseAspect, 1f, podiumModeBlend);
        }
    }

    public void CrossFade(HeroCameraSettingsData settings)
    {
			// The start snapshot takes the current smoothed fov and pivot rotation.
			startBlendCameraSettings.fieldOfView = fov;
			startBlendCameraSettings.rotation = dynamicPivot.rotation;
        startBlendCameraSettings.rotationStart = dynamicPivot.rotation;
        // rotationEnd extrapolates the pivot's current spin over the crossfade, so the start side
        // of the blend keeps turning instead of freezing.
        startBlendCameraSettings.rotationEnd = dynamicPivot.rotation * Quaternion.AngleAxis(angularSpeed * settings.crossfadeDuration, angularRotationAxis);

        // Clearing the spline parameter forces a full-range search for the new settings.
        settings.lastSplineT = -1;

        // The old target uses the hero flags from before this call, and the new target uses the
        // current ones.
        Vector3 oldTargetPosition = GetTargetPosition(targetCameraSettings, lastHeroSettings);
        lastHeroSettings.Set(hero);
        Vector3 newTargetPosition = GetTargetPosition(settings, lastHeroSettings);

        Vector3 targetDisplacement = transform.worldToLocalMatrix * (newTargetPosition - oldTargetPosition);

        Vector3 panDisplacement = dynamicPan.worldToLocalMatrix * (newTargetPosition - oldTargetPosition);

        transform.position += targetDisplacement;
        // The rig moves toward the new target while the pan moves the opposite way. That
        // compensated pan becomes the start pan.
        dynamicPan.localPosition -= panDisplacement;

        startBlendCameraSettings.pan = dynamicPan.localPosition;

        targetCameraSettings.CopyFrom(settings);

        startCameraSettingsBlendTime = Time.time;

        // snapNextCamera is static and set in Awake, so the first call after Awake always cuts.
        if (settings.crossfadeDuration <= 0f || snapNextCamera)
        {
            Cut(settings);
        }
        else
        {
            CrossFade(targetCameraSettings.cameraAnimationClip, targetCameraSettings.crossfadeDuration);
        }

        snapNextCamera = false;
    }

    static HeroCamera instance;
    public static HeroCamera Instance
    {
        get
        {
            return instance;
        }
    }

    void SetInverseAspect()
    {
        inverseAspect = 1f / cameraNode.aspect;

        //clamp to 16/9
        if (cameraNode.aspect > (16f / 9f))
        {
            // Aspect ratios wider than 16:9 are treated as 16:9, which caps AspectRatioFovFactor
            // at 1.
            inverseAspect = 9f / 16f;
        }
    }

    void OnEnable()
    {
    }

    void Awake()
    {
        instance = this;
        hero = Hero.GetHero();
        SetInverseAspect();
        targetCameraSettings.SetDefaultValues();
        startBlendCameraSettings.SetDefaultValues();

        angularSpeed = 0f;
        fovVelocity = 0f;
        panVelocity = Vector3.zero;

        inverseFalloffDistance = 1f / falloffDistance;

        heroOnTopCamera.enabled = false;

        // Culling masks are only changed in play mode, because the component also runs in the
        // editor.
        if (Application.isPlaying)
        {
            instance.cameraNode.cullingMask = cameraCullingMask;

            noHeroMask = LayerMaskUtility.RemoveFromMask(instance.cameraNode.cullingMask, "Hero");
            podiumBackgroundAndHeroMask = LayerMaskUtility.NamesToMask("PodiumBackground", "Hero");
            podiumBackgroundMask = LayerMaskUtility.NamesToMask("PodiumBackground");
            heroMask = LayerMaskUtility.NamesToMask("Hero");
        }

        snapNextCamera = true;
    }

    public static void CutToTargetSettings()
    {
        instance.Cut(instance.targetCameraSettings);
    }

    public static void StartPodiumSequence()
    {
        instance.podiumMode = true;

        // The main camera drops the hero layer, and heroOnTopCamera, which Update enables while
        // podiumMode is set, draws the hero.
        instance.cameraNode.cullingMask = instance.noHeroMask;

        instance.heroOnTopCamera.enabled = true;
        PodiumMenuBackground.SpawnArmouryLights();
    }

    public static void EndPodiumSequence(bool includeHeroInBackground = false)
    {
        if (includeHeroInBackground)
            instance.cameraNode.cullingMask = instance.podiumBackgroundAndHeroMask;
        else
            instance.cameraNode.cullingMask = instance.podiumBackgroundMask;

        // Afterwards the main camera shows only the podium background (optionally with the hero),
        // and the top camera shows only the hero layer.
        instance.heroOnTopCamera.cullingMask = instance.heroMask;
    }

    float startCameraSettingsBlendTime;

    bool podiumMode;
    float podiumModeBlend;
    float maxPodiumModeBlend = 0.5f;

    Vector3 target = Vector3.zero;

    /// <summary>
    /// Snapshot of hero flags, so the target position can be computed for earlier flags as well as
    /// current ones.
    /// </summary>
    struct HeroSettings
    {
        public bool IsKinematic;
        public bool Grounded;
        public bool CameraTracking;
        public bool AlternateCameraFocusPoint;
        public bool DeathTrigger;
        public bool JumpState;
        public Transform aimOrigin;

        public void Set(Hero hero)
        {
            IsKinematic = hero.IsKinematic;
            Grounded = hero.Grounded;
            CameraTracking = hero.CameraTracking;
            AlternateCameraFocusPoint = hero.AlternateCameraFocusPoint;
            DeathTrigger = hero.DeathTrigger;
            JumpState = hero.JumpState;
            aimOrigin = hero.aimOrigin;
        }
    }

    HeroSettings lastHeroSettings;

    Vector3 GetTargetPosition(HeroCameraSettingsData settingsData, HeroSettings heroSettings, bool isCut = false)
    {
        Vector3 targetPos = target;
        if (heroSettings.DeathTrigger)
        {
            // On death the last computed target is kept, so the camera stops following.
            return targetPos;
        }

        if ((heroSettings.CameraTracking && !settingsData.disableCameraTracking)
            || settingsData.spline != null
            || settingsData.point != null)
        {
            targetPos = hero.transform.position;

            if (heroSettings.AlternateCameraFocusPoint)
                targetPos = heroSettings.aimOrigin.position;

            //if not cut
            if (!isCut && Application.isPlaying)
            {
                // While jumping or falling in play, the target y may drop to the rig's height but
                // not rise above it, so the camera holds height in the air. A cut skips this.
                if (heroSettings.JumpState || ((!heroSettings.IsKinematic) && !heroSettings.Grounded))
                {
                    //jump or fall like state
                    //hold height while in the air
                    //drop to y lock position when on ground again
					if (transform.position.y < targetPos.y)
					{
						targetPos.y = transform.position.y;
					}
                }
            }

            if (settingsData.point != null)
            {
                // A fixed point overrides both the hero position and any spline.
                targetPos = settingsData.point.position;
            }
            else if (settingsData.spline != null)
            {
                float min = 0;
                float max = 1f;

                if (settingsData.lastSplineT >= 0)
                {
                    // Once a parameter is known, the search stays within ±0.05 of it. For example,
                    // 0.5 searches 0.45 to 0.55. The result is written back so the next frame
                    // narrows around it.
                    min = Mathf.Clamp01(settingsData.lastSplineT - 0.05f);
                    max = Mathf.Clamp01(settingsData.lastSplineT + 0.05f);
                }

                settingsData.lastSplineT = settingsData.spline.GetClosestPointParamOptimised(targetPos, 1, min, max, (max - min) * 0.05f);
                targetPos = settingsData.spline.GetPositionOnSpline(settingsData.lastSplineT);
            }
        }
        else if (settingsData.TriggerTransform != null)
        {
            //If camera is not tracking hero, just use the trigger transform position
            targetPos = settingsData.TriggerTransform.position;
        }

        return targetPos;
    }

    void Update()
    {
        heroOnTopCamera.enabled = cameraNode.enabled && podiumMode;

        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
        {
            // Desktop windows can be resized, so the aspect is re-read each frame. Mobile keeps
            // the value from Awake.
            SetInverseAspect();
        }

        // Nothing follows while there is no hero or the main camera is disabled.
        if (hero == null || cameraNode.enabled == false)
        {
            return;
        }

        lastHeroSettings.Set(hero);
        target = GetTargetPosition(targetCameraSettings, lastHeroSettings);

        if (!Application.isPlaying)
        {
            transform.position = target;
        }
        else
        {
            transform.position = Vector3.SmoothDamp(transform.position, target, ref currentVelocity, 0.1f);
        }

        BlendTargetDynmaicValues();
    }

    void BlendTargetDynmaicValues()
    {
        if (Application.isPlaying)
        {
            float t = 1f;
            t = Mathf.InverseLerp(startCameraSettingsBlendTime, (startCameraSettingsBlendTime + targetCameraSettings.crossfadeDuration), Time.time);
            // Eased blend: 0.25 s into a 1 s crossfade gives 0.25, and SmoothStep turns that into
            // 0.15625.
            t = Mathf.SmoothStep(0f, 1f, t);

            // With a zero duration InverseLerp returns 0, so the blend is forced to finish at
            // once.
            if(startCameraSettingsBlendTime == (startCameraSettingsBlendTime + targetCameraSettings.crossfadeDuration))
            {
                t = 1f;
            }

            BlendTargetDynmaicValues(t);
        }
        else
        {
            PreviewSettings(targetCameraSettings);
        }
    }

	private static float inverseAspect = 1f;

    void BlendTargetDynmaicValues(float t)
    {
        // The start rotation keeps advancing along the arc extrapolated in CrossFade.
        startBlendCameraSettings.rotation = Quaternion.Slerp(startBlendCameraSettings.rotationStart, startBlendCameraSettings.rotationEnd, t);

        Quaternion targetOrientationOnSpline = Quaternion.LookRotation(targetCameraSettings.forward);
        if (targetCameraSettings.point != null)
        {
            targetOrientationOnSpline = targetCameraSettings.point.rotation * targetOrientationOnSpline;
        }
        else if (targetCameraSettings.spline != null)
        {
            // Tangent mode uses the spline's own orientation. Other modes look along the tangent
            // at the last projected parameter.
            if (targetCameraSettings.spline.rotationMode == Spline.RotationMode.Tangent)
            {
                targetOrientationOnSpline = targetCameraSettings.spline.GetOrientationOnSpline(targetCameraSettings.lastSplineT) * targetOrientationOnSpline;
            }
            else
            {
                targetOrientationOnSpline = Quaternion.LookRotation(targetCameraSettings.spline.GetTangentToSpline(targetCameraSettings.lastSplineT).normalized) * targetOrientationOnSpline;
            }
        }

        Quaternion oldPivotRotation = dynamicPivot.rotation;
        dynamicPivot.rotation = Quaternion.Slerp(startBlendCameraSettings.rotation, targetOrientationOnSpline, t);

        Quaternion deltaRotation = Quaternion.Inverse(oldPivotRotation) * dynamicPivot.rotation;
        deltaRotation.ToAngleAxis(out angularSpeed, out angularRotationAxis);
        // The angle is in degrees and is scaled by inverse delta time to give degrees per second.
        // CrossFade uses this to extrapolate the next blend.
        angularSpeed *= TimeController.inverseDeltaTime;

        // Smoothing time shrinks from the crossfade duration to 0.15 s as the blend finishes. With
        // a 1 s fade at t = 0.5, it is 0.575 s.
        float timeDurationToMoveCamera = Mathf.Lerp(targetCameraSettings.crossfadeDuration, 0.15f, t);

        dynamicPan.localPosition = Vector3.SmoothDamp(dynamicPan.localPosition, targetCameraSettings.pan, ref panVelocity, timeDurationToMoveCamera);
        fov = Mathf.SmoothDamp(fov, targetCameraSettings.fieldOfView, ref fovVelocity, timeDurationToMoveCamera);

        if (podiumMode)
        {
            // Moving at 2 per second, the podium blend reaches its 0.5 cap in 0.25 s.
            podiumModeBlend = Mathf.MoveTowards(podiumModeBlend, maxPodiumModeBlend, Time.deltaTime * 2);
        }

        // The aim camera ignores zoom. The main and top cameras also take CameraZoom's FOVScale.
        aimCamera.fieldOfView = AspectRatioFovFactor * fov * aimCameraFovScale;
        heroOnTopCamera.fieldOfView = cameraNode.fieldOfView = (AspectRatioFovFactor * fov) * cameraZoom.FOVScale;
    }

    /// <summary>
    /// Applies settings instantly with no blend, as the edit-mode path of BlendTargetDynmaicValues.
    /// Without a hero, it stops after resetting the blend state and leaves the transforms and fovs
    /// untouched.
    /// </summary>
    public void PreviewSettings(HeroCameraSettingsData settings)
    {
        targetCameraSettings.CopyFrom(settings);
        startBlendCameraSettings.CopyFrom(settings);
        angularSpeed = 0f;
        fovVelocity = 0f;
        panVelocity = Vector3.zero;

        if (startBlendCameraSettings.point != null)
        {
            Quaternion pointRotation = startBlendCameraSettings.point.rotation * Quaternion.LookRotation(startBlendCameraSettings.forward);
            startBlendCameraSettings.rotation = pointRotation;
            startBlendCameraSettings.rotationStart = pointRotation;
            startBlendCameraSettings.rotationEnd = pointRotation;
        }
        else if (startBlendCameraSettings.spline != null)
        {
            Quaternion startOrientationOnSpline = Quaternion.LookRotation(startBlendCameraSettings.forward);
            // The spline parameter is searched near the rig's current position and used only for
            // this orientation.
            float startSplineT = startBlendCameraSettings.spline.GetClosestPointParamOptimised(transform.position, 3, 0f, 1f, 0.01f);
            if (startBlendCameraSettings.spline.rotationMode == Spline.RotationMode.Tangent)
            {
                startOrientationOnSpline = startBlendCameraSettings.spline.GetOrientationOnSpline(startSplineT) * startOrientationOnSpline;
            }
            else
            {
                startOrientationOnSpline = Quaternion.LookRotation(startBlendCameraSettings.spline.GetTangentToSpline(startSplineT).normalized) * startOrientationOnSpline;
            }
            startBlendCameraSettings.rotation = startOrientationOnSpline;
            startBlendCameraSettings.rotationStart = startOrientationOnSpline;
            startBlendCameraSettings.rotationEnd = startOrientationOnSpline;
        }
        else
        {
            Quaternion rotation = Quaternion.LookRotation(startBlendCameraSettings.forward);
            startBlendCameraSettings.rotation = rotation;
            startBlendCameraSettings.rotationStart = rotation;
            startBlendCameraSettings.rotationEnd = rotation;
        }

        if (hero == null)
        {
            return;
        }

        HeroSettings heroSettings = new HeroSettings();
        heroSettings.Set(hero);
        transform.position = target = GetTargetPosition(targetCameraSettings, heroSettings, true);
        dynamicPivot.localRotation = startBlendCameraSettings.rotation;
        dynamicPan.localPosition = settings.pan;

        fov = settings.fieldOfView;

        aimCamera.fieldOfView = AspectRatioFovFactor * fov * aimCameraFovScale;
        heroOnTopCamera.fieldOfView = cameraNode.fieldOfView = (AspectRatioFovFactor * fov) * cameraZoom.FOVScale;
    }

    void OnDrawGizmos()
    {
        // In edit mode, Update runs on each gizmo draw so the rig follows edits in the scene view.
        if (!Application.isPlaying)
            Update();
    }

    public void Cut(HeroCameraSettingsData cameraSettingsData)
    {
        // This writes into the caller's settings as well as the copy, so later crossfades from
        // them restart the spline search.
        cameraSettingsData.lastSplineT = -1;
        targetCameraSettings.CopyFrom(cameraSettingsData);

        lastHeroSettings.Set(hero);
        // isCut skips the airborne height hold, so the rig lands exactly on the target.
        transform.position = target = GetTargetPosition(targetCameraSettings, lastHeroSettings, true);
        angularSpeed = 0f;
        fovVelocity = 0f;
        panVelocity = Vector3.zero;

        startBlendCameraSettings.CopyFrom(cameraSettingsData);
        if (startBlendCameraSettings.point != null)
        {
            Quaternion pointRotation = startBlendCameraSettings.point.rotation * Quaternion.LookRotation(startBlendCameraSettings.forward);
            startBlendCameraSettings.rotation = pointRotation;
            startBlendCameraSettings.rotationStart = pointRotation;
            startBlendCameraSettings.rotationEnd = pointRotation;
        }
        else if (startBlendCameraSettings.spline != null)
        {
            Quaternion startOrientationOnSpline = Quaternion.LookRotation(startBlendCameraSettings.forward);
            startBlendCameraSettings.lastSplineT = startBlendCameraSettings.spline.GetClosestPointParamOptimised(transform.position, 3, 0f, 1f, 0.05f);
            if (startBlendCameraSettings.spline.rotationMode == Spline.RotationMode.Tangent)
            {
                startOrientationOnSpline = startBlendCameraSettings.spline.GetOrientationOnSpline(startBlendCameraSettings.lastSplineT) * startOrientationOnSpline;
            }
            else
            {
                startOrientationOnSpline = Quaternion.LookRotation(startBlendCameraSettings.spline.GetTangentToSpline(startBlendCameraSettings.lastSplineT).normalized) * startOrientationOnSpline;
            }
            startBlendCameraSettings.rotation = startOrientationOnSpline;
            startBlendCameraSettings.rotationStart = startOrientationOnSpline;
            startBlendCameraSettings.rotationEnd = startOrientationOnSpline;
        }
        else
        {
            Quaternion rotation = Quaternion.LookRotation(startBlendCameraSettings.forward);
            startBlendCameraSettings.rotation = rotation;
            startBlendCameraSettings.rotationStart = rotation;
            startBlendCameraSettings.rotationEnd = rotation;
        }

        if (cameraSettingsData.cameraAnimationClip != null)
        {
            // The animator must have a state named after the clip.
            animator.Play(cameraSettingsData.cameraAnimationClip.name, 0, 0f);
            // compute and apply bone values, and call OnAnimatorIK and OnAnimatorMove
            animator.Update(0f);
        }
        else
        {
            animator.Play(HeroCameraDefaultState, 0, 0f);
        }

        dynamicPivot.localRotation = startBlendCameraSettings.rotation;
        dynamicPan.localPosition = cameraSettingsData.pan;

        fov = cameraSettingsData.fieldOfView;
        aimCamera.fieldOfView = AspectRatioFovFactor * fov * aimCameraFovScale;
        heroOnTopCamera.fieldOfView = cameraNode.fieldOfView = (AspectRatioFovFactor * fov) * cameraZoom.FOVScale;
    }

    public void CrossFade(AnimationClip clip, float crossFadeDuration = 1f)
    {
        if (clip == null)
        {
            // A fixed-time crossfade restarts the target state from its beginning over
            // crossFadeDuration seconds.
            animator.CrossFadeInFixedTime(HeroCameraDefaultState, crossFadeDuration, 0, 0f);
        }
        else
        {
            animator.CrossFadeInFixedTime(clip.name, crossFadeDuration, 0, 0f);
        }
    }

    float angularSpeed;
    public CameraZoom cameraZoom;

    Vector3 panVelocity = Vector3.zero;
    Vector3 angularRotationAxis = Vector3.forward;

    float aimCameraFovScale = 1f;
    float fovVelocity;

    public static void Shake(float amplitude, float sample)
    {
        if (instance == null)
        {
            return;
        }

        instance.cameraShake.Shake(amplitude, sample);
    }

    public static void Shake(float amplitude, float sample, Vector3 position)
    {
        if (instance == null)
        {
            return;
        }

        float distance = Vector3.Distance(position, instance.transform.position);
        amplitude = instance.shakeDistanceFalloff.Evaluate(distance * instance.inverseFalloffDistance) * amplitude;

        instance.cameraShake.Shake(amplitude, sample);
    }

    public static void ShakeOneshot(float amplitude, float frequency, float duration, Vector3 position)
    {
        if(instance == null)
        {
            return;
        }

        float distance = Vector3.Distance(position, instance.transform.position);
        // The viewport term is 1 at 0 and 0 at 0.3 or beyond: 0.15 halves the shake, before
        // distance falloff.
        amplitude = Mathf.InverseLerp(0.3f, 0f, instance.aimCamera.OutsideViewportFactor(position)) * instance.shakeDistanceFalloff.Evaluate(distance * instance.inverseFalloffDistance) * amplitude;

        instance.cameraShake.ShakeOneshot(amplitude, frequency, duration);
    }

    public static void ShakeOneshot(float amplitude, float frequency, float duration)
    {
        if (instance == null)
        {
            return;
        }

        instance.cameraShake.ShakeOneshot(amplitude, frequency, duration);
    }

    public static CameraShake.OneshotShake ShakeContinuous(float amplitude, float frequency)
    {
        if (instance == null)
        {
            return null;
        }

        return instance.cameraShake.StartShakeContinuous(amplitude, frequency);
    }

    public static void StopContinuousShake(CameraShake.OneshotShake shake, float fadeDuration)
    {
        if (instance == null || shake == null)
        {
            return;
        }

        instance.cameraShake.EndContinuousShake(shake, fadeDuration);
    }

    public static CameraShake.OneshotShake ShakeContinuous(float amplitude, float frequency, Vector3 position)
    {
        if (instance == null)
        {
            return null;
        }

        float distance = Vector3.Distance(position, instance.transform.position);
        amplitude = instance.shakeDistanceFalloff.Evaluate(distance * instance.inverseFalloffDistance) * amplitude;

        return instance.cameraShake.StartShakeContinuous(amplitude, frequency);
    }

	[ContextMenu("SetDefaultCamera")]
	public void SetDefaultCamera()
	{
		// Resets blend state and velocities only. The rig position and cameras update on the next
		// blend.
		targetCameraSettings.SetDefaultValues();
		startBlendCameraSettings.SetDefaultValues();
		angularSpeed = 0f;
		fovVelocity = 0f;
		panVelocity = Vector3.zero;
	}

	static bool snapNextCamera = true;

    #region Screen Effects

    public static void StartDamageScreenEffect()
    {
        if (instance == null)
        {
            return;
        }

        instance.damageVignette.StartEffect();
    }

    public static void StartFlashScreenEffect()
    {
        if (instance == null)
        {
            return;
        }

        instance.screenFlashVignette.StartEffect();
    }

    #endregion

    public static bool TestLineOfSight(Vector3 testPoint)
    {
        if (HeroCamera.Instance == null)
        {
            return false;
        }

        if (!Application.isPlaying)
        {
            return false;
        }

        RaycastHit hit;

        // A hit counts as blocking only if it is closer than the aim camera. Without an instance
        // or outside play mode, the test reports no line of sight.
        if (Physics.Raycast(testPoint, HeroCamera.Instance.aimCamera.transform.position - testPoint, out hit, float.MaxValue, LayerManager.heroShootableLayerMask.layerMask)
            && hit.distance < Vector3.Distance(testPoint, HeroCamera.Instance.aimCamera.transform.position))
        {
            return false;
        }

        return true;
    }
}
