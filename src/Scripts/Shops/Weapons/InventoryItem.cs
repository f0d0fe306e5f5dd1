/*
 * Tracks a collectible item's progress in two saved stat counters keyed by its upper-cased ItemId:
 * upgrade parts and level. A fixed parts table sets how many parts each level needs, and the
 * item's tier sets its maximum level, its coin upgrade cost and its weight in reward-case draws.
 * Purchases in currency, rewarded ads and coin upgrades all end in Upgrade on success, which
 * raises the level and tops up parts. Initialise registers both counters for saving and clamps
 * them after every load, and any change is announced through onChanged.
 */
using System;
using UnityEngine;


public class InventoryItem : MonoBehaviour
{
	public string ItemId;
	[SerializeField]
	private string nameId = "";
	public bool unlockedByDefault;
	public bool canAppearInRewardCase = true;
	public ItemRarity tier;
	public Material[] tierIcons;
	public Material TierIcon
	{
		get
		{
			// Returns null when tierIcons has no entry at the tier's index, e.g. two icons and
			// tier index 3.
			if (tierIcons.Length > (int)tier)
			{
				return tierIcons[(int)tier];
			}
			return null;
		}
	}
	public LevelDefinition missionRequired;
	
	public bool CanBeFound()
	{
		if (!canAppearInRewardCase)
			return false;
		
		if (GetUpgradePartsAvailable() <= 0)
			return false;
		
		return IsBlueprintUnlocked();
	}
	
	public bool IsBlueprintUnlocked()
	{
		// Items with no mission requirement count as unlocked, as do owned ones.
		return IsOwned() || missionRequired == null || missionRequired.IsUnlocked;
	}

	public bool CanBeDailyBlueprint()
	{
		return CanBeFound() && !SpecialOfferManager.IsItemOnOffer(this);
	}

	public enum ExcludeType
	{
		Include,
		Exclude,
		ExcludeInRelease,
	}
	public ExcludeType exclude;
	public bool Exclude
	{
		get
		{
			// Debug builds keep ExcludeInRelease items, and other builds drop them, so only
			// Exclude hides an item everywhere.
			if (DebugMajorMayhem.IsDebugBuild && exclude == ExcludeType.ExcludeInRelease)
			{
				return false;
			}

			return exclude == ExcludeType.Exclude || exclude == ExcludeType.ExcludeInRelease;
		}
	}

	public StatID purchaseCurrency = StatID.CurrencyGems;
	public bool canBePurchased;
	public int price;
	public int uiPriority;

	public int MenuOrderCompareTo(InventoryItem other)
	{
		// Sorts by tier first, and uiPriority only breaks ties inside a tier.
		if (tier != other.tier)
		{
			return tier.CompareTo(other.tier);
		}

		return uiPriority.CompareTo(other.uiPriority);
	}

	/// <summary>
	/// Parts needed to go from level i to i+1. The full table sums to 121 parts for a level-10
	/// item, and the first four entries sum to 13 for a level-4 item.
	/// </summary>
	static int[] upgradeParts = {1, 2, 4, 6, 8, 10, 15, 20, 25, 30};
	/// <summary>
	/// Coins per upgrade part, indexed by the tier cast to int.
	/// </summary>
	static int[] upgradeCost = { 500, 1000, 2000, 5000 };


	
	public string ItemPartsId
	{
		get { return (this.ItemId.ToUpper()) + "_PARTS"; }
	}

	public string ItemLevelId
	{
		get { return (this.ItemId.ToUpper()) + "_LEVEL"; }
	}

	public static float GetSumRarityWeight()
	{
		float sumWeight = 0;
		// Loops over every enum value from 0 to Elite, so a value with no case here adds the 1.0
		// fallback weight.
		for (int i = 0; i <= (int)ItemRarity.Elite; ++i)
		{
			sumWeight += GetRarityWeight((ItemRarity) i);
		}
		return sumWeight;

	}

