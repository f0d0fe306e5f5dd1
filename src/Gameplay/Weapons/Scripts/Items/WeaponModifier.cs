using UnityEngine;

// Sits on a weapon skin; WeaponItem lets each modifier change the weapon built from the skin.
public class WeaponModifier : MonoBehaviour
{
	public void Modify(Weapon weapon)
	{
		ModifyInternal(weapon);
	}

	protected virtual void ModifyInternal(Weapon weapon)
	{
	}
}
