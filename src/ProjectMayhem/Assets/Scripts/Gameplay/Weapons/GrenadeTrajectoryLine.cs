/*
 * Shows a grenade's predicted arc while its trigger is held. A press takes a pooled line renderer
 * with 10 points and sweeps it on. Each held update recomputes the launch velocity from the
 * weapon's attachment to the current target over the projectile's flight time and samples the
 * trajectory into the line. Release, cancel, weapon destruction or disabling fade the line out and
 * return it to the pool.
 */
using UnityEngine;

/// <summary>
/// Line renderer for the trajectory so that users are able to see where the grenade will land after release.
/// </summary>
public class GrenadeTrajectoryLine : MonoBehaviour
{

    public Weapon grenade;

    public GrenadeProjectile grenadeProjectile;

    public RJLineRenderer lineRendererPrefab;

    public float transitionOnTime = 0.3f;
    public float fadeOffTime = 0.3f;

    RJLineRenderer lineRenderer;

    // Use this for initialization
    void Awake()
    {
        grenade.onTriggerPressed += StartTrajectoryLine;
        grenade.onTriggerHeld += UpdateTrajectoryLine;
        grenade.onTriggerReleased += EndTrajectoryLine;
        grenade.onTriggerCanceled += CancelTrajectoryLine;
        grenade.onDestroy += CancelTrajectoryLine;
    }

    void OnDestroy()
    {
        if (grenade != null)
        {
            grenade.onTriggerPressed -= StartTrajectoryLine;
            grenade.onTriggerHeld -= UpdateTrajectoryLine;
            grenade.onTriggerReleased -= EndTrajectoryLine;
            grenade.onTriggerCanceled -= CancelTrajectoryLine;
            grenade.onDestroy -= CancelTrajectoryLine;
        }
    }

    Vector3 GetPosition()
    {
        return grenade.primaryAttachment.position;
    }

    void StartTrajectoryLine(Ray aimRay, TargetingInfo targetingInfo)
    {
        if (lineRenderer != null)
        {
            // A press while a line is still live fades the old one before spawning a new one.
            KillLine();
        }
        lineRenderer = ObjectPoolManager.InstantiatePooled(lineRendererPrefab, GetPosition(), Quaternion.identity);
        lineRenderer.Initialise(10);
        lineRenderer.StartCoroutine(lineRenderer.SweepOnUVs(transitionOnTime, false));
        UpdateTrajectoryLine(aimRay, targetingInfo);
        lineRenderer.UpdateMesh();

    }

    void UpdateTrajectoryLine(Ray aimRay, TargetingInfo targetingInfo)
    {
        if (lineRenderer == null)
        {
            return;
        }

        Vector3 velocity = TrajectoryCalculator.GetLaunchVelocity(grenade.primaryAttachment.position, targetingInfo.GetCurrentTargetPosition(), grenadeProjectile.flightTime);

        Vector3[] points = lineRenderer.Points;

        // Fills the line's existing point array in place, then assigns it back through Points.
        TrajectoryCalculator.GetPointsOnTrajectory(velocity, grenadeProjectile.flightTime, ref points);

        lineRenderer.transform.position = GetPosition();
        lineRenderer.Points = points;
    }

    void EndTrajectoryLine(Ray aimRay, TargetingInfo targetingInfo)
    {
        UpdateTrajectoryLine(aimRay, targetingInfo);
        KillLine();
    }

    void CancelTrajectoryLine()
    {
        KillLine();
    }

    void OnDisable()
    {
        KillLine();
    }

    void KillLine()
    {
        if (lineRenderer == null)
        {
            return;
        }

        // The fade coroutine runs on the line renderer itself, so it continues after this
        // component is disabled. Clearing the field at once lets a new press spawn a fresh line
        // while this one fades.
        lineRenderer.StartCoroutine(lineRenderer.FadeOut(fadeOffTime, false));
        ObjectPoolManager.DestroyPooled(lineRenderer.gameObject, fadeOffTime, false);
        lineRenderer = null;
    }

}
