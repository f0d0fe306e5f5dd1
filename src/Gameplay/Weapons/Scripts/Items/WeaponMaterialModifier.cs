/*
 * Swaps materials on every renderer under a weapon. Each renderer's shared material is replaced
 * with a pair's value when it matches that pair's key.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponMaterialModifier : WeaponModifier
{
	public List<MaterialPair> swapMaterials;

	protected override void ModifyInternal(Weapon weapon)
	{
		Renderer[] weaponRenderers = weapon.GetComponentsInChildren<Renderer>();

		for (int r = 0; r < weaponRenderers.Length; r++)
		{
			for (int m = 0; m < swapMaterials.Count; m++)
			{
				// Pairs are checked in list order, so with A to B then B to C, a renderer using A
				// ends with C.
				if (weaponRenderers[r].sharedMaterial == swapMaterials[m].Key)
				{
					weaponRenderers[r].sharedMaterial = swapMaterials[m].Value;
				}
			}
		}
	}
}
