/*
 * Damages the hero's armour on request unless the parent Health exists and is dead.
 * DamageOutsideCover spares a hero in cover or invulnerable and runs the close-shave check
 * instead. Damage ignores cover and spares only an invulnerable hero.
 */
using UnityEngine;

public class DamageHero : MonoBehaviour
{
    Health health;

    private void Awake()
    {
        // May be null, and then both methods always go ahead.
        health = GetComponentInParent<Health>();
    }

    public void DamageOutsideCover()
    {
        if (health != null && !health.IsAlive)
        {
            return;
        }

        Hero hero = Hero.GetHero();
        if (hero != null && !hero.InCover && !hero.IsInvulnerable)
        {
            hero.ArmourController.Damage();
        }
        else if (hero != null)
        {
            hero.CheckCloseShave(hero.EnemyAimPosition);
        }
    }

    public void Damage()
    {
        if (health != null && !health.IsAlive)
        {
            return;
        }

        Hero hero = Hero.GetHero();
        if (hero != null && !hero.IsInvulnerable)
        {
            hero.ArmourController.Damage();
        }
    }
}