	public float GetFindChance()
	{
		if (GetUpgradePartsAvailable() <= 0)
		{
			return 0.0f;
		}
		
		if (IsOwned())
		{
			// As collected parts approach the total needed, the chance moves from
			// blueprintRepeatMaxChance toward blueprintNewChance. For example, 60 of 121 parts
			// gives a blend near the midpoint, scaled by the tier weight.
			return GetRarityWeight(tier) * Mathf.Lerp(RewardCaseManager.blueprintRepeatMaxChance, RewardCaseManager.blueprintNewChance, Mathf.InverseLerp(0, GetTotalUpgradePartsRequired(), TotalItemParts));
		}
		else
		{
			return GetRarityWeight(tier) * RewardCaseManager.blueprintNewChance;
		}
	}

	public static float GetRarityWeight(ItemRarity rarity)
	{
		switch (rarity)
		{
			case ItemRarity.Standard:		return 0.833f;
			case ItemRarity.Heroic:			return 0.15f;
			case ItemRarity.Epic:			return 0.015f;
			case ItemRarity.Elite:			return 0.002f;
		}

		// Any rarity without a case weighs 1.0.
		return 1.0f;
	}

	public float RarityWeight
	{
		get
		{
			return GetRarityWeight(tier);
		}
	}

	public string NameId
	{
		get
		{
			// An empty serialized name falls back to a key built from ItemId.
			if (string.IsNullOrEmpty(nameId))
			{
				return "ID_ITEM_NAME_" + ItemId.ToUpper();
			}
			return nameId;
		}
	}
	
	public string DescriptionId
	{
		get { return "ID_ITEM_DESCRIPTION_" + ItemId.ToUpper(); }
	}
	
	public string GetLocalisedName()
	{
		return LocalisationManager.GetLocalisedString(NameId);
	}

	/// <summary>
	/// When set, this replaces the default description lookup.
	/// </summary>
	public System.Func<string> getLocalisedItemDescription;

	public string GetLocalisedItemDescription()
	{
		if (getLocalisedItemDescription == null)
		{
			return GetLocalisedItemDescriptionDefault();
		}
		else
		{
			return getLocalisedItemDescription();
		}
	}

	String GetLocalisedItemDescriptionDefault()
	{
		return LocalisationManager.GetLocalisedString(DescriptionId);
	}

	public string GetLocalisedPurchasePriceString()
	{
		// A zero price shows the localised free label instead of a currency amount.
		if (price == 0)
		{
			return LocalisationManager.GetLocalisedString("[ID_ITEM_FREE]");
		}

		return VirtualCurrencyManager.GetCurrencyIconValue(purchaseCurrency, price, "#,##0");
	}

	public string GetLocalisedUpgradePriceString()
	{
		int cost = GetUpgradeCost();
		if (cost == 0)
		{
			return LocalisationManager.GetLocalisedString("[ID_ITEM_FREE]");
		}

		return VirtualCurrencyManager.GetCurrencyIconValue(GetUpgradeCurrency(), cost, "#,##0");
	}

	public bool IsAffordable()
	{
		// Unlike CanAffordUpgrade, this also reports false at max level.
		if (IsMaxLevel)
			return false;
			
		return GetUpgradeCost() <= VirtualCurrencyManager.GetTotal(GetUpgradeCurrency());
	}

	public void Own()
	{
		if (IsOwned())
		{
			return;
		}

		Upgrade();
	}

	public void Upgrade()
	{
		ItemLevelCounter.Increment();
		// Upgrade has just raised ItemLevel, so consumed parts grew. A negative balance is topped
		// up so that the parts counter never drops below what the levels reached use. For example,
		// a fresh item goes from level 0 to level 1, consumes 1 part, has -1 for the current
		// level, and gets 1 part added.
		if (ItemPartsForCurrentLevel < 0)
		{
			AddParts(-ItemPartsForCurrentLevel);
		}
		LoadSaveManager.MarkDirty();
		OnChanged();
	}

	public bool IsOwned()
	{
		return ItemLevel >= 1;	
	}

	/// <summary>
	/// A blueprint is an unowned item that already holds enough parts for its first level.
	/// </summary>
	public bool IsBlueprint()
	{
		return ItemLevel == 0 && CanUpgrade;	
	}	

