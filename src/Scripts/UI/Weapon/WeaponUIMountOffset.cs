/*
 * Plain data giving a position, rotation and scale offset.
 */
using UnityEngine;

public class WeaponUIMountOffset : MonoBehaviour
{
    public Vector3 positionOffset;
    public Vector3 rotationOffset;
    public Vector3 scale = Vector3.one;
}
