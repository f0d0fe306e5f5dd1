/*
 * A marker attribute with no data; as a Unity PropertyAttribute it can tag serialized fields for a
 * property drawer.
 */
using UnityEngine;


public class WeaponUpgradeStat : PropertyAttribute
{
	public WeaponUpgradeStat()
	{
	}
}