	public void TryPurcahseItem(Action<bool, string> callback)
	{
		// Returns without calling the callback when the item is already owned.
		if (IsOwned())
		{
			Debug.LogError("Trying to own an owned item!", gameObject);
			return;
		}

		string purchaseText = "";
		purchaseText = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("[ID_PURCHASE_ITEM_INFO]"), new string[] { GetLocalisedName() });
		
		
		VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(purchaseCurrency, price, ItemId, purchaseText, delegate(bool success, string error)
		{
			if (success)
			{
				Upgrade();
			}
			callback(success, error);
		});
	}
	
	public void TryBuyItemByAd(Action<bool> callback)
	{
		if (IsOwned())
		{
			Debug.LogError("Trying to own an owned item!", gameObject);
			return;
		}

		string purchaseText = "";
		purchaseText = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("[ID_PURCHASE_ITEM_INFO]"), new string[] { GetLocalisedName() });
		
		// Upgrade runs only when the video reports success, and the callback is called either way.
		AdManager.ShowRewardedVideo((sucess) =>
		{
			if (sucess)
			{
				Upgrade();
			}

			callback(sucess);
		});
	}

	public void TryUpgradeItem(Action<bool, string> callback)
	{
		if (IsOwned())
		{
			Debug.LogError("Trying to own an owned item!", gameObject);
			return;
		}

		string purchaseText = "";
		if (!IsOwned())
		{
			purchaseText = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("[ID_PURCHASE_ITEM_INFO]"), new string[] { GetLocalisedName() });
		}
		else
		{
			purchaseText = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("[ID_UPGRADE_ITEM_INFO]"), new string[] {GetLocalisedName()});
		}
		// Charges coins at the current upgrade cost, and Upgrade runs only on success.
		VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(GetUpgradeCurrency(), GetUpgradeCost(), ItemId, purchaseText, delegate(bool success, string error)
		{
			if (success)
			{
				Upgrade();
			}
			callback(success, error);
		});
		
	}

    public System.Action onChanged;
    public void OnChanged()
    {
	    if (onChanged != null)
		    onChanged();
    }

    public void Initialise()
    {
	    itemPartsCounter = StatCounter.GetStatCounter(ItemPartsId);
	    SaveStatsManager.RegisterSaveStat(ItemPartsId, MergeMethod.AddChange);

	    itemLevelCounter = StatCounter.GetStatCounter(ItemLevelId);
	    SaveStatsManager.RegisterSaveStat(ItemLevelId, MergeMethod.Max);
	    SanaityCheck();

	    LoadSaveManager.onPostLoad += OnPostLoad;
	}
	void SanaityCheck()
	{
		if (itemLevelCounter != null)
  		{
    		// The level counter is capped at MaxLevel. Parts are clamped between those consumed by
    		// the current level and the total for max level, so an Elite item at level 2 holding
    		// 50 parts is set to 13.
    		itemLevelCounter.IntValue = Mathf.Min(itemLevelCounter.IntValue, MaxLevel);
  		}
  		if (itemPartsCounter != null)
  		{
    		itemPartsCounter.IntValue = Mathf.Clamp(itemPartsCounter.IntValue, GetUpgradePartsConsumed(), GetTotalUpgradePartsRequired());
  		}
	}
	void OnPostLoad()
	{
		SanaityCheck();
		OnChanged();
	}

	#region Virtual

	public virtual void MountIcon(WeaponUIMount mount)
	{
	}

	public virtual void MountBlueprint(WeaponUIMount mount)
	{
	}

	public virtual void Equip(bool saveToProfile = true, bool newItemEffect = true)
	{
	}

	public virtual bool IsEquipped()
	{
		return false;
	}

	#endregion

	#region Quantity

	StatCounter itemPartsCounter;
	StatCounter itemLevelCounter;
	public StatCounter ItemPartsCounter
	{
		// Lazily fetches and registers the counter, so reading it before Initialise still works.
		get
		{
			if (itemPartsCounter == null)
			{ 
				itemPartsCounter = StatCounter.GetStatCounter(ItemPartsId);
				SaveStatsManager.RegisterSaveStat(ItemPartsId, MergeMethod.AddChange);
				
			}
			return itemPartsCounter;
		}
	}

	public StatCounter ItemLevelCounter
	{
		get
		{
			if (itemLevelCounter == null)
			{ 
				itemLevelCounter = StatCounter.GetStatCounter(ItemLevelId);
				SaveStatsManager.RegisterSaveStat(ItemLevelId, MergeMethod.Max);
				
			}
			return itemLevelCounter;
		}
	}

	public bool CanUpgrade
	{
		get
		{
			if (IsMaxLevel)
				return false;
				
			// Parts gathered past the current level must reach that level's requirement.
			if (ItemPartsForCurrentLevel < GetUpgradePartsRequired())
				return false;
				
			return true;
		}
	}

	public bool IsMaxLevel
	{
		get
		{
			return ItemLevel >= MaxLevel;
		}
	}

	public int MaxLevel
	{
		get
		{
			switch (tier)
			{
				// Higher tiers cap at lower levels: 10, 8, 6 or 4, and any other tier gets 10.
				case ItemRarity.Standard:		return 10;
				case ItemRarity.Heroic:			return 8;
				case ItemRarity.Epic:			return 6;
				case ItemRarity.Elite:			return 4;
			}
			
			return 10;
		}
	}


	#region Item Level

	public int ItemLevel
	{
		get
		{
			// A default-unlocked item reads a stored 0 as level 1.
			if (unlockedByDefault)
			{
				return 1 + ItemLevelCounter.IntValue;
			}
			else
			{
				return ItemLevelCounter.IntValue;
			}
		}
	}

	#endregion

	#region Upgrade Parts

	public int ItemPartsForCurrentLevel
	{
		// Total parts minus those spent on the levels already reached; this can be negative until
		// Upgrade tops it up.
		get { return ItemPartsCounter.IntValue - GetUpgradePartsConsumed(); }
	}
		
	public int TotalItemParts
	{
		get { return ItemPartsCounter.IntValue; }
	}

	public void AddParts(int addition)
	{
		ItemPartsCounter.IntValue += addition;
		OnChanged();
	}

	public int GetUpgradePartsAvailable()
	{
		if (IsMaxLevel)
			return 0;
			
		// The parts still missing toward max level; this is 0 at max level, which also blocks
		// reward-case finds.
		return GetTotalUpgradePartsRequired() - TotalItemParts;
	}

	public int GetUpgradePartsConsumed()
	{
		return GetUpgradePartsConsumed(ItemLevel);
	}

	public int GetUpgradePartsConsumed(int level)
	{
		int consumed = 0;
		// Default-unlocked items skip the first entry because their first level was free. Reaching
		// level 3 consumes 1+2+4=7 parts, or 2+4=6 when unlocked by default.
		for (int i = unlockedByDefault ? 1 : 0; i < level; ++i)
		{
			consumed +=  upgradeParts[i];
		}

		return consumed;
	}
	
	public bool CanAffordUpgrade()
	{
		 return GetUpgradeCost() <= VirtualCurrencyManager.GetTotal(GetUpgradeCurrency());
	}

	public int GetTotalUpgradePartsRequired()
	{
		return GetTotalUpgradePartsRequired(MaxLevel);
	}
	
	public int GetTotalUpgradePartsRequired(int forLevel)
	{
		// Levels past the tier's cap add nothing.
		forLevel = Mathf.Min(forLevel, MaxLevel);
		
		int required = 0;
		for (int i = 0; i < forLevel; ++i)
		{
			required += GetUpgradePartsRequired(i);
		}

		return required;
	}

	public int GetUpgradePartsRequired()
	{
		return GetUpgradePartsRequired(ItemLevel);
	}

	public int GetUpgradePartsRequired(int level)
	{
		// Levels past the table's end reuse its last entry of 30.
		int index = Mathf.Clamp(level, 0, upgradeParts.Length - 1);
		return upgradeParts[index];
	}

	#endregion
	
	#region Upgrade Cost

	public int GetUpgradeCost()
	{
		return GetUpgradeCost((int)tier, ItemLevel);
	}

	public int GetUpgradeCost(int rarity, int level)
	{
		// Multiplies the tier's coin rate by the parts the current ItemLevel requires. For
		// example, tier index 1 at level 2 costs 1000×4=4000 coins.
		return upgradeCost[rarity] * GetUpgradePartsRequired();
	}
	
	public StatID GetUpgradeCurrency()
	{
		return StatID.CurrencyCoins;
	}

	#endregion
	
	#endregion

	#region Display

	public float GetUpgradePercent()
	{
		// Gives progress toward the next level as a fraction from 0 to 1 for display, e.g. 2 of 4
		// parts gives 0.5.
		return Mathf.Clamp(ItemPartsForCurrentLevel / (float)GetUpgradePartsRequired(), 0f, 1f);
	}

	#endregion

}
