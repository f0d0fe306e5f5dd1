/*
 * Holds a list of weapon ids and answers membership with a linear scan; duplicate entries make no
 * difference.
 */
using UnityEngine;

public class WeaponGroup : MonoBehaviour
{
    public WeaponId[] weapons;

    public bool Contains( WeaponId weapon )
    {
        for (int i = 0; i < weapons.Length; ++i)
        {
            if (weapon == weapons[i])
                return true;
        }

        return false;
    }
}
