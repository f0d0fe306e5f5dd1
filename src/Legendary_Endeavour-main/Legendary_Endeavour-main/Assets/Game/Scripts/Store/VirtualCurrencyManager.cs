/*
 * Keeps each virtual currency, keyed by StatID, in persisted stat counters: a balance counter plus
 * Start, Earned and Spent counters whose names are built from the currency's Name(). The spendable
 * amount is always derived as start plus earned minus spent, floored at zero. SanityCheckCurrency
 * rewrites the balance counter to match that figure after sourcing, after sinking and after a save
 * loads. VirtualCurrencyPurchase components add themselves as offers, kept per currency and sorted
 * by priority and then quantity. TryPurchaseWithVirtualCurrency spends when the total covers the
 * price; otherwise it picks the first offer big enough to cover the shortfall and shows a popup.
 * Static helpers also build localisation keys and strings, and the scene instance supplies text
 * materials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class VirtualCurrencyManager : MonoBehaviour 
{
	/// <summary>
	/// Read by GetCurrencyTextMaterial as index 0 for gems, 1 for coins and 2 for energy, so it
	/// needs at least three entries for every case to resolve.
	/// </summary>
	public Material[] currencyMaterials;
	/// <summary>
	/// Same index layout as currencyMaterials, read by GetCurrencyTextOnTopMaterial.
	/// </summary>
	public Material[] currencyOnTopMaterials;

	/// <summary>
	/// Assigned in Awake. Only the two material getters read it, and they return null until a scene
	/// instance has woken.
	/// </summary>
	private static VirtualCurrencyManager instance;
	
	/// <summary>
	/// Reason tag passed to onVirtualCurrencySource listeners. In the shown code, Gift comes from
	/// AwardPendingGift, SanityCheck from SanityCheckCurrency, and Purchase, Conversion and
	/// RewardedVideo from VirtualCurrencyPurchase.
	/// </summary>
	public enum VirutalCurrencySourceType
	{
		Gift,
		EarnedLevel,
		RewardedVideoDoubled,
		Reward,
		PurchaseDoubled,
		Purchase,
		Conversion,
		RewardedVideo,
		Objective,
		Debug,
		SanityCheck,
		NewUser,
		TimerRebate,
		TimerCharged,
		Raid,
		MayhemReward,
		SurvivalPrize,
		BonusAdViewRewards,
		EnergyRebate
	}

	/// <summary>
	/// Only SetDefaultValues reads these, and it copies them into the Start counters on first run.
	/// </summary>
	private static ObscuredInt defaultGems = 10;
	private static ObscuredInt defaultEnergy = 10;
	private static ObscuredInt defaultCoins = 0;

	private static StatID currencyID;

	/// <summary>
	/// Parallel lists filled only by AddVirtualCurrencyPurchase: the offers for the currency at
	/// index i of the id list are held at index i of the purchase list.
	/// </summary>
	private static List<StatID> virtualCurrencyInAppPurchaseIds = new List<StatID>();
	private static List<List<VirtualCurrencyPurchase>> virtualCurrencyInAppPurchases = new List<List<VirtualCurrencyPurchase>>(); 

	/// <summary>
	/// Raised by SourceCurrency and by SanityCheckCurrency top-ups with the amount and its reason.
	/// The sink event carries the spentOn text, and onVirtualCurrencyChanged follows either one.
	/// </summary>
	public static Action<StatID, int, VirutalCurrencySourceType> onVirtualCurrencySource;
	public static Action<StatID, int, string> onVirtualCurrencySink;
	public static Action onVirtualCurrencyChanged;

	public static Material GetCurrencyTextMaterial(StatID currencyId)
	{
		if (instance == null)
		{
			return null;
		}

		// Any currency other than these three falls back to the gems material at index 0.
		switch(currencyId)
		{
		case StatID.CurrencyGems:
			return instance.currencyMaterials[0];
		case StatID.CurrencyCoins:
			return instance.currencyMaterials[1];
		case StatID.CurrencyEnergy:
			return instance.currencyMaterials[2];
		default:
			currencyID = currencyId;
			return instance.currencyMaterials[0];
		} 
	}
	
	public static Material GetCurrencyTextOnTopMaterial(StatID currencyId)
	{
		if (instance == null)
		{
			return null;
		}

		switch(currencyId)
		{
		case StatID.CurrencyGems:
			return instance.currencyOnTopMaterials[0];
		case StatID.CurrencyCoins:
			return instance.currencyOnTopMaterials[1];
		case StatID.CurrencyEnergy:
			return instance.currencyOnTopMaterials[2];
		default:
			return instance.currencyOnTopMaterials[0];
		} 
	}

	/// <summary>
	/// Sets the default values. ONLY CALL THIS AFTER SAVE SYSTEM HAS BEEN INITIALISED!
	/// </summary>
	public static void SetDefaultValues()
	{
		if (!UnlockablesManager.IsUnlocked("START_CURRENCY_SET"))
		{
			// The flag is set before the counters are written. The nested calls that
			// SanityCheckCurrency makes through GetEarned and GetStartingCurrencyValue re-enter
			// SetDefaultValues, and they see the flag and return straight away.
			UnlockablesManager.Unlock("START_CURRENCY_SET");
			
			StatHelper.SetStatValue(GetStartCurrenyId(StatID.CurrencyGems), defaultGems);
			StatHelper.SetStatValue(GetStartCurrenyId(StatID.CurrencyEnergy), defaultEnergy);
			StatHelper.SetStatValue(GetStartCurrenyId(StatID.CurrencyCoins), defaultCoins);

			// Ensure start currency sets correctly.
			SanityCheckCurrency(StatID.CurrencyGems, true);
			SanityCheckCurrency(StatID.CurrencyEnergy, true);
			SanityCheckCurrency(StatID.CurrencyCoins, true);
		}
	}

	/// <summary>
	/// Worth of one unit in cents: 500 coins gives 500 × 0.02 = 10 cents, and any currency not
	/// listed is worth 0.
	/// </summary>
	public static float GetRealWorldValueInCents(StatID currencyId)
	{
		switch (currencyId) 
		{
		case StatID.CurrencyGems:
			return 1;
		case StatID.CurrencyEnergy:
			return 2;
		case StatID.CurrencyCoins:
			return .02f;
		default:
			return 0;
		}
	}

	public static int GetStartingCurrencyValue(StatID currencyId)
	{
		// Writes the defaults on first use, so a read that comes before SetDefaultValues has been
		// called still returns the starting amount.
		SetDefaultValues(); // Just to be on the safe side.
		
		switch (currencyId) 
		{
		case StatID.CurrencyGems:
			return StatCounter.GetStatCounter(GetStartCurrenyId(StatID.CurrencyGems)).IntValue;
		case StatID.CurrencyEnergy:
			return StatCounter.GetStatCounter(GetStartCurrenyId(StatID.CurrencyEnergy)).IntValue;
		case StatID.CurrencyCoins:
			return StatCounter.GetStatCounter(GetStartCurrenyId(StatID.CurrencyCoins)).IntValue;
		default:
			return 0;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	#region Manager Methods

	/// <summary>
	/// Registers the balance, Earned and Spent counters to merge with AddChange and the Start
	/// counter with Max. It then reconciles the currency after every later load, and at once if a
	/// load already happened, but only once the starting currency has been written. Each call adds
	/// another onPostLoad handler, so registering the same currency twice reconciles it twice per
	/// load.
	/// </summary>
	public static void RegisterVirtualCurrency(StatID currencyId)
	{
		SaveStatsManager.RegisterSaveStat(currencyId.Name(), MergeMethod.AddChange);
		SaveStatsManager.RegisterSaveStat(GetStartCurrenyId(currencyId), MergeMethod.Max);
		SaveStatsManager.RegisterSaveStat(GetEarnedCurrenyId(currencyId), MergeMethod.AddChange);
		SaveStatsManager.RegisterSaveStat(GetSpentCurrenyId(currencyId), MergeMethod.AddChange);
		
		LoadSaveManager.onPostLoad += () => 
		{
			if (UnlockablesManager.IsUnlocked("START_CURRENCY_SET"))
			{
				SanityCheckCurrency(currencyId);
			}
		};

		if (LoadSaveManager.HasLoaded)
		{
			if (UnlockablesManager.IsUnlocked("START_CURRENCY_SET"))
			{
				SanityCheckCurrency(currencyId);
			}
		}
	}

	/// <summary>
	/// Counter keys are prefix plus Name(): a currency whose Name() is "Gems" uses "StartGems",
	/// "EarnedGems", "SpentGems" and "GiftGems".
	/// </summary>
	public static string GetStartCurrenyId(StatID currencyId)
	{
		return "Start" + currencyId.Name();
	}
	
	public static string GetEarnedCurrenyId(StatID currencyId)
	{
		return "Earned" + currencyId.Name();
	}
	
	public static string GetSpentCurrenyId(StatID currencyId)
	{
		return "Spent" + currencyId.Name();
	}

	/// <summary>
	/// The Gift counter holds an amount that is not yet credited; AwardPendingGift moves it into
	/// the balance.
	/// </summary>
	public static string GetCurrencyGiftId(StatID currencyId)
	{
		return "Gift" + currencyId.Name();
	}

	/// <summary>
	/// Earned includes the starting amount, so a start of 10 and earned of 25 gives 35.
	/// </summary>
	public static int GetEarned(StatID currencyId)
	{
		return StatCounter.GetStatCounter(GetEarnedCurrenyId(currencyId)).IntValue + GetStartingCurrencyValue(currencyId);
	}

	public static int GetSpent(StatID currencyId)
	{
		return StatCounter.GetStatCounter(GetSpentCurrenyId(currencyId)).IntValue;
	}

	/// <summary>
	/// The balance counter is not read here. With earned 35 and spent 40 the result is max(0, −5) =
	/// 0.
	/// </summary>
	public static int GetTotal(StatID currencyId)
	{
		return Mathf.Max(0, GetEarned(currencyId) - GetSpent(currencyId));
	}

	public static int GetPendingGift(StatID currencyId)
	{
		return StatCounter.GetStatCounter(GetCurrencyGiftId(currencyId)).IntValue;
	}

	public static void AddPendingGift(StatID currencyId, int amount)
	{
		StatHelper.AddStatValue(GetCurrencyGiftId(currencyId), amount);
	}

	/// <summary>
	/// Credits the whole pending amount as a Gift and then zeroes it. With nothing pending,
	/// SourceCurrency still runs with 0, so the change events still fire and the save is marked
	/// dirty.
	/// </summary>
	public static void AwardPendingGift(StatID currencyId)
	{
		SourceCurrency(currencyId, GetPendingGift(currencyId), VirutalCurrencySourceType.Gift);
		StatHelper.SetStatValue(GetCurrencyGiftId(currencyId), 0);
	}

	/// <summary>
	/// Walks the sorted offers and skips owned non-consumables, ad offers when includeAdViews is
	/// false, and offers whose quantity is below minimum. The currency must have at least one added
	/// offer; otherwise IndexOf returns -1 and the indexer throws.
	/// </summary>
	public static List<VirtualCurrencyPurchase> GetVirtualCurrencyInAppPurchases(StatID currencyId, int minimum = 0, bool includeAdViews = true)
	{
		List<VirtualCurrencyPurchase> returnPurchases = new List<VirtualCurrencyPurchase>();
		List<VirtualCurrencyPurchase> purchases = virtualCurrencyInAppPurchases[virtualCurrencyInAppPurchaseIds.IndexOf(currencyId)];

		// Stays true until the first non-ad offer is accepted. After that, offers flagged
		// onlyDisplayInOfferPopupIfFirstItem are dropped. For example, sorted [B normal, A
		// first-only] returns only B, while [A first-only, B normal] returns both.
		bool triggerPurchaseShown = true;
		for (int i = 0; i < purchases.Count; i++)
		{
			if (!purchases[i].InAppPurchase.OwnedAndNonConsumable ())
			{
				if ((!purchases[i].onlyDisplayInOfferPopupIfFirstItem) || (triggerPurchaseShown))
				{
					if (includeAdViews || (!purchases[i].isAdReward))
					{
						if (minimum <= purchases[i].quantity)
						{
							// Accepting an ad offer leaves the flag set, so a first-only offer can
							// still follow ad offers.
							if (!purchases[i].isAdReward)
							{
								triggerPurchaseShown = false;
							}
								returnPurchases.Add(purchases[i]);
						}
					}
				}
			}
		}

		return returnPurchases;
	}

	/// <summary>
	/// Returns only ad offers, ignoring ownership and the first-item rule; it has the same
	/// requirement that offers exist for currencyId.
	/// </summary>
	public static List<VirtualCurrencyPurchase> GetVirtualCurrencyAdOffers(StatID currencyId, int minimum = 0)
	{
		List<VirtualCurrencyPurchase> returnPurchases = new List<VirtualCurrencyPurchase>();
		List<VirtualCurrencyPurchase> purchases = virtualCurrencyInAppPurchases[virtualCurrencyInAppPurchaseIds.IndexOf(currencyId)];

		for (int i = 0; i < purchases.Count; i++)
		{
			if (purchases[i].isAdReward && purchases[i].quantity >= minimum)
			{
				returnPurchases.Add(purchases[i]);
			}
		}

		return returnPurchases;
	}

	#endregion

	#region Localisation

	public static string GetCurrencyIconPluralId(StatID currencyId)
	{
		return "PLURAL_ICON_" + currencyId.Name().ToUpper();
	}
	
	public static string GetCurrencyIconPlural(StatID currencyId, int quantity, bool includeValue = true)
	{
		return LocalisationManager.GetPluralString(quantity, GetCurrencyIconPluralId(currencyId), includeValue, "#,##0", " ");
	}

	public static string GetCurrencyPluralId(StatID currencyId)
	{
		return "PLURAL_" + currencyId.Name().ToUpper();
	}

	public static string GetCurrencyIconShortPluralId(StatID currencyId)
	{
		return "PLURAL_ICON_SHORT_" + currencyId.Name().ToUpper();
	}

	public static string GetCurrencyPlural(StatID currencyId, int quantity, bool includeValue, string format = "#,##0")
	{
		return LocalisationManager.GetPluralString(quantity, LocalisationManager.GetLocalisedString(GetCurrencyPluralId(currencyId)), includeValue, format, " ");
	}

	public static string GetCurrencyIconShortPlural(StatID currencyId, int quantity, bool includeValue, string format = "#,##0")
	{
		return LocalisationManager.GetPluralString(quantity, LocalisationManager.GetLocalisedString(GetCurrencyIconShortPluralId(currencyId)), includeValue, format, " ");
	}

	public static string GetCurrencyIconValueId(StatID currencyId)
	{
		return "ID_ICON_VALUE_" + currencyId.Name().ToUpper();
	}

	public static string GetCurrencyIconValue(StatID currencyId, int quantity, string format = "#,##0")
	{
		return LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString(GetCurrencyIconValueId(currencyId)), quantity.ToStringLookup(format));
	}

	public static string GetCurrencyValue(StatID currencyId, int quantity)
	{
		return GetCurrencyPlural(currencyId, quantity, true);
	}

	public static string GetCurrencyIconValueHeadingId(StatID currencyId)
	{
		return "ID_ICON_VALUE_HEADING_" + currencyId.Name().ToUpper();
	}
	
	public static string GetCurrencyIconValueHeading(StatID currencyId, int quantity)
	{
		return LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString(GetCurrencyIconValueHeadingId(currencyId)), quantity.ToStringLookup(""));
	}

	#endregion

	/// <summary>
	/// Determines whether we can afford a purchase.
	/// </summary>
	/// <returns><c>true</c> if this instance can afford purchase the specified currencyId price; otherwise, <c>false</c>.</returns>
	/// <param name="currencyId">Currency identifier.</param>
	/// <param name="price">Price.</param>
	public static bool CanAffordPurchase(StatID currencyId, float price)
	{
		// Compares the integer total with a float price: a price of 9.5 fails with a total of 9
		// and passes with 10.
		return GetTotal(currencyId) >= price;
	}

	/// <summary>
	/// The first offer for a currency creates its slot in both parallel lists. Each add appends and
	/// then re-sorts that currency's whole list, and adding the same offer twice lists it twice.
	/// </summary>
	public static void AddVirtualCurrencyPurchase(VirtualCurrencyPurchase virtualCurrenyPurchase)
	{
		int currencyIndex = 0;
		if (!virtualCurrencyInAppPurchaseIds.Contains(virtualCurrenyPurchase.currencyId))
		{
			currencyIndex = virtualCurrencyInAppPurchaseIds.Count;
			virtualCurrencyInAppPurchaseIds.Add(virtualCurrenyPurchase.currencyId);
			virtualCurrencyInAppPurchases.Add(new List<VirtualCurrencyPurchase>());
		} 

		currencyIndex = virtualCurrencyInAppPurchaseIds.IndexOf(virtualCurrenyPurchase.currencyId);
		virtualCurrencyInAppPurchases[currencyIndex].Add(virtualCurrenyPurchase);

		// Sort the currencies into order of lowest priority
		virtualCurrencyInAppPurchases[currencyIndex].Sort(
			delegate(VirtualCurrencyPurchase first, VirtualCurrencyPurchase second) 
			{
				// Ascending priority, with ties broken by ascending quantity: (1, 100) comes
				// before (1, 500), which comes before (2, 50). List.Sort is not stable, so offers
				// with equal priority and quantity can swap places.
				int comparison = first.priority.CompareTo(second.priority);
				
				if (comparison == 0)
				{
					comparison = ((int)first.quantity).CompareTo((int)second.quantity);
				}
				
				return comparison;
			});
	}

	/// <summary>
	/// Tries the purchase with virtual currency. Shows pop up if there's not enough currency for this item.
	/// </summary>
	/// <param name="currencyId">Currency identifier.</param>
	/// <param name="price">Price.</param>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="itemToPurcahseInfo">Item to purcahse info.</param>
	/// <param name="callback">Callback.</param>
	public static void TryPurchaseWithVirtualCurrency(StatID currencyId, int price, string itemId, string itemToPurcahseInfo, Action<bool, string> callback, bool autoPurchaseIfShortfallResolved = false, string overrideAdPlacement = "", bool saveOnPurchase = true, bool isPriceZero = false)
	{
		// GetTotal never goes below 0, so a zero price always takes the success branch;
		// SinkCurrency then runs with 0 and fires its events without changing any counter.
		if (isPriceZero == true)
		{
			price = 0;
		}

		int total = GetTotal(currencyId);
		// See if there's enough of the type of currency for this purchase
		if (total >= price)
		{
			// The callback runs before SinkCurrency, so code inside it that reads the balance
			// still sees the pre-purchase total.
			callback(true, "");
			SinkCurrency(currencyId, price, itemId);

			if (saveOnPurchase)
			{
				LoadSaveManager.Save();
			}
		} else 
		{
			VirtualCurrencyPurchase bestPurchase = null;

			if (virtualCurrencyInAppPurchaseIds.Contains(currencyId))
			{
				List<VirtualCurrencyPurchase> purchases = virtualCurrencyInAppPurchases[virtualCurrencyInAppPurchaseIds.IndexOf(currencyId)];
				// Find the best purchase to fill the gap
				int shortFall = price - total;

				// Find the optimal purchase to cover the shortfall
				for (int i = 0; i < purchases.Count; i++)
				{
					// Takes the first offer in sorted order that covers the gap, not the smallest
					// one. With a shortfall of 30 and sorted quantities [20, 50, 40], it picks 50.
					// Ad offers and owned items are candidates here too.
					if (shortFall <= purchases[i].quantity)
					{
						bestPurchase = purchases[i];
						break;
					}
				}

				if (bestPurchase != null)
				{
					Debug.Log("best:" + bestPurchase.currencyId + "shortFall:" + shortFall + "  itemId:" + itemId + "  itemToPurcahseInfo:" + itemToPurcahseInfo + "  price:" + price + " autoPurchaseIfShortfallResolved:" + autoPurchaseIfShortfallResolved.ToString() + "  saveOnPurchase:" + saveOnPurchase.ToString());
					// The popup receives the callback, the shortfall and the save flag. The
					// ad-watch option is enabled only when the chosen offer is for gems.
					NotEnoughCurrencyOptionsPopup popup = NotEnoughCurrencyOptionsPopup.Show(bestPurchase, shortFall, itemId, itemToPurcahseInfo, callback, price, autoPurchaseIfShortfallResolved, overrideAdPlacement, saveOnPurchase);

					if (bestPurchase.currencyId == StatID.CurrencyGems)
					{
						popup.SetAdWatchEnable();
					}

					// Only in auto-purchase mode is the failure callback withheld here. Otherwise
					// the caller gets failure right away, even while the popup is open.
					if (autoPurchaseIfShortfallResolved)
					{
						return;
					}
				}
			}

			// Also reached when the currency has no offers or none covers the shortfall. The
			// message inserts the currency's icon plural for quantity 0, without the number.
			callback(false, LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("[ID_PURCHASE_ERROR_NOT_ENOUGH_CURRENCY]"), LocalisationManager.GetPluralString(0, VirtualCurrencyManager.GetCurrencyIconPluralId(currencyId), false, "", " ")));
		}
	}

	/// <summary>
	/// Takes currency and price from the InAppPurchase and uses its id as the item id. It does not
	/// auto-purchase, and it saves on success.
	/// </summary>
	public static void TryPurchaseWithVirtualCurrency(InAppPurchase purchase, Action<bool, string> callback)
	{
		StatID currencyId = purchase.virtualCurrencyId;
		int price = purchase.virtualCurrencyPrice;
		TryPurchaseWithVirtualCurrency(currencyId, price, purchase.id, LocalisationManager.GetLocalisedString("ID_PURCHASE_CURRENCY_INFO", purchase.GetDescription()), callback, false, "", true, false);
	}

	#region Currency Source & Sink

	/// <summary>
	/// A positive value raises both the Earned counter and the balance counter. Zero changes
	/// nothing but still reconciles and fires the events. A negative value logs and returns before
	/// the reconcile, the events and MarkDirty.
	/// </summary>
	public static void SourceCurrency(StatID currencyID, int value, VirutalCurrencySourceType sourceType)
	{
		if (value < 0)
		{
			Debug.LogError("Currency source has negative value");
		}

		StatCounter currencySourceCounter = StatCounter.GetStatCounter(GetEarnedCurrenyId(currencyID));
		StatCounter currencyCounter = StatCounter.GetStatCounter(currencyID);
		
		if (value > 0)
		{
			currencySourceCounter.IntValue += value;
			currencyCounter.IntValue += value;
		}
		
		if (value < 0)
		{
			Debug.LogError("Cannot source negative currency!");
			return;
		}
		
		// Runs before the events so that listeners see a balance counter that agrees with
		// GetTotal.
		SanityCheckCurrency(currencyID);
		if (onVirtualCurrencySource != null)
		{
			onVirtualCurrencySource(currencyID, value, sourceType);
		}

		if (onVirtualCurrencyChanged != null)
		{
			onVirtualCurrencyChanged();
		}

		// Only marks the save dirty; TryPurchaseWithVirtualCurrency is the caller that saves at
		// once.
		LoadSaveManager.MarkDirty();
	}
	
	/// <summary>
	/// A positive value raises Spent and lowers the balance without any affordability check;
	/// SanityCheckCurrency covers any overspend. A negative value changes no counter but, unlike
	/// SourceCurrency, still reconciles and fires the events with that value.
	/// </summary>
	public static void SinkCurrency(StatID currencyID, int value, string spentOn)
	{
		if (value < 0)
		{
			Debug.LogError("Currency sink has negative value");
		}

		StatCounter currencySinkCounter = StatCounter.GetStatCounter(GetSpentCurrenyId(currencyID));
		StatCounter currencyCounter = StatCounter.GetStatCounter(currencyID);
		
		if (value > 0)
		{
			currencySinkCounter.IntValue += value;
			currencyCounter.IntValue -= value;
		}
		
		if (value < 0)
		{
			Debug.LogError("Cannot sink negative currency!");
		}
		
		SanityCheckCurrency(currencyID);
		if (onVirtualCurrencySink != null)
		{
			onVirtualCurrencySink(currencyID, value, spentOn);
		}

		if (onVirtualCurrencyChanged != null)
		{
			onVirtualCurrencyChanged();
		}

		LoadSaveManager.MarkDirty();
	}
	
	/// <summary>
	/// Treats Start, Earned and Spent as the source of truth and forces the balance counter to
	/// match them.
	/// </summary>
	private static void SanityCheckCurrency(StatID currencyID, bool ignoreSuspect = false)
	{
		StatCounter currencySourceCounter = StatCounter.GetStatCounter(GetEarnedCurrenyId(currencyID));
		StatCounter currencyCounter = StatCounter.GetStatCounter(currencyID);
		
		int earned = GetEarned(currencyID);
		int spent = GetSpent(currencyID);
		
		// Overspending is absorbed by adding to Earned: earned 35 and spent 40 adds 5, reports it
		// as a SanityCheck source and leaves a total of 0.
		if (earned < spent)
		{
			int difference = spent - earned;
			currencySourceCounter.IntValue += difference;
			
			if (onVirtualCurrencySource != null)
			{
				onVirtualCurrencySource(currencyID, difference, VirutalCurrencySourceType.SanityCheck);
			}
		}
		
		int total = GetTotal(currencyID);
		// Writes the balance only when it differs and marks the save dirty only in that case.
		if (currencyCounter.IntValue != total)
		{
			currencyCounter.IntValue = (int)total;
			LoadSaveManager.MarkDirty();
		}
	}

	#endregion
}

