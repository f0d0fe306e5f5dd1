/*
 * Weapon skin that counts as owned once the weapon's level counter reaches its unlock level.
 */
using UnityEngine;

public class WeaponSkinItem : MonoBehaviour
{
	public Texture icon;

	public string skinId = "";
	public int unlockLevel = 1;

	public bool IsOwned (WeaponItem weapon)
	{
		return weapon.ItemLevelCounter.IntValue >= unlockLevel;
	}
}
