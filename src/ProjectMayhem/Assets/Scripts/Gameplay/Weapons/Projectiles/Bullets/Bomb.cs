/*
 * A physics-driven projectile. Launch sets its rigidbody velocity along the shot direction with no
 * spin, and each update faces it along its velocity. Any collision detonates its warhead, and
 * after maxLifeTime it is removed without detonating.
 */
using UnityEngine;

public class Bomb : Projectile
{
    public float speed = 5;

    public Rigidbody Rigidbody;

    public float maxLifeTime = 10;

    private float launchTime;

    public override void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
    {
        launchTime = Time.time;
        Rigidbody.velocity = projectileInfo.shotRay.direction * speed;
        Rigidbody.angularVelocity = Vector3.zero;
        transform.forward = Rigidbody.velocity;
    }

    public override void OnProjectileUpdate()
    {
        transform.forward = Rigidbody.velocity;

        if (launchTime + maxLifeTime < Time.time)
        {
            DestroyMe();
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        Detonate();
    }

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
