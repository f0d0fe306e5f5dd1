/*
 * Inventory item wrapping an ArmourPiece: it mounts a spawned instance of that helmet as its UI
 * icon and hands equipping to LoadoutManager.
 */
using UnityEngine;

/// <summary>
/// An inventory item that equips a helmet.
/// </summary>

public class HelmetItem : InventoryItem 
{
	public ArmourPiece helmet;
	
	public override void MountIcon(WeaponUIMount mount)
	{
		GameObject instance = helmet.SpawnFlyOffEffect(mount.transform, Vector3.zero, true);	
		mount.MountInstanceOfPrefab(instance, false);
	}

	public override void Equip(bool saveToProfile = true, bool newItemEffect = true)
	{
		LoadoutManager.SetEquippedHelmet (this, saveToProfile, newItemEffect);
	}
	
	public override bool IsEquipped()
	{
		// Compares item ids, so any HelmetItem with this ItemId counts as equipped.
		return LoadoutManager.EquippedHelmet.ItemId == ItemId;
	}
}
