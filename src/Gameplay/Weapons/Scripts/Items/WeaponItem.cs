/*
 * Turns an inventory weapon entry into a configured weapon instance and works out the stat, DPS
 * and upgrade-preview values shown for it. A stat value moves linearly from the prefab's base
 * value towards base × maxScalar as ItemLevel rises. An attribute counts as locked only while it
 * is shown (showStat) and its unlockLevel is above the level being checked. The chosen skin is
 * stored as an index in GlobalDataManager, and that skin's WeaponModifier components are applied
 * to each new instance. "Upgrade" methods repeat the "current" calculations at ItemLevel + 1.
 */
using UnityEngine;

public class WeaponItem : InventoryItem
{
	public Weapon weaponPrefab;
	public WeaponCategory weaponCategory;

	/// <summary>
	/// Each WeaponStat scales one numeric field of the prefab with ItemLevel, using its own
	/// maxScalar and rounding.
	/// </summary>
	[Header("Weapon Stat Upgrades")]
	public WeaponStat damage;
	public WeaponStat bulletsPerSecond;
	public WeaponStat bulletVelocity;
	public WeaponStat capacity;
	public WeaponStat chargeTime;

	/// <summary>
	/// Each attribute switches a feature on or off depending on whether ItemLevel has reached its
	/// unlockLevel; one with showStat false is never treated as locked.
	/// </summary>
	public WeaponAttribute burst;
	public WeaponAttribute headshot1;
	public WeaponAttribute headshot2;
	public WeaponAttribute powerWeapon;
	public WeaponAttribute scope;
	public WeaponAttribute isSeeker;
	public WeaponAttribute grenadeLauncher;

	public WeaponCategory WeaponCategory
	{
		get
		{
			return weaponCategory;
		}
	}

	/// <summary>
	/// Every read instantiates and configures a new inactive copy of weaponPrefab.
	/// </summary>
	public Weapon ModifiedWeaponPrefab
	{
		get
		{
			return InitialiseWeaponPrefab();
		}
	}

	/// <summary>
	/// Re-queried on every access, so skins added or removed under this object show up immediately.
	/// </summary>
	public WeaponSkinItem[] Skins
	{
		get
		{
			return GetComponentsInChildren<WeaponSkinItem>();
		}
	}

	/// <summary>
	/// Persisted under the key ItemId + "_SkinIndex" and defaults to 0, the first child skin.
	/// </summary>
	private int SkinIndex
	{
		get
		{
			return GlobalDataManager.Get (ItemId + "_SkinIndex", 0);
		}
		set
		{
			GlobalDataManager.Set (ItemId + "_SkinIndex", value);
		}
	}

	/// <summary>
	/// An unknown skinId leaves the stored index as it was, but OnChanged is still raised.
	/// </summary>
	public void SetSkin(string skinId)
	{
		for (int i = 0; i < Skins.Length; i++)
		{
			if (skinId == Skins[i].skinId)
			{
				SkinIndex = i;
				break;
			}
		}
		OnChanged();
	}

	public void SetSkin(WeaponSkinItem skin)
	{
		SetSkin(skin.skinId);
	}

	public WeaponSkinItem GetCurrentSkin()
	{
		if (Skins == null || Skins.Length == 0)
		{
			return null;
		}

		// The stored index is written back as 0, so the first skin is also used on later reads.
		if (SkinIndex >= Skins.Length)
		{
			// return to default skin if skin removed.
			SkinIndex = 0;
		}

		return Skins[SkinIndex];
	}

	public string skinId
	{
		get
		{
			// With no skin children this yields ItemId + "_DEFAULT".
			string skinId = GetCurrentSkin() != null ? GetCurrentSkin().skinId : "DEFAULT";
			return ItemId + "_" + skinId;
		}
	}

