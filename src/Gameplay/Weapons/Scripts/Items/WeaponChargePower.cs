using UnityEngine;

// Marks a weapon whose shots charge up (warm up) before firing; its damage rate is per charge.
public class WeaponChargePower : MonoBehaviour
{
}
