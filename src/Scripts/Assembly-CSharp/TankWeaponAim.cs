/*
 * Swings the object toward the weapon's target whenever the trigger is pressed or held, then eases
 * it back to the forward direction captured at Start.
 */
using UnityEngine;

public class TankWeaponAim : MonoBehaviour
{
    public Weapon weapon;

    Vector3 defaultDirection;
    Vector3 aimDirection;
    float aimT;

	void Start ()
    {
        defaultDirection = transform.forward;
        weapon.onTriggerPressed += Aim;
        weapon.onTriggerHeld += Aim;
	}

    void Aim(Ray ray, TargetingInfo info)
    {
        aimDirection = (info.GetTargetingPosition(0f) - transform.position).normalized;
        // Lerp clamps t to 0..1, so the aim holds for 0.1 s (0.3 / 3) and then returns over a
        // third of a second.
        aimT = 1.3f;
    }
	
	void Update ()
    {
        aimT -= Time.deltaTime * 3;
        transform.forward = Vector3.Lerp(defaultDirection, aimDirection, aimT);
    }
}
