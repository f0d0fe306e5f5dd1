/*
 * Turns an enemy's gun according to the hero's aim position until the parent Enemy's onKilled
 * fires; the hero is fetched on enable and fetched again each frame until found.
 */
using UnityEngine;

public class EnemyGun : MonoBehaviour
{
    bool alive = true;
    Enemy enemy;
    Transform parent;
    Hero hero;
    void Awake()
    {
        enemy = GetComponentInParent<Enemy>();
        if (enemy != null)
        {
            enemy.onKilled += OnKilled;
        }
    }

    void OnDestroy()
    {
        if (enemy != null)
        {
            enemy.onKilled -= OnKilled;
        }
    }

    private void OnKilled()
    {
        alive = false;
    }

    void OnEnable()
    {
        hero = Hero.GetHero();
        parent = transform.parent;
        alive = true;
    }

    void Update()
    {
        if (alive == false)
        {
            return;
        }
        if (hero == null)
        {
            hero = Hero.GetHero();
            if (hero == null)
            {
                return;
            }
        }

        var heroAimPosition = hero.EnemyAimPosition;
        var dot = Vector3.Dot(transform.forward, (heroAimPosition - transform.position).normalized);
        // A dot of 0.9 is about 26 degrees, and within that angle the gun is not turned.
        if (dot < 0.9f)
        {
            var currentPosition = transform.position;
            // The target mirrors the aim point through the gun: a gun at (0,0,0) with the aim at
            // (0,0,5) gives (0,0,-5).
            transform.LookAt(currentPosition + currentPosition - heroAimPosition, parent.up);
        }
    }
}
