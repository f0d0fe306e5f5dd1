/*
 * Weapon modifier pairing a stat definition with its array of upgrade values.
 */
using UnityEngine;

public class WeaponStatUpgrade : WeaponModifier
{
	public WeaponStatDefinition weaponStat;

	public int[] upgrades;
}
