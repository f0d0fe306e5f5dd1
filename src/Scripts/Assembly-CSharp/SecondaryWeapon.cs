/*
 * Forwards the primary weapon's trigger, cancel, reload-complete and late-update events to the
 * secondary weapon, so the secondary acts on the primary's input; both references must be set
 * before Awake.
 */
using UnityEngine;

public class SecondaryWeapon : MonoBehaviour
{
    public Weapon primaryWeapon;
    public Weapon secondaryWeapon;

    void Awake()
    {
        primaryWeapon.onTriggerPressed += secondaryWeapon.OnTriggerPressed;
        primaryWeapon.onTriggerHeld += secondaryWeapon.OnTriggerHeld;
        primaryWeapon.onTriggerReleased += secondaryWeapon.OnTriggerReleased;
        primaryWeapon.onTriggerCanceled += secondaryWeapon.OnCancelTrigger;
        primaryWeapon.onReloadComplete += secondaryWeapon.EndReload;
        primaryWeapon.onLateUpdate += secondaryWeapon.WeaponLateUpdate;
    }

}
