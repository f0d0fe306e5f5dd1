using UnityEngine;

/// <summary>
/// This bullet arcs, great for tennis balls, etc.
/// </summary>
public class ArcingBullet : Projectile
{
    public AnimationCurve speedMultiplierOverTargetDistance;

    public MinMaxValue range = new MinMaxValue(0, 0);

    public MinMaxValue rangeSpeed = new MinMaxValue(0, 0);

    public float length = 1;

    public float gravityScalar = 1.0f;

    public float maxArcHeight = 15.0f;

    float speed = 50.0f;

    Vector3 target = Vector3.zero;

    Vector3 direction = Vector3.forward;
    Vector3 position = Vector3.zero;
    Vector3 startPosition = Vector3.zero;
    float startDistance;

    float currentTime;
    float flightTime;


    public override float GetInterceptionTime()
    {
        return projectileInfo.targetingInfo.GetInterceptionTime(transform.position, transform.forward * speed, 3);
    }

    /// <summary>
    /// Called when we first set the projectyile, gives the projectile the reference data it needs, and triggers first update
    /// </summary>
    /// <param name="projectileInfo"></param>
    public override void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
    {
        speed = projectileInfo.speed;

        // using the speed here trying to figure out where bullet will travel, to allot for the round trip in the gravity field, should give some error in distance
        float rangeSpeedT = rangeSpeed.GetT(speed); // use rounded speed for normalisation, will mean more predicatble maximums.

        float calcRange = range.Lerp(rangeSpeedT);

        Vector3 floorTest = projectileInfo.targetingInfo.GetCurrentTargetPosition() - transform.position;

        if (rangeSpeed.Max > speed && floorTest.magnitude > calcRange)
        {
            floorTest = floorTest.normalized * calcRange;
            projectileInfo.targetingInfo = this.projectileInfo.targetingInfo = projectileInfo.targetingInfo.MoveTargetingPoint(transform.position + floorTest);
        }

        direction = floorTest.normalized;

        if (speedMultiplierOverTargetDistance != null && speedMultiplierOverTargetDistance.length > 0)
        {
            speed *= speedMultiplierOverTargetDistance.Evaluate(floorTest.magnitude);
        }

        Vector3 vel = direction * speed;

        if (!projectileInfo.isSeeker)
        {
            target = projectileInfo.targetingInfo.GetTargetingPosition(transform.position, vel);
        }
        else
        {
            target = projectileInfo.targetingInfo.GetCurrentTargetPosition();
        }

        if (projectileInfo.targetingInfo.AddInterceptVelocity())
        {
            speed += projectileInfo.targetingInfo.GetCurrentTargetVelocity().magnitude;
        }

        transform.forward = direction = (target - transform.position).normalized;
        Vector3 distanceCheck = target - transform.position;
        transform.position = position = startPosition = transform.position + (transform.forward * Mathf.Min(distanceCheck.magnitude, length)); // move forward to hide the size of the shape.
        startDistance = Vector3.Distance(position, target);
        flightTime = startDistance / speed;

        currentTime = 0;
    }

    public override void OnProjectileUpdate()
    {
        if (destroyed)
        {
            return;
        }

        // 0 at frame 1, so all kind of bugs if we don't return here.
        if (Time.deltaTime <= 0.0f)
        {
            return;
        }

        bool nearTargetFrame = currentTime < flightTime && currentTime + Time.deltaTime > flightTime;
        currentTime += Time.deltaTime;

        // reset target each frame
        Vector3 curTarget = target;

        if (!projectileInfo.isSeeker)
        {
            curTarget = projectileInfo.targetingInfo.GetTargetingPosition(transform.position, transform.forward * speed);
        }
        else
        {
            curTarget = projectileInfo.targetingInfo.GetCurrentTargetPosition();
        }

        Vector3 targetDirection = curTarget - position;

        if (projectileInfo.targetingInfo.targetedShootable != null)
        { // track position even if target isn't a seeker.
            if (projectileInfo.isSeeker || projectileInfo.targetingInfo.targetedShootable.forceTrackPosition)
            {
                direction = targetDirection.normalized;
            }
        }

        Vector3 lastPosition = transform.position;

        Vector3 currentPosition = TrajectoryCalculator.GetCurrentPosition(startPosition, target, flightTime, currentTime);

        // have to find diff due to height adjustments - could avoid using vector3 for target if I used another one for this but meh, doesn't impact anything
        position = TrajectoryCalculator.GetCurrentPosition(startPosition, target, flightTime, currentTime, Vector3.zero);

        transform.forward = (currentPosition - lastPosition).normalized;
        transform.position = currentPosition;

        bool exploded = false;

        if (!exploded && nearTargetFrame)
        {
            Ray ray = projectileInfo.shotRay;

            ray.origin = target + (ray.direction.normalized * -5); // move back 5 units then check for behind collisions

            if (exploded = Physics.SphereCast(ray, 0.3f, out RaycastHit info, 15, LayerManager.heroShootableLayerMask.layerMask))
            {
                transform.position = target; // were close, so check hit.
            }
        }

        if (!exploded && currentTime > flightTime)
        {
            // passed target, or first frame so check current position. - this shouldn't be happening, but is for some reason.
            if (exploded = Physics.Raycast(new Ray(lastPosition, currentPosition - lastPosition), out RaycastHit info, (currentPosition - lastPosition).magnitude * 1.25f, LayerManager.heroShootableLayerMask.layerMask))
            {
                transform.position = info.point;
            }
        }

        if (exploded)
        {
            Detonate();
        }
    }

    /// <summary>
    /// Explode the projectile
    /// </summary>
    void Detonate()
    {
        // kill the bullet
        if (projectileInfo.warhead != null)
        {
            projectileInfo.warhead.Detonate(projectileInfo, transform.position, transform.rotation);
        }

        DestroyMe();
    }
}
