using UnityEngine;

public class Bullet : Projectile
{
    public bool isSeeker = false;

    private float speed = 50;

    public float length = 1;

    Vector3 target = Vector3.zero;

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

        Vector3 vel = ((projectileInfo.targetingInfo.GetCurrentTargetPosition() - transform.position).normalized * speed);

        if (!isSeeker)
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

        transform.forward = (target - transform.position).normalized;
        Vector3 distanceCheck = target - transform.position;
        transform.position = transform.position + (transform.forward * Mathf.Min(distanceCheck.magnitude, length)); // move forward to hide the size of the shape.
    }

    public override void OnProjectileUpdate()
    {
        if (destroyed)
        {
            return;
        }

        Vector3 newTarget;

        if (!isSeeker)
        {
            newTarget = projectileInfo.targetingInfo.GetTargetingPosition(transform.position, transform.forward * speed);
        }
        else
        {
            newTarget = projectileInfo.targetingInfo.GetCurrentTargetPosition();
        }

        Vector3 directionToNewTarget = newTarget - transform.position;

        float distanceThisUpdate = speed * Time.deltaTime;

        if (projectileInfo.targetingInfo.targetedShootable != null)
        { // track position even if target isn't a seeker.
            if (projectileInfo.isSeeker || projectileInfo.targetingInfo.targetedShootable.forceTrackPosition)
            {
                transform.forward = directionToNewTarget.normalized;
            }
        }

        bool hasExceededNewTarget = false;

        float distance = directionToNewTarget.magnitude * Vector3.Dot(directionToNewTarget.normalized, transform.forward);

        if (distanceThisUpdate >= distance)
        {
            hasExceededNewTarget = true;
            distanceThisUpdate = distance;
        }

        Vector3 moveThisUpdate = transform.forward * distanceThisUpdate;

        // Check for visual effects that can be collided with
        CheckFXCollision(projectileInfo, transform.position, moveThisUpdate);

        transform.position += moveThisUpdate;

        if (hasExceededNewTarget)
        {
            Detonate();
            return; // to avoid issues with detonate not happening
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
