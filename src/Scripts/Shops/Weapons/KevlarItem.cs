/*
 * A body-armour inventory item that holds several armour-piece variants; equipping it and checking
 * whether it is equipped both go through LoadoutManager's static kevlar slot.
 */
using UnityEngine;


public class KevlarItem : InventoryItem
{
	[Space]
	public ArmourPiece robo;
	
	public ArmourPiece kevlar;
	
	public ArmourPiece pants;
	
	public ArmourPiece naked;
	
	[Space]
	[UnityEngine.Serialization.FormerlySerializedAs("wigFull")]
	public ArmourPiece fullWig;

	public ArmourPiece hatWig;
	
	public ArmourPiece helmetWig;

	public ArmourPiece hatWigAlt;

	/// <summary>
	/// The shop icon is the kevlar piece's fly-off effect, spawned at the mount's origin.
	/// </summary>
	public override void MountIcon(WeaponUIMount mount)
	{
		var flyoffInstance = kevlar.SpawnFlyOffEffect(mount.transform, Vector3.zero, true);
		
		mount.MountInstanceOfPrefab(flyoffInstance, false);
	}


	public override void Equip(bool saveToProfile = true, bool newItemEffect = true)
	{
		LoadoutManager.SetEquippedKevlar (this, saveToProfile, newItemEffect);
	}

	public override bool IsEquipped()
	{
		// Matches on ItemId rather than reference, and relies on a kevlar already being equipped,
		// as LoadoutManager.Awake does with its default.
		return LoadoutManager.EquippedKevlar.ItemId == ItemId;
	}
}