	private Weapon InitialiseWeaponPrefab()
	{
		Weapon weaponItemPrefab = Instantiate(weaponPrefab);
		weaponItemPrefab.gameObject.SetActive(false);
		weaponItemPrefab.gameObject.name = gameObject.name;

		// Skin modifiers run before the stat assignments below, which read from weaponPrefab
		// rather than the new instance, so any modifier changes to these five fields are
		// overwritten.
		if (GetCurrentSkin() != null)
		{
			foreach (WeaponModifier modifier in GetCurrentSkin().GetComponents<WeaponModifier>())
			{
				modifier.Modify(weaponItemPrefab);
			}
		}

		weaponItemPrefab.baseDamage = GetCurrentValue (damage, weaponPrefab.baseDamage);
		weaponItemPrefab.bulletsPerSecond = GetCurrentValue (bulletsPerSecond, weaponPrefab.bulletsPerSecond);
		weaponItemPrefab.projectileSpeed = GetCurrentValue (bulletVelocity, weaponPrefab.projectileSpeed);
		// The scaled capacity is truncated to an int after its own rounding mode has been applied.
		weaponItemPrefab.ammoMax = (int)GetCurrentValue (capacity, weaponPrefab.ammoMax);
		weaponItemPrefab.warmUpDuration = GetCurrentValue (chargeTime, weaponPrefab.warmUpDuration);

		// While burst is locked the weapon fires single shots; otherwise the prefab's burst value
		// is kept.
		if (burst.showStat && burst.unlockLevel > ItemLevel)
		{
			weaponItemPrefab.burst = 1;
		}

		// headshot2 is checked first, so once it is unlocked it takes precedence over headshot1.
		if (headshot2.showStat && headshot2.unlockLevel <= ItemLevel)
		{
			weaponItemPrefab.headshotDamageBonus = 2f;
		}
		else if (headshot1.showStat && headshot1.unlockLevel <= ItemLevel)
		{
			weaponItemPrefab.headshotDamageBonus = 1f;
		}
		else
		{
			weaponItemPrefab.headshotDamageBonus = 0f;
		}

		weaponItemPrefab.homing = isSeeker.showStat && isSeeker.unlockLevel <= ItemLevel;

		if (powerWeapon.showStat && powerWeapon.unlockLevel <= ItemLevel)
		{
			weaponItemPrefab.shotPower = 10;
		}
		else
		{
			weaponItemPrefab.shotPower = 1;
		}

		// A locked scope sets ScopeZoom to 0; an unlocked one keeps the prefab's zoom.
		if (scope.showStat && scope.unlockLevel > ItemLevel)
		{
			weaponItemPrefab.ScopeZoom = 0f;
		}

		return weaponItemPrefab;
	}

	public override void Equip (bool saveToProfile = true, bool newWeaponEffect = true)
	{
		LoadoutManager.SetEquippedWeapon (this, saveToProfile, newWeaponEffect);
	}

	public override void MountIcon(WeaponUIMount mount)
	{
		mount.MountInstanceOfWeapon(ModifiedWeaponPrefab);
	}

	public override void MountBlueprint(WeaponUIMount mount)
	{
		mount.MountBlueprintOfWeapon(ModifiedWeaponPrefab);
	}

	public override bool IsEquipped()
	{
		// Only ItemIds are compared, so another instance with the same id also counts as equipped.
		return LoadoutManager.EquippedWeapon.ItemId == ItemId;
	}

	private float GetStatScalar(int level)
	{
		// With MaxLevel 10: level 1 gives 0, level 6 gives 0.5, level 11 or higher clamps to 1.
		return Mathf.Clamp((level - 1f) / MaxLevel, 0f, 1f);
	}

	/// <summary>
	/// Returns defaultValue while the attribute is locked at ItemLevel, and enabledValue otherwise.
	/// </summary>
	private float GetCurrentValue (WeaponAttribute attribute, float enabledValue, float defaultValue)
	{
		if (attribute.showStat && attribute.unlockLevel > ItemLevel)
		{
			return defaultValue;
		}

		return enabledValue;
	}

	private float GetUpgradeValue (WeaponAttribute attribute, float enabledValue, float defaultValue)
	{
		// Same gate as GetCurrentValue, but checked against ItemLevel + 1.
		if (attribute.showStat && attribute.unlockLevel > ItemLevel + 1)
		{
			return defaultValue;
		}

		return enabledValue;
	}

	private float GetCurrentValue(WeaponStat stat, float defaultValue)
	{
		// Example: baseDamage 20, maxScalar 2, ItemLevel 6, MaxLevel 10 gives scalar 0.5 and
		// Lerp(20, 40, 0.5) = 30 before rounding.
		float currentValue = Mathf.Lerp(defaultValue, defaultValue * stat.maxScalar, GetStatScalar(ItemLevel));

		switch (stat.rounding)
		{
			case WeaponStat.Rounding.Round:
				return Mathf.Round(currentValue);
			case WeaponStat.Rounding.Floor:
				return Mathf.Floor(currentValue);
			case WeaponStat.Rounding.Ceil:
				return Mathf.Ceil(currentValue);
			default:
				return currentValue;
		}
	}

	private float GetUpgradeValue(WeaponStat stat, float defaultValue)
	{
		float currentValue = Mathf.Lerp(defaultValue, defaultValue * stat.maxScalar, GetStatScalar(ItemLevel + 1));

		switch (stat.rounding)
		{
			case WeaponStat.Rounding.Round:
				return Mathf.Round(currentValue);
			case WeaponStat.Rounding.Floor:
				return Mathf.Floor(currentValue);
			case WeaponStat.Rounding.Ceil:
				return Mathf.Ceil(currentValue);
			default:
				return currentValue;
		}
	}

	public string GetStatDisplayValueString(WeaponStat stat, float defaultValue, string format = "0.#")
	{
		return GetCurrentValue(stat, defaultValue).ToString(format);
	}

