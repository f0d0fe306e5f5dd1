/*
 * Shows a charge-then-launch warning marker for an incoming shot and keeps one animation clip in
 * step with real timing. StartDangerWarning places and scales the marker at the muzzle and freezes
 * the clip on its first frame. After the optional delay, StartCharge plays the first chargeTime
 * seconds of clip over the time left until launch, and SetProjectile plays the rest over the
 * projectile's predicted interception time. LateUpdate follows the tracked transform, counts down
 * the delay and re-times the clip each frame.
 */
using UnityEngine;

public class DangerShotWarning : MonoBehaviour
{
    [Header("Audio")]
    public SoundEffectDefinition charge;
    public SoundEffectDefinition launch;

    [Header("Animation")]
    public Animator Animator;
    public AnimationClip animationClip;

    public bool targetHero;
    public bool disableInScreenshotMode;
    public float chargeTime = 0.8f;

    Projectile projectile;
    Transform followTransform;

    const float baseScaleDistance = 25;
    float inverseBaseScaleDistance = 1.0f / baseScaleDistance;

    float animationLength = 1;

    Camera cam;

    float chargeDelay;
    float timeUntilLaunch;

    bool destroyed;

    float timePlayed; // time played since last change in animation speed, have to track because it lets me not worry about the timing of the acutal 'play'

    void Awake()
    {
        animationLength = animationClip.length;
    }

    public void StartDangerWarning(Transform muzzel, float timeTillLaunch, float delay)
    {
        cam = HeroCamera.Instance.cameraNode;
        destroyed = false;
        if (disableInScreenshotMode && DebugMajorMayhem.ScreenshotMode)
        {
            gameObject.SetLayerRecursively(LayerManager.disabledLayer);
        }

        SetFollowTransform(muzzel);

        Animator.Play(animationClip.name, 0, 0.0f);
        Animator.speed = 0;
        // Update(0) applies the frozen first frame now, before the charge starts.
        Animator.Update(0);

        float distance = Vector3.Distance(cam.transform.position, muzzel.position);
        // Distance is divided by 25 and mapped from 0..100 onto 0.01..100, so scale grows by about
        // 0.04 per unit and clamps past 2500 units. At 250 units, 10/100 gives t 0.1 and a scale
        // of about 10.
        float lerpT = Mathf.InverseLerp(0, 100, distance * inverseBaseScaleDistance);
        float scale = Mathf.Lerp(0.01f, 100, lerpT);

        Vector3 targetScale = Vector3.one * scale;

        // Unless aiming at the hero, the marker faces along the camera and is flattened in depth;
        // otherwise it points away from the hero's aim position.
        if (!targetHero)
        {
            targetScale.z = 0.3f;
            transform.forward = cam.transform.forward;
        }
        else
        {
            transform.forward = (transform.position - Hero.GetHero().EnemyAimPosition).normalized;
        }

        transform.localScale = targetScale;

        chargeDelay = delay;
        timeUntilLaunch = timeTillLaunch;

        if (chargeDelay <= 0)
        {
            StartCharge();
        }
    }

    void StartCharge()
    {
        // A negative delay keeps LateUpdate's countdown from firing again.
        chargeDelay = -1.0f;
        float scalar = 1;
        if (timeUntilLaunch > 0.01f)
        {
            // This speed makes the first chargeTime seconds of clip last until launch: chargeTime
            // 0.8 with 1.6 seconds to go plays at 0.5.
            scalar = chargeTime / timeUntilLaunch;
        }

        SoundEffectManager.PlayUISound(charge, null);
        Animator.Play(animationClip.name, 0, 0.0f);
        Animator.speed = scalar;
        timePlayed = 0;

    }

    private void OnDisable()
    {
        StopAllCoroutines();

        if (projectile != null)
        {
            projectile.onDestroy -= OnProjectileDestroy;
        }

        projectile = null;
        followTransform = null;
    }

    public void OnProjectileDestroy(Projectile p)
    {
        DestroyMe();
    }

    public void OnEndOfLevelAutoPool()
    {
        DestroyMe();
    }

    public void DestroyMe()
    {
        // Stops the same object from being returned to the pool twice, since projectile
        // destruction, level end and a missing camera can each call this. StartDangerWarning
        // clears the flag when the pooled object is reused.
        if (destroyed)
        {
            return;
        }

        StopAllCoroutines();
        destroyed = true;

        if (projectile != null)
        {
            projectile.onDestroy -= OnProjectileDestroy;
        }

        projectile = null;
        followTransform = null;

        ObjectPoolManager.DestroyPooled(gameObject);
    }

    public void SetFollowTransform(Transform follow)
    {
        followTransform = follow;

        if (follow != null)
        {
            transform.position = follow.position;
        }
    }

    /// <summary>
    /// Give this warning a projectile to watch, destroys the warning when the projectile is detonated/destroyed
    /// </summary>
    /// <param name="newProjectile"></param>
    public void SetProjectile(Projectile newProjectile)
    {
        projectile = newProjectile;
        projectile.onDestroy += OnProjectileDestroy;

        SoundEffectManager.PlayUISound(launch, null);

        if (projectile.lerpPosition != null)
        {
            SetFollowTransform(projectile.lerpPosition);
        }
        else
        {
            SetFollowTransform(projectile.transform);
        }

        float newFlightTime = newProjectile.GetInterceptionTime();

        float scalar = 1f;

        if (newFlightTime > 0.01f)
        {
            // The remaining clip is spread over the flight: a 2 s clip, chargeTime 0.8 and a 0.6 s
            // flight give speed 2.
            scalar = Mathf.Max(0, (animationLength - chargeTime)) / newFlightTime;
        }

        Animator.Play(animationClip.name, 0, chargeTime / animationLength);
        Animator.speed = scalar;
        timePlayed = 0;
    }

    void LateUpdate()
    {
        // cam is set only by StartDangerWarning, so an instance updated before it is started
        // removes itself.
        if (cam == null)
        {
            DestroyMe();
            return;
        }

        if (chargeDelay > 0)
        {
            chargeDelay -= Time.deltaTime;
            if (chargeDelay <= 0)
            {
                StartCharge();
            }
        }

        if (followTransform != null)
        {
            transform.position = followTransform.position;
            if (!targetHero)
            {
                transform.forward = cam.transform.forward;
            }
            else
            {
                transform.forward = (transform.position - Hero.GetHero().EnemyAimPosition).normalized;
            }
        }
        if (projectile != null)
        {
            // timePlayed counts clip seconds advanced since launch, so scaling by the current
            // speed keeps it right as the speed changes.
            timePlayed += Time.deltaTime * Animator.speed;

            float flightTime = projectile.GetInterceptionTime();

            float scalar = 1f;
            if (flightTime > 0.01f)
            {
                // The clip is re-seated at its current point and its speed recomputed from the
                // latest interception estimate: length 2, chargeTime 0.8, timePlayed 0.4 and a 0.6
                // s flight give position 0.6 and speed 1.33.
                scalar = Mathf.Max(0, (animationLength - (chargeTime + timePlayed))) / flightTime;
            }

            Animator.Play(animationClip.name, 0, (chargeTime + timePlayed) / animationLength);
            Animator.speed = scalar;
        }
    }
}
