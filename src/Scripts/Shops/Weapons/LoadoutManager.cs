/*
 * Loads every armoury item prefab from Resources, indexes the items in static lists by kind, and
 * tracks the equipped weapon, kevlar and helmet. Awake equips the inspector defaults without
 * saving, fills and sorts the lists, then calls PostLoad, which re-equips the items whose ids are
 * stored in GlobalDataManager. Each Set method stores the choice, optionally saves its id, and
 * raises a change event that says whether to play the new-item effect. Lists and equipped items
 * are static and shared, while the defaults are per-instance inspector fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class LoadoutManager : MonoBehaviour
{   
	/// <summary>
	/// Keyed by ItemId; Dictionary.Add throws on a duplicate key, so each loaded prefab needs a
	/// distinct id.
	/// </summary>
	private static Dictionary<string, InventoryItem> inventoryItemMap = new Dictionary<string, InventoryItem>();
	
	/// <summary>
	/// These lists are appended to in Awake, and nothing here clears them.
	/// </summary>
	public static List<InventoryItem> items = new List<InventoryItem>();
	public static List<WeaponItem> weaponItems = new List<WeaponItem>();
	public static List<KevlarItem> kevlarItems = new List<KevlarItem>();
	public static List<HelmetItem> helmetItems = new List<HelmetItem>();

	public static int GetWeaponCount()
	{
		return weaponItems.Count;
	}

	/// <summary>
	/// Sums the levels of owned weapons: owned weapons at levels 1 and 3 give 4.
	/// </summary>
	public static int GetWeaponUpgradeCount()
	{
		int count = 0;
		for (int i = 0; i < weaponItems.Count; i++)
		{
			if (weaponItems[i].IsOwned())
			{
				count += weaponItems[i].ItemLevel;
			}
		}
		return count;
	}

	/// <summary>
	/// Counts weapons that can upgrade and whose upgrade cost fits the player's total of that
	/// weapon's upgrade currency; ownership is not checked.
	/// </summary>
	public static int GetAffordableWeaponUpgradesCount()
	{
		int count = 0;
		for (int i = 0; i < weaponItems.Count; i++)
		{
			if (weaponItems[i].CanUpgrade && weaponItems[i].GetUpgradeCost() <= VirtualCurrencyManager.GetTotal(weaponItems[i].GetUpgradeCurrency()))
			{
				count += 1;
			}
		}
		return count;
	}

	/// <summary>
	/// Subtracts one per owned weapon from its level: levels 1 and 3 give 0 + 2 = 2.
	/// </summary>
	public static int GetWeaponUpgradesCount()
	{
		int count = 0;
		for (int i = 0; i < weaponItems.Count; i++)
		{
			if (weaponItems[i].IsOwned())
			{
				count += (weaponItems[i].ItemLevel - 1);
			}
		}
		return count;
	}

	/// <summary>
	/// Sums the upgrade parts still available on findable weapons of the given tier, or of every
	/// tier when rarity is ItemRarity.All.
	/// </summary>
	public static int GetBlueprintsAvailable(ItemRarity rarity)
	{
		int count = 0;
		for (int i = 0; i < weaponItems.Count; i++)
		{
			if (weaponItems[i].CanBeFound())
			{
				if (rarity == weaponItems[i].tier || rarity == ItemRarity.All)
				{
					count += weaponItems[i].GetUpgradePartsAvailable();
				}
			}
		}
		return count;
	}

	public static int GetUnlockedWeaponCount()
	{
		int count = 0;
		for (int i = 0; i < weaponItems.Count; i++)
		{
			if (weaponItems[i].IsOwned())
			{
				count += 1;
			}
		}
		return count;
	}

	/// <summary>
	/// Costumes are helmets and kevlar together.
	/// </summary>
	public static int GetCostumeCount()
	{
		return helmetItems.Count + kevlarItems.Count;
	}

	public static int GetUnlockedCostumeCount()
	{
		return GetUnlockedHelmetCount() + GetUnlockedKevlarCount();
	}

	public static int GetUnlockedHelmetCount()
	{
		int count = 0;
		for (int i = 0; i < helmetItems.Count; i++)
		{
			if (helmetItems[i].IsOwned())
			{
				count += 1;
			}
		}
		return count;
	}

	public static int GetUnlockedKevlarCount()
	{
		int count = 0;
		for (int i = 0; i < kevlarItems.Count; i++)
		{
			if (kevlarItems[i].IsOwned())
			{
				count += 1;
			}
		}
		return count;
	}

	#region weapon

	public WeaponItem defaultWeapon;
	private static WeaponItem equippedWeapon;
	public static WeaponItem EquippedWeapon
	{
		get { return equippedWeapon; }
	}

	public static System.Action<bool> onWeaponChanged;
	/// <summary>
	/// The WeaponChanged objective fires only when the weapon differs, but storing, saving and
	/// notifying always happen, so re-equipping the same weapon still raises onWeaponChanged.
	/// </summary>
	public static void SetEquippedWeapon(WeaponItem weapon, bool saveToProfile = true, bool newWeaponEffect = true)
	{
		if (equippedWeapon != weapon)
		{
			Objective.TriggerObjectiveEvent("WeaponChanged", 1);
		}
		
		equippedWeapon = weapon;

		if (saveToProfile)
		{
			// Reads ItemId, so the weapon must be non-null when saving.
			GlobalDataManager.SetString("LoadoutWeapon", equippedWeapon.ItemId);
		}

		if (onWeaponChanged != null)
		{
			onWeaponChanged(newWeaponEffect);
		}

	}

	#endregion
	#region helmet

	public HelmetItem defaultHelmet;
	private static HelmetItem equippedHelmet;
	public static HelmetItem EquippedHelmet
	{
		get { return equippedHelmet; }
	}

	public static System.Action<bool> onHelmetChanged;
	/// <summary>
	/// Unlike SetEquippedWeapon, no objective event fires here.
	/// </summary>
	public static void SetEquippedHelmet(HelmetItem helmet, bool saveToProfile = true, bool newItemEffect = true)
	{
		equippedHelmet = helmet;

		if (saveToProfile)
		{
			GlobalDataManager.SetString("LoadoutHelmet", equippedHelmet.ItemId);
		}

		if (onHelmetChanged != null)
		{
			onHelmetChanged(newItemEffect);
		}
	}

	#endregion
	#region kevlar

	public KevlarItem defaultKevlar;
	private static KevlarItem equippedKevlar;
	public static KevlarItem EquippedKevlar
	{
		get { return equippedKevlar; }
	}

	public static System.Action<bool> onKevlarChanged;
	public static void SetEquippedKevlar(KevlarItem kevlar, bool saveToProfile = true, bool newItemEffect = true)
	{
		equippedKevlar = kevlar;

		if (saveToProfile)
		{
			GlobalDataManager.SetString("LoadoutKevlar", equippedKevlar.ItemId);
		}

		if (onKevlarChanged != null)
		{
			onKevlarChanged (newItemEffect);
		}
	}

	#endregion
	
	#region core

	/// <summary>
	/// Run on a new game: equips the defaults and saves them, with no new-item effect.
	/// </summary>
	public void SetDefaultItems()
	{
		defaultWeapon.Equip(true, false);
		defaultKevlar.Equip(true, false);
		defaultHelmet.Equip(true, false);
	}

	void Awake()
	{
		LoadSaveManager.onNewGame += SetDefaultItems;
		LoadSaveManager.onPostLoad += PostLoad;

		// Defaults are equipped first without saving, so every slot is set even when nothing is
		// stored; PostLoad may then replace them.
		defaultWeapon.Equip(false, false);
		defaultKevlar.Equip(false, false);
		defaultHelmet.Equip(false, false);

		// Prefabs without an InventoryItem or marked Exclude are skipped; Initialise runs before
		// the item is indexed.
		foreach (GameObject prefab in Resources.LoadAll<GameObject>("ArmouryItems"))
		{
			var item = prefab.GetComponent<InventoryItem>();
			if (item == null)
			{ 
				continue;
			}

			if (item.Exclude)
			{
				continue; 
			}
			
			item.Initialise();
				
			inventoryItemMap.Add (item.ItemId, item);
			items.Add(item);	
			
			// An item joins each typed list whose type it matches.
			var weaponItem = item as WeaponItem;
			if (weaponItem != null)
			{
				weaponItems.Add(weaponItem);
			}
			
			var kevlarItem = item as KevlarItem;
			if (kevlarItem != null)
			{
				kevlarItems.Add(kevlarItem);
			}

			var helmetItem = item as HelmetItem;
			if (helmetItem != null)
			{
				helmetItems.Add(helmetItem);
			}
		}	
		// Weapons sort by category, then uiPriority; kevlar and helmets sort by uiPriority alone.
		weaponItems.Sort(SortWeapons);
		kevlarItems.Sort(SortItems);
		helmetItems.Sort(SortItems);

		PostLoad();
	}

	int SortItems(InventoryItem a, InventoryItem b)
	{
		return a.uiPriority.CompareTo(b.uiPriority);
	}
	
	int SortWeapons(WeaponItem a, WeaponItem b)
	{
		if (a.weaponCategory != b.weaponCategory)
		{
			return a.weaponCategory.CompareTo(b.weaponCategory);
		}

		return SortItems(a, b);
	}

	/// <summary>
	/// For each slot with a saved id, equips and re-saves the matching loaded item; an id with no
	/// match leaves the current item in place.
	/// </summary>
	void PostLoad()
	{
		if (GlobalDataManager.ContainsKey("LoadoutWeapon"))
		{
			var weaponName = GlobalDataManager.GetString("LoadoutWeapon", "");
			for (int i = 0; i < weaponItems.Count; i++)
			{
				if (weaponItems[i].ItemId == weaponName)
				{
					weaponItems[i].Equip(true, false);
				}
			}
		}
		if (GlobalDataManager.ContainsKey("LoadoutKevlar"))
		{
			var kevlarName = GlobalDataManager.GetString("LoadoutKevlar", "");
			for (int i = 0; i < kevlarItems.Count; i++)
			{
				if (kevlarItems[i].ItemId == kevlarName)
				{
					kevlarItems[i].Equip(true, false);
				}
			}
		}
		if (GlobalDataManager.ContainsKey("LoadoutHelmet"))
		{
			var helmetName = GlobalDataManager.GetString("LoadoutHelmet", "");
			for (int i = 0; i < helmetItems.Count; i++)
			{
				if (helmetItems[i].ItemId == helmetName)
				{
						helmetItems[i].Equip(true, false);;
				}
			}
		} 
	}

	#endregion
}
