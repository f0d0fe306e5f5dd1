/*
 * Each frame after animation, points the bow along the arrow's forward while the hero has a weapon
 * selected and its trigger isn't released; otherwise restores the bow's local rotation captured in
 * Awake.
 */
using UnityEngine;

public class BowAlignment : MonoBehaviour
{
    public Transform arrow, bow;
    public Weapon weapon;
    Hero hero;
    Quaternion defaultRotation;

    private void Awake()
    {
        hero = Hero.GetHero();
        defaultRotation = bow.localRotation;
    }

    private void LateUpdate()
    {
        if (hero == null)
            return;

        if (hero.WeaponAimState == WeaponAimState.WeaponSelected && weapon.TriggerAction != TriggerAction.Released)
        {
            bow.forward = arrow.forward;
        }
        else
        {
            bow.localRotation = defaultRotation;
        }
    }
}
