/*
 * Runs a daily shop of up to three weapon-blueprint slots, with all state static and shared. Awake
 * creates the purchase counters and builds today's slots; OnLoad then restores saved slots and
 * counts from GlobalDataManager. UpdateDailyStore rebuilds the slots when the UTC day of year
 * changes and otherwise only tops them up. Slots are drawn from upgradable weapons using a seeded
 * shuffle and tier rules, then sorted by tier. A slot's stock is the tier's daily cap minus
 * purchases, limited by the weapon's available upgrade parts.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyBlueprintItemsManager : MonoBehaviour
{
    /// <summary>
    /// Slot count. The store shows at most this many items, and purchase counters are padded to
    /// this length on load.
    /// </summary>
    private static int dailyBlueprintMax = 3;

    /// <summary>
    /// Raised after RefreshDailyBlueprints and after a top-up that added items; null-checked before
    /// each call.
    /// </summary>
    public static Action onItemsChanged;

    /// <summary>
    /// Cleared whenever slot contents change and set by StoreView; saved as DAILY_ITEM_VIEWED.
    /// </summary>
    private static bool userViewedStore = false;

    public static bool HasViewed => userViewedStore;

    /// <summary>
    /// Added to the day of year when seeding UnityEngine.Random, so a different count gives a
    /// different draw on the same day. Only the editor shortcut in Update raises it.
    /// </summary>
    private static int resetCount = 0;

    /// <summary>
    /// The current slots, re-sorted by tier ascending after each fill. blueprintPurchases[i] counts
    /// purchases for slot i.
    /// </summary>
    private static List<WeaponItem> blueprintItems = new List<WeaponItem>();

    /// <summary>
    /// Daily cap per slot, indexed by ItemRarity: Standard 50, Heroic 20, Epic 10, Elite 3. Lookups
    /// clamp the index to the last entry, so All also gets 3.
    /// </summary>
    private static ObscuredInt[] totalBlueprintsPerDay = new ObscuredInt[]
    {
        50,
        20,
        10,
        3
    };
    public static List<int> blueprintPurchases = new List<int>();

    /// <summary>
    /// Price of one blueprint by tier. This table is indexed without clamping, so only Standard
    /// through Elite have an entry.
    /// </summary>
    private static ObscuredInt[] dailyBlueprintPriceTeirs = new ObscuredInt[]
    {
        500,
        1000,
        2000,
        5000
    };

    private static ObscuredInt[] dailyWeaponPriceTeirs = new ObscuredInt[] 
    {
        50,
        100,
        250,
        500
    };

    /// <summary>
    /// Counts the slots that still have at least one blueprint left to buy.
    /// </summary>
    public static int GetPurcahsableItemCount()
    {
        int counter = 0;
        for (int i = 0; i < blueprintItems.Count && i < dailyBlueprintMax; i++)
        {
            if (GetDailyBlueprintsItemBlueprintsRemaining(i) > 0)
            {
                counter += 1;
            }
        }
        return counter;
    }    
    
    public static void RefreshDailyStore()
    {
        userViewedStore = false;
        RefreshDailyBlueprints();
        FillEmptyItems();
    }

    public static bool HasDailyBluePrints()
    {
        for (int i = 0; i < dailyBlueprintMax; i++)
        {
            if (GetDailyBlueprintItem(i) != null && GetDailyBlueprintsItemBlueprintsRemaining(i) > 0)
            {
                return true;
            }
        }
        return false;
    }

    public static bool UpdateDailyStore()
    {
        // Only the day-of-year number is compared. When it changes, the NewDay objective event
        // fires, lastDay moves to today and the slots are rebuilt. The method returns true only on
        // that change, and only if some slot still has stock.
        if (lastDay != RJUnbiasedTime.UtcNow().DayOfYear)
        {
            Objective.TriggerObjectiveEvent("NewDay", 1);

            lastDay = RJUnbiasedTime.UtcNow().DayOfYear;
            RefreshDailyStore();
            return HasDailyBluePrints();
        }
        else
        {
            // On the same day this only tops up, which does nothing while all three slots are
            // filled.
            FillEmptyItems();
        }
        return false;
    }

    public static bool IsDailyBlueprint(WeaponItem weapon)
    {
        if (weapon == null)
            return false;

        // Matches by ItemId, not by reference.
        for (int i = 0; i < blueprintItems.Count; i++)
        {
            if (blueprintItems[i] != null && blueprintItems[i].ItemId == weapon.ItemId)
                return true;
        }
        return false;
    }

    public static List<WeaponItem> GetAvailableBlueprints()
    {
        // Grab only upgrade blueprints the player can get
        List<WeaponItem> availableWeapons = new List<WeaponItem>();
        // Works on a copy, so the removals below leave LoadoutManager.weaponItems untouched.
        availableWeapons.AddRange(LoadoutManager.weaponItems);

        // Walks backwards so that RemoveAt does not shift the next unchecked element into the
        // current index.
        for (int i = availableWeapons.Count - 1; i >= 0; i--)
        {
            if (availableWeapons[i].IsMaxLevel)
            {
                availableWeapons.RemoveAt(i);
            }
            else if (!availableWeapons[i].CanBeDailyBlueprint())
            {
                availableWeapons.RemoveAt(i);
            }
        }

        return availableWeapons;
    }

    public static void FillEmptyItems()
    {
        if (blueprintItems.Count >= dailyBlueprintMax)
            return; // No need to ask for more items

        bool edited = false;

        // Grab only upgrade blueprints the player can get
        List<WeaponItem> availableWeapons = GetAvailableBlueprints();

        // Remove any current daily weapons - no dupes plz
        for (int i = 0; i < blueprintItems.Count; i++)
        {
            // List.Remove drops the first equal entry, so a weapon already in a slot is not drawn
            // again.
            availableWeapons.Remove(blueprintItems[i]);
        }

        // Sort and refresh the store
        UnityEngine.Random.InitState(RJUnbiasedTime.UtcNow().DayOfYear + resetCount);
        // Seeded on the line above, so the shuffled order depends on the day of year plus
        // resetCount, as far as Shuffle draws from UnityEngine.Random.
        availableWeapons.Shuffle();

        for (int i = 0; i < availableWeapons.Count; i++)
        {
            if (blueprintItems.Count >= dailyBlueprintMax)
                break; // No need to ask for more items

            edited = true;
            blueprintItems.Add(availableWeapons[i]);
        }

        // Show the user if we have changed anything
        if (edited)
        {
            userViewedStore = false;
            // New items are appended and then the whole list is re-sorted. For example, slots
            // Standard and Elite plus a new Heroic become Standard, Heroic, Elite.
            blueprintItems.Sort((x, y) => x.tier.CompareTo(y.tier));
            if (onItemsChanged != null)
                onItemsChanged();

        }
    }

    public static void RefreshDailyBlueprints()
    {
        // Counters reset for the new set, and the list keeps its length.
        for (int i = 0; i < blueprintPurchases.Count; i++)
        {
            blueprintPurchases[i] = 0;
        }

        blueprintItems.Clear();

        // Grab only upgrade blueprints the player can get
        List<WeaponItem> availableWeapons = GetAvailableBlueprints();
        // With nothing eligible, the slots stay empty and onItemsChanged is not raised.
        if (availableWeapons == null || availableWeapons.Count == 0)
            return;

        // Sort and refresh the store
        UnityEngine.Random.InitState(RJUnbiasedTime.UtcNow().DayOfYear + resetCount);
        availableWeapons.Shuffle();

        WeaponItem lastWeapon = null;

        // Get first common item
        for (int i = 0; i < availableWeapons.Count; i++)
        {
            // Slot one is the first Standard weapon in shuffled order, if there is one. lastWeapon
            // remembers the latest pick for the third step.
            if (availableWeapons[i].tier == ItemRarity.Standard)
            {
                blueprintItems.Add(availableWeapons[i]);
                lastWeapon = availableWeapons[i];
                availableWeapons.RemoveAt(i);
                break;
            }
        }

        // Get Heroic
        for (int i = 0; i < availableWeapons.Count; i++)
        {
            // && binds tighter than ||. On even days of the year this takes a Heroic weapon, on
            // odd days a second Standard. If nothing matches, no item is added and lastWeapon
            // keeps its earlier value.
            if (availableWeapons[i].tier == ItemRarity.Heroic && RJUnbiasedTime.UtcNow().DayOfYear % 2 == 0 || availableWeapons[i].tier == ItemRarity.Standard && RJUnbiasedTime.UtcNow().DayOfYear % 2 != 0)
            {
                blueprintItems.Add(availableWeapons[i]);
                lastWeapon = availableWeapons[i];
                availableWeapons.RemoveAt(i);
                break;
            }
        }

        // Get Any Elite With A difference in rarity
        for (int i = 0; i < availableWeapons.Count; i++)
        {
            // On Sundays this takes any Elite; on other days, a weapon one tier above lastWeapon.
            // Example: on a Monday, with slot two Heroic, it looks for Epic. If slot two found
            // nothing, it looks one tier above slot one's Standard, that is Heroic. With no
            // earlier pick at all, it adds nothing.
            if (availableWeapons[i].tier == ItemRarity.Elite && RJUnbiasedTime.UtcNow().DayOfWeek == DayOfWeek.Sunday || lastWeapon != null && availableWeapons[i].tier == lastWeapon.tier + 1 && RJUnbiasedTime.UtcNow().DayOfWeek != DayOfWeek.Sunday)
            {
                blueprintItems.Add(availableWeapons[i]);
                lastWeapon = availableWeapons[i];
                availableWeapons.RemoveAt(i);
                break;
            }
        }

        // fill in rest
        for (int i = 0; i < availableWeapons.Count; i++)
        {
            // The remaining slots take whatever is left in shuffled order, regardless of tier,
            // until three are chosen or the list runs out.
            if (blueprintItems.Count >= dailyBlueprintMax)
                break;

            blueprintItems.Add(availableWeapons[i]);
        }

        //Sort List.
        blueprintItems.Sort((x, y) => x.tier.CompareTo(y.tier));


        // Listeners are told after the sort, so they see the slots in tier order.
        if (onItemsChanged != null)
            onItemsChanged();

    }

    /// <summary>
    /// Time until the next UTC midnight by RJUnbiasedTime. For example, at 18:30 it gives 5:30.
    /// </summary>
    public static TimeSpan TimeLeft => new TimeSpan(24, 0, 0) - RJUnbiasedTime.UtcNow().TimeOfDay;

    /// <summary>
    /// Ignores purchases already made and returns the lesser of the tier's daily cap and the item's
    /// available upgrade parts. An empty or out-of-range slot gives 0.
    /// </summary>
    public static int GetDailyBlueprintsLeft(int index)
    {
        if (blueprintItems.Count == 0)
            return 0;

        if (blueprintItems.Count <= index)
            return 0; // Don't resfresh here we will update this in another way

        int blueprintsForDay = totalBlueprintsPerDay[Mathf.Min((int)blueprintItems[index].tier, totalBlueprintsPerDay.Length - 1)];
        int partsAvailable = blueprintItems[index].GetUpgradePartsAvailable();

        return Mathf.Min(blueprintsForDay, partsAvailable);
    }

    public static WeaponItem GetDailyBlueprintItem(int index)
    {
        if (blueprintItems.Count == 0)
            return null;

        if (blueprintItems.Count <= index)
            return null; // Don't resfresh here we will update this in another way

        return blueprintItems[index];
    }

    public static int GetBaseBlueprintItemCost(ItemRarity tier)
    {
        return dailyBlueprintPriceTeirs[(int)tier];
    }

    /// <summary>
    /// The cost of buying everything still left in the slot. For example, a Heroic slot with 15
    /// left at 1000 each totals 15000. Unlike the getters above, this index is not range-checked.
    /// </summary>
    public static int GetDailyBlueprintItemTotalPrice(int index)
    {
        int baseCost = GetBaseBlueprintItemCost(blueprintItems[index].tier);

        return GetDailyBlueprintsItemBlueprintsRemaining(index) * baseCost;
    }

    public static int GetDailyBlueprintItemPrice(int index)
    {
        return GetBaseBlueprintItemCost(blueprintItems[index].tier);
    }

    public static int GetBaseDailyWeaponItemPrice(ItemRarity tier)
    {
        return dailyWeaponPriceTeirs[(int)tier];
    }

    /// <summary>
    /// Remaining = min(daily cap − bought, parts available). Example: with the Heroic cap of 20, 5
    /// bought and 30 parts, the result is 15; with only 8 parts it is 8. blueprintPurchases needs
    /// an entry at this index.
    /// </summary>
    public static int GetDailyBlueprintsItemBlueprintsRemaining(int index)
    {
        return Mathf.Min(totalBlueprintsPerDay[Mathf.Min((int)blueprintItems[index].tier, totalBlueprintsPerDay.Length - 1)] - blueprintPurchases[index], blueprintItems[index].GetUpgradePartsAvailable());
    }

    public static void StoreView()
    {
        userViewedStore = true;
    }
    
    /// <summary>
    /// Adds one without checking the remaining count.
    /// </summary>
    public static void Purchase(int index)
    {
        blueprintPurchases[index] += 1;
    }
    /// <summary>
    /// Buys out the slot using the same formula as GetDailyBlueprintsItemBlueprintsRemaining and
    /// returns how many were added. In that example it returns 15, leaving 0.
    /// </summary>
    public static int PurchaseAll(int index)
    {
        int partsToPurchased = totalBlueprintsPerDay[Mathf.Min((int)blueprintItems[index].tier, totalBlueprintsPerDay.Length - 1)] - blueprintPurchases[index];
        partsToPurchased = Mathf.Min(partsToPurchased, blueprintItems[index].GetUpgradePartsAvailable());
        blueprintPurchases[index] += partsToPurchased;

        return partsToPurchased;
    }

    private void Awake()
    {
        // Creates one zeroed counter per slot before the first refresh indexes them.
        blueprintPurchases.Add(0);
        blueprintPurchases.Add(0);
        blueprintPurchases.Add(0);

        // Set to today first, so the default that OnLoad passes for DAILY_ITEM_DAY keeps today
        // when nothing is saved.
        lastDay = RJUnbiasedTime.UtcNow().DayOfYear;

        // Builds today's slots, which OnLoad below replaces with saved ones if the save holds any.
        RefreshDailyStore();

        LoadSaveManager.onPreSave += OnSave;
        LoadSaveManager.onPostLoad += OnLoad;
        // Called directly here, and again on every later post-load event.
        OnLoad();
    }

    private void OnEnable()
    {
    }

    private void OnSave()
    {
        // OnLoad reads back the same keys. The bool and int go through ValueWrapper, the lists
        // through ListContainer.
        GlobalDataManager.Set("DAILY_ITEM_VIEWED", userViewedStore);
        GlobalDataManager.Set("DAILY_ITEM_RESET", resetCount);
        GlobalDataManager.Set("DAILY_ITEM_DAY", lastDay);
        GlobalDataManager.SetList("DAILY_BLUEPRINTS_PURCHASED", blueprintPurchases);

        List<string> blueprintIds = new List<string>();
        for (int i = 0; i < blueprintItems.Count; i++)
        {
            // Slots are saved as ItemIds in slot order and looked up by id again on load.
            blueprintIds.Add(blueprintItems[i].ItemId);
        }

        GlobalDataManager.SetList("DAILY_BLUEPRINTS", blueprintIds);
    }

    private void OnLoad()
    {
        userViewedStore = GlobalDataManager.Get("DAILY_ITEM_VIEWED", false);
        resetCount = GlobalDataManager.Get("DAILY_ITEM_RESET", 0);
        lastDay = GlobalDataManager.Get("DAILY_ITEM_DAY", lastDay);

        // Zeroed first for the case with no saved counts. If saved counts exist, the list is
        // replaced by the saved one, whose length may differ.
        for (int i = 0; i < blueprintPurchases.Count; i++)
        {
            blueprintPurchases[i] = 0;
        }

        if (GlobalDataManager.ContainsKey("DAILY_BLUEPRINTS_PURCHASED"))
        {
            blueprintPurchases = GlobalDataManager.GetList<int>("DAILY_BLUEPRINTS_PURCHASED");
        }

        List<string> blueprintIds = new List<string>();

        if (GlobalDataManager.ContainsKey("DAILY_BLUEPRINTS"))
        {
            blueprintItems.Clear();
            blueprintIds = GlobalDataManager.GetList<string>("DAILY_BLUEPRINTS");
            List<WeaponItem> availableWeapons = LoadoutManager.weaponItems;
            for (int i = 0; i < blueprintIds.Count; i++)
            {
                for (int j = 0; j < availableWeapons.Count; j++)
                {
                    if (availableWeapons[j].ItemId == blueprintIds[i])
                    {
                        // Each saved id adds every weapon in LoadoutManager.weaponItems with that
                        // id. An id with no match adds nothing and leaves a slot short.
                        blueprintItems.Add(availableWeapons[j]);
                    }
                }
            }
        }

        // Pads the counters up to three so slot indexes stay valid. For example, a saved list of
        // one count gets two zeros.
        for (int i = blueprintPurchases.Count; i < dailyBlueprintMax; i++)
        {
            blueprintPurchases.Add(0);
        }

        // Proof
        List<WeaponItem> availableBlueprints = GetAvailableBlueprints();
        // If any restored item is no longer eligible, such as one now at max level, the whole
        // store is rebuilt. The rebuild also clears the purchase counts.
        for (int i = 0; i < blueprintItems.Count; i++)
        {
            if (!availableBlueprints.Contains(blueprintItems[i]))
            {
                RefreshDailyStore();
                break;
            }
        }

        // Tops up any slot left empty by an unmatched id.
        FillEmptyItems();
    }

    /// <summary>
    /// The day of year, by RJUnbiasedTime's UTC clock, that the slots were built for. A saved older
    /// day is caught by the next UpdateDailyStore call.
    /// </summary>
    static int lastDay = 0;

    void Update()
    {
        // Editor only: pressing S raises resetCount and rebuilds the slots, giving a new draw for
        // the same day.
        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.S))
            {
                resetCount++;
                RefreshDailyStore();
            }
        }
    }
}