	public string GetStatDisplayUpgradeValueString(WeaponStat stat, float defaultValue, string format = "0.#")
	{
		string result = "";

		float currentValue = GetCurrentValue(stat, defaultValue);
		float upgradeValue = GetUpgradeValue(stat, defaultValue);

		// Both values are rounded before subtracting, so 30.4 to 30.6 shows +1, while 30.6 to 31.4
		// shows nothing.
		upgradeValue = Mathf.Round(upgradeValue) - Mathf.Round(currentValue);

		if (CanUpgrade && upgradeValue > 0f)
		{
			result = LocalisationManager.GetLocalisedString("ID_WEAPON_STAT_UPGRADE_VALUE", upgradeValue.ToString(format));
		}

		return result;
	}

	public string GetDPSDisplayValueString()
	{
		// DPS = scaled damage (base × Health.GlobalHealthScalar) × burst (1 while burst is locked)
		// × scaled bullets per second.
		float currentDPSValue = GetCurrentValue (damage, weaponPrefab.baseDamage * Health.GlobalHealthScalar) * GetCurrentValue (burst, weaponPrefab.burst, 1f) * GetCurrentValue(bulletsPerSecond, weaponPrefab.bulletsPerSecond);

		// Charge weapons take one shot per warm-up, so 1 / warmUpDuration replaces the fire rate;
		// this uses the prefab's unscaled warmUpDuration.
		if (weaponPrefab.GetComponent<WeaponChargePower> () != null)
		{
			currentDPSValue = GetCurrentValue (damage, weaponPrefab.baseDamage * Health.GlobalHealthScalar) * GetCurrentValue (burst, weaponPrefab.burst, 1f) * (1f / weaponPrefab.warmUpDuration);
		}

		return Mathf.Round (currentDPSValue).ToString ("###0");
	}

	public string GetDPSDisplayUpgradeValueString()
	{
		if (!CanUpgrade)
		{
			return "";
		}

		float currentValue = GetCurrentValue (damage, weaponPrefab.baseDamage * Health.GlobalHealthScalar) * GetCurrentValue(burst, weaponPrefab.burst, 1f) * GetCurrentValue(bulletsPerSecond, weaponPrefab.bulletsPerSecond);
		float upgradeValue = GetUpgradeValue (damage, weaponPrefab.baseDamage * Health.GlobalHealthScalar) * GetUpgradeValue(burst, weaponPrefab.burst, 1f) * GetUpgradeValue (bulletsPerSecond, weaponPrefab.bulletsPerSecond);

		string result = "";

		if (weaponPrefab.GetComponent<WeaponChargePower>() != null)
		{
			currentValue = GetCurrentValue (damage, weaponPrefab.baseDamage * Health.GlobalHealthScalar) * GetCurrentValue (burst, weaponPrefab.burst, 1f) * (1f / weaponPrefab.warmUpDuration);
			upgradeValue = GetUpgradeValue (damage, weaponPrefab.baseDamage * Health.GlobalHealthScalar) * GetUpgradeValue (burst, weaponPrefab.burst, 1f) * (1f / weaponPrefab.warmUpDuration);
		}

		// Only a positive whole-number gain produces text; otherwise the result stays empty.
		upgradeValue = Mathf.Round(upgradeValue) - Mathf.Round(currentValue);

		if (upgradeValue > 0f)
		{
			result = LocalisationManager.GetLocalisedString("ID_WEAPON_STAT_UPGRADE_VALUE", upgradeValue.ToString ("###0.#"));
		}

		return result;
	}

	public float GetCurrentDPSValueMax()
	{
		if (weaponPrefab.GetComponent<WeaponChargePower>() != null)
		{
			return GetCurrentValue (damage, weaponPrefab.baseDamage * Health.GlobalHealthScalar) * GetCurrentValue (burst, weaponPrefab.burst, 1f) * (1f / weaponPrefab.warmUpDuration);
		}

		return GetCurrentValue (damage, weaponPrefab.baseDamage * Health.GlobalHealthScalar) * GetCurrentValue (burst, weaponPrefab.burst, 1f) * GetCurrentValue (bulletsPerSecond, weaponPrefab.bulletsPerSecond);
	}

	public float GetUpgradedDPSValueMax()
	{
		if (weaponPrefab.GetComponent<WeaponChargePower>() != null)
		{
			return GetUpgradeValue (damage, weaponPrefab.baseDamage * Health.GlobalHealthScalar) * GetUpgradeValue (burst, weaponPrefab.burst, 1f) * (1f / weaponPrefab.warmUpDuration);
		}

		return GetUpgradeValue(damage, weaponPrefab.baseDamage * Health.GlobalHealthScalar) * GetUpgradeValue(burst, weaponPrefab.burst, 1f) * GetUpgradeValue(bulletsPerSecond, weaponPrefab.bulletsPerSecond);
	}
}

/// <summary>
/// With the default maxScalar of 1, the stat stays at its base value at every level.
/// </summary>
[System.Serializable]
public class WeaponStat
{
	public Rounding rounding;
	public float maxScalar = 1f;
	public bool showStat = true;

	public string headingId = "ID_WEAPON_STAT_NAME";

	public enum Rounding
	{
		None, Round, Floor, Ceil
	}
}
